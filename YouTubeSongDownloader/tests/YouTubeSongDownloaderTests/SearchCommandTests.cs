/*
 * Drives SearchCommand against the MainViewModel singleton: blank input cannot run, plain text is
 * trimmed into a song search that switches to the Song state, and a web address becomes a URL
 * search that switches to Url without adding a song search.
 */
using AbCommons.Models;
using KKCore;
using NUnit.Framework;
using YouTubeSongDownloader.ViewModel.Commands;
using YouTubeSongDownloader.ViewModel.ViewModels;
using static YouTubeSongDownloader.Model.StateMaschiene;

namespace YouTubeSongDownloaderTests
{
    /// <summary>
    /// The search field's command: a text becomes a song search, a web address a URL search.
    /// </summary>
    [TestFixture]
    public class SearchCommandTests
    {
        [Test]
        public void TextAndUrlReachTheirSearchesAndScreens()
        {
            // Information is shared static state, so it is set only if no earlier test set it.
            AbstractApplication.Information = AbstractApplication.Information ?? new AppInformation { AppName = "YouTubeSongDownloaderTests" };
            var main = MainViewModel.Instance;
            var command = new SearchCommand();
            Assert.IsFalse(command.CanExecute("  "));

            command.Execute(" some song ");
            Assert.AreEqual("some song", main.LastSongSearch.SearchString);
            Assert.AreEqual(State.Song, main.AppState);

            // Counted before the URL search so that the check below shows the address added no
            // song search.
            var songSearches = main.SongSearchModels.Count;
            command.Execute("https://www.youtube.com/watch?v=abcdefghijk");
            Assert.AreEqual("https://www.youtube.com/watch?v=abcdefghijk", main.UrlSearchModels[main.UrlSearchModels.Count - 1].SearchString);
            Assert.AreEqual(songSearches, main.SongSearchModels.Count);
            Assert.AreEqual(State.Url, main.AppState);
        }
    }
}
