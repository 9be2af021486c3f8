using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PrideTia.Model.DataTransferObjects;

namespace PrideTia.Model
{
    /// <summary>
    /// Runs youtube-dl on a page URL and reads its JSON description into a Result, without
    /// downloading anything. One lookup runs at a time per instance; Stop ends it.
    /// </summary>
    public class YouTubeDlWrapper
    {
        #region Constant parameter for youtube-dl
        private static readonly string YoutubeDlPath = Path.Combine("Assets", "Binary", "youtube-dl.exe");
        private const string GetResultArgument = "--dump-single-json --no-playlist --no-warnings \"{0}\"";
        private const string GetShallowResultsArgument = "--dump-single-json --flat-playlist --no-playlist --no-warnings \"{0}\"";
        #endregion

        public enum YoutubeDlError
        {
            UnknownError,
            CouldNotUpdate,
            NoVideoFound
        }

        /// <summary>
        /// What the caller converts to afterwards: formats that match need less ffmpeg work. Unset
        /// values mean no preference.
        /// </summary>
        public class FormatFilterOptions
        {
            /// <summary>
            /// Target audio extension: "mp3", "aac", "opus", "ogg".
            /// </summary>
            public string PreferredAudioFormat { get; set; }

            /// <summary>
            /// Target video container: "mp4", "mkv", "avi", "webm".
            /// </summary>
            public string PreferredVideoFormat { get; set; }

            /// <summary>
            /// Target height in pixels; 0 means any.
            /// </summary>
            public int PreferredHeight { get; set; }
        }

        public class ProcessOutput
        {
            public ProcessOutput()
            {
                Output = new StringBuilder();
                Error = new StringBuilder();
            }

            public StringBuilder Output { get; set; }
            public StringBuilder Error { get; set; }
            public int ExitCode { get; set; }
        }

        private readonly object _lock = new object();
        private Process _process;
        private ProcessOutput _lastOutput = new ProcessOutput();

        /// <summary>
        /// Blocks until youtube-dl has answered. Returns a full (not shallow) Result with its
        /// formats and the best format indexes chosen with the options (null: no preference).
        /// </summary>
        public Result GetResultsForUrl(string url, FormatFilterOptions options)
        {
            var json = ReadJson(GetResultArgument, url);
            var result = CreateResult(json);
            // Without a formats list the description itself is the one format.
            var formats = json["formats"] as JArray ?? (json["url"] == null ? new JArray() : new JArray(json));
            result.Formats.AddRange(formats.Select(CreateFormat));
            if (result.Formats.Count == 0)
            {
                throw new YoutubeDlException(YoutubeDlError.NoVideoFound);
            }
            ChooseFormats(result, options ?? new FormatFilterOptions());
            return result;
        }

        /// <summary>
        /// Runs youtube-dl on a worker thread on a page URL or a search ("ytsearchN:text") without
        /// resolving formats and gives up to maxCount shallow Results, carrying the given extractor
        /// name; none when youtube-dl fails.
        /// </summary>
        internal static Task<IEnumerable<Result>> GetShallowResults(string target, int maxCount, string extractor)
        {
            return Task.Run(() =>
            {
                try
                {
                    var json = new YouTubeDlWrapper().ReadJson(GetShallowResultsArgument, target);
                    var entries = json["entries"] as JArray ?? new JArray(json);
                    var results = entries.OfType<JObject>().Take(maxCount).Select(CreateResult).ToList();
                    foreach (var result in results)
                    {
                        result.IsShallow = true;
                        result.Extractor = extractor;
                    }
                    return (IEnumerable<Result>)results;
                }
                catch (Exception)
                {
                    return Enumerable.Empty<Result>();
                }
            });
        }

        /// <summary>
        /// Ends the lookup this instance is running, if any; that lookup then throws.
        /// </summary>
        public void Stop()
        {
            lock (_lock)
            {
                if (_process == null)
                    return;
                try
                {
                    _process.Kill();
                }
                catch (InvalidOperationException)
                {
                    // it has exited already
                }
            }
        }

        /// <summary>
        /// The error output of the last run.
        /// </summary>
        public string GetErrorString()
        {
            lock (_lock)
            {
                return _lastOutput.Error.ToString().Trim();
            }
        }

