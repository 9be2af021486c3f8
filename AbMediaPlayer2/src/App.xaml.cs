using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using AbLanguage;
using AbLanguage.Model;
using AbLog;
using AbMediaPlayer2.Helper;

namespace AbMediaPlayer2
{
    /// <summary>
    /// Start-up: reads the command line, loads the strings, then opens the player window.
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// The command-line arguments; their keys are the files and folders to play.
        /// </summary>
        public static Dictionary<string, string> CommandLineParameters { get; set; } = new Dictionary<string, string>();

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            Log.Instance.Info("AbMediaPlayer2 started with: " + string.Join(" ", e.Args));

            // The program takes no named options, only paths, so no key is lower-cased.
            CommandLineParameters = DictionaryHelper.CommandLineArgsToDictionary(e.Args, new List<string>());

            LanguageHelper.Instance.Initialize(new[]
            {
                new LanguageMeta("English", new CultureInfo("en"),
                    new Uri("/AbMediaPlayer2;component/Resources/Languages/English.xaml", UriKind.Relative))
            }, "English");

            MainWindow = new MainWindow();
            MainWindow.Show();
        }
    }
}
