/*
 * Runs YouTubeDlWrapper against a local HTTP server serving one DASH manifest, and checks the
 * formats it reads, the best formats it picks with and without filter options, and the error it
 * raises for a missing page. The server starts once per fixture on a free loopback port and
 * answers requests on a background task until teardown closes the listener.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using NUnit.Framework;
using PrideTia.Model;
using PrideTia.Model.DataTransferObjects;

namespace PrideTiaTests
{
    /// <summary>
    /// Runs the wrapper (and through it youtube-dl) against a DASH manifest served on 127.0.0.1.
    /// </summary>
    [TestFixture]
    public class YouTubeDlWrapperTests
    {
        /// <summary>
        /// Seven representations: two video-only mp4, two mp4 with video and audio codecs, one
        /// video-only webm, and one audio each in mp4 and webm. Each id is also its BaseURL, so a
        /// format's URL ends in its id.
        /// </summary>
        private static readonly string Manifest = "<?xml version=\"1.0\"?><MPD xmlns=\"urn:mpeg:dash:schema:mpd:2011\" type=\"static\" mediaPresentationDuration=\"PT3M25S\" minBufferTime=\"PT2S\" profiles=\"urn:mpeg:dash:profile:isoff-on-demand:2011\"><Period>"
            + "<AdaptationSet mimeType=\"video/mp4\">" + Rep("v720", "avc1.64001f", 720, 2000000) + Rep("v360", "avc1.4d401e", 360, 700000)
            + Rep("m360", "avc1.4d401e,mp4a.40.2", 360, 800000) + Rep("m144", "avc1.42c00d,mp4a.40.2", 144, 200000) + "</AdaptationSet>"
            + "<AdaptationSet mimeType=\"video/webm\">" + Rep("w360", "vp9", 360, 600000) + "</AdaptationSet>"
            + "<AdaptationSet mimeType=\"audio/mp4\">" + Rep("a128", "mp4a.40.2", 0, 128000) + "</AdaptationSet>"
            + "<AdaptationSet mimeType=\"audio/webm\">" + Rep("o160", "opus", 0, 160000) + "</AdaptationSet></Period></MPD>";

        private HttpListener _listener;
        private string _baseUrl;

        /// <summary>
        /// Height 0 marks an audio representation, which gets a sampling rate instead of a size.
        /// Otherwise width is height*16/9 in integer arithmetic: 720 gives 1280, 360 gives 640, 144
        /// gives 256.
        /// </summary>
        private static string Rep(string id, string codecs, int height, int bandwidth)
        {
            var size = height == 0 ? " audioSamplingRate=\"44100\"" : " width=\"" + height * 16 / 9 + "\" height=\"" + height + "\"";
            return "<Representation id=\"" + id + "\" codecs=\"" + codecs + "\" bandwidth=\"" + bandwidth + "\"" + size + "><BaseURL>" + id + "</BaseURL></Representation>";
        }

        [OneTimeSetUp]
        public void StartServer()
        {
            // The wrapper runs Assets/Binary/youtube-dl.exe relative to the working folder.
            Environment.CurrentDirectory = TestContext.CurrentContext.TestDirectory;
            // Port 0 lets the system pick a free port; the TcpListener is stopped again so
            // HttpListener can take that port.
            var port = new TcpListener(IPAddress.Loopback, 0);
            port.Start();
            _baseUrl = "http://127.0.0.1:" + ((IPEndPoint)port.LocalEndpoint).Port + "/";
            port.Stop();
            _listener = new HttpListener();
            // HttpListener prefixes must end in a slash, as _baseUrl does.
            _listener.Prefixes.Add(_baseUrl);
            _listener.Start();
            // Serve blocks in GetContext, so it runs on a pool thread instead of holding up setup.
            Task.Run(() => Serve());
        }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                var context = _listener.GetContext();
                // Only /song.mpd is found; any other path, such as missing.mp4, gets a 404 with a
                // short text body.
                var found = context.Request.Url.AbsolutePath == "/song.mpd";
                context.Response.StatusCode = found ? 200 : 404;
                context.Response.ContentType = "application/dash+xml";
                var body = Encoding.UTF8.GetBytes(found ? Manifest : "not found");
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        [OneTimeTearDown]
        public void StopServer()
        {
            _listener.Close();
        }

        /// <summary>
        /// Gives the last segment of a format's URL, which is its representation id, so assertions
        /// can name formats by id.
        /// </summary>
        private static string Best(Result result, int index)
        {
            return Path.GetFileName(result.Formats[index].Url);
        }

        [Test]
        public void GetResultsForUrl_WithoutOptions_ReadsFormatsAndPicksTheBest()
        {
            // Null options means no preferences.
            var result = new YouTubeDlWrapper().GetResultsForUrl(_baseUrl + "song.mpd", null);

            Assert.IsFalse(result.IsShallow);
            Assert.AreEqual(_baseUrl + "song.mpd", result.WebpageUrl);
            // One format per representation.
            Assert.AreEqual(7, result.Formats.Count);
            var aac = result.Formats.Find(f => f.Url.EndsWith("a128"));
            Assert.AreEqual("aac", aac.AudioCodec);
            Assert.AreEqual("128", aac.AudioBitRate);
            Assert.IsFalse(aac.HasVideoTrack);
            Assert.AreEqual("aac", YouTubeDlWrapper.GetAudioExtension(aac));
            Assert.AreEqual("vp9", result.Formats.Find(f => f.Url.EndsWith("w360")).VideoCodec);
            // Without options: v720 is the tallest video, m360 beats m144 among formats with both
            // tracks, o160 at 160k beats a128 at 128k, and m144 is the smallest video with audio.
            Assert.AreEqual("v720", Best(result, result.BestVideoFormat));
            Assert.AreEqual("m360", Best(result, result.BestVideoFormatWithAudio));
            Assert.AreEqual("o160", Best(result, result.BestAudioFormat));
            Assert.AreEqual("m144", Best(result, result.BestAudioFormatWithSmallestVideo));
        }

        [Test]
        public void GetResultsForUrl_WithOptions_PrefersTheirHeightAndFormats()
        {
            var options = new YouTubeDlWrapper.FormatFilterOptions { PreferredAudioFormat = "aac", PreferredVideoFormat = "webm", PreferredHeight = 480 };

            var result = new YouTubeDlWrapper().GetResultsForUrl(_baseUrl + "song.mpd", options);

            // Preferring webm picks w360 over the taller v720; m360 stays best with audio, and
            // preferring aac picks a128 over the higher-rate o160.
            Assert.AreEqual("w360", Best(result, result.BestVideoFormat));
            Assert.AreEqual("m360", Best(result, result.BestVideoFormatWithAudio));
            Assert.AreEqual("a128", Best(result, result.BestAudioFormat));
        }

        [Test]
        public void GetResultsForUrl_PageNotFound_ThrowsAndKeepsTheErrorOutput()
        {
            var wrapper = new YouTubeDlWrapper();

            // The missing page makes the run fail with UnknownError, and the wrapper keeps the
            // error output, which contains the server's 404.
            var ex = Assert.Throws<YoutubeDlException>(() => wrapper.GetResultsForUrl(_baseUrl + "missing.mp4", null));

            Assert.AreEqual(YouTubeDlWrapper.YoutubeDlError.UnknownError, ex.Error);
            StringAssert.Contains("404", wrapper.GetErrorString());
        }
    }
}
