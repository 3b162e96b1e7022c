/*
 * Main window of a video-wall control tool. At startup it creates a settings folder under the
 * user's AppData, loads MainSetFile.xml into the static MainViewInfo state, opens the COM or LAN
 * configuration, builds the view grid and comm panel, and applies the language dictionary. Tiles
 * open one settings window at a time: pages 2, 4, 5 and 6 subscribe to ReceiveData, and
 * OnComLanDataReceived routes each incoming frame by MainViewInfo.CrrutenPage to that event, the
 * view grid, or board-type detection. A one-second timer refreshes the status bar, and a window
 * hook turns the link off when its serial port is removed. On close, the state is written back to
 * the XML and the process ends.
 */
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using Wpf_VideoWall.Helper;
using Wpf_VideoWall.Model;
using Wpf_VideoWall.SubPage;
using Wpf_VideoWall.SubPage.ColorTemp;
using Wpf_VideoWall.SubViews;
using Wpf_VideoWall.ViewModel;

namespace Wpf_VideoWall
{
    public partial class MainWindow : MetroWindow
    {
        /// <summary>
        /// The Main View Grid.
        /// </summary>
        private ViewGridControl mainViewGrid;//主视图画面

        /// <summary>
        /// Main view online and setup window.
        /// </summary>
        private CommControl mainViewComm;//主视图 上线和设置窗口

        /// <summary>
        /// Main view menu window.
        /// </summary>
        private MetroWindow menuWindow;//主视图方法

        #region 拔出设备识别
        /// <summary>
        /// The detection Timer.
        /// </summary>
        private DispatcherTimer showDevicesTimer;

        #endregion 拔出设备识别
        /// <summary>
        /// Machine directory.
        /// </summary>
        private string settingsFolder;//机型目录

        /// <summary>
        /// Win32 device-change message and two of its wParam event codes, compared against the raw
        /// messages that reach WndProc through the window hook.
        /// </summary>
        public const int WM_DEVICECHANGE = 0x0219; // 设备改变事件
        public const int DBT_DEVICEARRIVAL = 0x8000; // 设备插入
        public const int DBT_DEVICEREMOVECOMPLETE = 0x8004; // 设备拔出
        public MainWindow()
        {
            // The timer is created here, but its Tick is attached and started only at the end of
            // the constructor, so the first status refresh comes one second after all setup is
            // done.
            showDevicesTimer = new DispatcherTimer();//拔出设备识别
            // Must be set before InitViewMain, which creates this folder and reads MainSetFile.xml
            // from it. On Windows this resolves to the roaming AppData folder plus "\VideoWall".
            settingsFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\VideoWall";
            // InitializeComponent has to run first because InitViewMain uses the XAML controls
            // gridView, comm, debugview and the menu_* items.
            InitializeComponent();
            InitViewMain();
            //USB
            ComLanViewModel.GetComLan().DataReceived += new Dwl_Comment_ToolCore2._0.NetEvent.TCPDataReceivedHandler(OnComLanDataReceived);
            // mainWindow is the Owner of every settings window and the parent of message dialogs.
            // metoWindow is pointed back here whenever a settings window closes.
            MainViewInfo.mainWindow = this;
            MainViewInfo.metoWindow = this;

            // A DispatcherTimer ticks on the thread that created it, which here is the UI thread,
            // so CheckPortEvent runs once a second on that thread.
            showDevicesTimer.Tick += new EventHandler(CheckPortEvent);
            showDevicesTimer.Interval = new TimeSpan(0, 0, 1);
            showDevicesTimer.Start();
        }
        /// <summary>
        /// Create The Main View.
        /// </summary>
        private void InitViewMain()
        {
            //1.创建机型目录
            if (!Directory.Exists(settingsFolder))
            {
                // Creating the folder before MainSetXML lets SaveMainInfoXML write to the same
                // path later, even on a first run where no file exists yet.
                Directory.CreateDirectory(settingsFolder);
            }
            // Fills MainViewInfo from the XML. This must come before Is9V7Setup and
            // SetViewLanguage, which read BoardType and SoftLanguage from it.
            MainSetXML();//2.读取机型
            mainViewGrid = new ViewGridControl();
            gridView.Content = mainViewGrid;
            mainViewComm = new CommControl();
            // The comm panel gets the grid reference before it is placed in the layout, so it can
            // drive the grid from its first use.
            mainViewComm.InitViewGrid(mainViewGrid);
            comm.Children.Add(mainViewComm);
            // Recomputes Rs232Type from BoardType, overriding the Rs232Type value that was just
            // loaded from the XML.
            Is9V7Setup();
            // May replace SoftLanguage on the first run, so it must precede SetViewLanguage, which
            // applies whatever value is left.
            ChangViewLanguage();//读取翻译
            SetViewLanguage();
        }
        /// <summary>
        /// Read The ComLan.
        /// </summary>
        private void ReadComLanXML()
        {
            // IsComLan true selects the serial path, using the loaded ComConfig. The stop-bit
            // value is passed as index plus one, so index 0 is sent as 1 and index 1 as 2.
            if (MainViewInfo.IsComLan)
            {
                ComLanViewModel.GetComLan().InitCOMConfig(MainViewInfo.ComConfig.ComName, MainViewInfo.ComConfig.BaudRate, MainViewInfo.ComConfig.ParityIndex, MainViewInfo.ComConfig.DataBit, MainViewInfo.ComConfig.StopBitIndex + 1);
            }
            else
            {
                // LAN mode loads its client list instead. SetSaveClientXml in SaveMainInfoXML
                // writes that list back.
                ComLanViewModel.GetComLan().SetReadClientXml();
            }
            // The debug view is attached in both modes. Because this runs inside MainSetXML's try,
            // an exception in either branch above skips this call without any message.
            ComLanViewModel.GetComLan().Init_Debug(debugview);
        }
        /// <summary>
        /// Others Page Shew.
        /// </summary>
        /// <returns></returns>
        private MetroWindow SettingWindow()
        {
            // Closing an existing window fires its Closed handler first, which resets CrrutenPage
            // and clears ReceiveData before the new window is built.
            if (menuWindow != null)
            {
                menuWindow.Close();
            }
            // Owner plus CenterOwner keeps the window in front of the main window and centred on
            // it. The 500 by 400 size is the default that the tile cases may override.
            menuWindow = new MetroWindow
            {
                Owner = MainViewInfo.mainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Title = "设置",//设置屏
                ShowMaxRestoreButton = false,
                ShowMinButton = false,
                Width = 500,
                Height = 400
            };
            menuWindow.BorderThickness = new Thickness(0);
            menuWindow.BorderBrush = null;
            menuWindow.GlowBrush = Brushes.Black;
            menuWindow.ResizeMode = ResizeMode.NoResize;
            menuWindow.Closed += delegate (object sender, EventArgs e)
            {
                // Closing any settings window sets CrrutenPage back to 0 and drops the page's
                // ReceiveData handler. After that, incoming frames go to the board-type check
                // instead of the page that was just closed, and later dialogs to the main window.
                menuWindow = null;
                MainViewInfo.CrrutenPage = 0;
                ReceiveData = null;
                MainViewInfo.metoWindow = MainViewInfo.mainWindow;
                this.Focus();
            };
            return menuWindow;
        }

