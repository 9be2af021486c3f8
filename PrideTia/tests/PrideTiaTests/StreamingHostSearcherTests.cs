/*
 * Checks the URL rules of two video hosts: each case feeds one URL form, or plain text, to
 * GetVideoId and IsDirectUrl, and expects the same id for every form of a host, or no match at all
 * for text.
 */
using NUnit.Framework;
using PrideTia.Model.Api;

namespace PrideTiaTests
{
    /// <summary>
    /// The searchers' URL rules. The searchers hand GetVideoId and IsDirectUrl to these patterns;
    /// they cannot be loaded here themselves, as their GetLogo returns a WPF type.
    /// </summary>
    [TestFixture]
    public class StreamingHostSearcherTests
    {
        /// <summary>
        /// Forms covered: a mobile host with v as a later query parameter, no scheme with an embed
        /// path, a shorts path, and the short host with a leading space and a time parameter.
        /// </summary>
        [TestCase("http://m.youtube.com/watch?feature=share&v=dQw4w9WgXcQ&t=5")]
        [TestCase("youtube.com/embed/dQw4w9WgXcQ")]
        [TestCase("https://www.youtube.com/shorts/dQw4w9WgXcQ")]
        [TestCase(" https://youtu.be/dQw4w9WgXcQ?t=42")]
        public void YouTube_UrlForms_GiveTheVideoId(string url)
        {
            Assert.AreEqual("dQw4w9WgXcQ", VideoUrlPattern.YouTube.GetVideoId(url));
            Assert.IsTrue(VideoUrlPattern.YouTube.IsDirectUrl(url));
        }

        /// <summary>
        /// The id is either the last path segment or the isrc query parameter.
        /// </summary>
        [TestCase("https://www.vevo.com/watch/rick-astley/never-gonna-give-you-up/GB1108700010")]
        [TestCase("https://embed.vevo.com/?isrc=GB1108700010&autoplay=1")]
        public void Vevo_UrlForms_GiveTheVideoId(string url)
        {
            Assert.AreEqual("GB1108700010", VideoUrlPattern.Vevo.GetVideoId(url));
            Assert.IsTrue(VideoUrlPattern.Vevo.IsDirectUrl(url));
        }

        [TestCase("never gonna give you up")]
        public void YouTube_OtherText_IsNoDirectUrl(string text)
        {
            // Text that is no URL gives an empty string, not null.
            Assert.AreEqual(string.Empty, VideoUrlPattern.YouTube.GetVideoId(text));
            Assert.IsFalse(VideoUrlPattern.YouTube.IsDirectUrl(text));
        }

        [TestCase("never gonna give you up")]
        public void Vevo_OtherText_IsNoDirectUrl(string text)
        {
            // Only IsDirectUrl is checked for this host.
            Assert.IsFalse(VideoUrlPattern.Vevo.IsDirectUrl(text));
        }
    }
}
