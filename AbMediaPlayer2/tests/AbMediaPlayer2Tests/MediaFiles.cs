/*
 * Creates test media by running ffmpeg as found on the PATH. NewFolder makes a randomly named
 * folder under the temp path. Audio and Video each write a one-second generated file into a
 * folder, failing the current test if ffmpeg exits with a nonzero code.
 */
using System.Diagnostics;
using System.IO;
using NUnit.Framework;

namespace AbMediaPlayer2Tests
{
    /// <summary>
    /// Makes small real media files with ffmpeg in a new temp folder.
    /// </summary>
    internal static class MediaFiles
    {
        public static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "AbMediaPlayer2Tests", Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>A one-second sine tone.</summary>
        public static string Audio(string folder, string name)
        {
            return Make(folder, name, "-f lavfi -i sine=frequency=440:duration=1");
        }

        /// <summary>A one-second 64x64 test picture.</summary>
        public static string Video(string folder, string name)
        {
            return Make(folder, name, "-f lavfi -i testsrc=size=64x64:rate=10:duration=1 -pix_fmt yuv420p");
        }

        private static string Make(string folder, string name, string input)
        {
            string path = Path.Combine(folder, name);
            // -y overwrites an existing file, and the output path is quoted so names with spaces
            // work. ffmpeg picks the container from the name's extension.
            var info = new ProcessStartInfo("ffmpeg", "-loglevel error -y " + input + " \"" + path + "\"")
            {
                UseShellExecute = false,
                RedirectStandardError = true
            };
            using (Process ffmpeg = Process.Start(info))
            {
                // Stderr is read to its end before WaitForExit, so a full pipe cannot stall
                // ffmpeg; the text becomes the assert message.
                string error = ffmpeg.StandardError.ReadToEnd();
                ffmpeg.WaitForExit();
                Assert.AreEqual(0, ffmpeg.ExitCode, "ffmpeg failed: " + error);
            }

            return path;
        }
    }
}
