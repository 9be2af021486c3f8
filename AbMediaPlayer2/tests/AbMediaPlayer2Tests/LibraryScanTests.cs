/*
 * Tests MediaProviderHelper.GetMediaItemsAsync against one temp library made once for the fixture:
 * an mp3 and an mp4 from ffmpeg, plus a text file. Scan starts the scan, optionally acts on the
 * disk while it runs, then waits up to 30 s for OnItemsLoaded and returns the delivered items. The
 * tests check each item's fields, that a file path and its own folder yield the folder's items
 * only once, and that missing or deleted folders add nothing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using AbMediaPlayer2.Helper;
using AbMediaPlayer2.Model;
using NUnit.Framework;

namespace AbMediaPlayer2Tests
{
    /// <summary>
    /// The library scan: MediaProviderHelper.GetMediaItemsAsync, as MediaViewModel starts it,
    /// on a folder of real files.
    /// </summary>
    [TestFixture]
    public class LibraryScanTests
    {
        private string _folder;
        private string _audioPath;
        private string _videoPath;

        [OneTimeSetUp]
        public void MakeLibrary()
        {
            _folder = MediaFiles.NewFolder();
            _audioPath = MediaFiles.Audio(_folder, "tone.mp3");
            _videoPath = MediaFiles.Video(_folder, "clip.mp4");
            // A non-media file, so the scans can show it is left out.
            File.WriteAllText(Path.Combine(_folder, "notes.txt"), "not media");
        }

        [OneTimeTearDown]
        public void DeleteLibrary()
        {
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// afterStart runs on the test thread right after the scan is started, so it can change the
        /// disk while the scan may still be running; null skips it.
        /// </summary>
        private static List<MediaItem> Scan(Action afterStart, params string[] libraryPaths)
        {
            var helper = new MediaProviderHelper();
            ObservableCollection<MediaItem> loaded = null;
            var done = new ManualResetEventSlim();
            helper.OnItemsLoaded += items =>
            {
                loaded = items;
                done.Set();
            };

            helper.GetMediaItemsAsync(libraryPaths);
            afterStart?.Invoke();

            Assert.IsTrue(done.Wait(30000), "The scan did not finish.");
            // loaded is read only after done is set, so it is the collection the event delivered.
            return loaded.ToList();
        }

        [Test]
        public void ScanOfAFolderGivesItsAudioAndVideoItems()
        {
            List<MediaItem> items = Scan(null, _folder);

            Assert.AreEqual(2, items.Count, "notes.txt is no media and is skipped");
            var audio = items.OfType<AudioItem>().Single();
            Assert.AreEqual(_audioPath, audio.Path);
            Assert.AreEqual("tone", audio.Title, "an untagged file is named after the file");
            Assert.AreEqual("0:01", audio.MediaLength);
            Assert.AreEqual("taglib/mp3", audio.MimeType);
            Assert.AreEqual(new FileInfo(_audioPath).Length, audio.size);

            var video = items.OfType<VideoItem>().Single();
            Assert.AreEqual(_videoPath, video.Path);
            Assert.AreEqual("clip", video.Title);
            Assert.AreEqual("0:01", video.MediaLength);
            Assert.AreEqual("taglib/mp4", video.MimeType);
            Assert.AreEqual(new FileInfo(_videoPath).Length, video.size);
        }

        [Test]
        public void AFilePathScansItsFolderOnceAndAMissingFolderIsSkipped()
        {
            string missing = Path.Combine(_folder, "missing");

            // _audioPath lies inside _folder, so passing both, with a missing folder between them,
            // must still give each file once; AreEquivalent ignores order.
            List<MediaItem> items = Scan(null, _audioPath, missing, _folder);

            CollectionAssert.AreEquivalent(new[] { _audioPath, _videoPath }, items.Select(i => i.Path));
        }

        [Test]
        public void AFolderDeletedWhileTheScanRunsIsSkipped()
        {
            // The 100 copies make the scan of "many" take a while, so "deleted" may already be
            // gone when the scan reaches it. Either way only the 100 copies may be counted.
            string many = Directory.CreateDirectory(Path.Combine(_folder, "many")).FullName;
            for (int i = 0; i < 100; i++)
            {
                File.Copy(_audioPath, Path.Combine(many, i + ".mp3"));
            }
            string deleted = Directory.CreateDirectory(Path.Combine(_folder, "deleted")).FullName;

            List<MediaItem> items = Scan(() => Directory.Delete(deleted), many, deleted);

            Assert.AreEqual(100, items.Count);
        }
    }
}
