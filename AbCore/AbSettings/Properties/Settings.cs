using System.Configuration;

namespace AbSettings.Properties
{
    /// <summary>
    /// The settings every application shares. An application copies its own values in at start,
    /// so each property can be set.
    /// </summary>
    public sealed class Settings : ApplicationSettingsBase
    {
        private static readonly Settings _default = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return _default; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string AppName
        {
            get { return (string)this["AppName"]; }
            set { this["AppName"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string AppVersion
        {
            get { return (string)this["AppVersion"]; }
            set { this["AppVersion"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string Year
        {
            get { return (string)this["Year"]; }
            set { this["Year"] = value; }
        }

        /// <summary>
        /// The address of the maker's API that AbApiCall asks.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("https://key.vendor.example/index.php")]
        public string AbApiUrl
        {
            get { return (string)this["AbApiUrl"]; }
            set { this["AbApiUrl"] = value; }
        }
    }
}