        /// <summary>
        /// 9V7 Is Older 3562 Sertrups.
        /// </summary>
        private void Is9V7Setup()
        {
            // Board types 0 to 4 select the old RS-232 variant, and 5 or more select the new one.
            // For example, BoardType 3 gives GARREREL_Old and BoardType 6 gives GARREREL_New.
            if (MainViewInfo.BoardType < 5)
            {
                MainViewInfo.Rs232Type = MainInfoModel.Rs232Type.GARREREL_Old;
            }
            else
            {
                MainViewInfo.Rs232Type = MainInfoModel.Rs232Type.GARREREL_New;
            }
        }
        #region 菜单部分

        /// <summary>
        /// Set Page UI.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Tile_Click(object sender, RoutedEventArgs e)
        {
            // Only one settings window can exist at a time. While one is open, tile clicks are
            // ignored, because the Closed handler is what sets menuWindow back to null.
            if (menuWindow != null)
            {
                return;
            }
            var tile = sender as Tile;
            // Every tile must be a Tile whose Tag is an integer string. Any other Tag makes
            // int.Parse throw.
            int getTag = int.Parse(tile.Tag.ToString());
            string getWinTitle = tile.Title;
            // Only tags 1 to 6 become the current page. About, Other, Matrix and Admin leave
            // CrrutenPage as it was. OnComLanDataReceived uses CrrutenPage to decide where incoming bytes
            // go.
            if (getTag < 7)
            {
                MainViewInfo.CrrutenPage = getTag;
            }
            // The window is created before the switch, so cases that do not show it must close it,
            // as case 1 does when connected and the default case does.
            var m = SettingWindow();
            m.Title = getWinTitle;
            m.BorderThickness = new Thickness(0);
            m.BorderBrush = null;
            m.GlowBrush = Brushes.Black;
            m.WindowStyle = WindowStyle.None;
            switch (getTag)
            {
                case 1:
                    {
                        #region CommSet
                        // Serial and LAN settings may not change while the link is open. Closing m
                        // first runs the Closed handler, which undoes the CrrutenPage 1 set above.
                        if (MainViewInfo.IsConnect)
                        {
                            m.Close();
                            string Head = "您需要先断开联机，再进行此操作!";
                            string Msg = "您正处于联机状态，在没有断开前，无法进行此设置操作，如需继续操作，请先断开联机。";
                            // SoftLanguage 0, and any value not tested here, keeps the initial
                            // simplified-Chinese text.
                            if (MainViewInfo.SoftLanguage == 1)
                            {
                                Head = "You need to disconnect the connection before proceeding with this operation!";
                                Msg = "You are currently connected, and until you disconnect, you cannot perform this setting operation. If you need to continue, please disconnect first";
                            }
                            else if (MainViewInfo.SoftLanguage == 2)
                            {
                                Head = "您需要先断开联机，再进行此操作!";
                                Msg = "您正处于联机状态，在没有断开前，无法进行此设置操作，如需继续操作，请先断开联机。";
                            }
                            else if (MainViewInfo.SoftLanguage == 3)
                            {
                                Head = "Вам нужно сначала отключиться, прежде чем выполнять эту операцию!";
                                Msg = "Вы сейчас соединены, и до тех пор, пока вы не отключитесь, вы не можете выполнить эту настройку. Если вам нужно продолжить, пожалуйста, сначала отключитесь";
                            }
                            // The auxiliary button text and the font size are the same for every
                            // language. Only Head and Msg vary.
                            var mySettings = new MetroDialogSettings()
                            {
                                FirstAuxiliaryButtonText = "关闭窗口",
                                ColorScheme = MetroDialogColorScheme.Theme,
                                DialogButtonFontSize = 20
                            };
                            // The dialog task is not awaited, so the method returns at once while
                            // the dialog stays open on the main window.
                            DialogManager.ShowMessageAsync(MainViewInfo.mainWindow, Head, Msg, MessageDialogStyle.Affirmative, mySettings);
                            return;
                        }
                        m.Width = 600;
                        m.Height = 500;
                        // Each page receives its host window m, so the page can close or adjust
                        // it.
                        m.Content = new Commset(m);
                        m.Show();
                        break;
                        #endregion
                    }
                case 2:
                    {
                        #region Setting VideoSet
                        var vset = new Videoset(m);
                        m.Content = vset;
                        // The page handler is added on top of whatever ReceiveData holds. Because
                        // the Closed handler nulls the event, the open page is normally its only
                        // subscriber.
                        ReceiveData += new ReceiveDataHandler(vset.DataReceived);
                        m.Show();
                        break;
                        #endregion
                    }
                case 3:
                    // CrrutenPage 3 is not one of the routed pages in OnComLanDataReceived, so
                    // frames that arrive while RemoteSet is open fall through to the board-type
                    // check.
                    m.Width = 280;
                    m.Height = 600;
                    m.Content = new RemoteSet(m);
                    m.Show();
                    break;
                case 4:
                    {
                        #region Setting ColorSet
                        m.Width = 500;
                        m.Height = 480;
                        var colorSet = new ColorSet(m);
                        m.Content = colorSet;
                        m.ResizeMode = ResizeMode.NoResize;
                        ReceiveData += new ReceiveDataHandler(colorSet.DataReceived);
                        // ShowDialog makes the color page modal. Tile_Click does not return until
                        // the window closes, and by then the Closed handler has already cleared
                        // ReceiveData.
                        m.ShowDialog();
                        break;
                        #endregion
                    }
                case 5:
                    {
                        #region Setting InquireSet
                        var _inquireSet = new InquireSet(m);
                        m.Content = _inquireSet;
                        // The inquiry page is modeless like the video page, so the main window
                        // stays usable while it receives frames.
                        ReceiveData += new ReceiveDataHandler(_inquireSet.DataReceived);
                        m.Show();
                        break;
                        #endregion
                    }
                case 6:
                    {
                        #region Setting Color Temperature 
                        m.Width = 800;
                        m.Height = 450;

                        // Frames reach the calibration page only while CrrutenPage is 6, which was
                        // set above before the window was created.
                        ColorCalibrationPage clbPage = new ColorCalibrationPage(m);
                        m.Content = clbPage;

                        ReceiveData += new ReceiveDataHandler(clbPage.DataReceived);
                        // Also modal, like case 4.
                        m.ShowDialog();
                        break;
                        #endregion
                    }
                case 7:
                    {
                        // Tag 7 does not enter the `getTag < 7` branch, so CrrutenPage keeps the
                        // value it had before this window opened.
                        m.Content = new About(m);
                        m.Show();
                        break;
                    }
                case 9:
                    {
                        m.Width = 600;
                        // Only the width is changed here. The height stays at the 400 set in
                        // SettingWindow.
                        m.Content = new MatrixSet(m);
                        m.Show();
                        break;
                    }
                case 10:
                    {
                        #region Setting AdminPage
                        // The title comes from the toolAdmin status text rather than the tile's
                        // title, and replaces the tile title set above.
                        m.Title = toolAdmin.Text;
                        m.BorderThickness = new Thickness(0);
                        m.BorderBrush = null;
                        m.GlowBrush = Brushes.Black;
                        m.Content = new AdminPage(m);
                        m.Show();
                        break;
                        #endregion
                    }
                default:
                    // The Other tile (Tag 8) has no page: the window made above is closed again,
                    // so the next tile can open.
                    m.Close();
                    break;
            }
        }

