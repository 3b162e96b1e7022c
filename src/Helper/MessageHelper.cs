/*
 * Shows a one-button MahApps message dialog with the given text on the window in
 * MainViewInfo.metoWindow, picking the title from MainViewInfo.SoftLanguage.
 */
using MahApps.Metro.Controls.Dialogs;
using Wpf_VideoWall.ViewModel;

namespace Wpf_VideoWall.Helper
{
    public class MessageHelper
    {
        public void TipMessage(string tips)
        {
            var title = System.Text.RegularExpressions.Regex.Unescape("\uF4CD\u0002\u505c\u2F55");

            // A SoftLanguage of 1 swaps in the other title; any other value keeps the first one.
            if (MainViewInfo.SoftLanguage == 1)
            {
                 title = System.Text.RegularExpressions.Regex.Unescape("\uF4CD\u0004\u505c\u006D\u672d\u2F19");
            }
            var mySettings = new MetroDialogSettings()
            {
                FirstAuxiliaryButtonText = System.Text.RegularExpressions.Regex.Unescape("\uF4CD\u0002\u5DE8\u6110"),
                ColorScheme = MetroDialogColorScheme.Theme,
                DialogButtonFontSize=20
            };
            // The dialog task is not awaited, so TipMessage returns while the dialog is still
            // open.
            DialogManager.ShowMessageAsync(MainViewInfo.metoWindow, title, tips,
             MessageDialogStyle.Affirmative, mySettings);
        }
    }
}
