/*
 * Code-behind for a WPF page that adjusts per-screen colour settings through a ColorSetViewModel.
 * The constructor stores the window in MainViewInfo and builds the view model. InitColorView then
 * sets value ranges and defaults for the current board type, and Summit selects the screen and
 * calls Mv.Init_Color. The NumericUpDown handlers first record a parameter code in
 * MainViewInfo.Color_type, then pass the typed value to the view model. Mouse handlers on the
 * sliders raise Mv.ReSend and trigger a resend on release. Incoming byte packets longer than six
 * bytes are forwarded to the view model.
 */
using MahApps.Metro.Controls;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Wpf_VideoWall.Model;
using Wpf_VideoWall.ViewModel;

namespace Wpf_VideoWall.SubPage
{
    /// <summary>
    /// Interaction logic for ColorSet.xaml
    /// </summary>
    public partial class ColorSet : Page
    { 
        /// <summary>
        /// Each member is the code n_Preview stores in MainViewInfo.Color_type for the matching
        /// NumericUpDown, so the view model can tell which setting a value belongs to.
        /// </summary>
        private enum Color_type
        {
            Lum = 0x60,
            Conrast = 0x61,
            BlackL = 0x62,
            Saturation=0x63,
            B_R=0x64,
            B_G=0x65,
            B_B=0x66,
            O_R=0x67,
            O_G=0x68,
            O_B=0x69,
            Clarity=0x6A,
            Color= 0xA2
        }
        ColorSetViewModel Mv;
        /// <summary>
        /// This is the upper limit shared by s_dr, s_dg, s_db, n_dr, n_dg and n_db. InitColorView
        /// replaces it with 2047 or 255 according to the board type.
        /// </summary>
        private int MaxO_V = 255;
        public  ColorSet(MetroWindow mw)
        {
            // InitializeComponent must run first so the named controls exist. InitColorView fills
            // Mv before it becomes the DataContext, so bindings first read the board defaults.
            // Summit comes last because it reads Mv.IdSelect and Mv.Counts.
            InitializeComponent();
            MainViewInfo.metoWindow = mw;
            Mv = new ColorSetViewModel();
            InitColorView();
            this.DataContext = Mv;
            Summit();
        }

       

        /// <summary>
        /// Lists screen numbers as strings from "1" to H_Row × V_Colu. For example, 2 rows by 3
        /// columns gives "1" to "6". When the product is zero or less, the list is empty, nothing
        /// is selected and Send_Id is left unchanged.
        /// </summary>
        private void BuildCountBox()
        {
            List<string> list = new List<string>();
            for (int i = 1; i <= MainViewInfo.H_Row * MainViewInfo.V_Colu; i++)
            {
                list.Add(i.ToString());
            }
            countBox.ItemsSource = list;
            if (list.Count > 0)
            {
                countBox.SelectedIndex = 0;
                MainViewInfo.Send_Id = 0x01;
            }
        }

