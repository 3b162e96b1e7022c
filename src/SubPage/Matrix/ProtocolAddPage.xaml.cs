/*
 * Lets the user define a named matrix protocol, either from text tokens or from hex tokens, and
 * delete one by name. Each add or remove changes three collections together and then calls
 * Save_UserProtocol and shows a result dialog. The collections are the protocol list captured by
 * InitViewModel and the view model's MatrixIDList and matrixInfoList, whose entries stay at
 * matching positions. InitViewModel must run before any add, because both add handlers read
 * matrixViewModel.ProtocolModels. The DataContext set in the constructor is a separate, newly made
 * MatrixViewModel.
 */
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Documents;
using Wpf_VideoWall.ViewModel;
using Wpf_VideoWall.Model;

namespace Wpf_VideoWall.SubPage.Matrix
{
    public partial class ProtocolAddPage : System.Windows.Controls.Page
    {
        private MatrixViewModel matrixViewModel;
        /// <summary>
        /// Starts empty, so Remove_Click finds nothing to delete before InitViewModel replaces it
        /// with the view model's ProtocolModels.
        /// </summary>
        private List<MatrixProtocolModel> protocolModels;

        public ProtocolAddPage(MetroWindow mw)
        {
            this.protocolModels = new List<MatrixProtocolModel>();
            this.InitializeComponent();
            MainViewInfo.metoWindow = mw;
            this.DataContext = new MatrixViewModel();
            this.m_type.SelectedIndex = 0;
        }

        /// <summary>
        /// Must be called before StrAdd_Click or HexAdd_Click, since both dereference
        /// matrixViewModel.
        /// </summary>
        public void InitViewModel(MatrixViewModel viewModel)
        {
            this.matrixViewModel = viewModel;
            this.protocolModels = viewModel.ProtocolModels;
        }

        /// <summary>
        /// Picks the message by result and by MainViewInfo.SoftLanguage, in simplified or
        /// traditional Chinese. On success, any other language leaves the message and button text
        /// empty, while on failure the simplified text set first stays in place.
        /// </summary>
        private void ShowResultDialog(bool success = false, bool removed = false)
        {
            string affirmativeButtonText = "";
            string message = "";
            if (success)
            {
                if (MainViewInfo.SoftLanguage == SoftLanguage.ZH_HANS)
                {
                    message = removed ? "删除成功！" : "添加成功！";
                    affirmativeButtonText = "确定";
                }
                if (MainViewInfo.SoftLanguage == SoftLanguage.ZH_HANT)
                {
                    message = removed ? "刪除成功！" : "添加成功！";
                    affirmativeButtonText = "確認";
                }
            }
            else
            {
                affirmativeButtonText = "确定";
                message = "添加失败，请填入协议名称";
                if (MainViewInfo.SoftLanguage == SoftLanguage.ZH_HANS)
                {
                    message = "添加失败,请填入协议名称";
                    affirmativeButtonText = "确定";
                }
                if (MainViewInfo.SoftLanguage == SoftLanguage.ZH_HANT)
                {
                    message = "添加失敗,請填入協議名稱";
                    affirmativeButtonText = "確認";
                }
            }
            MetroDialogSettings settings = new MetroDialogSettings
            {
                ColorScheme = MetroDialogColorScheme.Theme,
                DialogButtonFontSize = 20.0,
                FirstAuxiliaryButtonText = "取消"
            };
            // Not awaited, so the handler returns while the dialog is still open.
            DialogManager.ShowMessageAsync(MainViewInfo.metoWindow, affirmativeButtonText, message, MessageDialogStyle.Affirmative, settings);
        }

        private void Remove_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (this.protocolModels != null && this.protocolModels.Count > 0)
            {
                // Only the first protocol whose Name equals the name box is removed; if none
                // matches, nothing changes and no dialog appears.
                foreach (MatrixProtocolModel current in this.protocolModels)
                {
                    if (current.Name == this.name.Text)
                    {
                        this.protocolModels.Remove(current);
                        // The name and command lists are kept parallel to the protocol list by
                        // removing the entry at the name's position.
                        this.matrixViewModel.matrixInfoList.RemoveAt(this.matrixViewModel.MatrixIDList.IndexOf(this.name.Text));
                        // Must run after the RemoveAt above, which needs the name's index;
                        // List.Remove drops only the first occurrence.
                        this.matrixViewModel.MatrixIDList.Remove(this.name.Text);
                        this.matrixViewModel.Save_UserProtocol();
                        this.ShowResultDialog(true, true);
                        // Leaving the loop here is required: the list was changed inside foreach,
                        // and the enumerator's next step would throw InvalidOperationException.
                        break;
                    }
                }
            }
        }

