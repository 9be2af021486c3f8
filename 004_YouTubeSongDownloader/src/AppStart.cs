using AbCommons.Models;
using AbCommonsWPF.Helper;
using KKCore;
using YouTubeSongDownloader.Properties;

namespace YouTubeSongDownloader
{
    /// <summary>
    /// The parts of the start that need no WPF type, so they also run where WPF is missing.
    /// </summary>
    public static class AppStart
    {
        /// <summary>
        /// Sets the application's information (name, version, year and features) from the app's
        /// settings. Must run before any view model or converter is touched, because they read it.
        /// </summary>
        public static AppInformation SetApplicationInformation()
        {
            AbstractApplication.Information = ApplicationHelper.CreateAppInformation(Settings.Default.Properties);
            return AbstractApplication.Information;
        }
    }
}
