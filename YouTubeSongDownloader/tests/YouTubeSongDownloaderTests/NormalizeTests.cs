/*
 * Makes a quiet AAC tone with ffmpeg, measures its mean loudness with volumedetect, runs
 * AbNormalize.Api.NormalizeFile on it and checks that the same file became more than 10 dB louder
 * with no other file left behind. RunFfmpeg serves both for making and for measuring the file, and
 * it finds the binary relative to the current directory, so the test switches to the test
 * directory first and switches back in finally.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using AbNormalize.ViewModel.Vo;
using NUnit.Framework;

namespace YouTubeSongDownloaderTests
{
    /// <summary>
    /// The pipeline's "normalize" step through the program's ffmpeg (here the shim in
    /// Assets/Binary that runs Debian's ffmpeg).
    /// </summary>
    [TestFixture]
    public class NormalizeTests
    {
        /// <summary>
        /// Runs the ffmpeg binary with -nostdin so it never waits on console input, and returns its
        /// standard error, where ffmpeg writes its log and the volumedetect figures.
        /// </summary>
        private static string RunFfmpeg(string arguments)
        {
            var process = Process.Start(new ProcessStartInfo(Path.Combine("Assets", "Binary", "ffmpeg.exe"), "-nostdin " + arguments)
            {
                UseShellExecute = false,
                RedirectStandardError = true
            });
            // Reading the error stream to its end before waiting keeps ffmpeg from blocking on a
            // full pipe while the test waits for it to exit.
            var error = process.StandardError.ReadToEnd();
            process.WaitForExit();
            return error;
        }

        private static double MeanVolume(string path)
        {
            // Decoding into the null muxer makes volumedetect print a line such as "mean_volume:
            // -32.5 dB", whose number the group captures.
            var match = Regex.Match(RunFfmpeg("-i \"" + path + "\" -af volumedetect -f null -"), "mean_volume: (-?[0-9.]+) dB");
            // The invariant culture reads the dot as the decimal separator whatever the machine's
            // locale.
            return double.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture);
        }

        [Test]
        public void QuietFileIsMadeLouderInPlace()
        {
            var previousDirectory = Environment.CurrentDirectory;
            Environment.CurrentDirectory = TestContext.CurrentContext.TestDirectory;
            // A GUID-named folder keeps repeated or parallel runs apart and lets finally delete
            // everything the test made.
            var folder = Path.Combine(Path.GetTempPath(), "Normalize" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                var path = Path.Combine(folder, "song.m4a");
                // A 3-second 440 Hz sine scaled to 5% amplitude, about 26 dB below the unscaled
                // tone.
                RunFfmpeg("-f lavfi -i \"sine=frequency=440:duration=3\" -af volume=0.05 -c:a aac \"" + path + "\"");
                var before = MeanVolume(path);
                var status = new StatusVo();

                AbNormalize.Api.NormalizeFile(status, path).Wait();

                Assert.IsFalse(status.HasError, status.Status);
                // Only the original path may remain, so the file was rewritten in place with no
                // temporary or extra output left beside it.
                Assert.AreEqual(new[] { path }, Directory.GetFiles(folder));
                // For example, a file measured at -30 dB before must measure above -20 dB after.
                Assert.Greater(MeanVolume(path), before + 10);
            }
            finally
            {
                Environment.CurrentDirectory = previousDirectory;
                Directory.Delete(folder, true);
            }
        }
    }
}
