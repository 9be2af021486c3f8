using System.Windows;
using YouTubeSongDownloader.Properties;

namespace YouTubeSongDownloader
{
    /// <summary>
    /// The application.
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
    }
}
