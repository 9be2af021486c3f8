/*
 * Runs the album service against a LocalHttpServer: a text search lists releases, and the first
 * release's tracks are fetched from that release's own path. The database address setting is
 * swapped to the server and put back in finally.
 */
using System.Linq;
using System.Text;
using AbMusic;
using NUnit.Framework;

namespace YouTubeSongDownloaderTests
{
    /// <summary>
    /// The album search's service against a release database stand-in on 127.0.0.1 (the screens'
    /// view models hold WPF images, which Mono cannot load).
    /// </summary>
    [TestFixture]
    public class AlbumSearchTests
    {
        [Test]
        public void ReleasesFoundByTextListTheirTracks()
        {
            using (var server = new LocalHttpServer())
            {
                // The server matches paths only, so any query string of the text search does not
                // matter. Release r3 has no artist credit at all.
                server.Add("release/", Encoding.UTF8.GetBytes(
                    "{\"releases\":[" +
                    "{\"id\":\"r1\",\"title\":\"Album\",\"artist-credit\":[{\"name\":\"A\",\"joinphrase\":\" feat. \"},{\"name\":\"B\"}]}," +
                    "{\"id\":\"r3\",\"title\":\"Other\"}]}"));
                // The tracks come from two media and are read in order; the second track has no
                // length and its own artist credit.
                server.Add("release/r1", Encoding.UTF8.GetBytes(
                    "{\"media\":[{\"tracks\":[{\"title\":\"One\",\"length\":185000}]}," +
                    "{\"tracks\":[{\"title\":\"Two\",\"length\":null,\"artist-credit\":[{\"name\":\"C\"}]}]}]}"));
                var defaultUrl = AbMusicSettings.Default.DatabaseUrl;
                AbMusicSettings.Default.DatabaseUrl = server.BaseUrl;
                try
                {
                    var service = new AbMusicService(null);
                    var releases = service.RecognizeReleasesByText("album");

                    Assert.AreEqual(new[] { "r1", "r3" }, releases.Select(r => r.Id).ToArray());
                    // Credits are joined with their join phrase: "A" + " feat. " + "B".
                    Assert.AreEqual("A feat. B", releases[0].ArtistName);

                    var tracks = service.GetTracksForRelease(releases[0]);
                    Assert.AreEqual(new[] { "One", "Two" }, tracks.Select(t => t.Title).ToArray());
                    // The first track has no credit of its own and takes the release's artist.
                    Assert.AreEqual(new[] { "A feat. B", "C" }, tracks.Select(t => t.ArtistName).ToArray());
                    Assert.AreEqual(new int?[] { 185000, null }, tracks.Select(t => t.Duration).ToArray());
                }
                finally
                {
                    AbMusicSettings.Default.DatabaseUrl = defaultUrl;
                }
            }
        }
    }
}
