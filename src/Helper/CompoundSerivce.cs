using Wpf_VideoWall.Helper;

namespace Wpf_VideoWall
{
    /// <summary>
    /// Message texts of the adjust engine; they come from the same table as LocalMultiLang.
    /// </summary>
    public class CompoundSerivce
    {
        public static CompoundSerivce Instanse { get; } = new CompoundSerivce();

        public string GetCompoundString(string key)
        {
            return LocalMultiLang.GetLocalLang(key);
        }
    }
}
