using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Text.RegularExpressions;
using System.Windows.Threading;
using System.Runtime.CompilerServices;


namespace Wpf_VideoWall.SubPage
{
    /// <summary>
    /// PollingPage.xaml 的交互逻辑
    /// </summary>
    public partial class PollingPage : System.Windows.Controls.Page
    {
        private List<int> m_screenList;
        private List<int> m_pollScreenList;
        private DispatcherTimer dispatcherTimer;
        private int selectScreen_count;

        [MethodImpl(MethodImplOptions.NoInlining)] 
        public PollingPage(MahApps.Metro.Controls.MetroWindow mw)
        {
            this.m_screenList = new List<int>();
            this.m_pollScreenList = new List<int>();
            dispatcherTimer = new DispatcherTimer();
            InitializeComponent();
            ViewModel.MainViewInfo.metoWindow = mw;
            initScreen();
            dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
        }

        [MethodImpl(MethodImplOptions.NoInlining)] 
        private void initScreen()
        {
            m_screenList.Clear();
            DirectoryInfo info = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
            foreach (FileInfo file in info.GetFiles())
            {
                string strName = Path.GetFileNameWithoutExtension(file.Name);
                if(strName.Contains(Model.MainInfoModel.TempScreenName))
                { 
                    try
                    {
                        int screen = int.Parse(strName.Substring(Model.MainInfoModel.TempScreenName.Length));
                        m_screenList.Add(screen);
                    }
                    catch
                    { 
                    }
                }
            }
            var screenNames = ViewModel.MainViewModel.GetViewModel().ScreenList;
            for (int i = 1; i <= screenNames.Count; i++)
            {
                CheckBox cb = new CheckBox() { Content = screenNames[i-1],Width=120,Tag=i};
                if (m_screenList.Count > 0)
                {
                    if (m_screenList.Contains(i))
                    {
                        cb.IsEnabled = true;
                    }
                    else
                    {
                        cb.IsEnabled = false;
                    }
                }
                else
                { 
                    cb.IsEnabled = false;
                }
                cb.Click += new RoutedEventHandler(cb_Click);
                panel.Children.Add(cb);
            }
            if (m_screenList.Count > 0)
            {
                this.tips.Visibility = Visibility.Hidden;
                this.start.IsEnabled = true;
            }
            else
            {
                this.start.IsEnabled = false;
                this.tips.Visibility = Visibility.Visible;
            }
        }

        void cb_Click(object sender, RoutedEventArgs e)
        {
            var cb = sender as CheckBox;
            int tag = int.Parse(cb.Tag.ToString());
            if (cb.IsChecked == true)
            {
                this.m_pollScreenList.Add(tag);
            }
            else
            {
                if (this.m_pollScreenList.Contains(tag))
                {
                    this.m_pollScreenList.Remove(tag);
                    // A list cut short before the next screen starts the round again at its first.
                    if (this.selectScreen_count >= this.m_pollScreenList.Count)
                    {
                        this.selectScreen_count = 0;
                    }
                }
            }
        }

        void Start(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(this.times.Text))
            {
                return;
            }
            if (this.m_pollScreenList.Count > 0)
            {
                int time;
                // Pasted text, zero, or more seconds than the timer holds starts nothing.
                if (!int.TryParse(this.times.Text, out time) || time < 1 || time > int.MaxValue / 1000)
                {
                    return;
                }
                this.dispatcherTimer.Interval = new TimeSpan(0,0,time);
                this.dispatcherTimer.Start();
                this.stop.IsEnabled = true;
                this.start.IsEnabled = false;
            }
        }

        void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                int scNum = this.m_pollScreenList[this.selectScreen_count];
                if (Rs232Cmd.CMDCenter.SendCMDFunction(Model.MainInfoModel.CmdOperate.Set_ReadScreen, (byte)scNum, 1))
                {
                    this.selectScreen_count += 1;
                    if (this.selectScreen_count >= this.m_pollScreenList.Count)
                    {
                        this.selectScreen_count = 0;
                    }
                }
                else
                {
                    this.dispatcherTimer.Stop();
                    this.stop.IsEnabled = false;
                    this.start.IsEnabled = true;
                }
            }
            catch
            { }
        }

        void Stop(object sender, RoutedEventArgs e)
        {
            this.dispatcherTimer.Stop();
            this.stop.IsEnabled = false;
            this.start.IsEnabled = true;
        }

        void ScInput(object sender, TextCompositionEventArgs e)
        {
            Regex re = new Regex("[^0-9]");
            e.Handled = re.IsMatch(e.Text);
        }
    }
}
