using System.Configuration;

namespace Wpf_VideoWall.Helper
{
    public static class XmlServices
    {
        /// <summary>
        /// Reads a value of App.config's appSettings.
        /// </summary>
        public static string GetAppSetting(string key)
        {
            return ConfigurationManager.AppSettings[key];
        }
    }
}
