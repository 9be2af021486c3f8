using System;
using System.Collections.Generic;
using System.Globalization;

namespace AbSettings
{
    /// <summary>
    /// Global access to the shared settings, the translations and the log; ready on first use.
    /// </summary>
    public static class G
    {
        public static readonly Properties.Settings S = Properties.Settings.Default;

        public static readonly global::AbFlexTrans.AbFlexTrans AbFlexTrans = new global::AbFlexTrans.AbFlexTrans();

        /// <summary>
        /// The application's settings that have no shared property of their name.
        /// </summary>
        public static readonly Dictionary<string, string> S_OtherSettings = new Dictionary<string, string>();

        /// <summary>
        /// Major and minor part of AppVersion as a number ("2.5.1" gives 2.5); 0 when it is none.
        /// </summary>
        public static float VersionFloat
        {
            get
            {
                string[] parts = (S.AppVersion ?? "").Split('.');
                string majorMinor = parts.Length > 1 ? parts[0] + "." + parts[1] : parts[0];
                float version;
                return float.TryParse(majorMinor, NumberStyles.Float, CultureInfo.InvariantCulture, out version) ? version : 0f;
            }
        }

        /// <summary>
        /// The language the user interface shows.
        /// </summary>
        public static global::AbFlexTrans.LanguageInfo Language
        {
            get { return AbFlexTrans.CurrentLanguage; }
        }

        public static void log(string message)
        {
            Console.WriteLine("{0:yyyy-MM-dd HH:mm:ss} {1}", DateTime.Now, message);
        }

        public static void log(Exception exception)
        {
            log(exception.ToString());
        }
    }
}
