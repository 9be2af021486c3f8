using System.Collections.Generic;

namespace AbFlexTrans
{
    /// <summary>
    /// One language of an application: its display name, its culture and its texts by key.
    /// </summary>
    public class LanguageInfo
    {
        public LanguageInfo(string languageName, string cultureName)
        {
            LanguageName = languageName;
            CultureName = cultureName;
            Texts = new Dictionary<string, string>();
        }

        /// <summary>
        /// The name shown to the user, e.g. "Deutsch [bayrisches Deutsch]".
        /// </summary>
        public string LanguageName { get; private set; }

        /// <summary>
        /// The culture the language is for, e.g. "de"; it names the language file.
        /// </summary>
        public string CultureName { get; private set; }

        public Dictionary<string, string> Texts { get; private set; }
    }
}
