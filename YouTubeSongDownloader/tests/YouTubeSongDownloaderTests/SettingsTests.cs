/*
 * Checks that Settings turns its chosen formats, resolution and flags into post-process options,
 * and that settings stored with XmlModelStorer replace a fresh instance when fetched. SetUp gives
 * each test an AppInformation with its own app name, which both AbstractApplication and
 * XmlModelStorer then use, and TearDown deletes the storage folder derived from that name, so
 * stored XML never reaches another test or run.
 */
using System.IO;
using AbCommons.Models;
using KKCore;
using KKCore.Model.Api;
using NUnit.Framework;
using YouTubeSongDownloader.Model.Ffmpeg;
using YouTubeSongDownloader.ViewModel.ValueObjects;

namespace YouTubeSongDownloaderTests
{
    [TestFixture]
    public class SettingsTests
    {
        /// <summary>
        /// Held so TearDown computes the same storage path the test wrote to.
        /// </summary>
        private AppInformation _information;

        [SetUp]
        public void SetUp()
        {
            // The GUID gives every test its own storage folder.
            _information = new AppInformation { AppName = "YouTubeSongDownloaderTests-" + System.Guid.NewGuid() };
            AbstractApplication.Information = _information;
        }

        [TearDown]
        public void TearDown()
        {
            var path = XmlModelStorer.GetStoragePath(_information);
            // A test that stored nothing may leave no folder to delete.
            if (Directory.Exists(path))
            {
                Directory.Delete(path, true);
            }
        }

        [Test]
        public void DefaultPostProcessOptionsFollowTheSettings()
        {
            var settings = new Settings();
            var options = settings.GenerateDefaultPostProcessOptions();

            Assert.AreEqual(CodecInfo.AudioFormatType.MP3, options.AudioFormat.Format);
            Assert.AreEqual(CodecInfo.VideoFormatType.Mpeg4, options.VideoFormat.Format);
            Assert.AreEqual(Resolution.x1080, options.Resolution.Resolution);
            Assert.IsTrue(options.OverrideExisting);
            Assert.IsTrue(options.UseAudioFormat);
            Assert.AreEqual(settings.MusicDownloadFolder, options.AudioTargetLocation);
            Assert.AreEqual(settings.VideoDownloadFolder, options.VideoTargetLocation);

            // The assertions below rely on index 3 of AudioFormats being Vorbis and index 1 of
            // Resolutions being x720, so reordering those lists breaks this test.
            settings.AudioFormat = settings.AudioFormats[3];
            settings.Resolution = settings.Resolutions[1];
            settings.OverrideExistingFiles = false;
            options = settings.GenerateDefaultPostProcessOptions();
            Assert.AreEqual(CodecInfo.AudioFormatType.Vorbis, options.AudioFormat.Format);
            Assert.AreEqual(Resolution.x720, options.Resolution.Resolution);
            Assert.IsFalse(options.OverrideExisting);
        }

        [Test]
        public void StoredSettingsReplaceTheDefaultsWhenFetched()
        {
            var stored = new Settings { ShouldConvertAudio = false, OverrideExistingFiles = false };
            stored.AudioFormat = stored.AudioFormats[1];
            object model = stored;
            // StoreModel takes its model by reference as object, hence the variable typed object.
            XmlModelStorer.StoreModel(ref model, _information);

            object fetched = new Settings();
            // The default instance is kept so the test can prove FetchModel put a new object into
            // the variable instead of filling the old one.
            var defaults = fetched;
            XmlModelStorer.FetchModel(ref fetched, _information);

            Assert.AreNotSame(defaults, fetched);
            var settings = (Settings)fetched;
            Assert.AreEqual(CodecInfo.AudioFormatType.AAC, settings.AudioFormat.Format);
            Assert.IsFalse(settings.ShouldConvertAudio);
            Assert.IsFalse(settings.ShouldChangeAudioBitrate);
            Assert.IsFalse(settings.OverrideExistingFiles);
        }
    }
}
