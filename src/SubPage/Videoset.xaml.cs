/*
 * Hosts video settings bound to the shared MainViewModel instance and closes its host window from
 * both the ok and close buttons. The btn1 click clears the CheckMainBoradType singleton's
 * check_return flag and starts its check only when is_run is false. DataReceived passes frames
 * longer than six bytes to that same singleton.
 */
using System.Windows.Controls;
using Wpf_VideoWall.ViewModel;
using Wpf_VideoWall.Model;
using Wpf_VideoWall.Rs232Cmd;
using MahApps.Metro.Controls;

namespace Wpf_VideoWall.SubPage
{
	/// <summary>
	/// Videoset.xaml 的交互逻辑
	/// </summary>
	public partial class Videoset : Page
	{
		private MainViewModel mViewModel;
		private MetroWindow metoWindow;
        public Videoset(MetroWindow mw)
        {
            InitializeComponent();
			MainViewInfo.metoWindow = mw;
			metoWindow = mw;
			mViewModel = MainViewModel.GetViewModel();
			this.DataContext = mViewModel;
            auto.Visibility = System.Windows.Visibility.Visible;
		}
        private void ok_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            metoWindow.Close();
        }

        private void close_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            metoWindow.Close();
        }
        private void btn1_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Helper.CheckMainBoradType mCheckMainBoradType = Helper.CheckMainBoradType.GetInstance();
            if (mCheckMainBoradType.check_return)
            {
                mCheckMainBoradType.check_return = false;
            }
            if (!mCheckMainBoradType.is_run)
            {
                mCheckMainBoradType.StartCheckType();
            }
        }
        public void DataReceived(byte[] data)
        {
            // Frames of six bytes or fewer are dropped here and never reach the checker.
            if (data.Length > 6)
            {
                Helper.CheckMainBoradType.GetInstance().DataReceived(data);
            }
        }
    }
}
