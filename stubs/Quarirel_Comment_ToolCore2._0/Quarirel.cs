// The maker's helper library under its other name: the same view-model base and hex text as
// Dwl_Comment_ToolCore2._0, plus the frame checksum (only the members this program calls).

namespace Quarirel_Comment_ToolCore2._0.Model
{
    public abstract class ViewModelBase : Dwl_Comment_ToolCore2._0.Model.ViewModelBase
    {
    }
}

namespace Quarirel_Comment_ToolCore2._0.Helper
{
    public class ConvertHelper : Dwl_Comment_ToolCore2._0.Helper.ConvertHelper
    {
    }

    public static class CommandUtil
    {
        /// <summary>
        /// 0xFF minus the low byte of the sum of all bytes.
        /// </summary>
        public static byte CalculateCRC(byte[] data)
        {
            int sum = 0;
            foreach (byte b in data)
            {
                sum += b;
            }
            return (byte)(0xFF - (sum & 0xFF));
        }
    }
}