        /// <summary>
        /// The file extension (no dot) for the format's audio stream copied out on its own, e.g.
        /// "aac" for mp4a, "ogg" for vorbis; the format's own extension for other codecs.
        /// </summary>
        public static string GetAudioExtension(Format format)
        {
            var codec = format.AudioCodec;
            return codec == "aac" || codec == "mp3" || codec == "opus" || codec == "ogg" ? codec : format.Extension;
        }

        private JObject ReadJson(string argument, string target)
        {
            var output = CreateProcess(string.Format(argument, target.Replace("\"", "\\\"")));
            YoutubeDlError? error = ParseForError(output);
            if (error != null)
            {
                throw new YoutubeDlException((YoutubeDlError)error);
            }
            try
            {
                return JObject.Parse(output.Output.ToString());
            }
            catch (JsonReaderException ex)
            {
                throw new YoutubeDlException(ex.Message);
            }
        }

        private ProcessOutput CreateProcess(string arguments)
        {
            ProcessOutput processOutput = new ProcessOutput();
            // youtube-dl writes the JSON to stdout and its messages to stderr.
            var youtubeDlProcess = new Process
            {
                StartInfo = new ProcessStartInfo
                {
                    FileName = YoutubeDlPath,
                    Arguments = arguments,
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    StandardOutputEncoding = Encoding.UTF8,
                    CreateNoWindow = true
                }
            };

            lock (_lock)
            {
                _lastOutput = processOutput;
            }
            using (youtubeDlProcess)
            {
                youtubeDlProcess.OutputDataReceived += (sender, dataReceivedEventArgs) =>
                    processOutput.Output.AppendLine(dataReceivedEventArgs.Data);
                youtubeDlProcess.ErrorDataReceived += (sender, dataReceivedEventArgs) =>
                    processOutput.Error.AppendLine(dataReceivedEventArgs.Data);

                youtubeDlProcess.Start();
                lock (_lock)
                {
                    _process = youtubeDlProcess;
                }
                youtubeDlProcess.BeginOutputReadLine();
                youtubeDlProcess.BeginErrorReadLine();
                youtubeDlProcess.WaitForExit();
                lock (_lock)
                {
                    _process = null;
                }
                processOutput.ExitCode = youtubeDlProcess.ExitCode;
            }
            return processOutput;
        }

        private static YoutubeDlError? ParseForError(ProcessOutput output)
        {
            string response = output.Error.ToString();

            if (response.Contains("Video unavailable") || response.Contains("This video is unavailable") || response.Contains("No video formats found"))
            {
                return YoutubeDlError.NoVideoFound;
            }

            if (output.ExitCode != 0)
            {
                return YoutubeDlError.UnknownError;
            }

            return null;
        }

        #region JSON to Result

        private static Result CreateResult(JToken json)
        {
            var result = new Result
            {
                WebpageUrl = Text(json, "webpage_url", "url"),
                Extractor = Text(json, "extractor"),
                Title = Text(json, "track", "title"),
                Artist = Text(json, "artist", "creator", "uploader", "channel"),
                Duration = FormatDuration((double?)json["duration"])
            };
            // youtube-dl lists the thumbnails worst first.
            var thumbnails = json["thumbnails"] as JArray;
            if (thumbnails != null)
            {
                result.Thumbnails.AddRange(thumbnails.Reverse().Select(thumbnail => Text(thumbnail, "url")).Where(url => url != null));
            }
            else if (Text(json, "thumbnail") != null)
            {
                result.Thumbnails.Add(Text(json, "thumbnail"));
            }
            return result;
        }

        private static Format CreateFormat(JToken json)
        {
            var audioCodec = Text(json, "acodec");
            var videoCodec = Text(json, "vcodec");
            return new Format
            {
                Url = Text(json, "url"),
                Extension = Text(json, "ext"),
                // youtube-dl says "none" for a missing track; no codec at all means unknown.
                HasAudioTrack = audioCodec != "none",
                HasVideoTrack = videoCodec != "none",
                VideoWidth = Number(json["width"], "0"),
                VideoHeight = Number(json["height"], "0"),
                AudioBitRate = Number(json["abr"], "0"),
                VideoBitRate = Number(json["vbr"], "0"),
                AudioCodec = NormaliseCodec(audioCodec),
                VideoCodec = NormaliseCodec(videoCodec),
                FramesPerSeconds = Number(json["fps"], "0.###"),
                AudioSamplingRate = Number(json["asr"], "0"),
                ContainerFormat = Text(json, "ext")
            };
        }

