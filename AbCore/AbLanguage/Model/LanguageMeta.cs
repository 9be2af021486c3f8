using System;
using System.Globalization;

namespace AbLanguage.Model
{
    /// <summary>
    /// One language a program offers: its name, its culture and the string dictionary
    /// (a XAML ResourceDictionary) that holds its texts.
    /// </summary>
    public class LanguageMeta
    {
        public LanguageMeta(string languageName, CultureInfo cultureInfo, Uri dictionarySource)
        {
            LanguageName = languageName;
            CultureInfo = cultureInfo;
            DictionarySource = dictionarySource;
        }

        public string LanguageName { get; private set; }

        public CultureInfo CultureInfo { get; private set; }

        /// <summary>
        /// Where the string dictionary lies.
        /// </summary>
        public Uri DictionarySource { get; private set; }
    }
}
