/*
 * Stores one per-user flag through ApplicationSettingsBase; it reads True until false is stored
 * and saved.
 */
using System.Configuration;

namespace Wpf_VideoWall.Properties
{
    /// <summary>
    /// User settings kept between runs.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the one shared instance so that several threads can use it.
        /// </summary>
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool IsFirstRun
        {
            get { return (bool)this["IsFirstRun"]; }
            set { this["IsFirstRun"] = value; }
        }
    }
}