        public void InitColorView()
        {
            // V59_big, BNC_mini and V53 boards take an 11-bit channel range of 0 to 2047 with a default of
            // 0x400 (1024). All other boards use 0 to 255 with a default of 0x80 (128), so each
            // channel starts at roughly mid-scale.
            if (MainViewInfo.BoardType == (int)MainInfoModel.BoardType.V59_big || MainViewInfo.BoardType == (int)MainInfoModel.BoardType.BNC_mini || MainViewInfo.BoardType == (int)MainInfoModel.BoardType.V53)
            {
                MaxO_V = 2047;
                s_dr.Maximum = MaxO_V;
                s_dg.Maximum = MaxO_V;
                s_db.Maximum = MaxO_V;
                n_dr.Maximum = MaxO_V;
                n_dg.Maximum = MaxO_V;
                n_db.Maximum = MaxO_V;

                Mv.O_R = 0x400;
                Mv.O_G = 0x400;
                Mv.O_B = 0x400;
            }
            else
            {
                MaxO_V = 255;
                s_dr.Maximum = MaxO_V;
                s_dg.Maximum = MaxO_V;
                s_db.Maximum = MaxO_V;
                n_dr.Maximum = MaxO_V;
                n_dg.Maximum = MaxO_V;
                n_db.Maximum = MaxO_V;
                Mv.O_R = 0x80;
                Mv.O_G = 0x80;
                Mv.O_B = 0x80;
            }
            // NT68292 boards limit sharpness to 0 to 15, starting at 0. Other boards allow 0 to
            // 100, starting at 50.
            if (MainViewInfo.BoardType == (int)MainInfoModel.BoardType.NT68292)
            {

                s_cl.Maximum = 15;
                Mv.Clarity = 0x00;
            }   
            else
            {
                s_cl.Maximum = 100;
                Mv.Clarity = 50;
            }
            // The colour panel applies only to V53 boards. Hidden keeps its layout space, so the
            // page does not reflow between boards.
            if (MainViewInfo.BoardType == (int)MainInfoModel.BoardType.V53)
            {
                color_p.Visibility = Visibility.Visible;
            }
            else
            {
                color_p.Visibility = Visibility.Hidden;
            }
        }

        private void Select_Screen(object sender, RoutedEventArgs e)
        {
            // Screen changes are ignored while disconnected or while the view model reports a run
            // in progress, so Summit does not reinitialise mid-run.
            if (MainViewInfo.IsConnect == true)
            {
                if (Mv.running)
                {
                    return;
                }
                Summit();
            }
        }

        private void Summit()
        {
            // byte.Parse throws unless IdSelect holds a whole number from 0 to 255.
            MainViewInfo.Send_Id = byte.Parse(Mv.IdSelect);
            // With a single screen, the count box is locked and title1 is shown. Otherwise
            // selectBox is checked and title2 replaces title1.
            if (Mv.Counts.Count == 1)
            {
                countBox.IsEnabled = false;
                title1.Visibility = Visibility.Visible;
                title2.Visibility = Visibility.Hidden;
            }
            else
            {
                selectBox.IsChecked = true;
                title1.Visibility = Visibility.Hidden;
                title2.Visibility = Visibility.Visible;
                
            }
            Mv.Init_Color();
        }

        public void DataReceived(byte[] data)
        {
            // Packets of six bytes or fewer are dropped here and never reach the view model.
            if (data.Length > 6)
            {
                Mv.DataReceived(data);
            }
        }

        private void UIElement_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Each click toggles the DataV panel between Visible and Hidden.
            if (DataV.Visibility == Visibility.Visible)
            {
                DataV.Visibility = Visibility.Hidden;
            }
            else
            {
                DataV.Visibility = Visibility.Visible;
            }
        }

        private void ColorSet_Loaded(object sender, RoutedEventArgs e)
        {
            // Do_run is cleared before the stored data is read when the page loads.
            Mv.Do_run = false;
            Mv.Read_TempData();
        }