        /// <summary>
        /// Show Lanmenu .
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Lang_Click(object sender, RoutedEventArgs e)
        {
            // Shows the language context menu anchored under the Lang button.
            Lanmenu.PlacementTarget = Lang;
            Lanmenu.IsOpen = true;
        }

        public void MainChangGridHV(int rowCount, int colCount)
        {
            // The null check covers calls made before InitViewMain has built the grid.
            if (mainViewGrid != null) { mainViewGrid.SetVideoGridHV(rowCount, colCount); }
        }

        /// <summary>
        /// Rs232Type is recomputed right away on the calling thread. Only the comm panel change is
        /// queued to the UI thread.
        /// </summary>
        public void MainChangBoradType()
        {
            //9V7机型窗口规画==Is The Older 3562
            Is9V7Setup();
            // Board detection calls this from the receive thread, so the controls are changed on
            // the UI thread.
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(delegate () { mainViewComm.ChangeVisible(false); }));
        }

        public void MainChangScreenSelect()
        {
            // Queued with BeginInvoke, so this returns before the comm panel has updated its
            // screen selection.
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(delegate () { mainViewComm.ChangScreenSelect(); }));
        }

        /// <summary>
        /// true connects and false disconnects. Both are guarded by IsConnect, so a repeated call
        /// in the same direction does nothing.
        /// </summary>
        public void MainSetConnect(bool swich)
        {
            if (swich)//链接
            {
                #region swich==true
                if (MainViewInfo.IsConnect)
                {
                    return;
                }
                bool isOK = ComLanViewModel.GetComLan().SetComLan_Connect();                    //去链接
                // IsConnect takes the result of the connect attempt, so a failed attempt leaves it
                // false before the error dialog is shown.
                MainViewInfo.IsConnect = isOK;
                if (!isOK)
                {
                    var mySettings = new MetroDialogSettings()
                    {
                        FirstAuxiliaryButtonText = "关闭窗口",
                        ColorScheme = MetroDialogColorScheme.Theme,
                        DialogTitleFontSize = 3
                    };
                    string MSG = "请查看线材连接是否正确!";
                    // Only the message text follows SoftLanguage. The dialog title passed below is
                    // the same fixed English string in every language.
                    if (MainViewInfo.SoftLanguage == 1)
                    {
                        MSG = "Please check if the wire connection is correct!";
                    }
                    else if (MainViewInfo.SoftLanguage == 2)
                    {
                        MSG = "請查看線材連接是否正確!";
                    }
                    else if (MainViewInfo.SoftLanguage == 3)
                    {
                        MSG = "Проверяем, правильно ли подключение провода!";
                    }
                    DialogManager.ShowMessageAsync(this, "You need to disconnect the connection before proceeding with this operation!", MSG, MessageDialogStyle.Affirmative, mySettings);
                    // Sets the view model's switch back to off, so the toggle shown in the UI
                    // matches the failed connection.
                    MainViewModel.GetViewModel().ComToggleSwitch = false;
                    return;
                }
                // Detection starts only after the link is open, so its replies arrive through
                // OnComLanDataReceived while CrrutenPage is 0.
                CheckMainBoradType.GetInstance().StartCheckType();
                #endregion
            }
            else//断开
            {
                #region swich==false
                if (!MainViewInfo.IsConnect)
                {
                    return;
                }
                // The link is closed first, then IsConnect and the detector's check_return are
                // cleared, so the next connect starts detection from a reset flag.
                ComLanViewModel.GetComLan().SetComLan_DisConnect();//断开联机
                MainViewInfo.IsConnect = false;
                CheckMainBoradType.GetInstance().check_return = false;
                #endregion
            }
        }

        public void MainSet_SpliceDisplay()
        {
            // Passes the splice-display request straight to the comm panel.
            mainViewComm.Set_SpliceSourceOP();
        }
        #endregion
        #region APP XML
        /// <summary>
        /// Read Machine XML.
        /// </summary>
        private void MainSetXML()
        {
            try
            {
                // SerializeModel reads from a static PathFile, so the path must be set immediately
                // before each read or write.
                SerializeModel.PathFile = settingsFolder + @"\MainSetFile.xml";
                MainSetModel mainset = SerializeModel.DeXMLSerialize<MainSetModel>();
                // A null result, as when no file exists, leaves every MainViewInfo value at its
                // in-memory default.
                if (mainset != null)
                {
                    MainViewInfo.H_Row = mainset.H_Row;
                    MainViewInfo.V_Colu = mainset.V_Colu;
                    MainViewInfo.IsComLan = mainset.IsComLan;
                    MainViewInfo.BoardType = mainset.BoardType;
                    MainViewInfo.Rs232Type = mainset.Rs232Type;
                    MainViewInfo.ComConfig = mainset.ComConfig;
                    MainViewInfo.TimerSetModel = mainset.TimeModel;
                    MainViewInfo.SoftLanguage = mainset.Language;
                    MainViewInfo.IsMatrix = mainset.IsMatrix;
                    // MatrixModel and ColorModel are replaced only when present, so a file without
                    // them keeps the existing defaults instead of nulls.
                    if (mainset.MatrixModel != null)
                    {
                        MainViewInfo.MatrixModel = mainset.MatrixModel;
                    }
                    if (mainset.ColorModel != null)
                    {
                        MainViewInfo.ColorModel = mainset.ColorModel;
                    }
                }
                // Runs whether or not a file was read. Any exception in the load or in
                // ReadComLanXML is swallowed, and startup continues with whatever state was
                // already set.
                ReadComLanXML();
            }
            catch { }
        }

        /// <summary>
        /// Auto Save Machine XML.
        /// </summary>
        private void SaveMainInfoXML()
        {
            try
            {
                // Uses the same file as MainSetXML, so every field read at startup is written back
                // here, including the language chosen from the menu.
                SerializeModel.PathFile = settingsFolder + @"\MainSetFile.xml";
                SerializeModel.XMLSerialize<MainSetModel>(
                        new MainSetModel
                        {
                            H_Row = MainViewInfo.H_Row,
                            V_Colu = MainViewInfo.V_Colu,
                            BoardType = MainViewInfo.BoardType,
                            IsComLan = MainViewInfo.IsComLan,
                            Rs232Type = MainViewInfo.Rs232Type,
                            ComConfig = MainViewInfo.ComConfig,
                            Language = MainViewInfo.SoftLanguage,
                            MatrixModel = MainViewInfo.MatrixModel,
                            ColorModel = MainViewInfo.ColorModel,
                            TimeModel = MainViewInfo.TimerSetModel,
                            IsMatrix = MainViewInfo.IsMatrix
                        }
                    );
                // The LAN client list is saved after the main file. If the main write throws, the
                // catch below skips this save as well.
                ComLanViewModel.GetComLan().SetSaveClientXml();
            }
            catch { }
        }
        #endregion APP XML

        #region Windows运行方式
        private void Window_Closed(object sender, EventArgs e)
        {
            // The screen layout is saved before the settings file. Environment.Exit(0) then ends
            // the process, including the link and the status timer.
            mainViewGrid.Set_SaveScreen(0);//保存分割信号
            SaveMainInfoXML();
            Environment.Exit(0);//直接杀掉App
        }
        #endregion

        //<!--跨线程委托-->
        public delegate void ReceiveDataHandler(byte[] data);
        /// <summary>
        /// Subscribers are the open settings page, added in Tile_Click and cleared when that window
        /// closes. It is raised from OnComLanDataReceived on whatever thread delivered the frame.
        /// </summary>
        public event ReceiveDataHandler ReceiveData;

        /// <summary>
        /// The Translation Move.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // 获取本窗口的句柄
            HwndSource hWndSource = PresentationSource.FromVisual(this) as HwndSource;
            // 添加处理程序
            if (hWndSource != null) hWndSource.AddHook(WndProc);
        }

        /// <summary>
        /// Device change message: switch off when the serial port is removed.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_DEVICECHANGE)
            {
                // Other device-change events are ignored. Only a completed removal triggers the
                // port check.
                if (wParam.ToInt32() == DBT_DEVICEREMOVECOMPLETE)
                {
                    // If the configured port, for example "COM3", no longer appears in the
                    // system's port list while connected, the switch is turned off. Removing some
                    // other device while COM3 is still listed does nothing.
                    if (!SerialPort.GetPortNames().Contains(MainViewInfo.ComConfig.ComName) && MainViewInfo.IsConnect)
                    {
                        MainViewModel.GetViewModel().ComToggleSwitch = false;
                    }
                }
            }
            // handled is left false, so WPF still processes the message normally.
            return IntPtr.Zero;
        }

        /// <summary>
        /// The Data Receive.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnComLanDataReceived(object sender, byte[] data)//从COM/Lan 收到消息
        {

            if (MainViewInfo.CrrutenPage == 2 ||
                MainViewInfo.CrrutenPage == 4 ||
                MainViewInfo.CrrutenPage == 5 ||
                MainViewInfo.CrrutenPage == 6)//#2 Video ;#4 Color ;#5 Inquire ; #6 Color Temperature
            {
                // The page subscribes after CrrutenPage is set and is dropped on close, so a frame
                // may find no handler; it is then dropped.
                ReceiveData?.Invoke(data);
            }
            else if (MainViewInfo.CrrutenPage == 7 || MainViewInfo.CrrutenPage == 8)
            {
                // In states 7 and 8, frames go to the view grid instead of the ReceiveData event.
                mainViewGrid.DataReceived(data);
            }
            else
            {
                // Only frames longer than 6 bytes are checked: the board-type reply and the LAN
                // device-name reply (which comes after the board type is known). Every frame still
                // reaches the debug view below.
                if (data.Length > 6)
                {
                    CheckMainBoradType.GetInstance().DataReceived(data);
                }
            }
            #region Debug Print UI
            // Every frame reaches the debug view, whichever branch handled it above.
            debugview.ReceivePrint(data);
            #endregion
        }
        #region Debug Info Send
        /// <summary>
        /// The DataSend By Others.
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private bool DataSend(byte[] data)
        {
            // Returns false without touching the dispatcher if SendByCom reports failure.
            if (ComLanViewModel.GetComLan().SendByCom(data))
            {
                // The empty delegate is invoked synchronously at Normal priority, so the method
                // returns true only after the UI dispatcher has run it.
                Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(delegate () { }));
                return true;
            }
            return false;
        }
        #endregion

        #region 软件语言
        /// <summary>
        /// IsFirst 
        /// </summary>
        private void ChangViewLanguage()
        {
            // Runs only on the first start. The flag is cleared and saved before detection, so
            // later starts keep the language loaded from the XML.
            if (Properties.Settings.Default.IsFirstRun)
            {
                Properties.Settings.Default.IsFirstRun = false;
                Properties.Settings.Default.Save();
                string culture = Thread.CurrentThread.CurrentCulture.Name;
                if (culture == "zh-CN")
                {
                    if (MainViewInfo.SoftLanguage != 0) { MainViewInfo.SoftLanguage = 0; }
                }
                else if (culture == "en-US")
                {
                    if (MainViewInfo.SoftLanguage != 1) { MainViewInfo.SoftLanguage = 1; }
                }
                else if (culture == "zh-HK")
                {
                    if (MainViewInfo.SoftLanguage != 2) { MainViewInfo.SoftLanguage = 2; }
                }
                else if (culture == "ru-RU")
                {
                    if (MainViewInfo.SoftLanguage != 3) { MainViewInfo.SoftLanguage = 3; }
                }
                else
                {
                    // Any culture not matched above, such as "de-DE" or "zh-TW", falls back to 1,
                    // which is English.
                    if (MainViewInfo.SoftLanguage != 1) { MainViewInfo.SoftLanguage = 1; }
                }
            }
        }

        /// <summary>
        /// ViewLanguage Contorl UI.
        /// </summary>
        private void SetViewLanguage()
        {
            //获取所有合并字典
            List<ResourceDictionary> myResourceDictionary = new List<ResourceDictionary>();
            // Takes a snapshot of the merged dictionaries, so the search below works on a fixed
            // list while the live collection is changed.
            foreach (var rd in Application.Current.Resources.MergedDictionaries)
                myResourceDictionary.Add(rd);
            string requestedCulture;
            // Each branch picks one culture file and checks only the matching menu item. Values
            // other than 1, 2 and 3 fall to simplified Chinese.
            if (MainViewInfo.SoftLanguage == 1)
            {
                requestedCulture = @"/Asserts/Culture/StringResource.en-US.xaml";
                menu_en.IsChecked = true;
                menu_ch.IsChecked = false;
                menu_tc.IsChecked = false;
                menu_ru.IsChecked = false;

            }
            else if (MainViewInfo.SoftLanguage == 2)
            {
                requestedCulture = @"/Asserts/Culture/StringResource.zh-HK.xaml";
                menu_tc.IsChecked = true;
                menu_en.IsChecked = false;
                menu_ch.IsChecked = false;
                menu_ru.IsChecked = false;
            }
            else if (MainViewInfo.SoftLanguage == 3)
            {
                requestedCulture = @"/Asserts/Culture/StringResource.ru-RU.xaml";
                menu_tc.IsChecked = false;
                menu_en.IsChecked = false;
                menu_ch.IsChecked = false;
                menu_ru.IsChecked = true;
            }
            else
            {
                requestedCulture = @"/Asserts/Culture/StringResource.zh-CN.xaml";
                menu_ch.IsChecked = true;
                menu_en.IsChecked = false;
                menu_tc.IsChecked = false;
                menu_ru.IsChecked = false;
            }
            // Matches by exact Source path, so every merged dictionary must have a Source, and one
            // of them must be exactly the requested path.
            ResourceDictionary resourceDictionary = myResourceDictionary.FirstOrDefault(d => d.Source.OriginalString.Equals(requestedCulture));
            //从项目资源中清除语言资源
            Application.Current.Resources.MergedDictionaries.Remove(resourceDictionary);
            //重新把语言资源加回去
            Application.Current.Resources.MergedDictionaries.Add(resourceDictionary);
        }
        /// <summary>
        /// Select Your Language By Simplified Chinese.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void menu_ch_Click(object sender, RoutedEventArgs e)
        {
            // The choice takes effect at once but is written to the XML only when the window
            // closes, through SaveMainInfoXML.
            MainViewInfo.SoftLanguage = 0;
            SetViewLanguage();
        }
        /// <summary>
        /// Select Your Language By English.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void menu_en_Click(object sender, RoutedEventArgs e)
        {
            MainViewInfo.SoftLanguage = 1;
            SetViewLanguage();
        }
        /// <summary>
        /// Select Your Language By Traditional Chinese.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>        
        private void menu_tc_Click(object sender, RoutedEventArgs e)
        {
            MainViewInfo.SoftLanguage = 2;
            SetViewLanguage();
        }
        /// <summary>
        /// Select Your Language By Russian.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void menu_ru_Click(object sender, RoutedEventArgs e)
        {
            MainViewInfo.SoftLanguage = 3;
            SetViewLanguage();
        }
        #endregion 软件语言

        /// <summary>
        /// Use Or Not.
        /// </summary>
        /// <param name="admin"></param>
        public void LeftOtherChack(bool admin = false)
        {
            // The HeadColors tile is shown only for admin. The comm panel's other section and the
            // header picture are changed in both cases.
            if (admin)
            {
                HeadColors.Visibility = Visibility.Visible;//设置参数
            }
            mainViewComm.ChangeOther(false);//计划
            HeaderPic.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// The WProg ActiveControl Show.
        /// </summary>
        /// <param name="swich"></param>
        public void SetPorgVisble(bool swich)
        {
            // Invoke is synchronous at Background priority. It can be called from any thread, and
            // it waits until the UI thread has run the visibility change.
            this.Dispatcher.Invoke(DispatcherPriority.Background, new ThreadStart(delegate
            {
                if (swich)
                {
                    progs.Visibility = Visibility.Visible;
                }
                else
                {
                    progs.Visibility = Visibility.Hidden;
                }
            }));
        }
        #region 这里是拔出设备识别
        /// <summary>
        /// Check UI Ms
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckPortEvent(object sender, EventArgs e)
        {
            // The work is queued as a separate dispatcher operation. It reads the current
            // MainViewInfo values each second, so changes show within about a second.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(delegate ()
            {
                string Msg;
                // IsComLan selects the serial status text. Otherwise the LAN status and the
                // backplane count are shown.
                if (MainViewInfo.IsComLan)
                {
                    toolLanList.Visibility = Visibility.Hidden;
                    if (MainViewInfo.IsConnect)
                    {
                        // For example, COM3 at 115200 while connected gives "COM3已链接115200 | ",
                        // which is used for languages 0 to 2.
                        Msg = MainViewInfo.ComConfig.ComName + "已链接" + MainViewInfo.ComConfig.BaudRate.ToString() + " | ";
                    }
                    else
                    {
                        Msg = MainViewInfo.ComConfig.ComName + "未链接" + MainViewInfo.ComConfig.BaudRate.ToString() + " | ";
                    }
                    if (MainViewInfo.SoftLanguage == 0)
                    {
                        toolConnect.Text = "链接状态: " + Msg;
                    }
                    else if (MainViewInfo.SoftLanguage == 1)
                    {
                        toolConnect.Text = "Link status: " + Msg;
                    }
                    else if (MainViewInfo.SoftLanguage == 2)
                    {
                        toolConnect.Text = "鏈接狀態: " + Msg;
                    }
                    else if (MainViewInfo.SoftLanguage == 3)
                    {
                        // The Russian text rebuilds Msg with separators around the state word,
                        // replacing the Chinese Msg built above.
                        if (MainViewInfo.IsConnect)
                        {
                            Msg = MainViewInfo.ComConfig.ComName + " | подключился | " + MainViewInfo.ComConfig.BaudRate.ToString() + " | ";
                        }
                        else
                        {
                            Msg = MainViewInfo.ComConfig.ComName + " | не подключен | " + MainViewInfo.ComConfig.BaudRate.ToString() + " | ";
                        }

                        toolConnect.Text = "Соединение: " + Msg;
                    }
                    // While BoardType is 6, the comm panel is told ChangeVisible(false) on every
                    // tick.
                    if (MainViewInfo.BoardType == 6) { mainViewComm.ChangeVisible(false); }
                }
                else
                {
                    if (MainViewInfo.IsConnect)
                    {
                        Msg = "已链接";
                        toolLanList.Visibility = Visibility.Visible;
                        // The number of LAN client devices is read fresh on each tick.
                        int LanLength = ComLanViewModel.GetComLan().GetClientDevices().Count;
                        toolLanList.Text = "在线背板数:" + LanLength.ToString();
                        if (MainViewInfo.SoftLanguage == 3)
                        {
                            Msg = "подключился";
                            toolLanList.Text = "Колличество задних панелей:" + LanLength.ToString();
                        }
                        // With the link up but zero devices, the switch is turned off. Losing
                        // every backplane therefore disconnects within about a second.
                        if (LanLength <= 0)
                        {
                            MainViewModel.GetViewModel().ComToggleSwitch = false;
                        }
                    }
                    else
                    {
                        Msg = "未链接";
                        toolLanList.Visibility = Visibility.Hidden;
                        // When disconnected, the count text is reset to zero and hidden.
                        toolLanList.Text = "在线背板数:0";
                    }
                    if (MainViewInfo.SoftLanguage == 0)
                    {
                        toolConnect.Text = "以太网链接状态: " + Msg;
                    }
                    else if (MainViewInfo.SoftLanguage == 1)
                    {
                        toolConnect.Text = "Ethernet link status : " + Msg;
                    }
                    else if (MainViewInfo.SoftLanguage == 2)
                    {
                        toolConnect.Text = "以太網鏈接狀態: " + Msg;
                    }
                    else if (MainViewInfo.SoftLanguage == 3)
                    {
                        // For Russian, Msg is replaced only when disconnected, because the
                        // connected word was already set in the branch above.
                        if (!MainViewInfo.IsConnect)
                        {
                            Msg = "нет ссылки";
                        }
                        toolConnect.Text = "Состояние подключения Ethernet: " + Msg;

                    }

                    if (MainViewInfo.BoardType == 6) { mainViewComm.ChangeVisible(false); }
                }
                // Shows the admin state in the current language. SoftLanguage values outside 0 to
                // 3 leave the text as it was.
                if (MainViewInfo.IsAdmin)
                {
                    if (MainViewInfo.SoftLanguage == 0)
                    {
                        tooAdminInfo.Text = "管理员:ON";
                    }
                    else if (MainViewInfo.SoftLanguage == 1)
                    {
                        tooAdminInfo.Text = "Administrator:ON";
                    }
                    else if (MainViewInfo.SoftLanguage == 2)
                    {
                        tooAdminInfo.Text = "管理員:ON";
                    }
                    else if (MainViewInfo.SoftLanguage == 3)
                    {
                        tooAdminInfo.Text = "Администратор:ON";
                    }
                }
                else
                {
                    if (MainViewInfo.SoftLanguage == 0)
                    {
                        tooAdminInfo.Text = "管理员:OFF";
                    }
                    else if (MainViewInfo.SoftLanguage == 1)
                    {
                        tooAdminInfo.Text = "Administrator:OFF";
                    }
                    else if (MainViewInfo.SoftLanguage == 2)
                    {
                        tooAdminInfo.Text = "管理員:OFF";
                    }
                    else if (MainViewInfo.SoftLanguage == 3)
                    {
                        tooAdminInfo.Text = "Администратор:ВЫКЛ";
                    }
                }
                if (MainViewInfo.SoftLanguage == 0)
                {
                    // The BoardType value is used as a position in the array of BoardType values,
                    // not as an enum value. It must be between 0 and the number of members minus
                    // 1, or GetValue throws. Because this runs inside the one-second refresh, it
                    // would throw every second.
                    toolOther.Text = "机型: " + System.Enum.GetValues(typeof(MainInfoModel.BoardType)).GetValue(MainViewInfo.BoardType) + " | 画面水平: " + MainViewInfo.H_Row.ToString() + " | 画面垂直: " + MainViewInfo.V_Colu.ToString();

                }
                else if (MainViewInfo.SoftLanguage == 1)
                {
                    // Uses the same BoardType-as-index lookup as the simplified-Chinese line
                    // above, so the same range rule applies.
                    toolOther.Text = "Type: " + System.Enum.GetValues(typeof(MainInfoModel.BoardType)).GetValue(MainViewInfo.BoardType) + " | Horizontal: " + MainViewInfo.H_Row.ToString() + " | 画面垂直: " + MainViewInfo.V_Colu.ToString();

                }
                else if (MainViewInfo.SoftLanguage == 2)
                {
                    toolOther.Text = "機型: " + System.Enum.GetValues(typeof(MainInfoModel.BoardType)).GetValue(MainViewInfo.BoardType) + " | 畫面水平: " + MainViewInfo.H_Row.ToString() + " | 画面垂直: " + MainViewInfo.V_Colu.ToString();

                }
                else if (MainViewInfo.SoftLanguage == 3)
                {
                    toolOther.Text = "Тип: " + System.Enum.GetValues(typeof(MainInfoModel.BoardType)).GetValue(MainViewInfo.BoardType) + " | горизонтальный: " + MainViewInfo.H_Row.ToString() + " | 画面垂直: " + MainViewInfo.V_Colu.ToString();

                }
            }));
        }
        /// <summary>
        /// Debug Windows Muns.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ToolDebug_Click(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The toggle is driven by the button's text: "DEBUG" opens the panel, and any other
            // text closes it and restores "DEBUG".
            if (toolDebug.Content.ToString() == "DEBUG")
            {
                debugGrid.Visibility = Visibility.Visible;
                // The debug view's show flag is switched together with the grid's visibility.
                debugview.show = true;
                toolDebug.Content = "关闭";
            }
            else
            {
                debugGrid.Visibility = Visibility.Collapsed;
                debugview.show = false;
                toolDebug.Content = "DEBUG";
            }
        }
        /// <summary>
        /// Admin Windows Muns.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ToolAdmin_Click(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Opens the admin page through the Admin tile's case, which may still be collapsed.
            Tile_Click(HeadColors, e);
        }
        #endregion 这里是拔出设备识别
    }
}
