/*
 * Gives the application's settings as one shared instance whose getters read each value by key
 * from ApplicationSettingsBase, which supplies the attribute's default when nothing else is
 * configured.
 */
using System.Configuration;

namespace Schirmfoto.Properties
{
    /// <summary>
    /// The application's settings; public, so that its tests read them.
    /// </summary>
    public sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized returns an ApplicationSettingsBase, so the cast back to Settings is needed.
        /// </summary>
        private static readonly Settings _default = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return _default; }
        }

        /// <summary>
        /// Application-scoped settings are read-only at run time, so these properties have no
        /// setters.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("Schirmfoto")]
        public string AppName
        {
            get { return (string)this["AppName"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("1.0")]
        public string AppVersion
        {
            get { return (string)this["AppVersion"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("2017")]
        public string Year
        {
            get { return (string)this["Year"]; }
        }
    }
}