        private void UIElement_OnMouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            // int.Parse throws if the count box text is empty or not a whole number.
            Mv.Add_TempData(int.Parse(countBox.Text));
        }

        private void DataView_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DataGrid dataGrid = sender as DataGrid;
            Point position = e.GetPosition(dataGrid);

            // Hit-tests at the click point, then climbs the visual tree until it reaches the
            // enclosing DataGridRow or runs out of parents.
            DependencyObject element = dataGrid.InputHitTest(position) as DependencyObject;

            while (element != null)
            {
                if (element is DataGridRow)
                {
                    break;
                }

                element = VisualTreeHelper.GetParent(element);
            }
        }

        private void Update_Click(object sender, RoutedEventArgs e)
        {
            var selected = dataView.SelectedItem;
            // Nothing happens unless a grid row is selected.
            if (selected != null)
            {
                Mv.Update_Function(selected);
            }
        }

        private void Clear_Click(object sender, RoutedEventArgs e)
        {
            Mv.Clear_Function();
        }

        private void IsChecked(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (selectBox.IsChecked == true)
            {
            }
        }

        private void Select_Chang(object sender, SelectionChangedEventArgs e)
        {
        }

        private void MVpreview(object sender, MouseButtonEventArgs e)
        {
            // A mouse press only marks the value as needing a resend. The release handler decides
            // whether to send.
            Mv.ReSend = true;
        }

        private void Mv_OnPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // On release, ReToSend_Tick runs only when Mv.Sroll is set. A press-and-release with
            // Sroll false sends nothing.
            if (Mv.Sroll)
            {
                Mv.ReToSend_Tick();
            }
        }

        private void n_Preview(object sender)
        {
            // Maps the control's XAML Name to a parameter code. For example, "n_wr" stores O_R and
            // "n_dr" stores B_R. A name not listed leaves Color_type unchanged.
            string name = (sender as NumericUpDown).Name;
            switch (name)
            {
                case "n_br":
                    MainViewInfo.Color_type = (int)Color_type.Lum;
                    break;
                case "n_sa":
                    MainViewInfo.Color_type = (int)Color_type.Saturation;
                    break;
                case "n_cl":
                    MainViewInfo.Color_type = (int)Color_type.Clarity;
                    break;
                case "n_wr":
                    MainViewInfo.Color_type = (int)Color_type.O_R;
                    break;
                case "n_wg":
                    MainViewInfo.Color_type = (int)Color_type.O_G;
                    break;
                case "n_wb":
                    MainViewInfo.Color_type = (int)Color_type.O_B;
                    break;
                case "n_dr":
                    MainViewInfo.Color_type = (int)Color_type.B_R;
                    break;
                case "n_dg":
                    MainViewInfo.Color_type = (int)Color_type.B_G;
                    break;
                case "n_db":
                    MainViewInfo.Color_type = (int)Color_type.B_B;
                    break;
                case "n_bl":
                    MainViewInfo.Color_type = (int)Color_type.BlackL;
                    break;
                case "n_co":
                    MainViewInfo.Color_type = (int)Color_type.Color;
                    break;
                case "n_con":
                    MainViewInfo.Color_type = (int)Color_type.Conrast;
                    break;
            }
        }

        private void n_KeyDown(object sender, KeyEventArgs e)
        {
            UIElement source = e.OriginalSource as UIElement;
            if (e.Key == Key.Enter)
            {
                NumericUpDown n = (NumericUpDown) sender;
                // The parameter code is set before ReToSend_Key is called, so the value is tagged
                // with this control's setting.
                n_Preview(sender);
                // An empty box sends nothing, but focus still moves on. The value is truncated to
                // an int, so 12.7 is sent as 12.
                if (n.Value.HasValue)
                {
                    Mv.ReToSend_Key((int)(n.Value.Value));
                }
                // Enter then moves keyboard focus to the next control in tab order.
                source.MoveFocus(
                new TraversalRequest(FocusNavigationDirection.Next));
            }
            else
            {
                // Any key other than Enter only marks the value for a later resend.
                Mv.ReSend = true;
            }
        }

        private void n_Value_KeyDown(object sender, KeyEventArgs e)
        {
            // Only the top-row digits D0 to D9 and Backspace mark
            // the value for resending. Arrows and Enter pass through, and every other key is
            // swallowed, which rules out a minus sign, a decimal point and numpad digits.
            if ((e.Key >= Key.D0 && e.Key <= Key.D9) || e.Key == Key.Back)
            {
                Mv.ReSend = true;
            }
            else if(e.Key == Key.Enter || e.Key == Key.Up || e.Key == Key.Down || e.Key == Key.Left || e.Key == Key.Right)
            {
                // Leaving Handled false lets Enter and the arrow keys reach later handlers, so
                // n_KeyDown can still act on Enter.
                e.Handled = false;
            }
            else
            {
                e.Handled = true;
            }
        }
    }
}
