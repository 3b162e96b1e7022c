using System.Windows.Controls;
using MahApps.Metro.Controls;
using Wpf_VideoWall.Model;
using Wpf_VideoWall.Rs232Cmd;
using Wpf_VideoWall.ViewModel;

namespace Wpf_VideoWall.SubPage.SetPage
{
    /// <summary>
    /// LanNameSet.xaml 的交互逻辑
    /// </summary>
    public partial class LanNameSet : Page
    {
        public LanNameSet(MetroWindow mw)
        {
            InitializeComponent();
            MainViewInfo.metoWindow = mw;


            // Sends the request once before polling. The reply is expected to arrive in
            // MainViewInfo.StringData.
            CMDCenter.SendCMDFunction(MainInfoModel.CmdOperate.Get_LanName, 0, 1);
            // With no name read yet, waits for that send to finish and its reply, as a retry sent
            // at once is refused.
            if (string.IsNullOrEmpty(MainViewInfo.StringData))
                System.Threading.Thread.Sleep(1500);
            int times = 0;
            // Retries at most three more times, 1.5 s apart, so the constructor can block for
            // about 6 s. If no reply arrives, the box shows whatever StringData held, possibly
            // empty or null (no name read yet).
            while (string.IsNullOrEmpty(MainViewInfo.StringData))
            {
                CMDCenter.SendCMDFunction(MainInfoModel.CmdOperate.Get_LanName, 0, 1);
                System.Threading.Thread.Sleep(1500);
                times++;
                if (times>2)
                {
                    break;
                }
            }
            
            nameBox.Text = MainViewInfo.StringData;
        }

        private void name_set_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            
            // The Set command carries no text argument here: its frame is built from StringData, so
            // the typed name is stored there before the send.
            MainViewInfo.StringData = nameBox.Text;
            if (CMDCenter.SendCMDFunction(MainInfoModel.CmdOperate.Set_LanName, 0, 1))
            {
                MainViewInfo.mainWindow.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new System.Threading.ThreadStart(() =>
                {
                    CMDCenter.ShowNotification(System.Enum.GetName(typeof(MainInfoModel.CmdOperate), MainInfoModel.CmdOperate.Set_LanName));
                }));
            }
        }

        private void nameBox_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Blocks further keys once the text exceeds 25 characters, save Backspace and Delete
            // so it can be shortened. That includes arrows, and pasted text is not limited.
            if((sender as System.Windows.Controls.TextBox).Text.Length > 25 && e.Key != System.Windows.Input.Key.Back && e.Key != System.Windows.Input.Key.Delete)
            {
                e.Handled = true;
            }
        }
    }
}
