using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace AbFlexTrans
{
    /// <summary>
    /// The application's translations: one file per language in the "lang" folder beside the
    /// program, written as &lt;language name="..." culture="..."&gt;&lt;text key="..."&gt;...&lt;/text&gt;&lt;/language&gt;.
    /// </summary>
    public class AbFlexTrans
    {
        private const string FileExtension = ".xml";
        private readonly string _languageFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "lang");

        /// <summary>
        /// Reads every language file of the folder; without any, English (the language the texts
        /// are written in) is the only language.
        /// </summary>
        public AbFlexTrans()
        {
            AllLanguages = new List<LanguageInfo>();
            if (Directory.Exists(_languageFolder))
            {
                foreach (string file in Directory.GetFiles(_languageFolder, "*" + FileExtension).OrderBy(f => f))
                {
                    AllLanguages.Add(ReadLanguageFile(file));
                }
            }

            if (AllLanguages.Count == 0)
            {
                AllLanguages.Add(new LanguageInfo("English", "en"));
            }
        }

        public List<LanguageInfo> AllLanguages { get; private set; }

        /// <summary>
        /// The language of the user's interface culture, else the first language.
        /// </summary>
        public LanguageInfo CurrentLanguage
        {
            get
            {
                string culture = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
                return AllLanguages.FirstOrDefault(l => l.CultureName == culture) ?? AllLanguages[0];
            }
        }

        /// <summary>
        /// Writes the language's file. Unless overwrite is set, the texts an existing file holds
        /// stay and only the missing keys are added. The language then replaces the one of the same
        /// culture in AllLanguages.
        /// </summary>
        public void WriteLanguageFile(LanguageInfo language, bool overwrite)
        {
            Directory.CreateDirectory(_languageFolder);
            string file = Path.Combine(_languageFolder, language.CultureName + FileExtension);
            LanguageInfo written = new LanguageInfo(language.LanguageName, language.CultureName);
            if (!overwrite && File.Exists(file))
            {
                foreach (KeyValuePair<string, string> text in ReadLanguageFile(file).Texts)
                {
                    written.Texts[text.Key] = text.Value;
                }
            }

            foreach (KeyValuePair<string, string> text in language.Texts)
            {
                if (!written.Texts.ContainsKey(text.Key))
                {
                    written.Texts[text.Key] = text.Value;
                }
            }

            new XElement("language",
                new XAttribute("name", written.LanguageName),
                new XAttribute("culture", written.CultureName),
                written.Texts.Select(t => new XElement("text", new XAttribute("key", t.Key), t.Value))).Save(file);

            AllLanguages.RemoveAll(l => l.CultureName == written.CultureName);
            AllLanguages.Add(written);
        }

        private static LanguageInfo ReadLanguageFile(string file)
        {
            XElement root = XElement.Load(file);
            LanguageInfo language = new LanguageInfo((string)root.Attribute("name"), (string)root.Attribute("culture"));
            foreach (XElement text in root.Elements("text"))
            {
                language.Texts[(string)text.Attribute("key")] = text.Value;
            }

            return language;
        }
    }
}
