/*
 * Sets a new numeric ID on one display unit of the wall, chosen by row and column. The unit number
 * comes from the row, the column and the wall's column count. The ID is capped at 16777215 and
 * sent through the ID_SetNew command. On success a dialog in English or Chinese, per SoftLanguage,
 * reports the result. Keyboard input in the ID box is limited to digits.
 */
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using Wpf_VideoWall.ViewModel;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Wpf_VideoWall.SubPage
{
    /// <summary>
    ///  全局ID设置页面
    /// </summary>
    public partial class IDSet : Page
    {
        /// <summary>
        /// A call with only the window binds here, not to the overload with defaults, and selects
        /// the first row and column.
        /// </summary>
        public  IDSet(MetroWindow mw)
        {
            InitializeComponent();
            this.DataContext = new IDViewModel();
            rows.SelectedIndex = 0;
            columns.SelectedIndex = 0;
            MainViewInfo.metoWindow = mw;
        }

        /// <summary>
        /// Opens with a given row and column index already selected.
        /// </summary>
        public IDSet(MetroWindow mw, int r =0, int c = 0)
        {
            InitializeComponent();

            this.DataContext = new IDViewModel();
            rows.SelectedIndex = r;
            columns.SelectedIndex = c;

            MainViewInfo.metoWindow = mw;
        }

        //发送指令执行函数
        private bool sendCmd(uint newid,byte sendid)
        {
            // The target unit and new ID travel through shared MainViewInfo fields; the result is
            // whatever SendCMDFunction returns.
            MainViewInfo.New_SetId = newid;
            MainViewInfo.Send_Id = sendid;

            return Rs232Cmd.CMDCenter.SendCMDFunction(Model.MainInfoModel.CmdOperate.ID_SetNew, 2, 1);
        }

        private void SN_Set_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(sn_num.Text))
                return;

            uint newId;
            if (!uint.TryParse(sn_num.Text, out newId))
            {
                // Digits past the uint range are over the cap below too; other (pasted) text sends
                // nothing.
                if (new Regex("[^0-9]").IsMatch(sn_num.Text))
                    return;
                newId = uint.MaxValue;
            }
            // Units are numbered row by row. Example: row "3", column "2", V_Colu 4 gives 2 + 2*4
            // = 10. The byte cast wraps numbers above 255.
            byte id = (byte)(int.Parse(columns.Text) + (int.Parse(rows.Text) - 1) * MainViewInfo.V_Colu);

            // 16777215 is 0xFFFFFF, the largest 24-bit value. Example: "20000000" is sent as
            // 16777215, and the box is rewritten to show it.
            if (newId > 16777215)
            {
                newId = 16777215;
                sn_num.Text = "16777215";
            }

            if (sendCmd(newId, id))
            {
                string title = "Successful";
                string content = "This ID mode configuration of the display No." + id.ToString()+ " success！ Maximum value is 16777215";
                if (MainViewInfo.SoftLanguage == 1)
                {
                    title = "成功";
                    content = "这设置第"+id.ToString() + "个单元ID模式成功！ 最大值16777215";
                }

                var settings = new MetroDialogSettings
                {
                    FirstAuxiliaryButtonText = "OK",
                    ColorScheme = MetroDialogColorScheme.Theme,
                    DialogButtonFontSize = 20,
                };
                // The dialog is not awaited, so the click handler returns straight away.
                DialogManager.ShowMessageAsync(MainViewInfo.metoWindow, title, content, MessageDialogStyle.Affirmative, settings);
            }
                
        }

        //输入验证函数，阻止不能输入数字的非法字符
        private void TextInputBox(object sender, TextCompositionEventArgs e)
        {
            System.Text.RegularExpressions.Regex re = new Regex("[^0-9]+");
            // Marking the event handled drops any typed text that holds a non-digit.
            e.Handled = re.IsMatch(e.Text);
        }
    }
}
