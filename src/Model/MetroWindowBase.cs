/*
 * Creates a fixed-size child MetroWindow that the main window owns and centres. Each instance
 * keeps at most one such window open, and closing it resets shared MainViewInfo state.
 */
using MahApps.Metro.Controls;
using System.Windows.Media;
using Wpf_VideoWall.ViewModel;

namespace Wpf_VideoWall.Model
{
    public class MetroWindowBase
    {
        MetroWindow metroWindow;
        private MetroWindow configRun()
        {
            // Asking again closes the window made last time, which also runs MetroWindow_Closed
            // before the new window is stored.
            if (metroWindow!=null)
            {
                metroWindow.Close();
            }
            metroWindow = new MetroWindow()
            {
                Owner = MainViewInfo.mainWindow,
                WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner,
                Title = System.Text.RegularExpressions.Regex.Unescape("\uF4CD\u0002\u5E15\u005C\u002A\u5E15"),
                ShowMaxRestoreButton = false,
                ShowMinButton = false,
                Width = 500,
                Height = 400
            };
            metroWindow.BorderThickness = new System.Windows.Thickness(0);
            metroWindow.BorderBrush = null;

            metroWindow.GlowBrush = Brushes.Black;
            metroWindow.Closed += MetroWindow_Closed;
            return metroWindow;
        }
        public MetroWindow GetMetro()
        {
            // The window is returned without being shown; the caller shows it.
            return configRun();
        }

        private void MetroWindow_Closed(object sender, System.EventArgs e)
        {
            metroWindow = null;
            // Resets the page to 0 and moves the dialog host back to the main window, so later
            // dialogs open there.
            MainViewInfo.CrrutenPage = 0;
            MainViewInfo.metoWindow = MainViewInfo.mainWindow;
            MainViewInfo.mainWindow.Focus();
        }
    }
}