        /// <summary>
        /// Gives the codec the name ffmpeg and CodecInfo know: "mp4a.40.2" becomes "aac",
        /// "vorbis" "ogg", "vp09..." "vp9", "avc1..." "h264". "none" becomes null.
        /// </summary>
        private static string NormaliseCodec(string codec)
        {
            if (codec == null || codec == "none")
                return null;
            var name = codec.Split('.')[0].ToLowerInvariant();
            switch (name)
            {
                case "mp4a":
                    return "aac";
                case "vorbis":
                    return "ogg";
                case "vp09":
                    return "vp9";
                case "avc1":
                case "avc3":
                    return "h264";
                default:
                    return name;
            }
        }

        private static string Text(JToken json, params string[] names)
        {
            return names.Select(name => json[name] is JValue ? (string)json[name] : null).FirstOrDefault(value => !string.IsNullOrEmpty(value));
        }

        /// <summary>
        /// An invariant number string, null when unknown or not above 0.
        /// </summary>
        private static string Number(JToken token, string format)
        {
            var value = token is JValue ? (double?)token : null;
            return value > 0 ? value.Value.ToString(format, CultureInfo.InvariantCulture) : null;
        }

        /// <summary>
        /// 225 seconds gives "3:45", 3725 gives "1:02:05".
        /// </summary>
        private static string FormatDuration(double? seconds)
        {
            if (seconds == null)
                return null;
            var time = TimeSpan.FromSeconds(Math.Round(seconds.Value));
            return time.TotalHours >= 1
                ? string.Format("{0}:{1:00}:{2:00}", (int)time.TotalHours, time.Minutes, time.Seconds)
                : string.Format("{0}:{1:00}", time.Minutes, time.Seconds);
        }

        #endregion

        #region Choosing the best formats

        private static void ChooseFormats(Result result, FormatFilterOptions options)
        {
            var formats = result.Formats;
            result.BestVideoFormat = IndexOfBest(formats, f => f.HasVideoTrack, f => VideoRank(f, options));
            result.BestVideoFormatWithAudio = IndexOfBest(formats, f => f.HasVideoTrack && f.HasAudioTrack, f => VideoRank(f, options));
            result.BestAudioFormat = IndexOfBest(formats, f => f.HasAudioTrack && !f.HasVideoTrack, f => AudioRank(f, options));
            result.BestAudioFormatWithSmallestVideo = IndexOfBest(formats, f => f.HasVideoTrack && f.HasAudioTrack,
                f => new[] { -Value(f.VideoHeight) }.Concat(AudioRank(f, options)).ToArray());
        }

        /// <summary>
        /// Heights up to PreferredHeight come before larger ones, then the height nearest to it, then
        /// the preferred container, then the higher bit rate.
        /// </summary>
        private static double[] VideoRank(Format format, FormatFilterOptions options)
        {
            var height = Value(format.VideoHeight);
            var fits = options.PreferredHeight <= 0 || height <= options.PreferredHeight;
            return new[] { fits ? 1 : 0, fits ? height : -height, IsPreferred(options.PreferredVideoFormat, format.Extension), Value(format.VideoBitRate) };
        }

        /// <summary>
        /// The preferred audio extension first, then the higher bit rate.
        /// </summary>
        private static double[] AudioRank(Format format, FormatFilterOptions options)
        {
            return new[] { IsPreferred(options.PreferredAudioFormat, GetAudioExtension(format)), Value(format.AudioBitRate) };
        }

        /// <summary>
        /// The index of the candidate with the highest rank (compared value by value; the first of
        /// equals), -1 when there is no candidate.
        /// </summary>
        private static int IndexOfBest(List<Format> formats, Func<Format, bool> isCandidate, Func<Format, double[]> rank)
        {
            int best = -1;
            double[] bestRank = null;
            for (int i = 0; i < formats.Count; i++)
            {
                if (!isCandidate(formats[i]))
                    continue;
                var formatRank = rank(formats[i]);
                var difference = bestRank == null ? 1 : formatRank.Zip(bestRank, (a, b) => a.CompareTo(b)).FirstOrDefault(c => c != 0);
                if (difference > 0)
                {
                    best = i;
                    bestRank = formatRank;
                }
            }
            return best;
        }

        private static double IsPreferred(string preferred, string actual)
        {
            return string.Equals(preferred, actual, StringComparison.OrdinalIgnoreCase) && preferred != null ? 1 : 0;
        }

        private static double Value(string number)
        {
            double value;
            return double.TryParse(number, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 0;
        }

        #endregion
    }
}
