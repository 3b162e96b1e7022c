/*
 * Lets the user pick a serial or LAN connection and apply its settings. The m_Com and m_Lan
 * toggles swap the m_ViewCom host between one COMControl and one LANControl kept for the page's
 * lifetime. The confirm button records the choice in the shared MainViewInfo.IsComLan, applies the
 * chosen control's settings only while no connection is open, and closes the hosting window.
 */
using MahApps.Metro.Controls;
using System.Windows;
using System.Windows.Controls;
using Wpf_VideoWall.Component;
using Wpf_VideoWall.ViewModel;

namespace Wpf_VideoWall.SubPage
{
    /// <summary>
    /// Commset.xaml 的交互逻辑
    /// </summary>
    public partial class Commset : Page
    {
        /// <summary>
        /// Hosting window; both buttons close it once they finish.
        /// </summary>
        private MetroWindow metoWindow;
        /// <summary>
        /// True while the serial panel is shown. It starts from MainViewInfo.IsComLan and is
        /// written back only by the confirm button.
        /// </summary>
        bool serial=true;
        /// <summary>
        /// Both panels are single instances reused on every toggle, so values typed into one stay
        /// put while the user switches to the other and back.
        /// </summary>
        COMControl com = new COMControl();
        LANControl lan;

        public Commset(MetroWindow mw)
        {
            InitializeComponent();
            metoWindow = mw;
            // Also stored in the shared MainViewInfo so other code can reach the same window.
            MainViewInfo.metoWindow = mw;
            serial = MainViewInfo.IsComLan;
            lan = new LANControl();
            View_Change(serial);
            
        }

        /// <summary>
        /// UI控件显示改变
        /// </summary>
        /// <param name="useSerial"></param>
        private void View_Change(bool useSerial)
        {
            // Keeps the field in step with the panel, so a later confirm saves the mode that is
            // actually visible.
            serial = useSerial;
            m_ViewCom.Content = null;
            if (serial)
            {
                m_ViewCom.Content = com;
                m_Com.IsChecked = true;
                
            }
            else
            {              
                m_ViewCom.Content = lan;
                m_Lan.IsChecked = true;

            }
        }



        private void Check_Com(object sender, RoutedEventArgs e)
        {
            // Runs only on an actual check; the other toggle is then cleared so just one mode
            // stays selected.
            if (m_Com.IsChecked==true)
            {
                View_Change(true);
                m_Lan.IsChecked = false;
            }
        }

        private void Check_Lan(object sender, RoutedEventArgs e)
        {
            if (m_Lan.IsChecked == true)
            {
                View_Change(false);
                m_Com.IsChecked = false;
            }
        }

        private void button_Click(object sender, RoutedEventArgs e)
        {
            // The mode is saved even while connected; only applying the settings is skipped then.
            MainViewInfo.IsComLan = serial;
            if (!MainViewInfo.IsConnect)
            {
                if (serial)
                {
                    com.SetConfig();
                }
                else
                {
                    lan.SetConfig(true);
                }
            }
            metoWindow.Close();
            
        }

        /// <summary>
        /// 关闭窗体 不执行参数操作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void close_Click(object sender, RoutedEventArgs e)
        {
            // Cancel always calls the LAN panel with false, whichever mode is shown.
            lan.SetConfig(false);
            metoWindow.Close();
        }

        /// <summary>
        /// Unchecking one toggle falls back to the other panel, so the host is never left empty.
        /// </summary>
        private void m_Com_Unchecked(object sender, RoutedEventArgs e)
        {
            if (m_Com.IsChecked == false)
            {
                View_Change(false);
            }
        }

        private void m_Lan_Unchecked(object sender, RoutedEventArgs e)
        {
            if (m_Lan.IsChecked == false)
            {
                View_Change(true);
            }
        }
    }
}
