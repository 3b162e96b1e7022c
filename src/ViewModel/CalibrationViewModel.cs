/*
 * Backs the colour-temperature calibration page. It loads the four stored targets from
 * ColorCal_Std.xml into the shared MainViewInfo tables, shows the selected target, and lets the
 * user switch the colorimeter connection on and off. Pressing start builds a WbAdjustConfig from
 * the target fields and the chosen panels. It then hands that config to the WBAutoAdjustControl
 * singleton on a background thread. The engine's events come back here: DeviceRGBChanged keeps the
 * latest gains, and ProcessComplete turns them, with the last reading, into a row of DataTemps on
 * the UI thread. A one-second DispatcherTimer keeps the connection and target text current, and
 * the save methods write targets back to ColorCal_Std.xml and results to ColorCal_Data.xml.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using Wpf_VideoWall.Color_Analyzer;
using Wpf_VideoWall.Color_Analyzer.CA310;
using Wpf_VideoWall.Color_Analyzer.CA410;
using Wpf_VideoWall.Color_Analyzer.i1D3;
using Wpf_VideoWall.Helper;
using Wpf_VideoWall.Model;
using Wpf_VideoWall.SubPage.ColorTemp.WBAutoAdjustment;
using Dwl_Comment_ToolCore2._0.Model;
using static System.Environment;

namespace Wpf_VideoWall.ViewModel
{
    /// <summary>
    /// Color Correction View Model
    /// </summary>
    public class CalibrationViewModel : ViewModelBase
    {
        /// <summary>
        /// User ID List
        /// </summary>
        private List<string> _userIdList;
        /// <summary>
        /// Colorimeter List
        /// </summary>
        private List<string> _colorMeterList;
        /// <summary>
        /// Screen Mode List
        /// </summary>
        private List<string> _modelType;
        /// <summary>
        /// User ID
        /// </summary>
        public string _userCurrentId = null; 
        /// <summary>
        /// Colorimeter Connect Status
        /// </summary>
        private string _connectStatus;
        /// <summary>
        /// Colorimeter Datashow
        /// </summary>
        private string _dataStatus;
        /// <summary>
        /// CCT Adjustment Status
        /// </summary>
        private string _adjustStatus;
        /// <summary>
        /// CCT XY Error
        /// </summary>
        private string _xyError;
        /// <summary>
        /// CCT Lv Error
        /// </summary>
        private string _lvError;
        /// <summary>
        /// Currently Selected Mode X
        /// </summary>
        private float _currentModelX;
        /// <summary>
        /// Currently Selected Mode Y
        /// </summary>
        private float _currentModelY;
        /// <summary>
        /// Currently Selected Mode 
        /// </summary>
        private int _currentModelLv;
        /// <summary>
        /// Colorimeter Enable Switch
        /// </summary>
        private bool _meterToggle;
        /// <summary>
        /// UserID Enable Switch
        /// </summary>
        private bool _userIdSwitch;
        /// <summary>
        /// Colorimeter Timer
        /// </summary>
        private DispatcherTimer _timer;
        /// <summary>
        /// Save Path
        /// </summary>
        private readonly string _path;
        /// <summary>
        /// Rows of the result grid, at most one per panel ID; UpdataMeasureData overwrites a row
        /// whose ID matches instead of adding another.
        /// </summary>
        private ObservableCollection<MeasureResultData> _dataTemp;
        /// <summary>
        /// CCT Function Sender
        /// </summary>
        private WBAutoAdjustControl _wbAutoAdjustControl;
        /// <summary>
        /// Color Temperature Adjustment
        /// </summary>
        private Thread _worker;
        /// <summary>
        /// Gains the engine last set on the panel being adjusted
        /// </summary>
        private int _rGain, _gGain, _bGain;

        /// <summary>
        /// Initializing the ViewModel
        /// </summary>
        public CalibrationViewModel()
        {
            // The timer is created on the constructing thread, so its Tick handler runs on that
            // thread's dispatcher, and timeUpdata can set bound properties directly.
            _timer = new DispatcherTimer();
            // Targets are kept in the user's application-data folder; GetXmlData and XmlSave both
            // use this one path.
            _path = Environment.GetFolderPath(SpecialFolder.ApplicationData) + @"\ColorCal_Std.xml";
            //Default data display
            _dataTemp = new ObservableCollection<MeasureResultData>();
            // A failure here skips the rest of the block, including the event wiring and the user
            // ID list, but it is only logged, so the meter list, command and timer below are still
            // set up.
            try
            {
                //Cheek if the file ColorCal_Std.xml exists
                GetXmlData();

                // This must run after GetXmlData so that the fields show targets read from the
                // file rather than the tables' earlier values.
                LoadTargetColorData();

                _wbAutoAdjustControl = WBAutoAdjustControl.GetInstance();
                // These two handlers are the only route by which the results of an adjustment
                // reach the grid and the status text.
                _wbAutoAdjustControl.DeviceRGBChanged += WBAutoAdjust_DeviceRGBChanged;
                _wbAutoAdjustControl.WBAdjustmentProcessComplete += WBAutoAdjust_ProcessComplete;

                //Initial User ID List
                _userIdList = new List<string>();
                // IDs run from 1 to rows times columns as strings, so a 2 by 3 wall gives "1"
                // through "6"; the start command parses the selected one back to int.
                for (int i = 1; i <= MainViewInfo.H_Row * MainViewInfo.V_Colu; i++)
                {
                    _userIdList.Add(i.ToString());
                }
                //Default User ID
                _userCurrentId = _userIdList[0];
            }
            catch (Exception e)
            {
                UtilsHelper.LogWrite(e);
            }

            //Initial Colorimeter List
            _colorMeterList = new List<string>();
            // MeterConnect maps meter type 0, 1 and 2 to Meter_CA310, Meter_CA410 and
            // Meter_i1dColor, which are the same positions as these three entries.
            _colorMeterList.Add("CA310");
            _colorMeterList.Add("CA410");
            _colorMeterList.Add("CR250");

            Start_Command = new RelayCommand(Start_Measurement_Adjustment);
            _timer.Tick += timeUpdata;
            _timer.Interval = new TimeSpan(0, 0, 1);
            // The first tick comes one second after construction, so the initial status text set
            // below shows until then.
            _timer.Start();
            _connectStatus = "Not Connect";
            // The switch starts from the shared meter state, and MeterConnect is not called
            // because the field is set directly rather than through the property.
            _meterToggle = MainViewInfo.IsMeterOpen;

        }
        public RelayCommand Start_Command { get; set; }
        /// <summary>
        /// Start CCT Adjustment
        /// </summary>
        /// <param name="obj"></param>
        private void Start_Measurement_Adjustment(object obj)
        {


            // The same command both starts and stops: while the engine reports AutoAdjusting,
            // pressing it again aborts the worker instead.
            if (!_wbAutoAdjustControl.AutoAdjusting)
            {
                // Without a connected wall or an open meter, the command does nothing and sets no
                // status message.
                if (!MainViewInfo.IsConnect)
                {
                    return;
                }
                if (!MainViewInfo.IsMeterOpen)
                {
                    return;
                }


                // Both error fields are strings from the view; Double.Parse throws on empty or
                // non-numeric text, which ends the command before any thread starts.
                double xy_error = Double.Parse(XY_Error);
                double lv_error = Double.Parse(Lv_Error);

                var lvmode = LvMode.Percentage;
                List<int> adjustIdList = new List<int>();
                // A T_Lum of 1 selects a specific luminance target; any other value keeps the
                // percentage mode.
                if (MainViewInfo.ColorModel.T_Lum == 1)
                {
                    lvmode = LvMode.Specific;
                }
                WbAdjustConfig adjustConfig = new WbAdjustConfig(MainViewInfo.ColorModel.T_Temp, X, Y, Lv, xy_error, lv_error, lvmode,
                    LvMode.Specific);


                // Single-panel mode adjusts only ID 1. Otherwise the user switch picks just the
                // selected ID, or every ID from 1 to rows times columns, for example 1 to 6 on a 2
                // by 3 wall.
                if (MainViewInfo.ColorModel.M_ModelType == (int)EnumTypeData.MeasureMode.Single)//Select the main panel,only one panel
                {
                    adjustIdList.Add(1);

                }
                else
                {
                    if (UserIdSwitch)
                    {
                        adjustIdList.Add(int.Parse(UserCurrentId));
                    }
                    else
                    {
                        for (int i = 1; i <= MainViewInfo.H_Row * MainViewInfo.V_Colu; i++)
                        {
                            adjustIdList.Add(i);
                        }

                    }
                }

                adjustConfig.AdjustIdList = adjustIdList;
                adjustConfig.Options = WBAutoAdjustmentOptions.None;
                // The adjustment runs on a background thread so that it does not block the UI, and
                // IsBackground lets the process exit while it is still running.
                _worker = new Thread(StartAutoCalibrate);
                _worker.Name = "_autoAdjustThread";
                _worker.IsBackground = true;
                _worker.Start(adjustConfig);
            }
            else
            {
                // Abort only reaches the thread started by the last start press; if the engine is
                // adjusting but that thread is no longer alive, nothing happens.
                if (_worker != null && _worker.IsAlive)
                {
                    _worker.Abort();
                }
            }
        }


        private void StartAutoCalibrate(object obj)
        {
            // Exceptions are caught and logged here because an unhandled exception on a worker
            // thread would end the process.
            try
            {
                // obj is the WbAdjustConfig that the start command passed to Thread.Start.
                WbAdjustConfig config = obj as WbAdjustConfig;
                var manager = WBAdjustControlManager.GetInstance();
                _wbAutoAdjustControl.BeginAdjust(manager, config);
            }
            catch (Exception e)
            {
                UtilsHelper.LogWrite(e);
            }
        }

        /// <summary>
        /// Keep the gains the engine sets on the panel
        /// </summary>
        private void WBAutoAdjust_DeviceRGBChanged(int colorMode, int r, int g, int b)
        {
            // The gains are stored so that ProcessComplete can report the values last sent to the
            // panel.
            _rGain = r;
            _gGain = g;
            _bGain = b;
            // The progress status includes the manager's CommandId.
            AdjustStatus = "第" + WBAdjustControlManager.GetInstance().CommandId + "颗 ... 正在调试中...";
        }

        /// <summary>
        /// Show the adjusted panel's row in the result grid: its final gains and the last reading
        /// </summary>
        private void WBAutoAdjust_ProcessComplete()
        {
            // The row is built here, before queuing, so the gains and reading copied into it stay
            // fixed even if the engine reports new gains before the dispatcher runs the update.
            ColorMeasureData data = _wbAutoAdjustControl.LastMeasureData;
            var view = new MeasureResultData { ID = WBAdjustControlManager.GetInstance().CommandId, R_Gain = _rGain, G_Gain = _gGain, B_Gain = _bGain, Sx = data.sx, Sy = data.sy, Lv = data.Lv };
            // BeginInvoke queues the grid and status update on the application dispatcher, so
            // DataTemps, an ObservableCollection bound to the view, is changed on the UI thread.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(delegate
            {
                UpdataMeasureData(view);
                AdjustStatus = "调试成功 ...";
            }));
        }

        /// <summary>
        /// Colorimeter Connect Status Update
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void timeUpdata(object sender, EventArgs e)
        {
            //Colorimeter Connect Status
            string connectStatus;
            if (MainViewInfo.IsMeterOpen)
            {
                connectStatus = LocalMultiLang.GetLocalLang("Status_Connect");
                // A SoftLanguage of 1 replaces the localized text with fixed strings, so those two
                // texts do not come from LocalMultiLang.
                if (MainViewInfo.SoftLanguage == 1)
                {
                    connectStatus = "Conectado";
                }
            }
            else
            {
                connectStatus = LocalMultiLang.GetLocalLang("Status_NotConnect");
                if (MainViewInfo.SoftLanguage == 1)
                {
                    connectStatus = "No Conectado";
                }
            }
            ConnectStatus = connectStatus;
            //Colorimeter Data Display
            string targetLabel = LocalMultiLang.GetLocalLang("Cal_Display_Mode");
            // This shows the stored target of the selected temperature, not a live reading. T_Temp
            // picks the table row, and x and y are stored times 10000, so 3127 displays as 0.3127,
            // while Lv is shown unscaled.
            int tempIndex = MainViewInfo.ColorModel.T_Temp;

            float x = MainViewInfo.T_ColorTempStd[tempIndex, 0] / 10000f;
            string x0 = string.Format("{0}", x);
            float y = MainViewInfo.T_ColorTempStd[tempIndex, 1] / 10000f;
            string y0 = string.Format("{0}", y);

            int lv = MainViewInfo.T_ColorTempStd[tempIndex, 2];
            string lv0 = lv.ToString();


            DataStatus = targetLabel + x0 + ", " + y0 + LocalMultiLang.GetLocalLang("Cal_Display_Lv") + lv0 + LocalMultiLang.GetLocalLang("Cal_Floating_Lv");
        }

        /// <summary>
        /// ComBox Options
        /// </summary>
        public List<string> ColorMeterList
        {
            get { return _colorMeterList; }
            set { Set(ref _colorMeterList, value); }
        }


        public List<string> ModelType
        {
            get { return _modelType; }
            set { Set(ref _modelType, value); }
        }

        /// <summary>
        /// Colorimeter Enable
        /// </summary>
        /// <param name="meterType"></param>
        /// <returns></returns>
        private bool MeterConnect(int meterType)
        {
            // MeterConnect acts as a toggle: a closed meter is created from meterType and
            // connected, and an open one is closed. It returns true only when the state actually
            // changed.
            if (!MainViewInfo.IsMeterOpen)
            {
                switch (meterType)
                {
                    // A meterType outside 0 to 2 creates nothing, so the ColorMeter instance
                    // already held is the one that gets connected.
                    case 0:
                        MainViewInfo.ColorMeter = new Meter_CA310();
                        break;
                    case 1:
                        MainViewInfo.ColorMeter = new Meter_CA410();
                        break;
                    case 2:
                        MainViewInfo.ColorMeter = new Meter_i1dColor();
                        break;
                }

                if (MainViewInfo.ColorMeter.StartConnect_Meter())//连接测试仪
                {
                    // IsMeterOpen is shared, so the start command and the next timer tick see the
                    // new state.
                    MainViewInfo.IsMeterOpen = true;
                    return true;
                }
                return false;
            }
            else
            {
                if (MainViewInfo.IsMeterOpen && MainViewInfo.ColorMeter.CloseConnect_Meter())
                {
                    MainViewInfo.IsMeterOpen = false;
                    return true;
                }
            }
            return false;
        }
        public bool MeterToggleSwitch
        {
            get { return _meterToggle; }

            set
            {
                // Only a real change reaches MeterConnect; when MeterConnect fails, in either
                // direction, the switch is forced back to false.
                if (Set(ref _meterToggle, value))
                {
                    int meterType = MainViewInfo.ColorModel.M_MeterType;
                    if (!MeterConnect(meterType))
                    {
                        Set(ref _meterToggle, false);
                    }
                }
            }
        }

        
        public bool UserIdSwitch
        {
            get { return _userIdSwitch; }
            set { Set(ref _userIdSwitch, value); }
        }

        public string ConnectStatus
        {
            get { return _connectStatus; }
            set { Set(ref _connectStatus, value); }
        }

        public string DataStatus
        {
            get { return _dataStatus; }
            set { Set(ref _dataStatus, value); }
        }

        public string AdjustStatus
        {
            get { return _adjustStatus; }
            set { Set(ref _adjustStatus, value); }
        }

        public ObservableCollection<MeasureResultData> DataTemps
        {
            get { return _dataTemp; }
            set { Set(ref _dataTemp, value); }
        }

        public List<string> UserIdList
        {
            get { return _userIdList; }
            set { Set(ref _userIdList, value); }
        }

        public string UserCurrentId
        {
            get { return _userCurrentId; }
            set { Set(ref _userCurrentId, value); }
        }

        public string XY_Error
        {
            get { return _xyError; }
            set { Set(ref _xyError, value); }
        }

        public string Lv_Error
        {
            get { return _lvError; }
            set { Set(ref _lvError, value); }
        }

        public float X
        {
            get { return _currentModelX; }
            set { Set(ref _currentModelX, value); }
        }

        public float Y
        {
            get { return _currentModelY; }
            set { Set(ref _currentModelY, value); }
        }

        public int Lv
        {
            get { return _currentModelLv; }
            set { Set(ref _currentModelLv, value); }
        }

        /// <summary>
        /// Update the Colorimeter Data Display
        /// </summary>
        /// <param name="resultData"></param>
        public void UpdataMeasureData(MeasureResultData resultData)
        {
            // Rows are matched by ID. An existing row is updated field by field and the method
            // returns, so a panel adjusted twice keeps one row; an unknown ID is appended.
            if (DataTemps != null && DataTemps.Count > 0)
            {
                foreach (MeasureResultData item in DataTemps)
                {
                    if (item.ID == resultData.ID)
                    {
                        item.R_Gain = resultData.R_Gain;
                        item.G_Gain = resultData.G_Gain;
                        item.B_Gain = resultData.B_Gain;
                        item.Sx = resultData.Sx;
                        item.Sy = resultData.Sy;
                        item.Lv = resultData.Lv;
                        return;
                    }
                }

                DataTemps.Add(resultData);
            }
            else
            {
                // A null or empty grid is replaced through the DataTemps setter, so the view is
                // told about the new collection before the row is added.
                DataTemps = new ObservableCollection<MeasureResultData>();
                DataTemps.Add(resultData);
            }
        }

        /// <summary>
        /// Save the measured results of the grid (DataTemps) to ColorCal_Data.xml
        /// </summary>
        public void SaveMeasureData()
        {
            // SerializeModel.PathFile is shared, so it is set right before each XMLSerialize;
            // GetXmlData and XmlSave point it at ColorCal_Std.xml instead.
            SerializeModel.PathFile = Environment.GetFolderPath(SpecialFolder.ApplicationData) + @"\ColorCal_Data.xml";
            SerializeModel.XMLSerialize(DataTemps);
        }

        /// <summary>
        /// Save Target Color Temperature 
        /// </summary>
        /// <param name="Index">Target Color Temperature index</param>
        public void SaveTargetColorData(int Index = 0)
        {
            // Coordinates are stored times 10000 and truncated, so an X of 0.25 becomes 2500. The
            // xy error uses the same scale, while Lv and the Lv error stay whole numbers.
            // int.Parse throws on text such as 1.5 after the earlier entries are already written.
            // Without an argument, row 0 is written.
            MainViewInfo.T_ColorTempStd[Index, 0] = (int)(X * 10000);
            MainViewInfo.T_ColorTempStd[Index, 1] = (int)(Y * 10000);
            MainViewInfo.T_ColorTempStd[Index, 2] = Lv;
            MainViewInfo.T_ColorErrorxy[Index] = (int)((float.Parse(XY_Error)) * 10000);
            MainViewInfo.T_ColorErrorlv[Index] = int.Parse(Lv_Error);
            //save
            XmlSave();
        }

        /// <summary>
        /// Show the targets of the chosen colour temperature (row T_Temp)
        /// </summary>
        public void LoadTargetColorData()
        {
            // This reverses SaveTargetColorData's scaling for row T_Temp: a stored 2500 gives an X
            // of 0.25, and a stored xy error of 50 shows as "0.005".
            Lv = MainViewInfo.T_ColorTempStd[MainViewInfo.ColorModel.T_Temp, 2];
            X = (float)MainViewInfo.T_ColorTempStd[MainViewInfo.ColorModel.T_Temp, 0] / 10000;
            Y = (float)MainViewInfo.T_ColorTempStd[MainViewInfo.ColorModel.T_Temp, 1] / 10000;
            XY_Error = string.Format("{0}", (float)MainViewInfo.T_ColorErrorxy[MainViewInfo.ColorModel.T_Temp] / 10000);
            Lv_Error = MainViewInfo.T_ColorErrorlv[MainViewInfo.ColorModel.T_Temp].ToString();
        }

        /// <summary>
        /// Read ColorCal_Std.xml
        /// </summary>
        private void GetXmlData()
        {
            // If the file is missing, the MainViewInfo tables keep their current values.
            if (File.Exists(_path))
            {
                SerializeModel.PathFile = _path;
                try
                {
                    List<ColorAdjustModel> dataList = SerializeModel.DeXMLSerialize<List<ColorAdjustModel>>();
                    if (dataList != null)
                    {
                        // Exactly four rows are read by position, one per colour temperature. A
                        // shorter list or a non-numeric error string throws, and the catch only
                        // writes a message, so the rows before the failure are already replaced.
                        for (int i = 0; i < 4; i++)
                        {
                            MainViewInfo.T_ColorTempStd[i, 0] = dataList[i].C_ColorTemp_x;
                            MainViewInfo.T_ColorTempStd[i, 1] = dataList[i].C_ColorTemp_y;
                            MainViewInfo.T_ColorTempStd[i, 2] = dataList[i].C_ColorTemp_lv;
                            MainViewInfo.T_ColorErrorxy[i] = Int32.Parse(dataList[i].C_ColorError_xy);
                            MainViewInfo.T_ColorErrorlv[i] = Int32.Parse(dataList[i].C_ColorError_lv);
                            MainViewInfo.T_ColorError[i] = dataList[i].C_ColorError;
                        }
                    }
                }
                catch
                {
                    Console.WriteLine(LocalMultiLang.GetLocalLang("Cal_File_Error"));
                }
            }
        }

        private void XmlSave()
        {
            try
            {
                // All four rows are rebuilt from the tables and written together, so one save
                // rewrites every stored target; IDs 0 to 3 follow the order in which GetXmlData
                // reads them back.
                SerializeModel.PathFile = _path;
                List<ColorAdjustModel> colorAdjustListList = new List<ColorAdjustModel>();
                for (int i = 0; i < 4; i++)
                {
                    ColorAdjustModel cm = new ColorAdjustModel();
                    cm.ID = i;
                    cm.C_ColorTemp_x = MainViewInfo.T_ColorTempStd[i, 0];
                    cm.C_ColorTemp_y = MainViewInfo.T_ColorTempStd[i, 1];
                    cm.C_ColorTemp_lv = MainViewInfo.T_ColorTempStd[i, 2];
                    cm.C_ColorError_xy = MainViewInfo.T_ColorErrorxy[i].ToString();
                    cm.C_ColorError_lv = MainViewInfo.T_ColorErrorlv[i].ToString();
                    cm.C_ColorError = MainViewInfo.T_ColorError[i];
                    colorAdjustListList.Add(cm);
                }

                if (colorAdjustListList != null)
                {
                    SerializeModel.XMLSerialize(colorAdjustListList);
                }
            }
            catch
            {
                Console.WriteLine(LocalMultiLang.GetLocalLang("Cal_File_Error"));
            }
        }
    }
}
