/*
 * Downloads real bytes from a LocalHttpServer into a fresh temporary folder per test and checks
 * the final state and the files, covering single files, resumed transfers, a manager that is
 * already running, groups of streams and an HLS container. RunToStop starts each download, waits
 * for Stopped and insists it is raised exactly once. SetUp and TearDown create and remove the
 * server and folder and reset the shared retry limit.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using AbDownloader.ContainerParser;
using AbDownloader.Core;
using AbDownloader.Data;
using AbDownloader.ProtocolHandler;
using NUnit.Framework;

namespace YouTubeSongDownloaderTests
{
    /// <summary>
    /// The download rules the pipeline rests on: the program keeps one running manager and adds
    /// to it a file, an HLS container, or a group of streams whose Stopped starts post-processing.
    /// </summary>
    [TestFixture]
    public class DownloadRulesTests
    {
        /// <summary>
        /// A new server per test, so paths added by one test never answer another's requests.
        /// </summary>
        private LocalHttpServer _server;
        private string _folder;

        [SetUp]
        public void SetUp()
        {
            _server = new LocalHttpServer();
            // A GUID name keeps each test's folder apart; TearDown deletes it with all its
            // contents, only if something created it.
            _folder = Path.Combine(Path.GetTempPath(), "DownloadRules" + Guid.NewGuid().ToString("N"));
        }

        [TearDown]
        public void TearDown()
        {
            _server.Dispose();
            // The retry limit lives on a shared instance; one test sets it to -1, and 3 is put
            // back so later tests do not inherit that.
            HttpHandlerSettings.Instance.MaxErrors = 3;
            if (Directory.Exists(_folder)) Directory.Delete(_folder, true);
        }

        private static byte[] Data(int length, int seed)
        {
            // Byte i is (i * 7 + seed) cut to its low eight bits, e.g. Data(3, 1) gives 1, 8, 15;
            // different seeds give different contents, so swapped or badly joined files fail the
            // comparison.
            return Enumerable.Range(0, length).Select(i => (byte) (i * 7 + seed)).ToArray();
        }

        private DownloadItem Item(Uri url, string fileName)
        {
            return new DownloadItem(new DownloadItemData(url, _folder, fileName, true));
        }

        /// <summary>
        /// Starts the item and returns its state when it raises Stopped.
        /// </summary>
        private static DownloadState RunToStop(IDownloadItem item, Action start)
        {
            var stopped = new ManualResetEventSlim();
            var count = 0;
            item.Stopped += (sender, e) =>
            {
                Interlocked.Increment(ref count);
                stopped.Set();
            };
            start();
            Assert.IsTrue(stopped.Wait(TimeSpan.FromSeconds(20)), "Stopped was not raised");
            // The extra 200 ms gives a second Stopped time to arrive, so the count check can catch
            // it.
            Thread.Sleep(200);
            Assert.AreEqual(1, count, "Stopped raised more than once");
            return item.State.State;
        }

        [Test]
        public void ItemDownloadsTheFileIntoItsDestination()
        {
            var body = Data(300000, 1);
            var item = Item(_server.Add("song.webm", body), "song.webm");

            Assert.AreEqual(DownloadState.LocalCopied, RunToStop(item, item.DownloadAsync));
            CollectionAssert.AreEqual(body, File.ReadAllBytes(item.DownloadData.FileDestination));
        }

        [Test]
        public void BrokenTransferIsResumedFromTheBytesAlreadyThere()
        {
            var body = Data(400000, 9);
            // true makes the body break off half way, so the item only finishes if it resumes with
            // a range request.
            var item = Item(_server.Add("cut.webm", body, true), "cut.webm");

            Assert.AreEqual(DownloadState.LocalCopied, RunToStop(item, item.DownloadAsync));
            CollectionAssert.AreEqual(body, File.ReadAllBytes(item.DownloadData.FileDestination));
        }

        [Test]
        public void RunningManagerDownloadsAnItemAddedLater()
        {
            var manager = new DownloadManager();
            manager.DownloadAsync();
            var body = Data(1000, 2);
            var item = Item(_server.Add("late.m4a", body), "late.m4a");

            // The manager runs before the item exists; adding it to DownloadItems alone must start
            // its download.
            Assert.AreEqual(DownloadState.LocalCopied, RunToStop(item, () => manager.DownloadItems.Add(item)));
            CollectionAssert.AreEqual(body, File.ReadAllBytes(item.DownloadData.FileDestination));
        }

        [Test]
        public void GroupOfTwoStreamsStopsOnceWithLocalCopiedWhenBothAreThere()
        {
            var manager = new DownloadManager();
            manager.DownloadAsync();
            var video = Item(_server.Add("v.mp4", Data(200000, 3)), "song.mp4");
            var audio = Item(_server.Add("a.m4a", Data(5000, 4)), "song.m4a");
            // The group is itself a manager with its own data; its Stopped is awaited, and both
            // files must then have their full lengths.
            var group = new DownloadManager { DownloadData = new DownloadItemData() };
            group.DownloadItems.Add(video);
            group.DownloadItems.Add(audio);

            Assert.AreEqual(DownloadState.LocalCopied, RunToStop(group, () => manager.DownloadItems.Add(group)));
            Assert.AreEqual(200000, new FileInfo(video.DownloadData.FileDestination).Length);
            Assert.AreEqual(5000, new FileInfo(audio.DownloadData.FileDestination).Length);
        }

        [Test]
        public void GroupWithAMissingStreamStopsWithErrorEvenWithUnlimitedRetries()
        {
            // The program allows unlimited retries; a 404 must still end the item.
            HttpHandlerSettings.Instance.MaxErrors = -1;
            var group = new DownloadManager();
            group.DownloadItems.Add(Item(_server.Add("v.mp4", Data(100, 5)), "song.mp4"));
            // This path is never added, so the server answers 404; with unlimited retries the
            // group must still stop with Error, and the failing item is the second one.
            group.DownloadItems.Add(Item(new Uri(_server.BaseUrl + "missing.m4a"), "song.m4a"));

            Assert.AreEqual(DownloadState.Error, RunToStop(group, group.DownloadAsync));
            Assert.AreEqual(DownloadState.Error, group.DownloadItems[1].State.State);
        }

        [Test]
        public void ContainerFollowsTheBestVariantAndJoinsItsSegments()
        {
            var segments = new[] { Data(1000, 6), Data(2000, 7), Data(500, 8) };
            for (var i = 0; i < segments.Length; i++) _server.Add("hls/high/s" + i + ".ts", segments[i]);
            _server.Add("hls/high/index.m3u8", Encoding.ASCII.GetBytes(
                "#EXTM3U\n#EXT-X-TARGETDURATION:5\n#EXTINF:5.0,\ns0.ts\n#EXTINF:5.0,\ns1.ts\n#EXTINF:2.0,\ns2.ts\n#EXT-X-ENDLIST\n"));
            // The first variant has the higher AVERAGE-BANDWIDTH but the lower BANDWIDTH, and its
            // files are never served; the download only succeeds if the container follows the
            // 800000 variant.
            var master = _server.Add("hls/master.m3u8", Encoding.ASCII.GetBytes(
                "#EXTM3U\n#EXT-X-STREAM-INF:AVERAGE-BANDWIDTH=900000,BANDWIDTH=100000\nlow/index.m3u8\n" +
                "#EXT-X-STREAM-INF:BANDWIDTH=800000,RESOLUTION=640x360\nhigh/index.m3u8\n"));
            var container = new DownloadContainer(new M3U8Parser(), master, "song.mp4", _folder);

            Assert.AreEqual(DownloadState.LocalCopied, RunToStop(container, container.DownloadAsync));
            // The output must be the three segments back to back in playlist order, 1000 + 2000 +
            // 500 = 3500 bytes.
            CollectionAssert.AreEqual(segments.SelectMany(s => s).ToArray(), File.ReadAllBytes(Path.Combine(_folder, "song.mp4")));
        }
    }
}
