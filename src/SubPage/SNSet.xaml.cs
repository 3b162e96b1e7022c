/*
 * Writes a new serial number to the device. The click handler needs non-empty text and a matching
 * password, turns the text into an int no larger than 16777215 (the largest 24-bit value) and
 * sends it as SN_SetNew. If the send reports success, it shows a message dialog in English or,
 * when SoftLanguage is 1, in Chinese. A preview-input handler keeps typed characters to digits.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Wpf_VideoWall.Rs232Cmd;
using Wpf_VideoWall.ViewModel;
using Wpf_VideoWall.Model;
using System.Text.RegularExpressions;
using MahApps.Metro.Controls.Dialogs;
using MahApps.Metro.Controls;

namespace Wpf_VideoWall.SubPage
{
    /// <summary>
    /// SN.xaml 的交互逻辑
    /// </summary>
    public partial class SNSet : Page
    {
        /// <summary>
        /// Compared for exact equality with the password box; any mismatch returns before a command
        /// is sent.
        /// </summary>
        private string password = "1234567890";

        public SNSet(MetroWindow mw)
        {
            InitializeComponent();
            MainViewInfo.metoWindow = mw;
        }

        private bool SetSN(int sn)
        {
            return CMDCenter.SendCMDFunction(MainInfoModel.CmdOperate.SN_SetNew, sn, 1);
        }

        private void BtnRead_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(this.sn.Text))
                return;

            if (ps.Password != password)
                return;

            try
            {
                // The input filter allows only digits, but text can still be pasted.
                int serialNumber;
                if (!int.TryParse(sn.Text, out serialNumber))
                {
                    // Digits beyond int range are over the clamp below too; other text sends
                    // nothing.
                    if (new Regex("[^0-9]").IsMatch(sn.Text))
                        return;
                    serialNumber = int.MaxValue;
                }

                // Example: 20000000 becomes 16777215 and the box text is rewritten to match; a
                // pasted negative number passes this check unchanged.
                if (serialNumber > 16777215)
                {
                    serialNumber = 16777215;
                    sn.Text = "16777215";
                }

                if (SetSN(serialNumber))
                {
                    string showinfo = "This operation may damage TV software, please contact our technical support before operation!";

                    string showinforet = "Success!";

                    if (MainViewInfo.SoftLanguage == 1)
                    {
                        showinfo = "该操作可能损坏电视机软件，请与工程师确认后再进行操作！";

                        showinforet = "设置成功！";
                    }

                    MetroDialogSettings metrosetting = new MetroDialogSettings();

                    metrosetting.FirstAuxiliaryButtonText = "OK";

                    metrosetting.ColorScheme = MetroDialogColorScheme.Theme;

                    metrosetting.DialogButtonFontSize = 20;

                    // The warning text goes in the dialog title and the success text in its body;
                    // the call is not awaited, so the handler returns while the dialog is still
                    // open.
                    DialogManager.ShowMessageAsync(MainViewInfo.metoWindow, showinfo, showinforet, MessageDialogStyle.Affirmative, metrosetting);
                }
            }
            catch
            {
                return;
            }
        }

        private void sn_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Regex re = new Regex("[^0-9]+");

            e.Handled = re.IsMatch(e.Text);
        }
    }
}
