using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using AbLanguage.Model;

namespace AbLanguage
{
    /// <summary>
    /// Knows the program's languages and switches between them: the selected language's string
    /// dictionary is merged into the application resources (replacing the one before it) and its
    /// culture becomes the UI culture.
    /// </summary>
    public class LanguageHelper
    {
        private static readonly LanguageHelper _instance = new LanguageHelper();

        private readonly List<LanguageMeta> _languages = new List<LanguageMeta>();
        private ResourceDictionary _mergedDictionary;

        private LanguageHelper()
        {
            SelectedLanguage = new LanguageMeta(CultureInfo.CurrentUICulture.Name, CultureInfo.CurrentUICulture, null);
        }

        public static LanguageHelper Instance
        {
            get { return _instance; }
        }

        public IEnumerable<LanguageMeta> Languages
        {
            get { return _languages; }
        }

        /// <summary>
        /// Until <see cref="Initialize"/> runs: the system's UI culture, without a dictionary.
        /// </summary>
        public LanguageMeta SelectedLanguage { get; private set; }

        public bool IsInitialized { get; private set; }

        /// <summary>
        /// Sets the languages and applies the one named <paramref name="selectedLanguageName"/>.
        /// Call it on the UI thread, before anything reads the strings.
        /// </summary>
        public void Initialize(IEnumerable<LanguageMeta> languages, string selectedLanguageName)
        {
            _languages.Clear();
            _languages.AddRange(languages);
            Apply(FindLanguage(selectedLanguageName));
            IsInitialized = true;
        }

        /// <summary>
        /// Switches to the language named <paramref name="languageName"/> on the UI thread.
        /// </summary>
        public Task SetLanguage(string languageName)
        {
            LanguageMeta language = FindLanguage(languageName);
            return Application.Current.Dispatcher.InvokeAsync(() => Apply(language)).Task;
        }

        private LanguageMeta FindLanguage(string languageName)
        {
            LanguageMeta language = _languages.FirstOrDefault(l => l.LanguageName == languageName);
            if (language == null)
            {
                throw new ArgumentException("Unknown language: " + languageName, "languageName");
            }

            return language;
        }

        private void Apply(LanguageMeta language)
        {
            var dictionary = new ResourceDictionary { Source = language.DictionarySource };
            var mergedDictionaries = Application.Current.Resources.MergedDictionaries;
            if (_mergedDictionary != null)
            {
                mergedDictionaries.Remove(_mergedDictionary);
            }

            mergedDictionaries.Add(dictionary);
            _mergedDictionary = dictionary;

            Thread.CurrentThread.CurrentUICulture = language.CultureInfo;
            CultureInfo.DefaultThreadCurrentUICulture = language.CultureInfo;
            SelectedLanguage = language;
        }
    }
}
