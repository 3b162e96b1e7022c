/*
 * Runs an automatic white-balance calibration of the wall's panels as a state machine held in
 * step, advanced by a DispatcherTimer whose Tick handler is OnTimerEvent. Each state sends a
 * framed command through SendCommand, reads the color meter through ReadMeter, or polls CheckAck
 * for the reply that DataReceived records in responseReceived and ackStatus. Gains for the
 * selected color temperature live in currentGains and are tuned until the scaled x, y and
 * luminance fall within tolerance of uCompare_Sx, uCompare_Sy and uCompare_Lv. StartRun_Click
 * chooses the entry step and starts or stops the timer. In target mode the machine moves
 * currentPort through all H_Row*V_Colu panels, and each result goes to the view model through the
 * ShowResult methods.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using Wpf_VideoWall.Model;
using static Wpf_VideoWall.Model.EnumTypeData;
using Wpf_VideoWall.ViewModel;

namespace Wpf_VideoWall.SubPage.ColorTemp
{
    /// <summary>
    ///     ColorCalibrationPage.xaml 的交互逻辑
    /// </summary>
    public partial class ColorCalibrationPage : Page
    {
        /// <summary>
        /// Latest meter reading: ReadMeter stores chromaticity x and y multiplied by 10000 and
        /// luminance unscaled, so a reading of x = 0.3127 is held here as 3127.
        /// </summary>
        public float ucMeasure_Sx = 2600f, ucMeasure_Sy = 2400f, ucMeasure_Lv = 210f;
        /// <summary>
        /// Reading taken just before the latest one; ReadMeter copies the current values here
        /// before it reads again, and IsLvStable and IsMeasureStable compare the two sets.
        /// </summary>
        public float ucPrevMeasure_Sx = 2750f, ucPrevMeasure_Sy = 2880f, ucPrevMeasure_Lv = 250f;
        /// <summary>
        /// Targets for the temperature being tuned, in the same scale as the readings; LoadTargetXy
        /// sets Sx and Sy, and step 27 sets Lv.
        /// </summary>
        public float uCompare_Sx = 2600f, uCompare_Sy = 2400f, uCompare_Lv = 210f;

        #region define 窗体变量

        /// <summary>
        /// Time since stepStartTime, computed in step 30; more than 50 seconds there ends tuning
        /// with step 99.
        /// </summary>
        private TimeSpan elapsedTime;

        /// <summary>
        /// The one open settings popup, or null; PopupWindow_Closed clears it, and CustomSet_Click
        /// opens nothing while it is set.
        /// </summary>
        private MetroWindow popupWindow;

        /// <summary>
        /// Color temperature row (0 to 3) being calibrated, taken from ColorModel.T_Temp when a run
        /// starts; it selects rows of the gain and target arrays.
        /// </summary>
        private int tempIndex;

        /// <summary>
        /// Half-width of the accepted x and y window, in units of 1/10000; LoadTolerances replaces
        /// it with a value clamped to 10..100, or with 40.
        /// </summary>
        private float xyTolerance = 50;

        /// <summary>
        /// Counts timer ticks spent waiting for a reply; most waiting states resend their command
        /// once it passes 10 or 15 and then start counting again from zero.
        /// </summary>
        private int waitCount;

        /// <summary>
        /// Amount added to or taken from a gain in one move; the sweep starts it at 6 or 8 and
        /// halves it, and fine tuning sets it from the distance to target.
        /// </summary>
        private byte gainStep = 8;

        /// <summary>
        /// Ceiling for gain increases during fine tuning; the sweep sets it from the green gain it
        /// settles on, and the other paths set it to gainLimit or 128.
        /// </summary>
        private byte maxGain = 128;

        /// <summary>
        /// Panel number written into 8-byte frames; MeasureTargetLuminance sets it to 253 while it
        /// runs, and target mode increments it after each panel finishes.
        /// </summary>
        private byte currentPort = 1;

        /// <summary>
        /// Lower bound for maxGain after a sweep; in default-value mode a higher sweep result also
        /// raises this bound for later sweeps.
        /// </summary>
        private byte gainLimit = 128;

        /// <summary>
        /// maxLuminance holds the full-white reading from step 15, and a value under 100 aborts;
        /// targetLv0..3 are the per-temperature luminance targets from column 2 of T_ColorTempStd.
        /// </summary>
        private float maxLuminance = 250, lvTolerance = 20,
            targetLv0 = 210, targetLv1 = 210, targetLv2 = 210, targetLv3 = 210;

        /// <summary>
        /// Serves as the page's DataContext and receives each calibration result and the status
        /// text.
        /// </summary>
        private CalibrationViewModel viewModel;

        /// <summary>
        /// stepStartTime is reset at each entry to step 26 and is the start point of the 50-second
        /// limit in step 30.
        /// </summary>
        private DateTime adjustStartTime, stepStartTime, stepCheckTime;

        /// <summary>
        /// Countdown dialog; MeasureTargetLuminance and step 121 show it and poll its SetTime until
        /// the count runs out.
        /// </summary>
        private Waiting waitingForm = new Waiting();

        /// <summary>
        /// isNextPortPending marks that target mode has moved on to another panel;
        /// isTargetLumMeasured is true once the wall-wide luminance target exists or standard
        /// luminance is selected.
        /// </summary>
        private bool isRunning = false, isNextPortPending = false, isTargetLumMeasured = false;

        /// <summary>
        /// When equal to InitValue.DefaultValue, the run reads the stored gains from the device and
        /// sweeps for a gain ceiling from step 10; otherwise it goes straight to step 14 with
        /// maxGain taken from gainLimit.
        /// </summary>
        private InitValue initValue;

        /// <summary>
        /// Ticks on the page's dispatcher thread, so OnTimerEvent and the button handlers never run
        /// at the same time; the interval moves between 1, 0.5 and 0.2 seconds.
        /// </summary>
        private DispatcherTimer timer = new DispatcherTimer();

        /// <summary>
        /// minLuminance is the reading below which tuning stops at step 99; ackStatus is 0 after a
        /// positive acknowledgement; finishState is 1 when out of tolerance, 2 when green gain is
        /// low, and 3 after the copy step; lumLevel starts at 5.
        /// </summary>
        private int colorTempIndex, retryCount, adjustMode, minLuminance = 30, finishState, step, ackStatus = 1, lumLevel = 5, startTempIndex;

        /// <summary>
        /// LoadTolerances sets lumLevelMode to false on every call; defaultGainsLoaded makes
        /// DataReceived take gains from only the first valid gain frame; responseReceived is set by
        /// any valid frame and cleared by CheckAck.
        /// </summary>
        private bool lumLevelMode = false, useDefaultGain = false, checkGreenGain = false, defaultGainsLoaded = false, responseReceived = false;

        /// <summary>
        /// Gains read from the device; rows are temperature indexes 0 to 3 and columns are red,
        /// green, blue; a 12-byte reply fills rows 0 to 2 and a 15-byte reply fills all four.
        /// </summary>
        private byte[,] defaultGains = new byte[4, 3] {{128, 128, 128}, {128, 128, 128}, {128, 128, 128}, {128, 128, 128}};

        /// <summary>
        /// Gains being sent, laid out like defaultGains; the compound byte operators wrap modulo
        /// 256, so taking 6 from a gain of 4 leaves 254.
        /// </summary>
        private byte[,] currentGains = new byte[4, 3] {{128, 128, 128}, {128, 128, 128}, {128, 128, 128}, {128, 128, 128}};

        /// <summary>
        /// Target x and y per temperature, copied from columns 0 and 1 of T_ColorTempStd by
        /// LoadTargetValues.
        /// </summary>
        private int[,] targetXy = new int[4, 3];
        /// <summary>
        /// Number of passes per temperature at each luminance level, indexed by lumLevel - 5; it is
        /// counted only in lumLevelMode, with adjustMode not 15, in default-value mode.
        /// </summary>
        private int[,] lumLevelCounts = new int[4, 4];
        /// <summary>
        /// Final reading per temperature, with x and y divided back to plain chromaticity (3127
        /// becomes 0.3127) and luminance unchanged.
        /// </summary>
        private float[,] measuredResults = new float[4, 3];
        /// <summary>
        /// Pass flag per temperature: 1 means not yet passed, 0 means accepted; the states that
        /// start tuning set all five entries back to 1.
        /// </summary>
        private int[] resultFlags = new int[5];
        /// <summary>
        /// Flag value that step 99 treats as success for the chosen temperature; LoadTargetValues
        /// sets entry 0 to 0.
        /// </summary>
        private int[] expectedFlags = new int[4];
        /// <summary>
        /// Per-temperature shift added to the base luminance level 5 when not in default-value
        /// mode.
        /// </summary>
        private int[] lumLevelOffsets = new int[4];

        #endregion

        #region 色温页面初始化

        /// <summary>
        ///     色温控制窗体构造函数
        /// </summary>
        /// <param name="mw"></param>
        public ColorCalibrationPage(MetroWindow mw)
        {
            // The constructor loads the XAML, shares the owner window and binds a new
            // CalibrationViewModel; it sets up the timer but does not start it.
            InitializeComponent();
            // Stored globally so popups and message dialogs can use this window as their owner.
            MainViewInfo.metoWindow = mw;
            viewModel = new CalibrationViewModel();
            DataContext = viewModel;
            // Restores the meter, mode, temperature and luminance-target selections saved in
            // ColorModel; when there is none, only the meter list gets a default.
            if (MainViewInfo.ColorModel != null)
            {
                ColorBox.SelectedIndex = MainViewInfo.ColorModel.M_MeterType;
                ModelBox.SelectedIndex = MainViewInfo.ColorModel.M_ModelType;
                TempBox.SelectedIndex = MainViewInfo.ColorModel.T_Temp;
                TargetBox.SelectedIndex = MainViewInfo.ColorModel.T_Lum;
            }
            else
            {
                ColorBox.SelectedIndex = 0;
            }

            // The first tick comes one second after the timer starts; step 1 shortens the interval
            // to 0.2 seconds.
            timer.Tick += OnTimerEvent;
            timer.Interval = TimeSpan.FromSeconds(1);
        }

        /// <summary>
        /// Fills countBox with panel numbers as strings, from 1 up to rows times columns, and
        /// selects the first; a 2 by 3 wall gives "1" to "6".
        /// </summary>
        private void FillPortList()
        {
            var d = new List<string>();
            for (var j = 1; j <= MainViewInfo.H_Row * MainViewInfo.V_Colu; j++) d.Add(j.ToString());

            countBox.ItemsSource = d;
            countBox.SelectedIndex = 0;
        }

        #endregion

        #region 全局按键--开始校准按键

        /// <summary>
        /// Closes any open popup before it builds a fixed-size dialog centred on the owner window;
        /// the Closed handler clears the field again.
        /// </summary>
        private MetroWindow CreatePopupWindow()
        {
            if (popupWindow != null) popupWindow.Close();
            popupWindow = new MetroWindow
            {
                Owner = MainViewInfo.metoWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ResizeMode = ResizeMode.NoResize,
                ShowMaxRestoreButton = false,
                ShowMinButton = false,
                Width = 740, Height = 390
            };
            popupWindow.Closed += PopupWindow_Closed;
            return popupWindow;
        }

        /// <summary>
        /// Opens the target settings page in a borderless modal popup that shares this page's view
        /// model, so edits there show up here.
        /// </summary>
        private void CustomSet_Click(object s, RoutedEventArgs e)
        {
            // A popup is already open, so no second one is created.
            if (popupWindow != null) return;
            var metroWindow1 = CreatePopupWindow();
            metroWindow1.Title = c_set.Content.ToString();
            metroWindow1.BorderThickness = new Thickness(0);
            metroWindow1.BorderBrush = null;
            metroWindow1.GlowBrush = Brushes.Black;
            metroWindow1.WindowStyle = WindowStyle.None;
            var page = new ColorTargetPage(metroWindow1);
            page.SetDataContext(viewModel);
            metroWindow1.Content = page;
            // ShowDialog blocks until the popup closes, and PopupWindow_Closed then clears
            // popupWindow.
            metroWindow1.ShowDialog();
        }

        #endregion

        #region 接收数据

        /// <summary>
        /// Accepts three frame shapes that start with byte 172: a 12- or 15-byte gain report and a
        /// 4-byte acknowledgement. Each is checked by subtracting the low byte of the sum of all
        /// earlier bytes from 255. For the acknowledgement 172, 4, 0 the sum is 176, so the last
        /// byte must be 79. A frame of any other shape or header is ignored.
        /// </summary>
        public void DataReceived(byte[] data)
        {
            var length = data.Length;
            if (length == 12 && data[0] == 172 && data[1] == 12)
            {
                // Gain report for three temperatures: nine gain bytes, red, green and blue for
                // rows 0 to 2.
                var sum = data[0] + data[1] + data[2] + data[3] + data[4] + data[5] + data[6] + data[7] + data[8] +
                          data[9] + data[10];
                var checksum = (byte) (255 - (sum & 0xff));
                if (checksum == data[11])
                {
                    // Any valid frame counts as a reply for CheckAck, but ackStatus keeps its last
                    // value; the stored gains are copied only from the first valid report after
                    // defaultGainsLoaded was cleared.
                    responseReceived = true;
                    if (defaultGainsLoaded) return;
                    defaultGains[0, 0] = data[2];
                    defaultGains[0, 1] = data[3];
                    defaultGains[0, 2] = data[4];
                    defaultGains[1, 0] = data[5];
                    defaultGains[1, 1] = data[6];
                    defaultGains[1, 2] = data[7];
                    defaultGains[2, 0] = data[8];
                    defaultGains[2, 1] = data[9];
                    defaultGains[2, 2] = data[10];
                    defaultGainsLoaded = true;
                }
                else
                {
                    // A bad checksum queues a return to step 0 on the dispatcher, so the change to
                    // step happens on the same thread as OnTimerEvent.
                    Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(OnChecksumError));
                }
            }
            else if (length == 15 && data[0] == 172 && data[1] == 12)
            {
                // Four-temperature gain report: the same layout with a fourth red, green, blue
                // triple, checksum in byte 14.
                var sum = data[0] + data[1] + data[2] + data[3] + data[4] + data[5] + data[6] + data[7] + data[8]
                          + data[9] + data[10] + data[11] + data[12] + data[13];
                var checksum = (byte) (255 - (sum & 0xff));
                if (checksum == data[14])
                {
                    responseReceived = true;
                    if (defaultGainsLoaded) return;
                    defaultGains[0, 0] = data[2];
                    defaultGains[0, 1] = data[3];
                    defaultGains[0, 2] = data[4];
                    defaultGains[1, 0] = data[5];
                    defaultGains[1, 1] = data[6];
                    defaultGains[1, 2] = data[7];
                    defaultGains[2, 0] = data[8];
                    defaultGains[2, 1] = data[9];
                    defaultGains[2, 2] = data[10];
                    defaultGains[3, 0] = data[11];
                    defaultGains[3, 1] = data[12];
                    defaultGains[3, 2] = data[13];
                    defaultGainsLoaded = true;
                }
                else
                {
                    Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(OnExtendedChecksumError));
                }
            }
            else if (length == 4 && data[0] == 172 && data[1] == 4)
            {
                // Acknowledgement frame: a status byte of 0 is the only value CheckAck reports as
                // success, and a frame with a bad checksum is dropped with no error step.
                var sum = data[0] + data[1] + data[2];
                var checksum = (byte) (255 - (sum & 0xff));
                if (checksum == data[3])
                {
                    responseReceived = true;
                    if (data[2] == 0x00)
                        ackStatus = 0;
                    else
                        ackStatus = 1;
                }
            }
        }

        /// <summary>
        /// Builds and sends one command frame and returns false on success and true when sending
        /// throws, so callers advance only when the call is false. Board type 0 gets 7 bytes with
        /// no port; other boards get 8 bytes with currentPort in byte 2. The checksum is 255 minus
        /// the low byte of the sum of all earlier bytes: a sum of 300 has low byte 44 and gives
        /// 211.
        /// </summary>
        private bool SendCommand(RS232_CMD F1Cmd, byte F2Cmd, byte F3Cmd, byte F4Cmd)
        {
            byte[] txCMD;
            if (MainViewInfo.BoardType == 0)
            {
                txCMD = new byte[7];
                txCMD[0] = 0xAB;
                txCMD[1] = 0x07;
                txCMD[2] = (byte) F1Cmd; //F1Cmd
                txCMD[3] = F2Cmd; //F2Cmd
                txCMD[4] = F3Cmd; //F3Cmd
                txCMD[5] = F4Cmd; //F4Cmd
                var sum = txCMD[0] + txCMD[1] + txCMD[2] + txCMD[3] + txCMD[4] + txCMD[5];
                txCMD[6] = (byte) (255 - (sum & 0xff));
            }
            else
            {
                txCMD = new byte[8];
                txCMD[0] = 0xAB;
                txCMD[1] = 0x08;
                txCMD[2] = currentPort;
                txCMD[3] = (byte) F1Cmd; //F1Cmd
                txCMD[4] = F2Cmd; //F2Cmd
                txCMD[5] = F3Cmd; //F3Cmd
                txCMD[6] = F4Cmd; //F4Cmd
                var sum = txCMD[0] + txCMD[1] + txCMD[2] + txCMD[3] + txCMD[4] + txCMD[5] + txCMD[6];
                txCMD[7] = (byte) (255 - (sum & 0xff));
            }

            // Failure is reported by exception only; no reply is awaited here, which is left to
            // the caller's CheckAck polling.
            try
            {
                ComLanViewModel.GetComLan().Send_PjCmdData(txCMD, 1);
                return false;
            }
            catch (Exception)
            {
                // A send failure puts the state machine back at step 0 before returning true.
                step = 0;
                return true;
            }
        }

        #endregion

        /// <summary>
        /// Copies the target x, y and luminance for all four temperatures from T_ColorTempStd and
        /// reloads the tolerances for whatever tempIndex holds at the time of the call.
        /// </summary>
        private void LoadTargetValues()
        {
            targetXy[0, 0] = MainViewInfo.T_ColorTempStd[0, 0];
            targetXy[0, 1] = MainViewInfo.T_ColorTempStd[0, 1];
            targetXy[1, 0] = MainViewInfo.T_ColorTempStd[1, 0];
            targetXy[1, 1] = MainViewInfo.T_ColorTempStd[1, 1];
            targetXy[2, 0] = MainViewInfo.T_ColorTempStd[2, 0];
            targetXy[2, 1] = MainViewInfo.T_ColorTempStd[2, 1];
            targetXy[3, 0] = MainViewInfo.T_ColorTempStd[3, 0];
            targetXy[3, 1] = MainViewInfo.T_ColorTempStd[3, 1];

            // Column 2 holds the luminance target; MeasureTargetLuminance and step 15 may rewrite
            // it for the selected temperature before this copy.
            targetLv0 = MainViewInfo.T_ColorTempStd[0, 2];
            targetLv1 = MainViewInfo.T_ColorTempStd[1, 2];
            targetLv2 = MainViewInfo.T_ColorTempStd[2, 2];
            targetLv3 = MainViewInfo.T_ColorTempStd[3, 2];
            LoadTolerances(tempIndex);

            expectedFlags[0] = 0;
        }

        /// <summary>
        /// Clamps a panel number to the panel count: on a 6-panel wall, 3 stays 3 and 9 becomes 6.
        /// </summary>
        private byte NextPort(byte port)
        {
            var panelCount = MainViewInfo.H_Row * MainViewInfo.V_Colu;
            if (port < panelCount) return port;
            return (byte) panelCount;
        }

        /// <summary>
        /// Picks the tolerances for one temperature: user values when its T_ColorError flag is set,
        /// clamped to 10..100 (5 becomes 10, 150 becomes 100), or else 40 for x and y and 10 for
        /// luminance.
        /// </summary>
        private void LoadTolerances(int index)
        {
            if (MainViewInfo.T_ColorError[index])
            {
                xyTolerance = MainViewInfo.T_ColorErrorxy[index];
                lvTolerance = MainViewInfo.T_ColorErrorlv[index];
                if (xyTolerance < 10) xyTolerance = 10;
                if (xyTolerance > 100) xyTolerance = 100;

                if (lvTolerance < 10) lvTolerance = 10;
                if (lvTolerance > 100) lvTolerance = 100;
            }
            else
            {
                xyTolerance = 40;
                lvTolerance = 10;
            }

            // lumLevelMode is cleared on every call.
            lumLevelMode = false;
        }

        private void SetColorTempIndex(int index)
        {
            colorTempIndex = index;
        }

        /// <summary>
        /// Loads the x and y targets of one temperature row into uCompare_Sx and uCompare_Sy; any
        /// index outside 0..3 falls back to row 0.
        /// </summary>
        private void LoadTargetXy(int index)
        {
            if (index == 0)
            {
                uCompare_Sx = targetXy[0, 0];
                uCompare_Sy = targetXy[0, 1];
            }
            else if (index == 1)
            {
                uCompare_Sx = targetXy[1, 0];
                uCompare_Sy = targetXy[1, 1];
            }
            else if (index == 2)
            {
                uCompare_Sx = targetXy[2, 0];
                uCompare_Sy = targetXy[2, 1];
            }
            else if (index == 3)
            {
                uCompare_Sx = targetXy[3, 0];
                uCompare_Sy = targetXy[3, 1];
            }
            else
            {
                // Fallback for an index outside 0..3.
                uCompare_Sx = targetXy[0, 0];
                uCompare_Sy = targetXy[0, 1];
            }
        }

        private int GetColorTempIndex()
        {
            return colorTempIndex;
        }

        /// <summary>
        /// Absolute difference of two floats.
        /// </summary>
        private float Difference(float a, float b)
        {
            if (a >= b) return a - b;
            return b - a;
        }

        private float Max(float a, float b)
        {
            if (a > b) return a;
            return b;
        }

        private float Min(float a, float b)
        {
            if (a < b) return a;
            return b;
        }

        /// <summary>
        /// True unless the port equals the panel count exactly.
        /// </summary>
        private bool IsNotLastPort(byte port)
        {
            if (MainViewInfo.H_Row * MainViewInfo.V_Colu == port) return false;
            return true;
        }

        /// <summary>
        /// Inclusive range test: a value equal to low or high counts as inside.
        /// </summary>
        private bool InRange(float low, float high, float value)
        {
            if (high >= value && low <= value) return true;
            return false;
        }

        /// <summary>
        /// Luminance window check: with target 210 and tolerance 10, readings from 200 to 220 pass.
        /// </summary>
        private bool IsLvInRange(float target, float tolerance)
        {
            if (InRange(target - tolerance, target + tolerance, ucMeasure_Lv)) return true;
            return false;
        }

        private bool IsSyInRange(float target, float tolerance)
        {
            if (InRange(target - tolerance, target + tolerance, ucMeasure_Sy)) return true;
            return false;
        }

        private bool IsSxInRange(float target, float tolerance)
        {
            if (InRange(target - tolerance, target + tolerance, ucMeasure_Sx)) return true;
            return false;
        }

        /// <summary>
        /// Checks x and y against the same half-width; with target x 3127 and tolerance 40, x must
        /// lie in 3087..3167.
        /// </summary>
        private bool IsXyInRange(float sx, float sy, float tolerance)
        {
            if (InRange(sy - tolerance, sy + tolerance, ucMeasure_Sy) &&
                InRange(sx - tolerance, sx + tolerance, ucMeasure_Sx)) return true;
            return false;
        }

        /// <summary>
        /// Passes only when x, y and luminance are all in their windows; step 30 uses it as the
        /// final acceptance test.
        /// </summary>
        private bool IsXyLvInRange(float sx, float sy, float xyTol, float lv, float lvTol)
        {
            if (InRange(sy - xyTol, sy + xyTol, ucMeasure_Sy) &&
                InRange(sx - xyTol, sx + xyTol, ucMeasure_Sx) &&
                InRange(lv - lvTol, lv + lvTol, ucMeasure_Lv)) return true;
            return false;
        }

        /// <summary>
        /// True when luminance moved by less than 2 between the last two readings; the gain sweeps
        /// read this as the gain having stopped raising brightness.
        /// </summary>
        private bool IsLvStable()
        {
            if (Difference(ucPrevMeasure_Lv, ucMeasure_Lv) < 2f) return true;
            return false;
        }

        /// <summary>
        /// Stricter check: luminance must move less than 0.5 and x and y less than 5 (0.0005 in
        /// chromaticity).
        /// </summary>
        private bool IsMeasureStable()
        {
            if (Difference(ucPrevMeasure_Lv, ucMeasure_Lv) < 0.5 &&
                Difference(ucPrevMeasure_Sy, ucMeasure_Sy) < 5f &&
                Difference(ucPrevMeasure_Sx, ucMeasure_Sx) < 5f) return true;
            return false;
        }

        /// <summary>
        /// Consumes the pending reply flag and reports success only if the last acknowledgement had
        /// status 0. A gain report sets the flag without touching ackStatus, so it passes only if
        /// an earlier acknowledgement left ackStatus at 0, as happens in step 3 after step 2.
        /// </summary>
        private bool CheckAck()
        {
            if (responseReceived)
            {
                responseReceived = false;
                // Once a reply is seen the flag is already cleared, so the same reply is never
                // counted twice.
                if (ackStatus == 0) return true;
                return false;
            }

            return false;
        }

        /// <summary>
        /// Shifts the current reading into the previous one, then takes a new reading from the
        /// meter, scaling x and y by 10000 so that 0.3290 is held as 3290.
        /// </summary>
        private void ReadMeter()
        {
            ColorMeasureData data = MainViewInfo.ColorMeter.GetMeterMeasure_Data();
            // The current values are copied before they are overwritten, so the stability checks
            // always compare the two latest readings.
            ucPrevMeasure_Sx = ucMeasure_Sx;
            ucPrevMeasure_Sy = ucMeasure_Sy;
            ucPrevMeasure_Lv = ucMeasure_Lv;
            ucMeasure_Sx = (float) data.sx * 10000f;
            ucMeasure_Sy = (float) data.sy * 10000f;
            ucMeasure_Lv = (float) data.Lv;
        }

        /// <summary>
        /// Blocking send that polls for an acknowledgement. When the first condition holds, it
        /// waits 400 ms and then polls CheckAck up to five times, 300 ms apart, resending before
        /// the first and third polls.
        /// </summary>
        private bool SendCommandAndWait(RS232_CMD cmd, byte F2Cmd, byte F3Cmd, byte F4Cmd)
        {
            if (MainViewInfo.IsConnect && SendCommand(cmd, F2Cmd, F3Cmd, F4Cmd))
            {
                var retry = 0;
                // Gives the device time to answer before the first poll.
                Thread.Sleep(400);
                while (!CheckAck())
                {
                    if (retry > 3) break;
                    if (retry % 2 == 0) SendCommand(cmd, F2Cmd, F3Cmd, F4Cmd);
                    retry++;
                    Thread.Sleep(300);
                }

                // The result is true once this branch is entered, whether or not an
                // acknowledgement arrived.
                return true;
            }

            return false;
        }

        /// <summary>
        /// Runs one calibration stage synchronously with Thread.Sleep and SendCommandAndWait
        /// instead of timer ticks, mirroring steps 1 to 15 of OnTimerEvent; it returns the send
        /// result, or true for the reset stage.
        /// </summary>
        private bool RunStep(int stage)
        {
            var result = false;
            switch (stage)
            {
                case 1:
                    result = SendCommandAndWait(RS232_CMD.AUTO_ADJUST_MODE_com, 1, 0, 0);
                    break;
                case 2:
                    result = SendCommandAndWait(RS232_CMD.GET_RGB_GAIN_DATA_com, 1, 0, 0);
                    break;
                case 3:
                    // Stage 3 marks every temperature as not yet passed and resets the finish
                    // state, wait counter and luminance level.
                    resultFlags[0] = 1;
                    resultFlags[1] = 1;
                    resultFlags[2] = 1;
                    resultFlags[3] = 1;
                    resultFlags[4] = 1;
                    finishState = 0;
                    waitCount = 0;
                    lumLevel = 5;
                    result = true;
                    break;
                case 4:
                    SetColorTempIndex(tempIndex);
                    LoadTolerances(tempIndex);
                    result = SendCommand(RS232_CMD.TEMPERATURE_com, (byte) GetColorTempIndex(), 0x00, 0x00);
                    break;
                case 5:
                    // Stage 5 starts all three gains of the selected temperature at 128 before the
                    // sweep.
                    currentGains[GetColorTempIndex(), 0] = 0x80;
                    currentGains[GetColorTempIndex(), 1] = 0x80;
                    currentGains[GetColorTempIndex(), 2] = 0x80;
                    result = SendCommand(RS232_CMD.SET_RGB_GAIN_VALUE_com, currentGains[GetColorTempIndex(), 0], currentGains[GetColorTempIndex(), 1],
                        currentGains[GetColorTempIndex(), 2]);
                    break;
                case 6:
                    ReadMeter();
                    // A reading under minLuminance moves the machine to step 99, and result stays
                    // false.
                    if (ucMeasure_Lv < minLuminance)
                    {
                        step = 99;
                    }
                    else
                    {
                        // The sweep starts by raising all three gains by 8, from 128 to 136.
                        gainStep = 8;
                        currentGains[GetColorTempIndex(), 0] += gainStep;
                        currentGains[GetColorTempIndex(), 1] += gainStep;
                        currentGains[GetColorTempIndex(), 2] += gainStep;
                        result = SendCommand(RS232_CMD.SET_RGB_GAIN_VALUE_com, currentGains[GetColorTempIndex(), 0], currentGains[GetColorTempIndex(), 1],
                            currentGains[GetColorTempIndex(), 2]);
                    }

                    break;
                case 7:
                    ReadMeter();
                    if (ucMeasure_Lv < minLuminance)
                    {
                        step = 99;
                        break;
                    }

                    // Once brightness stops rising, the sweep backs off two moves and halves the
                    // move size: gains at 144 with move 8 go back to 128 with move 4. After 8, 4
                    // and 2 the move reaches 1, and the green gain then becomes maxGain.
                    if (IsLvStable())
                    {
                        // The byte cast and compound subtraction wrap, so a gain below twice the
                        // move size wraps above 255.
                        currentGains[GetColorTempIndex(), 0] -= (byte) (gainStep * 2);
                        currentGains[GetColorTempIndex(), 1] -= (byte) (gainStep * 2);
                        currentGains[GetColorTempIndex(), 2] -= (byte) (gainStep * 2);
                        gainStep = (byte) (gainStep / 2);
                        if (gainStep == 1)
                        {
                            // maxGain never drops below gainLimit; in default-value mode a higher
                            // result also raises gainLimit. This path returns without sending new
                            // gains.
                            maxGain = currentGains[GetColorTempIndex(), 1];
                            if (maxGain < gainLimit)
                                maxGain = gainLimit;
                            else if (initValue == InitValue.DefaultValue)
                                gainLimit = maxGain;
                            break;
                        }
                    }
                    else
                    {
                        currentGains[GetColorTempIndex(), 0] += gainStep;
                        currentGains[GetColorTempIndex(), 1] += gainStep;
                        currentGains[GetColorTempIndex(), 2] += gainStep;
                    }

                    result = SendCommand(RS232_CMD.SET_RGB_GAIN_VALUE_com, currentGains[GetColorTempIndex(), 0], currentGains[GetColorTempIndex(), 1],
                        currentGains[GetColorTempIndex(), 2]);
                    break;
                case 8:
                    result = SendCommand(RS232_CMD.WHITE_PATTERN_com, 0x01, 0x00, 0x00);
                    break;
                case 9:
                    ReadMeter();
                    Thread.Sleep(200);
                    maxLuminance = ucMeasure_Lv;
                    result = SendCommand(RS232_CMD.WHITE_PATTERN_com, 0x00, 0x00, 0x00);
                    break;
            }

            return result;
        }

        /// <summary>
        /// Measures full white on every panel in turn and sets the luminance target to 75% of the
        /// dimmest one. It runs synchronously with the timer stopped, sleeping between readings and
        /// waiting out a 10-second countdown after each panel. With readings 300, 280 and 320 the
        /// minimum is 280, so the target becomes 210. It returns false if either pattern command
        /// fails to send.
        /// </summary>
        private bool MeasureTargetLuminance()
        {
            timer.Stop();
            var port = 1;
            isTargetLumMeasured = false;
            // Port byte 253 stays in every frame sent while this method runs, and currentPort goes
            // back to 1 only on success.
            currentPort = 253;
            if (SendCommand(RS232_CMD.WHITE_PATTERN_com, 0x01, 0x00, 0x00)) return false;

            // Cleared to 250 first; the first panel's reading always replaces it, whatever its
            // value.
            MainViewInfo.m_uCompare_lv = 250f;
            var report = "";
            for (; port <= MainViewInfo.H_Row * MainViewInfo.V_Colu; port++)
            {
                // One second for the pattern to settle on the next panel before the meter is read.
                Thread.Sleep(1000);
                ReadMeter();
                Thread.Sleep(200);
                var lv = ucMeasure_Lv;
                // Keeps the lowest reading seen so far, so the target suits the dimmest panel.
                if (MainViewInfo.m_uCompare_lv > lv || port == 1) MainViewInfo.m_uCompare_lv = lv;

                report = report + "" + port + "" + lv + "";
                // A new countdown form for each panel shows the readings so far; the loop sleeps
                // until the form's SetTime reaches zero.
                waitingForm = new Waiting();
                waitingForm.SetTime = 10;
                waitingForm.Msg2 = "提示" + report + "" + waitingForm.SetTime + "";
                waitingForm.Msg = "";
                waitingForm.ShowForm(1);
                while (waitingForm.SetTime > 0) Thread.Sleep(100);

                waitingForm.Stop();
            }

            if (SendCommand(RS232_CMD.WHITE_PATTERN_com, 0x00, 0x00, 0x00))
            {
                Console.WriteLine("");
                return false;
            }

            // Normal port numbering resumes, and the 0.75 factor is applied to the wall minimum
            // and stored as the luminance target of the selected temperature.
            currentPort = 1;
            MainViewInfo.T_ColorTempStd[MainViewInfo.ColorModel.T_Temp, 2] =
                (int) (MainViewInfo.m_uCompare_lv * 0.75);
            isTargetLumMeasured = true;
            return true;
        }

        /// <summary>
        /// One tick of the calibration state machine. Each state sends one command and moves on, or
        /// polls CheckAck for the previous reply and resends after a number of quiet ticks. Steps 0
        /// to 3 prepare the device, 10 to 15 find the gain ceiling and peak white, and 26 to 34
        /// tune the gains. Steps 98 to 121 record the result, copy it to the device and finish the
        /// run or move to the next panel. Any unknown step only resets the counters.
        /// </summary>
        public void OnTimerEvent(object sender, EventArgs e)
        {
            switch (step)
            {
                // The wall-wide luminance measurement runs only at the start of a target-mode run
                // on panel 1, when measured luminance is chosen and no target exists yet.
                case 0: //check meter
                    if (currentPort == 1 && isTargetLumMeasured == false)
                    {
                        Console.WriteLine("check meter");
                        waitCount = 0;
                        step = 0;
                        // The timer is stopped during the blocking measurement so no tick
                        // re-enters; on failure step stays 0 and the next tick tries again.
                        if (MainViewInfo.ColorModel.M_ModelType == (int) Model.EnumTypeData.MeasureMode.Target &&
                            MainViewInfo.ColorModel.T_Lum == 0 && currentPort == 1 && isTargetLumMeasured == false)
                        {
                            timer.Stop();
                            if (MeasureTargetLuminance())
                                step = 1;

                            timer.Start();
                            return;
                        }
                    }

                    // Every other case goes directly to the device preparation step.
                    step = 1;
                    break;
                case 1: //meter 2Ba调节
                    adjustStartTime = DateTime.Now;
                    meter_status.Text += "调节 色彩仪 中...\r";
                    // From here the machine polls every 0.2 seconds, so 10 quiet ticks are about 2
                    // seconds.
                    timer.Interval = TimeSpan.FromSeconds(0.2);
                    timer.Start();
                    // Clears any earlier positive status so only an acknowledgement of this
                    // command lets step 2 pass.
                    ackStatus = 1;
                    if (!SendCommand(RS232_CMD.AUTO_ADJUST_MODE_com, 0x01, 0x00, 0x00))
                    {
                        step = 2;
                        retryCount = 0;
                    }

                    break;
                case 2: //meter 2Bd调节回复
                    // Step 2 waits for the auto-adjust acknowledgement; the 200 ms sleep blocks
                    // the dispatcher thread before the check.
                    Thread.Sleep(200);
                    if (CheckAck())
                    {
                        waitCount = 0;
                        // Stored gains are requested only in default-value mode and only if none
                        // were loaded yet; otherwise step 3 is entered with no request sent.
                        if (initValue == InitValue.DefaultValue && defaultGainsLoaded == false)
                        {
                            if (!SendCommand(RS232_CMD.GET_RGB_GAIN_DATA_com, 0x00, 0x00, 0x00))
                            {
                                retryCount = 0;
                                step = 3;
                            }
                        }
                        else
                        {
                            retryCount = 0;
                            step = 3;
                        }
                    }
                    else
                    {
                        // After more than 10 quiet ticks the command is resent, up to five times
                        // (retryCount 0 to 4); after the fifth resend fails, the timer stops and
                        // step goes back to 1.
                        waitCount++;
                        if (waitCount > 10)
                            if (retryCount <= 4)
                            {
                                waitCount = 0;
                                retryCount++;
                                if (SendCommand(RS232_CMD.AUTO_ADJUST_MODE_com, 0x01, 0x00, 0x00)) break;
                            }

                        if (retryCount > 4)
                        {
                            timer.Stop();
                            waitCount = 0;
                            retryCount = 0;
                            step = 1;
                        }
                    }

                    break;
                case 3: //meter
                    // Step 3 waits for the gain report, which passes CheckAck because step 2
                    // already left ackStatus at 0, then resets the pass flags and chooses the
                    // tuning path.
                    if (CheckAck())
                    {
                        resultFlags[0] = 1;
                        resultFlags[1] = 1;
                        resultFlags[2] = 1;
                        resultFlags[3] = 1;
                        resultFlags[4] = 1;
                        finishState = 0;
                        waitCount = 0;

                        // In lumLevelMode the luminance level restarts at 5, shifted by
                        // lumLevelOffsets[0] when not in default-value mode.
                        if (lumLevelMode)
                        {
                            if (initValue == InitValue.DefaultValue)
                                lumLevel = 5;
                            else
                                lumLevel = 5 + lumLevelOffsets[0];
                        }

                        // Default-value mode sweeps for a gain ceiling from step 10; other modes
                        // skip the sweep and use gainLimit, or 128 when useDefaultGain is set.
                        if (useDefaultGain == false)
                        {
                            if (initValue == InitValue.DefaultValue)
                            {
                                timer.Interval = TimeSpan.FromSeconds(0.2);
                                step = 10;
                            }
                            else
                            {
                                maxGain = gainLimit;
                                timer.Interval = TimeSpan.FromSeconds(0.2);
                                step = 14;
                            }
                        }
                        else
                        {
                            maxGain = 128;
                            timer.Interval = TimeSpan.FromSeconds(0.2);
                            step = 14;
                        }

                        retryCount = 0;
                    }
                    else
                    {
                        waitCount++;
                        // Same retry rule as step 2, resending the gain request.
                        if (waitCount > 10)
                            if (retryCount <= 4)
                            {
                                waitCount = 0;
                                retryCount++;
                                if (SendCommand(RS232_CMD.GET_RGB_GAIN_DATA_com, 0x00, 0x00, 0x00)) break;
                            }

                        if (retryCount > 4)
                        {
                            timer.Stop();
                            waitCount = 0;
                            retryCount = 0;
                            step = 1; //offset err
                        }
                    }

                    break;

                // Step 10 selects the temperature on the device and reloads its tolerances before
                // the sweep.
                case 10: //-- gain B set
                    waitCount = 0;
                    SetColorTempIndex(tempIndex);
                    LoadTolerances(tempIndex);
                    if (!SendCommand(RS232_CMD.TEMPERATURE_com, (byte) GetColorTempIndex(), 0x00, 0x00)) step = 11;
                    break;
                case 11: //--check gain b
                    // Step 11 waits for the temperature acknowledgement, resending it every 16
                    // quiet ticks, then starts all gains at 128.
                    if (CheckAck())
                    {
                        waitCount = 0;
                        currentGains[GetColorTempIndex(), 0] = 0x80;
                        currentGains[GetColorTempIndex(), 1] = 0x80;
                        currentGains[GetColorTempIndex(), 2] = 0x80;
                        if (!SendCommand(RS232_CMD.SET_RGB_GAIN_VALUE_com, currentGains[GetColorTempIndex(), 0], currentGains[GetColorTempIndex(), 1], currentGains[GetColorTempIndex(), 2]))
                            step = 12;
                    }
                    else
                    {
                        waitCount++;
                        // After 15 quiet ticks the command is sent again, with no limit on how
                        // many times.
                        if (waitCount > 15)
                        {
                            waitCount = 0;
                            SendCommand(RS232_CMD.TEMPERATURE_com, (byte) GetColorTempIndex(), 0x00, 0x00);
                        }
                    }

                    break;
                // Step 12 takes a first reading at gain 128: under minLuminance the run ends,
                // otherwise all gains rise by 6 to 134.
                case 12: //--check gain a
                    if (CheckAck())
                    {
                        waitCount = 0;
                        ReadMeter();
                        if (ucMeasure_Lv < minLuminance)
                        {
                            step = 99;
                            ShowMessage("提示", "最后一个亮度低于限定值：" + ucMeasure_Lv);
                        }
                        else
                        {
                            // This timer-driven sweep starts with a move of 6, so the halving
                            // gives 6, 3 and then 1.
                            gainStep = 6;
                            currentGains[GetColorTempIndex(), 0] += gainStep;
                            currentGains[GetColorTempIndex(), 1] += gainStep;
                            currentGains[GetColorTempIndex(), 2] += gainStep;

                            if (!SendCommand(RS232_CMD.SET_RGB_GAIN_VALUE_com, currentGains[GetColorTempIndex(), 0], currentGains[GetColorTempIndex(), 1],
                                currentGains[GetColorTempIndex(), 2])) step = 13;
                        }
                    }
                    else
                    {
                        waitCount++;
                        if (waitCount > 15)
                        {
                            waitCount = 0;
                            SendCommand(RS232_CMD.SET_RGB_GAIN_VALUE_com, currentGains[GetColorTempIndex(), 0], currentGains[GetColorTempIndex(), 1], currentGains[GetColorTempIndex(), 2]);
                        }
                    }

                    break;
                // Step 13 repeats the sweep: brightness still rising by 2 or more means another
                // move up, and a stable reading means backing off two moves and halving the move.
                // Example: 128, 134, 140 stable gives 128 and a move of 3; 128, 131 stable gives
                // 125 and a move of 1.
                case 13: //--check gain b
                    if (CheckAck())
                    {
                        waitCount = 0;
                        ReadMeter();
                        if (ucMeasure_Lv < minLuminance)
                        {
                            step = 99;
                            ShowMessage("提示", "最后一个亮度低于限定值：");
                        }
                        else
                        {
                            if (IsLvStable())
                            {
                                // Two moves are undone because the last move made no difference
                                // and the one before may have made little.
                                currentGains[GetColorTempIndex(), 0] -= (byte) (gainStep * 2);
                                currentGains[GetColorTempIndex(), 1] -= (byte) (gainStep * 2);
                                currentGains[GetColorTempIndex(), 2] -= (byte) (gainStep * 2);
                                gainStep = (byte) (gainStep / 2);
                                if (gainStep == 1)
                                {
                                    // maxGain is the green gain where the sweep ended, but not
                                    // lower than gainLimit; the timer then moves to the peak white
                                    // measurement.
                                    maxGain = currentGains[GetColorTempIndex(), 1];
                                    if (maxGain < gainLimit)
                                        maxGain = gainLimit;
                                    else if (initValue == InitValue.DefaultValue)
                                        gainLimit = maxGain;

                                    timer.Interval = TimeSpan.FromSeconds(0.2);
                                    step = 14;
                                    break;
                                }
                            }
                            else
                            {
                                currentGains[GetColorTempIndex(), 0] += gainStep;
                                currentGains[GetColorTempIndex(), 1] += gainStep;
                                currentGains[GetColorTempIndex(), 2] += gainStep;
                                // Green is capped at 220, which also becomes maxGain; red and blue
                                // keep their values, and nothing is sent before step 14.
                                if (currentGains[GetColorTempIndex(), 1] >= 220)
                                {
                                    currentGains[GetColorTempIndex(), 1] = 220;
                                    maxGain = currentGains[GetColorTempIndex(), 1];
                                    step = 14;
                                    break;
                                }
                            }

                            // Sends the new gains and stays in step 13 for the next reading.
                            if (!SendCommand(RS232_CMD.SET_RGB_GAIN_VALUE_com, currentGains[GetColorTempIndex(), 0], currentGains[GetColorTempIndex(), 1], currentGains[GetColorTempIndex(), 2]))
                                step = 13;
                        }
                    }
                    else
                    {
                        waitCount++;
                        if (waitCount > 15)
                        {
                            waitCount = 0;
                            SendCommand(RS232_CMD.SET_RGB_GAIN_VALUE_com, currentGains[GetColorTempIndex(), 0], currentGains[GetColorTempIndex(), 1], currentGains[GetColorTempIndex(), 2]);
                        }
                    }

                    break;

                // Step 14 turns on the full white pattern so step 15 can read peak luminance.
                case 14: //-- 关闭LED  设置为80%初始数据
                    waitCount = 0;
                    if (!SendCommand(RS232_CMD.WHITE_PATTERN_com, 0x01, 0x00, 0x00))
                        step = 15;
                    break;

                // Step 15 reads peak white luminance with the timer stopped for the 700 ms of
                // sleeps, so no tick overlaps the reading.
                case 15: //-- 开启LED  获取最高亮度值
                    if (CheckAck())
                    {
                        waitCount = 0;
                        timer.Stop();
                        Thread.Sleep(500);
                        ReadMeter();
                        Thread.Sleep(200);
                        timer.Interval = TimeSpan.FromSeconds(0.2);
                        maxLuminance = ucMeasure_Lv;
                        // In lumLevelMode the luminance target becomes 75% of this panel's peak;
                        // with a wall-wide target already measured, 75% of the wall minimum is
                        // used instead.
                        if (lumLevelMode)
                        {
                            if (MainViewInfo.ColorModel.T_Lum == 0 && isTargetLumMeasured == false)
                                MainViewInfo.m_uCompare_lv = maxLuminance;
                            //-- 标准亮度BT.709
                            MainViewInfo.T_ColorTempStd[MainViewInfo.ColorModel.T_Temp, 2] =
                                (int) (ucMeasure_Lv * 0.75);
                            // The wall-wide value replaces the per-panel one when measured
                            // luminance is chosen and the wall measurement has run.
                            if (MainViewInfo.ColorModel.T_Lum == 0 && isTargetLumMeasured)
                                MainViewInfo.T_ColorTempStd[MainViewInfo.ColorModel.T_Temp, 2] =
                                    (int) (MainViewInfo.m_uCompare_lv * 0.75);
                        }

                        timer.Start();
                        // A peak below 100 ends the run through step 99; otherwise the white
                        // pattern is turned off and step 25 waits for that acknowledgement.
                        if (maxLuminance < 100) //-- 异常
                        {
                            step = 99;
                            ShowMessage("提示", "最后一个亮度低于限定值：");
                        }
                        else
                        {
                            // Only the successful send moves the machine on, and the next tick
                            // waits in step 25.
                            if (!SendCommand(RS232_CMD.WHITE_PATTERN_com, 0x00, 0x00, 0x00)) step = 25;
                        }
                    }
                    else
                    {
                        waitCount++;
                        if (waitCount > 15)
                        {
                            waitCount = 0;
                            SendCommand(RS232_CMD.WHITE_PATTERN_com, 0x01, 0x00, 0x00);
                        }
                    }

                    break;
                // Step 25 waits for the pattern-off acknowledgement, then slows the tick to 0.5
                // seconds for fine tuning.
                case 25:
                    if (CheckAck())
                    {
                        waitCount = 0;
                        SetColorTempIndex(tempIndex);
                        // The slower tick gives the panel and meter time to settle after each gain
                        // change.
                        timer.Interval = TimeSpan.FromSeconds(0.5);
                        step = 26;
                    }
                    else
                    {
                        waitCount++;
                        if (waitCount > 15)
                        {
                            waitCount = 0;
                            SendCommand(RS232_CMD.WHITE_PATTERN_com, 0x00, 0x00, 0x00);
                        }
                    }

                    break;
                // Step 26 starts fine tuning for one temperature: it reloads all targets, restarts
                // the 50-second limit and starts each gain from the stored value, capped at
                // maxGain. Step 34 also comes back here.
                case 26: //--DRC标致设定数值
                    waitCount = 0;
                    // The 50-second limit in step 30 counts from here, so each return to step 26
                    // gives a fresh 50 seconds.
                    stepStartTime = DateTime.Now;
                    LoadTargetValues();
                    timer.Start();
                    LoadTargetXy(GetColorTempIndex());
                    // Each stored gain above maxGain is replaced by maxGain; a stored red gain of
                    // 200 with maxGain 160 starts at 160.
                    if (defaultGains[GetColorTempIndex(), 0] > maxGain)
                        currentGains[GetColorTempIndex(), 0] = maxGain;
                    else
                        currentGains[GetColorTempIndex(), 0] = defaultGains[GetColorTempIndex(), 0];

                    if (defaultGains[GetColorTempIndex(), 1] > maxGain)
                        currentGains[GetColorTempIndex(), 1] = maxGain;
                    else
                        currentGains[GetColorTempIndex(), 1] = defaultGains[GetColorTempIndex(), 1];

                    if (defaultGains[GetColorTempIndex(), 2] > maxGain)
                        currentGains[GetColorTempIndex(), 2] = maxGain;
                    else
                        currentGains[GetColorTempIndex(), 2] = defaultGains[GetColorTempIndex(), 2];

                    // The temperature is selected first, and step 27 sends the gains once that is
                    // acknowledged.
                    if (!SendCommand(RS232_CMD.TEMPERATURE_com, (byte) GetColorTempIndex(), 0x00, 0x00)) step = 27;
                    break;
                // Step 27 sends the starting gains and sets the luminance target for this pass.
                case 27:
                    if (CheckAck())
                    {
                        waitCount = 0;
                        if (!SendCommand(RS232_CMD.SET_RGB_GAIN_VALUE_com, currentGains[GetColorTempIndex(), 0], currentGains[GetColorTempIndex(), 1], currentGains[GetColorTempIndex(), 2]))
                        {
                            // The lumLevelMode target is the reference luminance lowered by 5% per
                            // level: reference 280 at level 5 gives 210, and level 6 gives 196;
                            // with adjustMode 15 the earlier value is kept.
                            if (lumLevelMode)
                            {
                                if (adjustMode != 15)
                                    uCompare_Lv = (float) (MainViewInfo.m_uCompare_lv * (1 - 0.05 * lumLevel));
                            }
                            else if (GetColorTempIndex() == 0)
                            {
                                uCompare_Lv = targetLv0;
                            }
                            else if (GetColorTempIndex() == 1)
                            {
                                uCompare_Lv = targetLv1;
                            }
                            else if (GetColorTempIndex() == 2)
                            {
                                uCompare_Lv = targetLv2;
                            }
                            else if (GetColorTempIndex() == 3)
                            {
                                uCompare_Lv = targetLv3;
                            }

                            // Fine tuning starts with a move of 2, and step 30 checks all three
                            // values.
                            gainStep = 0x02;
                            step = 30;
                        }
                    }
                    else
                    {
                        waitCount++;
                        if (waitCount > 15)
                        {
                            waitCount = 0;
                            SendCommand(RS232_CMD.TEMPERATURE_com, (byte) GetColorTempIndex(), 0x00, 0x00);
                        }
                    }

                    break;
                // Step 30 is the acceptance check: with x, y and luminance all in range the
                // temperature passes, unless x is not below y. In that case red drops by 6, green
                // rises by 1, blue drops by 2, and the check runs again. Out of range sends the
                // current gains again and goes to the luminance step.
                case 30: //-- check xy bgr
                    if (CheckAck())
                    {
                        waitCount = 0;
                        ReadMeter();

                        if (ucMeasure_Lv < minLuminance)
                        {
                            step = 99;
                        }
                        else
                        {
                            // All three windows must hold in a single reading; a drift in any one
                            // leads back into steps 31 to 33.
                            if (IsXyLvInRange(uCompare_Sx, uCompare_Sy, xyTolerance, uCompare_Lv, lvTolerance))
                            {
                                // Acceptance requires x below y as well; on pass, the flag of this
                                // temperature is cleared and step 98 records the result.
                                if (ucMeasure_Sx < ucMeasure_Sy)
                                {
                                    resultFlags[GetColorTempIndex()] = 0;
                                    step = 98;
                                }
                                else
                                {
                                    // Byte arithmetic wraps here, so a red gain under 6 wraps
                                    // above 255.
                                    currentGains[GetColorTempIndex(), 0] -= 6;
                                    currentGains[GetColorTempIndex(), 1] += 1;
                                    currentGains[GetColorTempIndex(), 2] -= 2;
                                    if (!SendCommand(RS232_CMD.SET_RGB_GAIN_VALUE_com, currentGains[GetColorTempIndex(), 0], currentGains[GetColorTempIndex(), 1],
                                        currentGains[GetColorTempIndex(), 2])) step = 30;
                                }
                            }
                            else
                            {
                                // Step 31 runs next unless the 50-second limit from step 26 has
                                // passed, which ends the run through step 99.
                                step = 31;
                                stepCheckTime = DateTime.Now;
                                elapsedTime = stepCheckTime - stepStartTime;
                                if (elapsedTime.TotalSeconds > 50) //-- 大于50秒判定异常
                                {
                                    step = 99;
                                }
                                else
                                {
                                    SendCommand(RS232_CMD.SET_RGB_GAIN_VALUE_com, currentGains[GetColorTempIndex(), 0], currentGains[GetColorTempIndex(), 1], currentGains[GetColorTempIndex(), 2]);
                                }
                            }
                        }
                    }
                    else
                    {
                        waitCount++;
                        if (waitCount > 15)
                        {
                            waitCount = 0;
                            SendCommand(RS232_CMD.SET_RGB_GAIN_VALUE_com, currentGains[GetColorTempIndex(), 0], currentGains[GetColorTempIndex(), 1], currentGains[GetColorTempIndex(), 2]);
                        }
                    }

                    break;
                // Step 31 steers luminance with the green gain until it is in range, then moves on
                // to step 32. The move grows with the error; a reading 150 above target gives 150
                // / 30 * 2 = 10. Green goes down when the reading is too high and up when it is
                // too low, but never past maxGain.
                case 31: //-- check lv
                    if (CheckAck())
                    {
                        waitCount = 0;
                        ReadMeter();
                        if (ucMeasure_Lv < minLuminance)
                        {
                            step = 99;
                        }
                        else
                        {
                            // Out of range means beyond the full tolerance, which is always past
                            // the half-tolerance thresholds below, so one of the two branches
                            // always moves the gain.
                            if (!IsLvInRange(uCompare_Lv, lvTolerance))
                            {
                                if (Difference(ucMeasure_Lv, uCompare_Lv) > 100)
                                    gainStep = (byte) (Difference(ucMeasure_Lv, uCompare_Lv) / 30 * 2);
                                else if (Difference(ucMeasure_Lv, uCompare_Lv) > 30)
                                    gainStep = (byte) new Random().Next(2, 3);
                                else if (Difference(ucMeasure_Lv, uCompare_Lv) > 20)
                                    gainStep = (byte) new Random().Next(1, 2);
                                else
                                    gainStep = 1;

                                if (ucMeasure_Lv >= uCompare_Lv + lvTolerance / 2)
                                {
                                    currentGains[GetColorTempIndex(), 1] -= gainStep;
                                }
                                else if (ucMeasure_Lv < uCompare_Lv - lvTolerance / 2)
                                {
                                    // At or near maxGain the gain is first raised to maxGain
                                    // itself; if it is already there, green goes back to 128 and
                                    // step 34 handles the failure with no gains sent.
                                    if (currentGains[GetColorTempIndex(), 1] >= (maxGain - gainStep))
                                    {
                                        if (currentGains[GetColorTempIndex(), 1] < maxGain)
                                            currentGains[GetColorTempIndex(), 1] = maxGain;
                                        else
                                        {
                                            currentGains[GetColorTempIndex(), 1] = 0x80;
                                            step = 34;
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        currentGains[GetColorTempIndex(), 1] += gainStep;
                                    }
                                }

                                // Stays in step 31; the gains sent below give the next reading.
                                step = 31;
                            }
                            else
                            {
                                step = 32;
                            }

                            // Sent in both branches, so step 32 also reads after a fresh
                            // acknowledgement.
                            SendCommand(RS232_CMD.SET_RGB_GAIN_VALUE_com, currentGains[GetColorTempIndex(), 0], currentGains[GetColorTempIndex(), 1], currentGains[GetColorTempIndex(), 2]);
                        }
                    }
                    else
                    {
                        waitCount++;
                        if (waitCount > 15)
                        {
                            waitCount = 0;
                            SendCommand(RS232_CMD.SET_RGB_GAIN_VALUE_com, currentGains[GetColorTempIndex(), 0], currentGains[GetColorTempIndex(), 1], currentGains[GetColorTempIndex(), 2]);
                        }
                    }

                    break;
                // Step 32 steers y with the blue gain: y above target raises blue, y below lowers
                // it, with the same move sizing as luminance and the same maxGain limit. With
                // target 3290 and reading 3400, the error 110 gives 110 / 30 * 2 = 7.33, so blue
                // rises by 7.
                case 32: //-- check y
                    if (CheckAck())
                    {
                        waitCount = 0;
                        ReadMeter();
                        if (ucMeasure_Lv < minLuminance)
                        {
                            step = 99;
                        }
                        else
                        {
                            // The window uses xyTolerance; a reading inside it moves on to step
                            // 33.
                            if (!IsSyInRange(uCompare_Sy, xyTolerance))
                            {
                                if (Difference(ucMeasure_Sy, uCompare_Sy) > 100)
                                    gainStep = (byte) (Difference(ucMeasure_Sy, uCompare_Sy) / 30 * 2);
                                else if (Difference(ucMeasure_Sy, uCompare_Sy) > 50)
                                    gainStep = (byte) new Random().Next(2, 3);
                                else if (Difference(ucMeasure_Sy, uCompare_Sy) > 20)
                                    gainStep = 0x02;
                                else
                                    gainStep = 1;

                                // A reading outside the window and above the lower half-tolerance
                                // mark can only be above the window, so this branch raises blue.
                                if (ucMeasure_Sy >= uCompare_Sy - xyTolerance / 2)
                                {
                                    if (currentGains[GetColorTempIndex(), 2] <= (maxGain - gainStep))
                                    {
                                        currentGains[GetColorTempIndex(), 2] += gainStep;
                                    }
                                    else
                                    {
                                        if (currentGains[GetColorTempIndex(), 2] < maxGain)
                                            currentGains[GetColorTempIndex(), 2] = maxGain;
                                        else
                                        {
                                            // Blue at maxGain cannot rise further; it resets to
                                            // 128 and step 34 handles the failure.
                                            currentGains[GetColorTempIndex(), 2] = 0x80;
                                            step = 34;
                                            break;
                                        }
                                    }
                                }
                                else if (ucMeasure_Sy < uCompare_Sy + xyTolerance / 2)
                                {
                                    // The reading lies below the window, so blue goes down.
                                    currentGains[GetColorTempIndex(), 2] -= gainStep;
                                }

                                step = 32;
                            }
                            else
                            {
                                step = 33;
                            }

                            SendCommand(RS232_CMD.SET_RGB_GAIN_VALUE_com, currentGains[GetColorTempIndex(), 0], currentGains[GetColorTempIndex(), 1], currentGains[GetColorTempIndex(), 2]);
                        }
                    }
                    else
                    {
                        waitCount++;
                        // This step resends after 10 quiet ticks instead of 15.
                        if (waitCount > 10)
                        {
                            waitCount = 0;
                            SendCommand(RS232_CMD.SET_RGB_GAIN_VALUE_com, currentGains[GetColorTempIndex(), 0], currentGains[GetColorTempIndex(), 1], currentGains[GetColorTempIndex(), 2]);
                        }
                    }

                    break;
                // Step 33 steers x with the red gain: x too high lowers red, x too low raises it
                // up to maxGain. For large errors the move is error / 35 * 3, so an error of 140
                // gives 12. When x is in range the machine goes back to step 30 to check all three
                // values together.
                case 33: //-- check x
                    if (CheckAck())
                    {
                        waitCount = 0;
                        ReadMeter();
                        if (ucMeasure_Lv < minLuminance)
                        {
                            step = 99;
                        }
                        else
                        {
                            if (!IsSxInRange(uCompare_Sx, xyTolerance))
                            {
                                // The larger divisor and factor make red moves for a given error
                                // different from the luminance and y moves.
                                if (Difference(ucMeasure_Sx, uCompare_Sx) > 100)
                                    gainStep = (byte) (Difference(ucMeasure_Sx, uCompare_Sx) / 35 * 3);
                                else if (Difference(ucMeasure_Sx, uCompare_Sx) > 50)
                                    gainStep = (byte) new Random().Next(2, 3);
                                else if (Difference(ucMeasure_Sx, uCompare_Sx) > 30)
                                    gainStep = (byte) new Random().Next(1, 2);
                                else
                                    gainStep = 1;

                                // Lowering red lowers x; the half-tolerance threshold means any
                                // out-of-range high reading is handled here.
                                if (ucMeasure_Sx >= uCompare_Sx + xyTolerance / 2)
                                {
                                    currentGains[GetColorTempIndex(), 0] -= gainStep;
                                }
                                else if (ucMeasure_Sx < uCompare_Sx - xyTolerance / 2)
                                {
                                    if (currentGains[GetColorTempIndex(), 0] <= (maxGain - gainStep))
                                    {
                                        currentGains[GetColorTempIndex(), 0] += gainStep;
                                    }
                                    else
                                    {
                                        if (currentGains[GetColorTempIndex(), 0] < maxGain)
                                            currentGains[GetColorTempIndex(), 0] = maxGain;
                                        else
                                        {
                                            currentGains[GetColorTempIndex(), 0] = 0x80;
                                            step = 34;
                                            break;
                                        }
                                    }
                                }

                                step = 33;
                            }
                            else
                            {
                                // x in range goes back to the full check, since a red change can
                                // shift luminance and y.
                                step = 30;
                            }

                            SendCommand(RS232_CMD.SET_RGB_GAIN_VALUE_com, currentGains[GetColorTempIndex(), 0], currentGains[GetColorTempIndex(), 1], currentGains[GetColorTempIndex(), 2]);
                        }
                    }
                    else
                    {
                        waitCount++;
                        if (waitCount > 15)
                        {
                            waitCount = 0;
                            SendCommand(RS232_CMD.SET_RGB_GAIN_VALUE_com, currentGains[GetColorTempIndex(), 0], currentGains[GetColorTempIndex(), 1], currentGains[GetColorTempIndex(), 2]);
                        }
                    }

                    break;
                // Step 34 is reached when a gain hits maxGain. In lumLevelMode (adjustMode not 15)
                // it lowers the luminance target by one 5% level and retries from step 26. It
                // gives up past level 8 for temperatures 0 and 1, 9 for 2, and 10 for 3. Otherwise
                // the temperature is marked failed and the run ends through step 99.
                case 34: //out int
                    if (lumLevelMode)
                    {
                        waitCount = 0;
                        // Each level lowers the step 27 target: reference 280 at level 6 gives
                        // 196, at level 7 gives 182.
                        lumLevel++;
                        step = 26;
                        if (adjustMode != 15)
                        {
                            if (GetColorTempIndex() == 0)
                            {
                                if (lumLevel > 8)
                                {
                                    lumLevel = 5;
                                    resultFlags[GetColorTempIndex()] = 1;
                                    step = 99;
                                }
                            }
                            else if (GetColorTempIndex() == 1)
                            {
                                if (lumLevel > 8)
                                {
                                    lumLevel = 5;
                                    resultFlags[GetColorTempIndex()] = 1;
                                    step = 99;
                                }
                            }
                            else if (GetColorTempIndex() == 2)
                            {
                                if (lumLevel > 9)
                                {
                                    lumLevel = 5;
                                    resultFlags[GetColorTempIndex()] = 1;
                                    step = 99;
                                }
                            }
                            else if (GetColorTempIndex() == 3)
                            {
                                if (lumLevel > 10)
                                {
                                    lumLevel = 5;
                                    resultFlags[GetColorTempIndex()] = 1;
                                    step = 99;
                                }
                            }
                        }
                        else
                        {
                            // With adjustMode 15 the target is not lowered, so there is no retry.
                            resultFlags[GetColorTempIndex()] = 1;
                            step = 99;
                        }
                    }
                    else
                    {
                        // Outside lumLevelMode a gain at its limit fails the temperature at once.
                        resultFlags[GetColorTempIndex()] = 1;
                        step = 99;
                    }

                    break;
                // Step 98 records the accepted reading for the current temperature, unscaling x
                // and y, and updates the results view through the dispatcher before the flag check
                // decides the next step.
                case 98: //--check line
                    waitCount = 0;
                    if (GetColorTempIndex() == 0)
                    {
                        // x and y go back to plain chromaticity: 3127 becomes 0.3127.
                        measuredResults[0, 0] = ucMeasure_Sx / 10000;
                        measuredResults[0, 1] = ucMeasure_Sy / 10000;
                        measuredResults[0, 2] = ucMeasure_Lv;
                        // Invoke on the page's own dispatcher runs ShowResult0 before the rest of
                        // this step, so it uses the gains as accepted.
                        Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(ShowResult0));
                        // The pass counter for the current level is kept only in default-value
                        // lumLevelMode with adjustMode not 15.
                        if (lumLevelMode)
                            if (adjustMode != 15)
                                if (initValue == InitValue.DefaultValue)
                                    lumLevelCounts[0, lumLevel - 5]++;
                    }
                    else if (GetColorTempIndex() == 1)
                    {
                        measuredResults[1, 0] = ucMeasure_Sx / 10000;
                        measuredResults[1, 1] = ucMeasure_Sy / 10000;
                        measuredResults[1, 2] = ucMeasure_Lv;
                        Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(ShowResult1));
                        if (lumLevelMode)
                            if (adjustMode != 15)
                                if (initValue == InitValue.DefaultValue)
                                    lumLevelCounts[1, lumLevel - 5]++;
                    }
                    else if (GetColorTempIndex() == 2)
                    {
                        measuredResults[2, 0] = ucMeasure_Sx / 10000;
                        measuredResults[2, 1] = ucMeasure_Sy / 10000;
                        measuredResults[2, 2] = ucMeasure_Lv;
                        Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(ShowResult2));
                        if (lumLevelMode)
                            if (adjustMode != 15)
                                if (initValue == InitValue.DefaultValue)
                                    lumLevelCounts[2, lumLevel - 5]++;
                    }
                    else if (GetColorTempIndex() == 3)
                    {
                        measuredResults[3, 0] = ucMeasure_Sx / 10000;
                        measuredResults[3, 1] = ucMeasure_Sy / 10000;
                        measuredResults[3, 2] = ucMeasure_Lv;
                        Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(ShowResult3));
                        if (lumLevelMode)
                            if (adjustMode != 15)
                                if (initValue == InitValue.DefaultValue)
                                    lumLevelCounts[3, lumLevel - 5]++;
                    }

                    // A passed temperature ends tuning, and step 99 decides how to finish.
                    if (resultFlags[GetColorTempIndex()] == 0)
                    {
                        step = 99;
                        break;
                    }

                    // A temperature not yet passed gets its luminance level reset, then tuning
                    // restarts from step 26.
                    if (lumLevelMode)
                    {
                        if (initValue == InitValue.DefaultValue)
                        {
                            if (GetColorTempIndex() == 0)
                            {
                                lumLevel = 5;
                            }
                            else if (GetColorTempIndex() == 1)
                            {
                                lumLevel = 5;
                            }
                            else if (GetColorTempIndex() == 2)
                            {
                                lumLevel = 5;
                            }
                            else if (GetColorTempIndex() == 3)
                            {
                                lumLevel = 5;
                            }
                        }
                        else
                        {
                            if (GetColorTempIndex() == 1)
                                lumLevel = 5 + lumLevelOffsets[1];
                            else if (GetColorTempIndex() == 0)
                                lumLevel = 5 + lumLevelOffsets[0];
                            else if (GetColorTempIndex() == 2)
                                lumLevel = 5 + lumLevelOffsets[2];
                            else if (GetColorTempIndex() == 3)
                                lumLevel = 5 + lumLevelOffsets[3];
                        }
                    }

                    // Tuning restarts from the starting gains for the same temperature.
                    step = 26;

                    break;
                // Step 99 decides how the run ends: success gets an optional green gain check and
                // then a copy command, and failure goes to finishState 1 and straight to switching
                // auto-adjust mode off.
                case 99:
                    waitCount = 0;
                    // Success means the temperature's flag equals its expected value;
                    // expectedFlags[0] is set to 0, the accepted state.
                    if (resultFlags[tempIndex] == expectedFlags[tempIndex])
                    {
                        // With checkGreenGain set, a green gain below 128 on temperature row 1
                        // ends the run with finishState 2 and no copy.
                        if (checkGreenGain && currentGains[1, 1] < 128)
                        {
                            finishState = 2;
                            step = 120;
                        }
                        else
                        {
                            // If the copy command fails to send, step 99 runs again on the next
                            // tick and retries it.
                            if (SendCommand(RS232_CMD.COPY_TO_All_SOURCE_com, 0x00, 0x00, 0x00))
                                break;

                            timer.Interval = TimeSpan.FromSeconds(0.2);
                            step = 100;
                        }
                    }
                    else
                    {
                        // Any mismatch is recorded as finishState 1, which step 121 shows as an
                        // early stop.
                        finishState = 1;
                        step = 120;
                    }

                    break;
                // Step 100 waits about two seconds (10 ticks at 0.2 seconds) before step 110
                // checks the copy acknowledgement.
                case 100:
                    waitCount++;
                    if (waitCount > 10)
                    {
                        waitCount = 0;
                        step = 110;
                    }

                    break;
                // Step 110 waits for the copy acknowledgement; after 16 quiet ticks it resends and
                // goes back through the two-second wait.
                case 110:
                    if (CheckAck())
                    {
                        waitCount = 0;
                        step = 111;
                    }
                    else
                    {
                        waitCount++;
                        if (waitCount > 15)
                        {
                            waitCount = 0;
                            // Only a successful resend goes back to step 100; a failed one keeps
                            // waiting here.
                            if (!SendCommand(RS232_CMD.COPY_TO_All_SOURCE_com, 0x00, 0x00, 0x00)) step = 100;
                        }
                    }

                    break;
                // Step 111 marks the copy as done (finishState 3), which step 121 treats as a full
                // success.
                case 111: //--收客服踢已装数据
                    waitCount = 0;
                    timer.Interval = TimeSpan.FromSeconds(0.2);
                    finishState = 3;
                    step = 118;
                    break;
                // Step 118 selects the calibrated temperature again so step 119 can take a final
                // reading in that mode.
                case 118: //--check gain
                    waitCount = 0;
                    SetColorTempIndex(tempIndex);
                    if (!SendCommand(RS232_CMD.TEMPERATURE_com, (byte) GetColorTempIndex(), 0x00, 0x00)) step = 119;
                    break;
                // Step 119 waits for the temperature acknowledgement and takes one last reading
                // before switching auto-adjust mode off.
                case 119:
                    if (CheckAck())
                    {
                        waitCount = 0;
                        ReadMeter();
                        step = 120;
                    }
                    else
                    {
                        waitCount++;
                        if (waitCount > 15)
                        {
                            waitCount = 0;
                            SendCommand(RS232_CMD.TEMPERATURE_com, (byte) GetColorTempIndex(), 0x00, 0x00);
                        }
                    }

                    break;
                // Step 120 switches the device out of auto-adjust mode; every end path goes
                // through here.
                case 120: //--start meter
                    waitCount = 0;
                    if (!SendCommand(RS232_CMD.AUTO_ADJUST_MODE_com, 0x00, 0x00, 0x00))
                        step = 121;
                    break;
                // Step 121 waits for the auto-adjust-off acknowledgement and decides what follows.
                // A full success on one panel, or on a panel chosen by number, stops the run. In
                // target mode with panels left, it moves to the next panel. Any other finish stops
                // the run and reports which panel ended early.
                case 121:
                    if (CheckAck())
                    {
                        // Only finishState 3 may continue to another panel; values 0, 1 and 2 all
                        // end the run here.
                        if (finishState == 3)
                        {
                            timer.Interval = TimeSpan.FromSeconds(0.2);
                            // Runs started on one chosen panel, or in single mode, stop after that
                            // panel.
                            if (user_id.IsChecked == true || MainViewInfo.ColorModel.M_ModelType == (int) Model.EnumTypeData.MeasureMode.Single)
                            {
                                timer.Stop();
                            }
                            else if (currentPort <= MainViewInfo.H_Row * MainViewInfo.V_Colu &&
                                     MainViewInfo.ColorModel.M_ModelType == (int) Model.EnumTypeData.MeasureMode.Target)
                            {
                                // Target mode moves to the next panel and leaves the timer
                                // running; the next tick sees no new reply and takes the
                                // pending-panel branch below.
                                viewModel.AdjustStatus = "第" + currentPort + "颗 ... 正在调试中...";
                                isNextPortPending = true;
                                currentPort++;
                                break;
                            }
                        }
                        else
                        {
                            // Early finish: the run stops, the message names the current panel,
                            // and the machine returns to step 0.
                            timer.Stop();
                            isRunning = false;
                            ShowMessage("提示", "老化时间太短，第" + currentPort + "颗完成 ... ");
                            step = 0;
                            StartRun.Content = "开始";
                            break;
                        }

                        // Reached after a successful single-panel run, or in target mode once
                        // currentPort is past the panel count.
                        timer.Stop();
                        waitCount = 0;
                        finishState = 0;
                        isRunning = false;
                        ShowMessage("提示", "调试完成...");
                        StartRun.Content = "开始";
                    }
                    else
                    {
                        // No acknowledgement yet: resend the off command after more than 10 quiet
                        // ticks, up to four times counting from the current retryCount.
                        if (isNextPortPending == false)
                        {
                            timer.Interval = TimeSpan.FromSeconds(0.2);
                            waitCount++;
                            // retryCount still holds the value left by an earlier step here, so
                            // fewer resends may remain.
                            if (waitCount > 10)
                                if (retryCount <= 3)
                                {
                                    waitCount = 0;
                                    retryCount++;
                                    if (!SendCommand(RS232_CMD.AUTO_ADJUST_MODE_com, 0x00, 0x00, 0x00)) break;
                                }
                        }
                        else
                        {
                            // Pending next panel: the timer stops, and the run either ends, once
                            // every panel is done, or waits out a 10-second countdown and starts
                            // the panel from step 1.
                            timer.Stop();
                            timer.Interval = TimeSpan.FromSeconds(0.2);
                            // Past the last panel in target mode, the run resets to panel 1 and
                            // step 0 and shows success.
                            if (currentPort > MainViewInfo.H_Row * MainViewInfo.V_Colu &&
                                MainViewInfo.ColorModel.M_ModelType == (int) Model.EnumTypeData.MeasureMode.Target)
                            {
                                waitCount = 0;
                                finishState = 0;
                                step = 0;
                                viewModel.AdjustStatus = "调试成功 ...";
                                currentPort = 1;
                                StartRun.Content = "开始";
                                break;
                            }

                            // The countdown runs only while the run is active; it blocks the
                            // dispatcher thread, polling every 20 ms until SetTime drops below
                            // zero.
                            if (finishState == 3 && isNextPortPending && isRunning)
                            {
                                waitingForm.SetTime = 10;
                                waitingForm.ShowForm(1);
                                while (waitingForm.SetTime >= 0) Thread.Sleep(20);

                                waitingForm.Stop();
                                isNextPortPending = false;
                                // The next panel starts at device preparation, not at step 0, so
                                // the wall-wide measurement is not repeated.
                                step = 1;
                                if (isRunning)
                                {
                                    timer.Interval = TimeSpan.FromSeconds(0.2);
                                    timer.Start();
                                }
                                else
                                {
                                    timer.Stop();
                                }

                                break;
                            }
                        }
                    }

                    break;
                // Unknown steps only reset the wait counter and finish state; step itself is
                // unchanged.
                default:
                    waitCount = 0;
                    finishState = 0;
                    break;
            }
        }

        /// <summary>
        /// Starts or stops calibration. Starting needs both the device link and the meter open; it
        /// loads targets, takes the temperature from ColorModel and chooses the entry step from the
        /// current step and port. Stopping halts the timer and keeps step, so the next start can
        /// resume from there.
        /// </summary>
        private void StartRun_Click(object s, RoutedEventArgs e)
        {
            if (isRunning == false)
            {
                if (MainViewInfo.IsConnect && MainViewInfo.IsMeterOpen)
                {
                    // Runs before tempIndex is updated, so the tolerances loaded here belong to
                    // the previous temperature; steps 10 and 26 reload them for the new one.
                    LoadTargetValues();
                    tempIndex = MainViewInfo.ColorModel.T_Temp;

                    // A fresh run: no step beyond 1 and still on the first panel.
                    if (step <= 1 && currentPort < 2)
                    {
                        if (user_id.IsChecked == true)
                        {
                            // Calibrates only the panel typed in countBox; byte.Parse throws on
                            // text that is not a number from 0 to 255.
                            currentPort = byte.Parse(countBox.Text);
                            step = 1;
                        }
                        else
                        {
                            // Whole-wall run from panel 1; step 0 measures the luminance target
                            // first unless one already exists.
                            currentPort = 1;
                            if (isTargetLumMeasured)
                                step = 1;
                            else
                                step = 0;
                        }

                        startTempIndex = tempIndex;
                        timer.Start();
                    }
                    else if (step >= 98 && step <= 121)
                    {
                        // After a finished or finishing run, restart device preparation for the
                        // current panel.
                        step = 1;
                        timer.Start();
                    }
                    else
                    {
                        // Any other stopped state restarts from step 0, or from step 1 on the
                        // chosen panel, which also locks countBox.
                        finishState = 0;
                        step = 0;
                        if (user_id.IsChecked == true)
                        {
                            countBox.IsEnabled = false;
                            currentPort = byte.Parse(countBox.Text);
                            step = 1;
                        }

                        timer.Start();
                    }

                    viewModel.AdjustStatus = "第" + currentPort + "颗 ... 正在调试中...";
                    isRunning = true;
                    StartRun.Content = "停止";
                }
            }
            else
            {
                // A stop request is ignored from step 98 to 120, while results are recorded and
                // copied, so that sequence is not cut off.
                if (step > 97 && step < 121) return;

                timer.Stop();
                isNextPortPending = false;
                // Port 253 is only set during the wall-wide measurement, so a stop at that point
                // goes back to panel 1.
                if (currentPort == 253) currentPort = 1;
                finishState = 0;
                viewModel.AdjustStatus = "第" + currentPort + "颗 ... 正在调试中...";
                isRunning = false;
                StartRun.Content = "开始";
            }
        }

        /// <summary>
        /// Writes the changed selection into ColorModel, identified by the combo box's name;
        /// nothing is stored while ColorModel is null.
        /// </summary>
        private void ComboBox_SelectionChanged(object s, SelectionChangedEventArgs e)
        {
            var cm = s as ComboBox;
            var n = cm.Name;
            var v = cm.SelectedIndex;
            // The sender is cast with as, so a handler wired to any control other than a ComboBox
            // fails on the next line.
            if (MainViewInfo.ColorModel == null) return;
            if (n == "ColorBox")
                MainViewInfo.ColorModel.M_MeterType = v;
            else if (n == "ModelBox")
                MainViewInfo.ColorModel.M_ModelType = v;
            else if (n == "TempBox")
            {
                // A new temperature also reloads the target color data in the view model.
                MainViewInfo.ColorModel.T_Temp = v;
                viewModel.LoadTargetColorData();
            }
            else if (n == "TargetBox")
            {
                MainViewInfo.ColorModel.T_Lum = v;
                // Choosing measured luminance (index 0) leaves the target to be measured by the
                // wall-wide measurement in step 0; the standard luminance (index 1) skips it.
                if (v == 0)
                    isTargetLumMeasured = false;
                else
                    isTargetLumMeasured = true;
            }
        }

        /// <summary>
        /// Shows a single-button message on the main window; the async call is not awaited, so the
        /// state machine continues at once.
        /// </summary>
        private void ShowMessage(string title, string message)
        {
            var settings = new MetroDialogSettings
            {
                FirstAuxiliaryButtonText = "OK",
                ColorScheme = MetroDialogColorScheme.Theme,
                DialogButtonFontSize = 20
            };

            // Uses the owner window set in the constructor.
            DialogManager.ShowMessageAsync(MainViewInfo.metoWindow, title, message, MessageDialogStyle.Affirmative, settings);
        }

        /// <summary>
        /// Clearing the field lets CustomSet_Click open a new popup.
        /// </summary>
        private void PopupWindow_Closed(object s, EventArgs e)
        {
            popupWindow = null;
        }

        /// <summary>
        /// Saving is handled entirely by the view model.
        /// </summary>
        private void SaveData_Click(object s, RoutedEventArgs e)
        {
            viewModel.SaveMeasureData();
        }

        private void ClearData_Click(object s, RoutedEventArgs e)
        {
            viewModel.DataTemps.Clear();
        }

        /// <summary>
        /// Scheduled by DataReceived when a gain report fails its checksum; returning to step 0
        /// restarts preparation on the next tick.
        /// </summary>
        private void OnChecksumError()
        {
            step = 0;
        }

        private void OnExtendedChecksumError()
        {
            step = 0;
        }

        /// <summary>
        /// Builds a result row for temperature 0 from the accepted gains and reading, tagged with
        /// the current panel number, and passes it to the view model. ShowResult1 to ShowResult3 do
        /// the same for rows 1 to 3.
        /// </summary>
        private void ShowResult0()
        {
            var view = new MeasureResultData();
            view.ID = currentPort;
            view.R_Gain = currentGains[0, 0];
            view.G_Gain = currentGains[0, 1];
            view.B_Gain = currentGains[0, 2];
            view.Sx = measuredResults[0, 0];
            view.Sy = measuredResults[0, 1];
            view.Lv = measuredResults[0, 2];
            viewModel.UpdataMeasureData(view);
        }

        private void ShowResult1()
        {
            var view = new MeasureResultData();
            view.ID = currentPort;
            view.R_Gain = currentGains[1, 0];
            view.G_Gain = currentGains[1, 1];
            view.B_Gain = currentGains[1, 2];
            view.Sx = measuredResults[1, 0];
            view.Sy = measuredResults[1, 1];
            view.Lv = measuredResults[1, 2];
            viewModel.UpdataMeasureData(view);
        }

        private void ShowResult2()
        {
            var view = new MeasureResultData();
            view.ID = currentPort;
            view.R_Gain = currentGains[2, 0];
            view.G_Gain = currentGains[2, 1];
            view.B_Gain = currentGains[2, 2];
            view.Sx = measuredResults[2, 0];
            view.Sy = measuredResults[2, 1];
            view.Lv = measuredResults[2, 2];
            viewModel.UpdataMeasureData(view);
        }

        private void ShowResult3()
        {
            var view = new MeasureResultData();
            view.ID = currentPort;
            view.R_Gain = currentGains[3, 0];
            view.G_Gain = currentGains[3, 1];
            view.B_Gain = currentGains[3, 2];
            view.Sx = measuredResults[3, 0];
            view.Sy = measuredResults[3, 1];
            view.Lv = measuredResults[3, 2];
            viewModel.UpdataMeasureData(view);
        }
    }
}
