/*
 * Tests the path from FileHandlingService.AddIdleItem to AddMediaItemEvent using real files made
 * by ffmpeg. Each test gets a fresh folder and a fresh service, then waits on a
 * ManualResetEventSlim that the handler sets. The tests check the raised item's type and path,
 * that a locked or non-media file is not raised, and that a path queued from inside the handler is
 * still raised after the first.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading;
using AbMediaPlayer2.Model;
using AbMediaPlayer2.Service;
using NUnit.Framework;

namespace AbMediaPlayer2Tests
{
    /// <summary>
    /// A file added to a library folder: MediaViewModel hands each path its folder watcher reports
    /// to FileHandlingService.AddIdleItem, which raises AddMediaItemEvent (within 5 s) once the
    /// file can be read.
    /// </summary>
    [TestFixture]
    public class FileAddedTests
    {
        private string _folder;
        private FileHandlingService _service;
        private MediaItem _added;
        /// <summary>
        /// The handler sets this, so Wait(timeout) returns true only if the event arrived before
        /// the timeout; _added holds the item that event carried.
        /// </summary>
        private ManualResetEventSlim _raised;

        [SetUp]
        public void StartService()
        {
            _folder = MediaFiles.NewFolder();
            _raised = new ManualResetEventSlim();
            _service = new FileHandlingService();
            _service.AddMediaItemEvent += (sender, item) =>
            {
                _added = item;
                _raised.Set();
            };
        }

        [TearDown]
        public void DeleteFolder()
        {
            Directory.Delete(_folder, true);
        }

        [Test]
        public void ANewMediaFileIsRaisedAsItem()
        {
            string path = MediaFiles.Audio(_folder, "new.mp3");

            _service.AddIdleItem(path);

            Assert.IsTrue(_raised.Wait(15000), "AddMediaItemEvent was not raised.");
            Assert.IsInstanceOf<AudioItem>(_added);
            Assert.AreEqual(path, _added.Path);
        }

        [Test]
        public void AFileStillLockedIsRaisedOnlyAfterItIsFree()
        {
            string path = MediaFiles.Video(_folder, "copying.mp4");

            // FileShare.None makes every other open of the file fail until the using block ends,
            // as with a file still being copied. The 7 s wait is longer than the 5 s in which the
            // service raises a free file.
            using (new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
            {
                _service.AddIdleItem(path);
                Assert.IsFalse(_raised.Wait(7000), "raised while the file was locked");
            }

            // Once the stream is disposed, the same pending path must still produce the event; the
            // test does not call AddIdleItem again.
            Assert.IsTrue(_raised.Wait(15000), "AddMediaItemEvent was not raised after the lock.");
            Assert.IsInstanceOf<VideoItem>(_added);
        }

        [Test]
        public void ANonMediaFileIsNotRaised()
        {
            string path = Path.Combine(_folder, "readme.txt");
            File.WriteAllText(path, "text");

            _service.AddIdleItem(path);

            // A .txt path gives no item; the test can only show that none arrived within 7 s.
            Assert.IsFalse(_raised.Wait(7000));
        }

        [Test]
        public void APathQueuedWhileItemsAreRaisedIsRaisedOnTheNextTick()
        {
            string first = MediaFiles.Audio(_folder, "first.mp3");
            string second = MediaFiles.Audio(_folder, "second.mp3");
            var raised = new List<string>();
            var secondRaised = new ManualResetEventSlim();
            // This handler is added on top of the SetUp one. When the first item arrives it queues
            // the second path from inside the event, and only the second item sets secondRaised.
            _service.AddMediaItemEvent += (sender, item) =>
            {
                raised.Add(item.Path);
                if (item.Path == first)
                {
                    _service.AddIdleItem(second);
                }
                else
                {
                    secondRaised.Set();
                }
            };

            _service.AddIdleItem(first);

            Assert.IsTrue(secondRaised.Wait(20000), "The path queued meanwhile was not raised.");
            // Both paths arrive, first before second, so a path added while items are being raised
            // is neither lost nor raised out of order.
            CollectionAssert.AreEqual(new[] { first, second }, raised);
        }
    }
}
