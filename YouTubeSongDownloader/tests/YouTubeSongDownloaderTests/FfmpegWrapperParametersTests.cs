/*
 * Pins the exact ffmpeg argument string GenerateParameters builds from a parameter set: the
 * inputs, a copy, remove or convert mode per stream, and flags for metadata, bitrate, codec,
 * scaling, quality and the AAC filter. Create fills in the output, the two modes and the inputs;
 * each test then sets the extra fields for one case.
 */
using NUnit.Framework;
using YouTubeSongDownloader.Model.Ffmpeg;
using Mode = YouTubeSongDownloader.Model.Ffmpeg.FfmpegWrapperParameters.FfmpegStreamCopyMode;

namespace YouTubeSongDownloaderTests
{
    /// <summary>
    /// The ffmpeg command lines of the conversions, with the parameters FfmpegWrapper sets for each.
    /// </summary>
    [TestFixture]
    public class FfmpegWrapperParametersTests
    {
        /// <summary>
        /// Paths come out quoted and prefixed with \\?\, so "/tmp/v.webm" is expected as this
        /// string; the output path gets the same prefix.
        /// </summary>
        private const string Video = @"\\?\/tmp/v.webm";
        private const string Audio = @"\\?\/tmp/a.m4a";

        private static FfmpegWrapperParameters Create(string output, Mode video, Mode audio, params string[] inputs)
        {
            var parameters = new FfmpegWrapperParameters { OutputFile = output, VideoStreamCopyMode = video, AudioStreamCopyMode = audio };
            parameters.InputFiles.AddRange(inputs);
            return parameters;
        }

        [Test]
        public void MetadataReadsTheInputOnly()
        {
            var parameters = Create("/tmp/x.mp4", Mode.ExactCopy, Mode.ExactCopy, "/tmp/v.webm");
            parameters.JustGetMetaInfo = true;
            // With JustGetMetaInfo only the input is named, followed by a trailing space; the
            // modes and the output are left out.
            Assert.AreEqual("-i \"" + Video + "\" ", parameters.GenerateParameters());
        }

        [Test]
        public void ExtractAudioCopiesTheAudioAndDropsTheVideo()
        {
            var parameters = Create("/tmp/a.m4a", Mode.Remove, Mode.ExactCopy, "/tmp/v.webm");
            // Remove gives -vn and ExactCopy gives "-acodec copy".
            Assert.AreEqual("-i \"" + Video + "\" -vn -acodec copy \"" + Audio + "\"", parameters.GenerateParameters());
        }

        [TestCase(CodecInfo.AudioFormatType.MP3, "mp3")]
        [TestCase(CodecInfo.AudioFormatType.Vorbis, "libvorbis")]
        [TestCase(CodecInfo.AudioFormatType.Opus, "libopus")]
        public void ConvertAudioEncodesAtTheBitrate(CodecInfo.AudioFormatType format, string encoder)
        {
            var parameters = Create("/tmp/a.m4a", Mode.Remove, Mode.Convert, "/tmp/v.webm");
            parameters.AudioFormat = format;
            parameters.AudioBitrate = 192;
            // The bitrate is written in kilobits with a k suffix, 192 becoming "-ab 192k", before
            // the encoder the format maps to.
            Assert.AreEqual("-i \"" + Video + "\" -vn -ab 192k -acodec " + encoder + " \"" + Audio + "\"", parameters.GenerateParameters());
        }

        [TestCase(CodecInfo.VideoFormatType.Avi, "libxvid")]
        [TestCase(CodecInfo.VideoFormatType.Mpeg4, "mpeg4")]
        public void ConvertVideoReencodesWebmWithTheSameQuality(CodecInfo.VideoFormatType format, string encoder)
        {
            var parameters = Create("/tmp/a.m4a", Mode.Convert, Mode.ExactCopy, "/tmp/v.webm");
            parameters.VideoFormat = format;
            parameters.UseSameQuality = true;
            // UseSameQuality appends -qscale 0 after the codecs.
            Assert.AreEqual("-i \"" + Video + "\" -vcodec " + encoder + " -acodec copy -qscale 0 \"" + Audio + "\"", parameters.GenerateParameters());
        }

        [Test]
        public void ScaledVideoGetsTheHeightFilter()
        {
            var parameters = Create("/tmp/a.m4a", Mode.Convert, Mode.ExactCopy, "/tmp/v.webm");
            parameters.ShouldBeScaled = true;
            parameters.Height = 720;
            // scale=-2:720 sets the height to 720 and lets ffmpeg choose a width that keeps the
            // aspect ratio and is divisible by two; no -vcodec appears in this case.
            Assert.AreEqual("-i \"" + Video + "\" -acodec copy -vf scale=-2:720 -qscale 0 \"" + Audio + "\"", parameters.GenerateParameters());
        }

        [Test]
        public void CombineTakesBothInputsAndTheAacRetryAddsTheFilter()
        {
            var parameters = Create("/tmp/a.m4a", Mode.ExactCopy, Mode.ExactCopy, "/tmp/v.webm", "/tmp/a.m4a");
            // Each input gets its own -i, in the order added.
            Assert.AreEqual("-i \"" + Video + "\" -i \"" + Audio + "\" -vcodec copy -acodec copy \"" + Audio + "\"", parameters.GenerateParameters());

            parameters.UseAacAdtstoasc = true;
            // The retry flag adds the aac_adtstoasc bitstream filter right after the audio codec.
            StringAssert.EndsWith("-acodec copy -bsf:a aac_adtstoasc \"" + Audio + "\"", parameters.GenerateParameters());
        }
    }
}
