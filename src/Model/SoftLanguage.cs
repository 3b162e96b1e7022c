namespace Wpf_VideoWall.Model
{
    /// <summary>
    /// Values of MainViewInfo.SoftLanguage (1 = en-US, 3 = ru-RU).
    /// </summary>
    public static class SoftLanguage
    {
        public const int ZH_HANS = 0;
        public const int ZH_HANT = 2;
    }
}
