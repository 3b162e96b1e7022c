/*
 * ShowForm must come before Stop, which ends both the timer and the window. SetTime, Msg and Msg2
 * should be set before ShowForm so the first text shows them.
 */
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Wpf_VideoWall.SubPage.ColorTemp
{
    /// <summary>
    /// 等待提示：在自己的线程和 Dispatcher 上显示 Msg、Msg2 和剩余秒数，并每隔 ShowForm 给出的秒数把
    /// SetTime 减 1，减到 -1 为止；计时在后台线程进行，调用方（UI 线程亦可）等待 SetTime 时窗口一直可见。
    /// </summary>
    public class Waiting
    {
        public int SetTime { get; set; }
        public string Msg { get; set; }
        public string Msg2 { get; set; }

        private Timer countdown;
        private Window window;
        private TextBlock text;

        public void ShowForm(int seconds)
        {
            var thread = new Thread(() =>
            {
                text = new TextBlock { TextWrapping = TextWrapping.Wrap };
                ShowText();
                window = new Window { Width = 320, Height = 120, Topmost = true, Content = text };
                // Closing the window ends Dispatcher.Run, so the thread finishes rather than
                // idling with no window.
                window.Closed += (s, e) => Dispatcher.CurrentDispatcher.InvokeShutdown();
                window.Show();
                Dispatcher.Run();
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            // The first tick comes after one full interval. With seconds 1 and SetTime 3 the
            // window shows 3, then 2, 1, 0 and -1, and the timer is disposed on that last tick.
            countdown = new Timer(state =>
            {
                SetTime--;
                // The text is changed on the window's own thread; until that thread has made the
                // window, a tick only counts down.
                window?.Dispatcher.BeginInvoke(new System.Action(ShowText));
                if (SetTime < 0)
                {
                    countdown.Dispose();
                }
            }, null, seconds * 1000, seconds * 1000);
        }

        public void Stop()
        {
            countdown?.Dispose();
            window?.Dispatcher.BeginInvoke(new System.Action(window.Close));
        }

        private void ShowText()
        {
            text.Text = Msg + "\n" + Msg2 + "\n" + SetTime;
        }
    }
}