        private void StrAdd_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // A name is required, but duplicates are not checked; a repeated name is appended
            // again, and Remove_Click later deletes only the first match.
            if (this.name.Text == "")
            {
                this.ShowResultDialog(false);
                return;
            }
            // Rejects the add only when all nine boxes are empty; a box holding just spaces counts
            // as filled.
            if (this.c_1.Text == "" && this.c_2.Text == "" && this.c_3.Text == "" && this.c_4.Text == "" && this.c_5.Text == "" && this.c_6.Text == "" && this.c_7.Text == "" && this.c_8.Text == "" && this.c_9.Text == "")
            {
                this.ShowResultDialog(false);
                return;
            }
            string text = "";
            // Joins the trimmed text of each non-empty TextBox in c_cmd with single spaces, e.g.
            // "A1", "", " B2" gives "A1 B2 ", and the Trim below makes Cmd "A1 B2".
            foreach (object current in this.c_cmd.Children)
            {
                System.Windows.Controls.TextBox textBox = current as System.Windows.Controls.TextBox;
                if (textBox != null)
                {
                    if (textBox.Text != "")
                    {
                        text = text + textBox.Text.Trim() + " ";
                    }
                }
            }
            // Id is one above the largest existing Id, e.g. 1, 2, 5 give 6; DefaultIfEmpty turns
            // an empty list into 0, so the first protocol gets 1.
            MatrixProtocolModel matrixProtocolModel = new MatrixProtocolModel
            {
                Id = this.matrixViewModel.ProtocolModels.Select(p => p.Id).DefaultIfEmpty().Max() + 1,
                Name = this.name.Text,
                Type = this.m_type.Text,
                Cmd = text.Trim(),
                IsHex = false,
                Model = false
            };
            if (this.m_1.IsChecked == true)
            {
                matrixProtocolModel.Model = true;
            }
            // Appending to all three lists in the same step keeps position i aligned across
            // MatrixIDList and matrixInfoList, which Remove_Click relies on.
            this.protocolModels.Add(matrixProtocolModel);
            this.matrixViewModel.MatrixIDList.Add(this.name.Text);
            this.matrixViewModel.matrixInfoList.Add(matrixProtocolModel.Cmd);
            this.matrixViewModel.Save_UserProtocol();
            this.ShowResultDialog(true);
        }

        /// <summary>
        /// Same flow as StrAdd_Click, but it reads the h_ boxes and h_cmd, sets IsHex, and takes
        /// Model from m_3. Boxes are not trimmed one by one, so only the ends of the joined string
        /// are trimmed.
        /// </summary>
        private void HexAdd_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (this.name.Text == "")
            {
                this.ShowResultDialog(false);
                return;
            }
            if (this.h_1.Text == "" && this.h_2.Text == "" && this.h_3.Text == "" && this.h_4.Text == "" && this.h_5.Text == "" && this.h_6.Text == "" && this.h_7.Text == "" && this.h_8.Text == "" && this.h_9.Text == "")
            {
                this.ShowResultDialog(false);
                return;
            }
            string text = "";
            foreach (object current in this.h_cmd.Children)
            {
                System.Windows.Controls.TextBox textBox = current as System.Windows.Controls.TextBox;
                if (textBox != null)
                {
                    if (textBox.Text != "")
                    {
                        text = text + textBox.Text + " ";
                    }
                }
            }
            MatrixProtocolModel matrixProtocolModel = new MatrixProtocolModel
            {
                Id = this.matrixViewModel.ProtocolModels.Select(p => p.Id).DefaultIfEmpty().Max() + 1,
                Name = this.name.Text,
                Type = this.m_type.Text,
                Cmd = text.Trim(),
                IsHex = true,
                Model = false
            };
            if (this.m_3.IsChecked == true)
            {
                matrixProtocolModel.Model = true;
            }
            this.protocolModels.Add(matrixProtocolModel);
            this.matrixViewModel.MatrixIDList.Add(this.name.Text);
            this.matrixViewModel.matrixInfoList.Add(matrixProtocolModel.Cmd);
            this.matrixViewModel.Save_UserProtocol();
            this.ShowResultDialog(true);
        }
    }
}
