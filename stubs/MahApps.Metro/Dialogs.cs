// Stand-in for the MahApps.Metro UI library: only the members this program calls.
using System.Threading.Tasks;
using System.Windows;

namespace MahApps.Metro.Controls.Dialogs
{
    public enum MessageDialogStyle
    {
        Affirmative
    }

    public enum MessageDialogResult
    {
        Affirmative
    }

    public enum MetroDialogColorScheme
    {
        Theme
    }

    /// <summary>Kept for the callers; a plain message box has no place for these.</summary>
    public class MetroDialogSettings
    {
        public string FirstAuxiliaryButtonText { get; set; }
        public MetroDialogColorScheme ColorScheme { get; set; }
        public double DialogButtonFontSize { get; set; }
        public double DialogTitleFontSize { get; set; }
    }

    public static class DialogManager
    {
        /// <summary>Shows a plain message box over the window, on the window's dispatcher.</summary>
        public static Task<MessageDialogResult> ShowMessageAsync(this MetroWindow window, string title, string message,
            MessageDialogStyle style = MessageDialogStyle.Affirmative, MetroDialogSettings settings = null)
        {
            return window.Dispatcher.InvokeAsync(() =>
            {
                MessageBox.Show(window, message, title, MessageBoxButton.OK);
                return MessageDialogResult.Affirmative;
            }).Task;
        }
    }
}
