// Stand-in for the ToastNotification library: only the members this program calls.
// A small window with a header and a text at the bottom right of the screen.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using ToastNotification.View;

namespace ToastNotification.ViewModel
{
    public class NotifierViewModel
    {
        public string Header { get; set; }
        public string Context { get; set; }
    }
}

namespace ToastNotification.View
{
    public class NotifierView : Window
    {
        public NotifierView(ViewModel.NotifierViewModel model)
        {
            DataContext = model;
            var header = new TextBlock { FontWeight = FontWeights.Bold, Margin = new Thickness(0, 0, 0, 4) };
            header.SetBinding(TextBlock.TextProperty, "Header");
            var context = new TextBlock { TextWrapping = TextWrapping.Wrap };
            context.SetBinding(TextBlock.TextProperty, "Context");
            var panel = new StackPanel { Margin = new Thickness(12) };
            panel.Children.Add(header);
            panel.Children.Add(context);
            Content = panel;
            WindowStyle = WindowStyle.ToolWindow;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            Topmost = true;
        }
    }
}

namespace ToastNotification.Base
{
    public class ShowOptions
    {
        public bool IsAutoClose { get; set; }
        // True keeps the window's fixed size; false sizes it to its content.
        public bool IsFixedSizeOrContentToWH { get; set; }
        public int AutoCloseShowTimeMS { get; set; }
    }

    public static class Notifier
    {
        /// <summary>Shows the view at the bottom right of the work area, closing it after the set time when asked.</summary>
        public static void ShowView(NotifierView view, ShowOptions options, bool isModal)
        {
            if (options.IsFixedSizeOrContentToWH)
            {
                view.Width = 300;
                view.Height = 120;
            }
            else
            {
                view.SizeToContent = SizeToContent.WidthAndHeight;
            }
            view.Loaded += delegate
            {
                view.Left = SystemParameters.WorkArea.Right - view.ActualWidth - 10;
                view.Top = SystemParameters.WorkArea.Bottom - view.ActualHeight - 10;
            };
            if (options.IsAutoClose)
            {
                var timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(options.AutoCloseShowTimeMS) };
                timer.Tick += delegate
                {
                    timer.Stop();
                    view.Close();
                };
                view.Closed += delegate { timer.Stop(); };
                timer.Start();
            }
            if (isModal)
            {
                view.ShowDialog();
            }
            else
            {
                view.Show();
            }
        }
    }
}
