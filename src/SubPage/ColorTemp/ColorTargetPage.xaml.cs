/*
 * Lets the user place a target chromaticity point with two sliders, draws it as a small cross on a
 * chart, and saves it for the current color temperature. Each slider change converts sx and sy to
 * pixels with Sx2X and Sy2Y and moves the cross. OK stores the error toggle and saves through the
 * view model, so SetDataContext must be called first.
 */
using MahApps.Metro.Controls;
using System.Windows;
using System.Windows.Controls;
using Wpf_VideoWall.Color_Analyzer;
using Wpf_VideoWall.Color_Analyzer.Color_Adjust;
using Wpf_VideoWall.Model;
using Wpf_VideoWall.ViewModel;

namespace Wpf_VideoWall.SubPage.ColorTemp
{
    /// <summary>
    /// ColorTargetPage.xaml 的交互逻辑
    /// </summary>
    public partial class ColorTargetPage : Page
    {
        bool _enableEvent;
        MetroWindow parent = null;
        CalibrationViewModel vm = null;
        /// <summary>
        /// Index of the active color temperature, read once here and used both to load and to store
        /// the error toggle.
        /// </summary>
        int tempIndex;
        public ColorTargetPage(MetroWindow mw)
        {
            InitializeComponent();
            parent = mw;
            _enableEvent = true;
            tempIndex = MainViewInfo.ColorModel.T_Temp;
            error_check.IsOn = MainViewInfo.T_ColorError[tempIndex];
        }

        /// <summary>
        /// Maps chromaticity x to a canvas X at 300 pixels per unit, with 0.2 at pixel 115; for
        /// example 0.313 gives 115 + 33 = 148.
        /// </summary>
        private int Sx2X(double sx)
        {
            double temp;
            if (sx > 0.2)
            {
                temp = System.Math.Round((sx - 0.2) * 3 / 0.010, 6);
                temp = 115 + (int)temp;
            }
            else
            {
                temp = System.Math.Round((0.2 - sx) * 3 / 0.010, 6);
                temp = 115 - temp;
            }
            return (int)temp;
        }

        /// <summary>
        /// Same 300-pixel scale for y, but larger y moves up, with 0.4 at pixel 190; for example
        /// 0.329 gives 190 + 21.3, returned as 211.
        /// </summary>
        private int Sy2Y(double sy)
        {
            double temp;
            if (sy > 0.4)
            {
                temp = System.Math.Round((sy - 0.4) * 3 / 0.010, 6);
                temp = 190 - (int)temp;
            }
            else
            {
                temp = System.Math.Round((0.4 - sy) * 3 / 0.010, 6);
                temp = 190 + (int)temp;
            }
            return (int)temp;
        }

        /// <summary>
        /// Draws a 6-pixel cross centered on (x, y) by moving the horizontal and vertical lines.
        /// </summary>
        private void SetTargetLocation(int x,int y)
        {
            lineh.X1 = x - 3;
            lineh.Y1 = y;
            lineh.X2 = x + 3;
            lineh.Y2 = y;

            linev.X1 = x;
            linev.Y1 = y-3;
            linev.X2 = x;
            linev.Y2 = y + 3;
        }

        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!_enableEvent) return;

            // The other slider's current value supplies the second coordinate, so either handler
            // redraws the full point.
            var x = Sx2X(e.NewValue);
            var y = Sy2Y(s_sy.Value);

            SetTargetLocation(x, y);
        }

        private void S_sy_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!_enableEvent) return;

            var x = Sx2X(s_sx.Value);
            var y = Sy2Y(e.NewValue);

            SetTargetLocation(x, y);
        }

        private void colse_Click(object sender, RoutedEventArgs e)
        {
            parent.Close();
        }

        private void ok_Click(object sender, RoutedEventArgs e)
        {
            MainViewInfo.T_ColorError[tempIndex] = error_check.IsOn;
            // vm stays null until SetDataContext has been called.
            vm.SaveTargetColorData(tempIndex);
            parent.Close();
        }

        public void SetDataContext(CalibrationViewModel vm)
        {
            this.vm = vm;
            this.DataContext = vm;
        }
    }
}
