using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace Wpf_VideoWall.SubPage.ColorTemp
{
    /// <summary>
    /// 等待提示：显示 Msg、Msg2，并每隔 ShowForm 给出的秒数把 SetTime 减 1，减到 -1 为止；
    /// 计时在后台线程进行，调用方可在工作线程上等待 SetTime。
    /// </summary>
    public class Waiting
    {
        public int SetTime { get; set; }
        public string Msg { get; set; }
        public string Msg2 { get; set; }

        private Timer countdown;
        private Window window;

        public void ShowForm(int seconds)
        {
            Application.Current.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                window = new Window { Width = 320, Height = 120, Topmost = true, Content = new TextBlock { Text = Msg + "\n" + Msg2, TextWrapping = TextWrapping.Wrap } };
                window.Show();
            }));
            countdown = new Timer(state =>
            {
                SetTime--;
                if (SetTime < 0)
                {
                    countdown.Dispose();
                }
            }, null, seconds * 1000, seconds * 1000);
        }

        public void Stop()
        {
            countdown?.Dispose();
            Application.Current.Dispatcher.BeginInvoke(new System.Action(() => window?.Close()));
        }
    }
}
