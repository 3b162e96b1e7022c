/*
 * Runs a WPF debug panel that logs outgoing and incoming byte traffic and lets the user type a
 * command to send. SendPrint and ReceivePrint turn bytes into text with a short time prefix. They
 * then queue the append on the control's dispatcher without waiting for it. The isHex flag is set
 * by the hex and str check handlers. It decides how received bytes are shown, how typed commands
 * are parsed and whether command keystrokes are filtered. Byte logging does nothing while show is
 * false, but the string overload of SendPrint logs regardless.
 */
namespace Wpf_VideoWall.SubViews {
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Linq;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Text.RegularExpressions;

    public partial class DebugControl : System.Windows.Controls.UserControl {
        bool isHex = true;
        public bool show { get; set; } = false;
        public DebugControl() {
            InitializeComponent();
        }

        // Trả về giá trị chuổi Hex
        public static String ToHexString(byte[] bytes, int Length) {
            String hexString = string.Empty;
            if (bytes != null) {
                StringBuilder strB = new StringBuilder();
                // Only the first Length bytes are read, so a Length beyond the array throws. Each
                // byte adds two uppercase digits and a space, so {0x0A, 0xFF} gives "0A FF " with
                // a trailing space.
                for (int i = 0; i < Length; i++) {
                    strB.Append(bytes[i].ToString("X2") + " ");
                }
                hexString = strB.ToString();
            }
            return hexString;
        }

        // Trả về thời điểm hiện tại
        private string getTimeStr() {
            // The stamp holds only the current culture's short time, so entries logged within the
            // same minute share a stamp.
            return "[" + DateTime.Now.ToShortTimeString() + "] ";
        }

        // In bytes gửi pj
        public void SendPrint(byte[] data) {
            if (!show)
                return;
            try {
                // A null array throws on data.Length, and the empty catch swallows it, so logging
                // never fails the caller.
                string text = ToHexString(data, data.Length);
                text = getTimeStr() + text + "\n";
                // The text is built on the calling thread and only the append runs on the UI
                // thread, at Background priority.
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,
                    new System.Threading.ThreadStart(delegate {
                        richTextBox_print.AppendText(text);
                        richTextBox_print.ScrollToEnd();
                    }));
            }
            catch (Exception) {}
        }

        // In bytes pj nhận được
        public void ReceivePrint(byte[] data) {
            if (!show)
                return;
            try {
                string text;
                if (isHex) {
                    text = ToHexString(data, data.Length);
                }
                else {
                    // In text mode, bytes above 0x7F cannot be decoded as ASCII and show up as
                    // '?'.
                    text = (new ASCIIEncoding()).GetString(data);
                }
                text = getTimeStr() + text + "\n";
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,
                    new System.Threading.ThreadStart(delegate {
                        richTextBox_receive.AppendText(text);
                        richTextBox_receive.ScrollToEnd();
                    }));
            }
            catch (Exception) { }
        }

        // In chuổi gửi pj
        public void SendPrint(string message) {
            // The show flag is not checked here, so error messages from send_Click appear even
            // while byte logging is off.
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,
                    new System.Threading.ThreadStart(delegate {
                        richTextBox_print.AppendText(getTimeStr() + message + "\n");
                        richTextBox_print.ScrollToEnd();
                    }));
        }



        // Gửi lệnh
        private void send_Click(object sender, RoutedEventArgs e) {
            string text = cmd.Text;
            if (text == "") {
                return;
            }
            try {
                byte[] buffer;
                if (isHex) {
                    // Spaces are removed and then one is inserted after every two characters. For
                    // example, "0a1B2" becomes "0a 1B 2" and then "0A 1B 2", so an odd trailing
                    // digit becomes its own one-digit byte, 0x02.
                    text = text.Replace(" ", "");
                    int Length = text.Length / 2;
                    int tindex = 2;
                    for (int i = 0; i < Length; i++) {
                        text = text.Insert(tindex, " ");
                        tindex += 3;
                    }
                    text = text.TrimEnd().ToUpper();
                    // Convert.ToByte with base 16 throws on a bad token, and the catch below then
                    // drops the whole command and prints the error, so nothing is sent.
                    String[] arrOutput = text.Trim().Split(' ');
                    buffer = new byte[arrOutput.Length];
                    for (int i = 0; i < arrOutput.Length; i++) {
                        buffer[i] = Convert.ToByte(arrOutput[i], 16);
                    }
                }
                else {
                    buffer = (new ASCIIEncoding()).GetBytes(text.Trim());
                }
                // This line is reached only when every token parsed. Exceptions from parsing or
                // sending are written to the send log instead.
                ViewModel.ComLanViewModel.GetComLan().Send_PjCmdData(buffer, 1);
            }
            catch (Exception ex) { SendPrint(ex.Message); }
        }

        private void clear_Click(object sender, RoutedEventArgs e) {
            // This clears the command box but leaves both logs untouched.
            cmd.Text = "";
        }

        // set cmd hex
        private void hex_Checked(object sender, RoutedEventArgs e) {
            // Changing the mode affects only later input and output; lines already logged keep
            // their old format.
            if (hex.IsChecked == true) {
                isHex = true;
            }
        }

        // set cmd string
        private void str_Checked(object sender, RoutedEventArgs e) {
            if (str.IsChecked == true) {
                isHex = false;
            }
        }

        // Kiểm tra cmd không thỏa
        private void cmd_PreviewTextInput(object sender, TextCompositionEventArgs e) {
            if (isHex) {
                // In hex mode, any typed text containing a non-hex character is rejected. In text
                // mode, typing is unrestricted.
                Regex regex = new Regex("[^a-fA-F0-9]+");
                e.Handled = regex.IsMatch(e.Text);
            }
        }

        // Kiểm tra cmd không thỏa
        private void cmd_KeyDown(object sender, KeyEventArgs e) {
            if (isHex) {
                // In hex mode, only digits from the top row or numpad, A to F, editing keys, Tab,
                // Enter, Space and the left/right arrows pass, and every other key is swallowed.
                if ((e.Key < Key.D0 || e.Key > Key.D9) && (e.Key < Key.NumPad0 || e.Key > Key.NumPad9) &&
                        e.Key != Key.Delete && e.Key != Key.Enter && e.Key != Key.Space && e.Key != Key.Back &&
                        e.Key != Key.Tab && e.Key != Key.A && e.Key != Key.B && e.Key != Key.C &&
                        e.Key != Key.D && e.Key != Key.E && e.Key != Key.F && e.Key != Key.Right && e.Key != Key.Left) {
                    e.Handled = true;
                }
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e) {
            // This clears the sent log only; Button_Click_2 clears the received log.
            richTextBox_print.Text = "";
        }

        private void Button_Click_2(object sender, RoutedEventArgs e) {
            richTextBox_receive.Text = "";
        }
    }
}
