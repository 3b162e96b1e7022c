// Replacement of the maker's helper library: hex text and message pumping (only the members this
// program calls).
using System.Text;
using System.Windows.Threading;

namespace Dwl_Comment_ToolCore2._0.Helper
{
    public class ConvertHelper
    {
        /// <summary>
        /// The first len bytes as upper-case hex, separated by single spaces: "7E 7E 10".
        /// </summary>
        public string ToHexString(byte[] data, int len)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < len; i++)
            {
                if (i > 0)
                {
                    sb.Append(' ');
                }
                sb.Append(data[i].ToString("X2"));
            }
            return sb.ToString();
        }
    }

    public static class DispatcherHelper
    {
        /// <summary>
        /// Runs the current dispatcher's pending work down to background priority, then returns.
        /// </summary>
        public static void DoEvents()
        {
            DispatcherFrame frame = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background,
                new DispatcherOperationCallback(f =>
                {
                    ((DispatcherFrame)f).Continue = false;
                    return null;
                }), frame);
            Dispatcher.PushFrame(frame);
        }
    }
}
