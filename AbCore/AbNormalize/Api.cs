using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using AbNormalize.ViewModel.Vo;

namespace AbNormalize
{
    /// <summary>
    /// Loudness normalization (EBU R128) of a media file in place, with ffmpeg's loudnorm filter in
    /// two passes: the first measures the file, the second applies one linear gain.
    /// </summary>
    public static class Api
    {
        /// <summary>
        /// The ffmpeg the program ships, relative to the working folder.
        /// </summary>
        private static readonly string FfmpegPath = Path.Combine("Assets", "Binary", "ffmpeg.exe");

        private const string Target = "I=-16:TP=-1.5:LRA=11";

        private static readonly string[] MeasuredValues = { "input_i", "input_tp", "input_lra", "input_thresh", "target_offset" };
        private static readonly string[] FilterParameters = { "measured_I", "measured_TP", "measured_LRA", "measured_thresh", "offset" };

        /// <summary>
        /// Video streams are copied and the audio is encoded again with its sample rate and bitrate.
        /// A file that cannot be measured or encoded is left as it was and the status says so.
        /// </summary>
        public static Task NormalizeFile(StatusVo status, string path)
        {
            return Task.Run(() => Normalize(status, path));
        }

        private static void Normalize(StatusVo status, string path)
        {
            status.HasError = false;
            var measure = RunFfmpeg("-hide_banner -nostdin -i \"" + path + "\" -vn -af loudnorm=" + Target +
                                    ":print_format=json -f null -");
            var filter = new StringBuilder("loudnorm=" + Target);
            for (var i = 0; i < MeasuredValues.Length; i++)
            {
                var value = Regex.Match(measure, "\"" + MeasuredValues[i] + "\"\\s*:\\s*\"(-?[0-9.]+)\"");
                if (!value.Success)
                {
                    Fail(status, "The loudness of " + path + " could not be measured.");
                    return;
                }
                filter.Append(':').Append(FilterParameters[i]).Append('=').Append(value.Groups[1].Value);
            }
            filter.Append(":linear=true");

            var audio = Regex.Match(measure, "Audio: [^\\n]*?(\\d+) Hz[^\\n]*");
            var bitrate = Regex.Match(audio.Value, "(\\d+) kb/s");
            var tempPath = Path.Combine(Path.GetDirectoryName(path) ?? string.Empty,
                Path.GetFileNameWithoutExtension(path) + ".normalized" + Path.GetExtension(path));
            RunFfmpeg("-hide_banner -nostdin -y -i \"" + path + "\" -map_metadata 0 -c:v copy -af " + filter +
                      " -ar " + audio.Groups[1].Value + (bitrate.Success ? " -b:a " + bitrate.Groups[1].Value + "k" : string.Empty) +
                      " \"" + tempPath + "\"");
            if (!File.Exists(tempPath) || new FileInfo(tempPath).Length == 0)
            {
                File.Delete(tempPath);
                Fail(status, "ffmpeg could not write the normalized " + path + ".");
                return;
            }
            File.Delete(path);
            File.Move(tempPath, path);
        }

        private static void Fail(StatusVo status, string message)
        {
            status.Status = message;
            status.HasError = true;
        }

        /// <summary>
        /// Runs ffmpeg and returns what it wrote to stderr.
        /// </summary>
        private static string RunFfmpeg(string arguments)
        {
            var output = new StringBuilder();
            using (var process = new Process
            {
                StartInfo = new ProcessStartInfo
                {
                    FileName = FfmpegPath,
                    Arguments = arguments,
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    CreateNoWindow = true
                }
            })
            {
                process.ErrorDataReceived += (sender, e) =>
                {
                    if (e.Data == null) return;
                    lock (output) output.AppendLine(e.Data);
                };
                process.Start();
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();
                process.WaitForExit();
            }
            lock (output) return output.ToString();
        }
    }
}
