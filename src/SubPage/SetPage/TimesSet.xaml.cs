/*
 * Edits two hour-based timers, power on and power off, by sending commands through
 * Rs232Cmd.CMDCenter. The select_on/select_off pair picks which timer the page acts on, the combo
 * box offers 1 to 24 hours, and the stop check box disables the current timer. isPowerOn routes
 * each command, and the two stopped flags keep each timer's stop state so switching timers
 * restores the check box and enabled controls. The selected index and stop flag are also written
 * to MainViewInfo.TimerSetModel, which holds a single index and a single check flag for both
 * timers.
 */
using MahApps.Metro.Controls;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Wpf_VideoWall.SubPage.SetPage
{
    public partial class TimesSet : System.Windows.Controls.Page
    {
        private bool isPowerOn;
        /// <summary>
        /// These live only in this page: powerOnStopped is loaded from TimerSetModel.check, while
        /// powerOffStopped starts false whatever was saved.
        /// </summary>
        private bool powerOnStopped;
        private bool powerOffStopped;

        public TimesSet(MahApps.Metro.Controls.MetroWindow mw)
        {
            this.isPowerOn = true;
            this.InitializeComponent();
            ViewModel.MainViewInfo.metoWindow = mw;
            List<int> list = new List<int>();
            // Hours 1 to 24, so an item's value is its index plus one, which TimeSet_Click relies
            // on.
            for (int i = 1; i <= 24; i++)
            {
                list.Add(i);
            }
            this.timesBox.ItemsSource = list;
            Model.TimerSetModel TimerSetModel = ViewModel.MainViewInfo.TimerSetModel;
            this.timesBox.SelectedIndex = TimerSetModel.index;
            this.stop.IsChecked = TimerSetModel.check;
            // The `== true` test passes only when IsChecked is exactly true; null (indeterminate) and
            // false both fail.
            if (this.stop.IsChecked == true)
            {
                this.timesBox.IsEnabled = false;
                this.time_set.IsEnabled = false;
            }
            // This is set last because checking it runs SelectOn_Checked, which syncs the stop box
            // and the enabled state from the power-on flag, so that flag takes the saved state.
            this.powerOnStopped = TimerSetModel.check;
            this.select_on.IsChecked = true;
        }

        private void TimeSet_Click(object sender, RoutedEventArgs e)
        {
            // Reads the shown number, e.g. 8, and stores index 7 because the list starts at 1;
            // int.Parse throws if the box text is not an integer.
            int hours = int.Parse(this.timesBox.Text);
            ViewModel.MainViewInfo.TimerSetModel.index = hours - 1;
            if (this.isPowerOn)
            {
                Rs232Cmd.CMDCenter.SendCMDFunction(Model.MainInfoModel.CmdOperate.Set_TimePowerOn, hours, 1);
            }
            else
            {
                Rs232Cmd.CMDCenter.SendCMDFunction(Model.MainInfoModel.CmdOperate.Set_TimePowerOff, hours, 1);
            }
        }

        private void Stop_Click(object sender, RoutedEventArgs e)
        {
            if (this.stop.IsChecked == true)
            {
                this.timesBox.IsEnabled = false;
                this.time_set.IsEnabled = false;
                ViewModel.MainViewInfo.TimerSetModel.check = true;
                if (this.isPowerOn)
                {
                    this.powerOnStopped = true;
                    // Sends 0 in place of an hour count, a value the 1 to 24 list never yields.
                    Rs232Cmd.CMDCenter.SendCMDFunction(Model.MainInfoModel.CmdOperate.Set_TimePowerOn, 0, 1);
                }
                else
                {
                    this.powerOffStopped = true;
                    Rs232Cmd.CMDCenter.SendCMDFunction(Model.MainInfoModel.CmdOperate.Set_TimePowerOff, 0, 1);
                }
            }
            else
            {
                // Unchecking sends no command; a new hour goes out only through TimeSet_Click.
                if (this.isPowerOn)
                {
                    this.powerOnStopped = false;
                }
                else
                {
                    this.powerOffStopped = false;
                }
                // This flag is a single value for both timers, so it reflects whichever timer
                // changed last.
                ViewModel.MainViewInfo.TimerSetModel.check = false;
                this.timesBox.IsEnabled = true;
                this.time_set.IsEnabled = true;
            }
        }

        /// <summary>
        /// Setting IsChecked from code raises Checked or Unchecked but not Click, so Stop_Click
        /// does not rerun and no command is sent.
        /// </summary>
        private void RefreshStopState()
        {
            if (this.isPowerOn)
            {
                this.stop.IsChecked = this.powerOnStopped;
                this.timesBox.IsEnabled = !this.powerOnStopped;
                this.time_set.IsEnabled = !this.powerOnStopped;
            }
            else
            {
                this.stop.IsChecked = this.powerOffStopped;
                this.timesBox.IsEnabled = !this.powerOffStopped;
                this.time_set.IsEnabled = !this.powerOffStopped;
            }
        }

        private void SelectOn_Checked(object sender, RoutedEventArgs e)
        {
            if (this.select_on.IsChecked == true)
            {
                // If select_off was checked, this raises its Unchecked event, which sets select_on
                // again (already true, so no new event) and isPowerOn; the assignment below then
                // fixes the final value.
                this.select_off.IsChecked = false;
                this.isPowerOn = true;
                this.RefreshStopState();
            }
        }

        private void SelectOff_Checked(object sender, RoutedEventArgs e)
        {
            if (this.select_off.IsChecked == true)
            {
                this.select_on.IsChecked = false;
                this.isPowerOn = false;
                this.RefreshStopState();
            }
        }

        private void SelectOn_Unchecked(object sender, RoutedEventArgs e)
        {
            // Keeps one of the pair always selected, and the == false guard stops the two handlers
            // from bouncing.
            if (this.select_on.IsChecked == false)
            {
                // RefreshStopState is not called here; it is left to the Checked event raised by
                // checking the other box.
                this.select_off.IsChecked = true;
                this.isPowerOn = false;
            }
        }

        private void SelectOff_Unchecked(object sender, RoutedEventArgs e)
        {
            if (this.select_off.IsChecked == false)
            {
                this.select_on.IsChecked = true;
                this.isPowerOn = true;
            }
        }
    }
}
