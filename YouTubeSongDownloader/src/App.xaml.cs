using System;
using System.Globalization;
using System.Windows;
using AbApi;
using AbApi.Models;
using AbCommonsWPF.Helper;
using AbLanguage;
using AbLanguage.Model;
using KKCore;
using YouTubeSongDownloader.Model.AbApiHandler;
using YouTubeSongDownloader.Properties;
using YouTubeSongDownloader.ViewModel.ViewModels;

namespace YouTubeSongDownloader
{
    /// <summary>
    /// The application: sets the application information, loads the strings and the models, asks
    /// the API for its events and opens the main window.
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// True if this release (the Year setting) is from the given year or later, so the
        /// behaviour introduced in that year applies.
        /// </summary>
        public static bool IsNewVersion(int year)
        {
            int releaseYear;
            return int.TryParse(Settings.Default.Year, out releaseYear) && releaseYear >= year;
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // First of all: the view models and converters read the information.
            AbstractApplication.Information = ApplicationHelper.CreateAppInformation(Settings.Default.Properties);

            LanguageHelper.Instance.Initialize(new[]
            {
                new LanguageMeta("English", new CultureInfo("en"),
                    new Uri("/YouTubeSongDownloader;component/Resources/Languages/English.xaml", UriKind.Relative))
            }, "English");

            MainViewModel.Instance.Initialise();

            // An update notice from the API reaches the user through this handler.
            AbApiEventHandler.Register<CustomDownloadUpdateManuallyHandler>("DownloadUpdateManually");
            new AbApiCall(AbstractApplication.Information).Call(true);

            MainWindow = new MainWindow { DataContext = MainViewModel.Instance };
            MainWindow.Show();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            MainViewModel.Instance.Finalise();
            base.OnExit(e);
        }
    }
}
