/*
 * Runs the bundled ffmpeg executable to extract, convert, combine and scale media files, and reads
 * stream metadata back from its console text. Every public operation builds a
 * FfmpegWrapperParameters object and hands it to ExecuteFfmpeg. ExecuteFfmpeg chooses the output
 * path, waits on a machine-wide semaphore, starts the process through CreateProcess and retries
 * certain AAC errors with adjusted parameters. ConvertVideo and CombineAudioAndVideo first probe
 * their inputs with GetVideoMetadata, then switch each stream from copy to re-encode when the
 * codec does not fit the target container. While ffmpeg runs, its stderr lines update Percentage,
 * which raises PropertyChanged.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using YouTubeSongDownloader.Model.Ffmpeg;
using ZetaLongPaths;

namespace YouTubeSongDownloader.Model
{
    /// <summary>
    /// Each instance keeps one audio bitrate, one extra-information string and one progress state,
    /// and all of its conversions share them.
    /// </summary>
    public class FfmpegWrapper : INotifyPropertyChanged
    {
        #region Constant parameter for ffmpeg
        /// <summary>
        /// Relative path, so it is resolved against the process's working directory when ffmpeg is
        /// started.
        /// </summary>
        private static readonly string FfmpegPath = Path.Combine("Assets", "Binary", "ffmpeg.exe");
        #endregion

        /// <summary>
        /// Collects ffmpeg's stdout and stderr line by line. ffmpeg writes its log, stream info and
        /// errors to stderr, so most callers read Error.
        /// </summary>
        public class ProcessOutput
        {
            public ProcessOutput()
            {
                Output = new StringBuilder();
                Error = new StringBuilder();
            }

            public StringBuilder Output { get; set; }
            public StringBuilder Error { get; set; }
        }
        private const string CombineAudioAndVideoArgument = "-i \"{0}\" -i \"{1}\" -acodec copy -vcodec copy \"{2}\"";
        private const string CombineReencodedAudioAndVideoArgument = "-i \"{0}\" -i \"{1}\" -vcodec copy -ab 160k \"{2}\"";
        private const string ExtractAudioFromVideoArgument = "-i \"{0}\" -vn -acodec copy \"{1}\"";
        private const string ConvertAudioArgument = "-i \"{0}\" -ab 160k \"{1}\"";
        private const string ConvertVideoArgument = "-i \"{0}\" -acodec copy -vcodec copy \"{1}\"";
        private const string ConvertVideoReencodeAudioArgument = "-i \"{0}\" -vcodec copy -ab 160k \"{1}\"";
        private const string ConvertVideoReencodeVideoArgument = "-i \"{0}\" -acodec copy \"{1}\"";
        private const string ConvertVideoReencodeAudioVideoArgument = "-i \"{0}\" -ab 160k \"{1}\"";
        private const string ConvertVideoArgumentAac_Adtstoasc = "-i \"{0}\" -acodec copy -vcodec copy -bsf:a aac_adtstoasc \"{1}\"";
        private const string ScaleVideoArgumentByWidth = "-i \"{0}\" -acodec copy -vf scale=-1:{2} \"{1}\"";
        private const string ScaleVideoArgumentByWidthAac_Adtstoasc = "-i \"{0}\" -acodec copy -vf scale=-1:{2} -bsf:a aac_adtstoasc \"{1}\"";
       
        /// <summary>
        /// Attached to the exception's Data under "Extra Information" whenever ExecuteFfmpeg gives
        /// up on a FfmpegWrapperException.
        /// </summary>
        public string ExceptionExtraInformation { get; set; } = string.Empty;
        /// <summary>
        /// The bitrate is applied only where a method switches audio to Convert. Direct copies
        /// ignore it.
        /// </summary>
        public FfmpegWrapper(int audioBitrate = (int)CodecInfo.AudioBitrate.c160kbps)
        {
            AudioBitrate = audioBitrate;
        }

        public int AudioBitrate { get; private set; }
        /// <summary>
        /// A named system semaphore with two slots, so at most two ffmpeg runs go through
        /// ExecuteFfmpeg at once across every process that opens the same name.
        /// </summary>
        private static Semaphore _conversionInstancesSemaphore = new Semaphore(2, 2, "ConversionInstances");
        /// <summary>
        /// Returns a path in directory that does not exist yet, creating the directory first if
        /// needed. If "song.mp3" exists it tries "song(1).mp3", then "song(2).mp3", and so on.
        /// </summary>
        private string GenerateFileName(string directory, string filename, string extension)
        {
            if (!ZlpIOHelper.DirectoryExists(directory))
            {
                ZlpIOHelper.CreateDirectory(directory);
            }

            string number = string.Empty;

            int i = 1;
            // The counter goes between the file name and the extension, and each pass checks the
            // next free number.
            while (File.Exists(Path.Combine(directory, filename + number + extension)))
            {
                number = "(" + i + ")";
                i++;
            }

            return ZlpPathHelper.Combine(directory, filename + number + extension);
        }

        /// <summary>
        /// The single entry point that runs ffmpeg. It names the output, runs the process and
        /// retries up to two times on the recoverable AAC errors. It returns the captured output,
        /// and parameters.OutputFile holds the path that was actually written.
        /// </summary>
        private ProcessOutput ExecuteFfmpeg(FfmpegWrapperParameters parameters, bool overwrite = false)
        {
            ProcessOutput output = null;
            // Blocks until one of the two semaphore slots is free. The finally block releases it
            // on every exit path, including a rethrow.
            _conversionInstancesSemaphore.WaitOne();
            try
            {
                // Runs once, before the retry loop, so every retry writes to the same chosen path.
                HandleOutputFile(parameters, overwrite);
            
                int counter = 0;
                // counter counts consecutive failures. A successful run resets it to 0, which ends
                // the loop.
                do
                {
                    try
                    {
                        output = CreateProcess(parameters.GenerateParameters());
                        // A result under 1 KB is treated as failed. That Unknown error is not one
                        // of the retriable ones, so the else branch below rethrows it at once.
                        // Metadata runs have no output file and skip this check.
                        if (!string.IsNullOrWhiteSpace(parameters.OutputFile) && new ZlpFileInfo(parameters.OutputFile).Length < 1024)
                        {
                            throw new FfmpegWrapperException(FfmpegError.Unknown, parameters.ToString());
                        }
                        // Reached only when the process output and size check raised nothing.
                        counter = 0;
                    }
                    catch (FfmpegWrapperException ex)
                    {
                        counter++;
                        // Three failures in a row end the retries. The first two bump counter to 1
                        // and 2, and the third makes it 3 and rethrows.
                        if (counter > 2)
                        {
                            ex.Data.Add("Extra Information", ExceptionExtraInformation);
                            throw;
                        }

                        // ffmpeg asked for the ADTS-to-ASC bitstream filter. The partial output is
                        // removed and the next attempt adds that filter.
                        if (ex.Error == FfmpegError.UseAAC_ADTSTOASCArgument)
                        {
                            if (ZlpIOHelper.FileExists(parameters.OutputFile))
                            {
                                ZlpIOHelper.DeleteFile(parameters.OutputFile);
                            }
                            parameters.UseAacAdtstoasc = true;
                        }
                        else if (ex.Error == FfmpegError.UnableToDetermineAACSamplerate)
                        {
                            if (ZlpIOHelper.FileExists(parameters.OutputFile))
                            {
                                ZlpIOHelper.DeleteFile(parameters.OutputFile);
                            }
                            // The AAC stream cannot be copied as is, so the next attempt
                            // re-encodes the audio instead.
                            parameters.AudioStreamCopyMode = FfmpegWrapperParameters.FfmpegStreamCopyMode.Convert;
                        }
                        else
                        {
                            ex.Data.Add("Extra Information", ExceptionExtraInformation);
                            throw;
                        }
                    }
                } while (counter != 0);
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                // Must run even when an exception leaves the method, or a slot would stay taken
                // and later conversions would block.
                _conversionInstancesSemaphore.Release();
            }
            
            return output;
        }

        /// <summary>
        /// With overwrite, any existing file at the target path is deleted. Without it, the target
        /// is renamed to a free "(n)" variant, so an existing file is never replaced.
        /// </summary>
        private void HandleOutputFile(FfmpegWrapperParameters parameters, bool overwrite)
        {
            if (!string.IsNullOrWhiteSpace(parameters.OutputFile))
            {
                // Callers in this file never pass overwrite, so they all take the renaming branch.
                if (overwrite)
                {
                    if (ZlpIOHelper.FileExists(parameters.OutputFile))
                    {
                        ZlpIOHelper.DeleteFile(parameters.OutputFile);
                    }
                }
                else
                {
                    // The new path is written back into parameters, and callers return
                    // parameters.OutputFile for that reason.
                    string oldName = parameters.OutputFile;
                    string newName = GenerateFileName(ZlpPathHelper.GetDirectoryPathNameFromFilePath(oldName), ZlpPathHelper.GetFileNameWithoutExtension(oldName), ZlpPathHelper.GetExtension(oldName));
                    parameters.OutputFile = newName;
                }
            }
        }

        /// <summary>
        /// Reads the 8 characters after the first token match as hh:mm:ss. For "  Duration:
        /// 00:03:25.41" it takes "00:03:25" and returns 205. It returns null when the token is
        /// absent or output is null.
        /// </summary>
        private float? GetTimespanBehindToken(string token, string output)
        {
            float? result = null;
            if (output != null && output.Contains(token))
            {
                // Throws if fewer than 8 characters follow the token. The progress handler catches
                // that.
                result = DurationToSeconds(output.Substring(output.IndexOf(token, StringComparison.Ordinal) + token.Length, "00:00:00".Length));
            }

            return result;
        }
        #region Ffmpeg progress

        /// <summary>
        /// Last duration seen in stderr. It stays on the instance between runs and is replaced when
        /// a new Duration line arrives.
        /// </summary>
        private float _videoLength;
        private float _percentage;
        /// <summary>
        /// Called for each stderr line. A Duration line sets the total length, and each " time="
        /// line sets progress against it. With Duration 00:04:00 and time=00:01:00, Percentage
        /// becomes 25.
        /// </summary>
        private void ffmpeg_Progress_ErrorDataReceived(object sender, DataReceivedEventArgs e)
        {
            string output = e.Data;
            try
            {
                float? duration = GetTimespanBehindToken("  Duration: ", output);
                if (duration != null)
                {
                    _videoLength = (float)duration;
                }

                float? transcodeTimeResult = GetTimespanBehindToken(" time=", output);
                // Progress needs a known nonzero length, which also avoids dividing by zero before
                // the Duration line arrives.
                if (transcodeTimeResult != null && _videoLength != 0)
                {
                    Percentage = ((float)transcodeTimeResult / _videoLength) * 100;
                }
            }
            catch (Exception)
            {
                
            }
        }
       
        /// <summary>
        /// Set from the process's stderr event, so PropertyChanged is raised on the thread that
        /// delivers those lines, not on the caller's thread.
        /// </summary>
        public float Percentage
        {
            get { return _percentage; }
            set
            {
                // An unchanged value raises no event, so repeated equal progress lines do not spam
                // listeners.
                if (value == _percentage) return;
                _percentage = value;
                OnPropertyChanged(nameof(Percentage));
            }
        }
        #endregion

        /// <summary>
        /// Converts "hh:mm:ss" to whole seconds. "01:02:03" gives 3 + 2*60 + 1*3600 = 3723. A part
        /// that does not parse counts as 0, and a null, blank or colon-free string gives 0.
        /// </summary>
        public float DurationToSeconds(string wholeDuration)
        {
            int seconds = 0;

            if (!String.IsNullOrEmpty(wholeDuration) && !String.IsNullOrWhiteSpace(wholeDuration))
            {
                int hours = 0;
                int min = 0;
                int sec = 0;

                // Split expects three parts: hours, minutes and seconds. Any fractional seconds
                // must already be cut off by the caller.
                if (wholeDuration.Contains(":"))
                {
                    var hms = wholeDuration.Split(':');

                    try
                    {
                        int.TryParse(hms[0], out hours);
                        int.TryParse(hms[1], out min);
                        int.TryParse(hms[2], out sec);
                    }
                    catch (FormatException)
                    {
                        int.TryParse(hms[0], out hours);
                        int.TryParse(hms[1], out min);
                        int.TryParse(hms[2], out sec);
                    }

                    // The result is an int, so it can overflow for hour values near int.MaxValue /
                    // 3600.
                    seconds = sec + min * 60 + hours * 3600;

                }
                else
                {
                    seconds = 0; // error case;
                }
            }

            return seconds;
        }
     
       
      
        /// <summary>
        /// Starts ffmpeg with the given arguments, captures both streams into a ProcessOutput and
        /// waits for exit. It throws FfmpegWrapperException if the stderr text matches a known
        /// error.
        /// </summary>
        private ProcessOutput CreateProcess(string arguments, params string[] parameter)
        {
            ProcessOutput processOutput = new ProcessOutput();
            var ffmpegProcess = new Process
            {
                StartInfo = new ProcessStartInfo
                {
                    FileName = FfmpegPath, //Use ffmpeg from given Path
                    Arguments = arguments,
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    CreateNoWindow = true
                }
            };

            // Disposes the process handle once it has exited, but the StringBuilders filled by the
            // handlers remain usable.
            using (ffmpegProcess)
            {
                ffmpegProcess.OutputDataReceived += (sender, dataReceivedEventArgs) =>
                    processOutput.Output.AppendLine(dataReceivedEventArgs.Data);
                ffmpegProcess.ErrorDataReceived += (sender, dataReceivedEventArgs) =>
                    processOutput.Error.AppendLine(dataReceivedEventArgs.Data);

                // The progress handler is attached only when App.IsNewVersion returns true for
                // this argument. Otherwise Percentage is never updated.
                if (App.IsNewVersion(2018))
                {
                    ffmpegProcess.ErrorDataReceived += ffmpeg_Progress_ErrorDataReceived;
                }
                
                ffmpegProcess.Start();
                ffmpegProcess.BeginOutputReadLine();
                ffmpegProcess.BeginErrorReadLine();
                // After BeginOutputReadLine/BeginErrorReadLine, the parameterless WaitForExit also
                // waits for the redirected streams to drain, so the StringBuilders are complete
                // before parsing.
                ffmpegProcess.WaitForExit();
            }

            // Failure is judged from the stderr text alone, and the process exit code is not read.
            FfmpegError? error = ParseForError(processOutput);
            if (error != null)
            {
                throw new FfmpegWrapperException((FfmpegError)error, processOutput.Error.ToString());
            }

            return processOutput;
        }
       
       
        /// <summary>
        /// Maps the four named codec values to ffmpeg identifiers. Any other value throws
        /// NotImplementedException.
        /// </summary>
        public string CreateFfmpegIdentifier(CodecInfo.VideoCodecType videoCodec)
        {
            switch (videoCodec)
            {
                case CodecInfo.VideoCodecType.Libx264:
                    return "libx264";
                case CodecInfo.VideoCodecType.Mpeg2:
                    return "mpeg2";
                case CodecInfo.VideoCodecType.Vp8:
                    return "vp8";
                case CodecInfo.VideoCodecType.Xvid:
                    return "xvid";
                default:
                    throw new NotImplementedException();
            }
        }
        
        /// <summary>
        /// Copies the audio stream unchanged and drops the video. The returned path can differ from
        /// destination when that file already exists.
        /// </summary>
        public string ExtractAudioFromVideo(string srcVideo, string destination, CodecInfo.AudioFormatType audioFormat)
        {
            FfmpegWrapperParameters parameter = new FfmpegWrapperParameters()
            {
                AudioStreamCopyMode = FfmpegWrapperParameters.FfmpegStreamCopyMode.ExactCopy,
                VideoStreamCopyMode = FfmpegWrapperParameters.FfmpegStreamCopyMode.Remove,
                InputFiles = {srcVideo},
                OutputFile = destination,
                AudioFormat = audioFormat
            };

            ExecuteFfmpeg(parameter);
            // Returns the renamed path chosen by ExecuteFfmpeg, not necessarily destination.
            return parameter.OutputFile;
        }
        
        /// <summary>
        /// Re-encodes the audio at the instance bitrate into the given format and drops any video.
        /// </summary>
        public string ConvertAudio(string srcAudio, string dstAudio, CodecInfo.AudioFormatType format)
        {
            FfmpegWrapperParameters arguments = new FfmpegWrapperParameters()
            {
                InputFiles = { srcAudio },
                OutputFile = dstAudio,
                AudioStreamCopyMode = FfmpegWrapperParameters.FfmpegStreamCopyMode.Convert,
                AudioBitrate = AudioBitrate,
                VideoStreamCopyMode = FfmpegWrapperParameters.FfmpegStreamCopyMode.Remove,
                AudioFormat = format
            };
            ExecuteFfmpeg(arguments);
            return arguments.OutputFile;
        }

        /// <summary>
        /// destination is used as the output file path. Its extension, without the dot,
        /// selects the target container, so it must have one or Substring(1) throws.
        /// </summary>
        public string ConvertVideo(string destination, CodecInfo.VideoFormatType format, string srcVideo, CodecInfo.AudioFormatType? audioFormat = null, string srcAudio = null, int height = 0)
        {
            // Both streams start as plain copies, and the checks below switch one or both to
            // re-encoding.
            FfmpegWrapperParameters arguments = new FfmpegWrapperParameters
            {
                InputFiles = { srcVideo },
                OutputFile = destination,
                AudioStreamCopyMode = FfmpegWrapperParameters.FfmpegStreamCopyMode.ExactCopy,
                VideoStreamCopyMode = FfmpegWrapperParameters.FfmpegStreamCopyMode.ExactCopy,
            };
            // The container type comes from the destination's extension, e.g. "clip.mp4" passes
            // "mp4" to GetVideoFormat.
            var dstVideoFormat = new CodecInfo().GetVideoFormat(Path.GetExtension(destination).Substring(1));
            
            if (!string.IsNullOrWhiteSpace(srcAudio))
            {
                arguments.InputFiles.Add(srcAudio);
                var musicMetaInformation = GetVideoMetadata(srcAudio);
                // With a separate audio file, the audio is re-encoded when a different format was
                // requested or when its current format does not fit the container. Example: Opus
                // audio into .mp4 with no requested format does not fit, so it is converted, the
                // target starts as Opus, and the compatibility check below changes it to Vorbis.
                if ((audioFormat != null && audioFormat != musicMetaInformation.AudioFormatType) || AudioHasToBeConverted(musicMetaInformation, dstVideoFormat))
                {
                    arguments.AudioStreamCopyMode = FfmpegWrapperParameters.FfmpegStreamCopyMode.Convert;
                    arguments.AudioBitrate = AudioBitrate;
                    if (audioFormat != null)
                    {
                        arguments.AudioFormat = audioFormat.Value;
                    }
                    else
                    {
                        arguments.AudioFormat = musicMetaInformation.AudioFormatType;
                    }

                    
                    // Vorbis is the fallback because IsAudioAndVideoFormatCompatible accepts it
                    // for every container type.
                    if (!IsAudioAndVideoFormatCompatible(arguments.AudioFormat, dstVideoFormat))
                    {
                        arguments.AudioFormat = CodecInfo.AudioFormatType.Vorbis;
                    }
                   
                }
            }
            else
            {
                var videoMetaInformation = GetVideoMetadata(srcVideo);
                // Without a separate audio file, the video's own audio is re-encoded only when a
                // format was requested and AudioHasToBeConverted agrees. Otherwise the audio stays
                // copied.
                if ((audioFormat != null) && AudioHasToBeConverted(videoMetaInformation, dstVideoFormat, audioFormat))
                {
                    arguments.AudioStreamCopyMode = FfmpegWrapperParameters.FfmpegStreamCopyMode.Convert;
                    arguments.AudioBitrate = AudioBitrate;
                    arguments.AudioFormat = audioFormat.Value;
                }
            }
            
            if (!string.IsNullOrWhiteSpace(srcVideo))
            {
                var videoMetaInformation = GetVideoMetadata(srcVideo);
                // Only WebM sources going into Mpeg4 or Avi are re-encoded, and UseSameQuality is
                // set for that case.
                if (VideoHasToBeConverted(videoMetaInformation, dstVideoFormat))
                {
                    arguments.VideoStreamCopyMode = FfmpegWrapperParameters.FfmpegStreamCopyMode.Convert;
                    arguments.VideoFormat = format;
                    arguments.UseSameQuality = true;
                }
            }
           
            // Scaling uses a filter, which cannot run on a copied stream, so a nonzero height
            // forces the video to be re-encoded.
            if (height != 0)
            {
                arguments.ShouldBeScaled = true;
                arguments.VideoStreamCopyMode = FfmpegWrapperParameters.FfmpegStreamCopyMode.Convert;
                arguments.Height = height;
            }
            try
            {
                // On a FfmpegWrapperException, the catch below makes one more attempt with MP3
                // audio. If that also fails, its exception propagates.
                ExecuteFfmpeg(arguments);
            }
            catch (FfmpegWrapperException)
            {
                // The failed output is removed so the last attempt writes to the same path.
                if (ZlpIOHelper.FileExists(arguments.OutputFile))
                {
                    ZlpIOHelper.DeleteFile(arguments.OutputFile);
                }
                // The existing audio copy mode and bitrate are kept, so MP3 is used where the
                // audio is being converted.
                arguments.AudioFormat = CodecInfo.AudioFormatType.MP3;
                ExecuteFfmpeg(arguments);
            }
            return arguments.OutputFile;
        }

        
        /// <summary>
        /// Muxes a video file and an audio file into destination, copying both streams unless a
        /// container check requires re-encoding. Both inputs are probed first, and the returned
        /// path may be a renamed variant of destination.
        /// </summary>
        public string CombineAudioAndVideo(String srcVideo, String srcAudio, String destination)
        {
            bool again;
            FfmpegWrapperParameters arguments = new FfmpegWrapperParameters();
            arguments.InputFiles.Add(srcVideo);
            arguments.InputFiles.Add(srcAudio);
            arguments.AudioStreamCopyMode = FfmpegWrapperParameters.FfmpegStreamCopyMode.ExactCopy;
            arguments.VideoStreamCopyMode = FfmpegWrapperParameters.FfmpegStreamCopyMode.ExactCopy;
            arguments.OutputFile = destination;
            
            var audioMetaInformation = GetVideoMetadata(srcAudio);
            var videoMetaInformation = GetVideoMetadata(srcVideo);
            var videoFormat = new CodecInfo().GetVideoFormat(Path.GetExtension(destination).Substring(1));
            // Here only the audio file's own format is tested against the container.
            if (AudioHasToBeConverted(audioMetaInformation, videoFormat))
            {
                arguments.AudioStreamCopyMode =
                    FfmpegWrapperParameters.FfmpegStreamCopyMode.Convert;
                arguments.AudioBitrate = AudioBitrate;
                // The source audio does not fit, so it becomes Vorbis, which every container takes
                // (the same fallback as in ConvertVideo).
                arguments.AudioFormat = CodecInfo.AudioFormatType.Vorbis;
            }

            // Only WebM video going into Mpeg4 or Avi is re-encoded, as in ConvertVideo.
            if (VideoHasToBeConverted(videoMetaInformation, videoFormat))
            {
                arguments.VideoStreamCopyMode = FfmpegWrapperParameters.FfmpegStreamCopyMode.Convert;
                arguments.VideoFormat = videoFormat;
                arguments.UseSameQuality = true;
            }
            
            
            // The body runs once, and a failure deletes the output and rethrows.
            do
            {
                again = false;
                
                try
                {
                    ExecuteFfmpeg(arguments);
                }
                catch (FfmpegWrapperException)
                {
                    // The failed output, not a file that was already at destination.
                    if (File.Exists(arguments.OutputFile))
                    {
                        File.Delete(arguments.OutputFile);
                    }

                    throw;
                }
                
            } while (again);

            // Returns the path ExecuteFfmpeg actually wrote, which may carry a "(n)" suffix.
            return arguments.OutputFile;
        }

        /// <summary>
        /// True only for a WebM source going into Mpeg4 or Avi. Every other pairing, including
        /// unknown targets, keeps the video stream copied.
        /// </summary>
        private bool VideoHasToBeConverted(MediaFileMetaInformation videoMetaData, CodecInfo.VideoFormatType videoFormat)
        {
            switch (videoFormat)
            {
                    
                case CodecInfo.VideoFormatType.Mpeg4:
                    if (videoMetaData.VideoFormatType == CodecInfo.VideoFormatType.Webm)
                    {
                        return true;
                    }
                    return false;
                    
                case CodecInfo.VideoFormatType.Avi:
                    if (videoMetaData.VideoFormatType == CodecInfo.VideoFormatType.Webm)
                    {
                        return true;
                    }
                    return false;
                default:
                    return false;
            }

        }
       

        /// <summary>
        /// With a requested format that differs from the current one, the answer is whether the
        /// requested format fits the container. With AAC audio, requesting Opus for Webm gives
        /// true, and requesting Opus for Mpeg4 gives false, so the copy stays. Without a different
        /// request, it converts only when the current format does not fit.
        /// </summary>
        private bool AudioHasToBeConverted(MediaFileMetaInformation musicMetaData, CodecInfo.VideoFormatType videoFormat, CodecInfo.AudioFormatType? audioFormat = null)
        {
            if ((audioFormat != null && (musicMetaData.AudioFormatType != audioFormat)))
            {
                // A requested format that the container cannot hold is not applied at all.
                if (IsAudioAndVideoFormatCompatible((CodecInfo.AudioFormatType)audioFormat, videoFormat))
                {
                    return true;
                }
                return false;
            }
            
           
            return !IsAudioAndVideoFormatCompatible(musicMetaData.AudioFormatType, videoFormat);
        }

        /// <summary>
        /// Mpeg4 and Avi take every audio format except Opus, Webm takes only Opus and Vorbis, and
        /// any other container type is treated as accepting everything.
        /// </summary>
        private bool IsAudioAndVideoFormatCompatible(CodecInfo.AudioFormatType audioFormat, CodecInfo.VideoFormatType videoFormat)
        {
            switch (videoFormat)
            {
                
                case CodecInfo.VideoFormatType.Mpeg4:
                    if (audioFormat == CodecInfo.AudioFormatType.Opus)
                    {
                        return false;
                    }
                    return true;

                case CodecInfo.VideoFormatType.Avi:
                    if (audioFormat == CodecInfo.AudioFormatType.Opus)
                    {
                        return false;
                    }
                    return true;
                // Webm is the one container with an allow-list, so MP3 or AAC audio counts as
                // incompatible with it.
                case CodecInfo.VideoFormatType.Webm:
                    if (audioFormat == CodecInfo.AudioFormatType.Opus || audioFormat == CodecInfo.AudioFormatType.Vorbis)
                    {
                        return true;
                    }
                    return false;
                default:
                    return true;
            }
        }
        

        private string ParseErrorType(ProcessOutput output)
        {
            return output.Error.ToString();
        }

        /// <summary>
        /// Scans stderr for known ffmpeg messages and returns the first one that matches, or null.
        /// The checks run in a fixed order, so the two retriable AAC cases are reported even when
        /// "Conversion failed!" also appears.
        /// </summary>
        private FfmpegError? ParseForError(ProcessOutput output)
        {
            string response = output.Error.ToString();
            
            // Checked first so ExecuteFfmpeg can retry with the aac_adtstoasc filter.
            if (response.Contains("Malformed AAC bitstream detected: use the audio bitstream filter 'aac_adtstoasc' to fix it"))
            {
                return FfmpegError.UseAAC_ADTSTOASCArgument;
            }

            if (response.Contains("Error parsing AAC extradata, unable to determine samplerate."))
            {
                return FfmpegError.UnableToDetermineAACSamplerate;
            }

            if (response.Contains("Output file #0 does not contain any stream"))
            {
                return FfmpegError.NoNeededStreamDataInInputFile;
            }

            if (response.Contains(", codec not currently supported in container") && response.Contains("(incorrect codec parameters ?): Invalid argument"))
            {
            
                return FfmpegError.CodecNotSupportedInContainer;
            }

            if (response.Contains("No such file or directory"))
            {
                return FfmpegError.FileNotFound;
            }

            if (response.Contains("Conversion failed!"))
            {
                return FfmpegError.ConversionFailed;
            }

            // No known message means success, even if ffmpeg printed other errors.
            return null;
        }


        /// <summary>
        /// Returns exactly length characters after the first ordinal match of searchString, or null
        /// when there is none. It throws if fewer than length characters follow.
        /// </summary>
        private string GetSubStringAfterSearchString(string allText, string searchString, int length)
        {
            string result = null;
            int index = allText.IndexOf(searchString, StringComparison.Ordinal);
            if (index > -1)
            {
                result = allText.Substring(index + searchString.Length, length);
            }

            return result;
        }

        /// <summary>
        /// Strips the listed punctuation only from both ends, and spaces are not removed.
        /// </summary>
        private string TrimString(string inputStr)
        {
            return inputStr.Trim(',', '[', ']', '(', ')', '{', '}', '&', '$', '/', ';','!','*','+','-','_');
        }

        /// <summary>
        /// Parses a dimension and rounds it up to a multiple of 4. "854" becomes 856, "1080" stays
        /// 1080, and text that does not parse gives 0.
        /// </summary>
        private int CorrectSize(string widthOrHeight)
        {
            int result = 0;
            Int32.TryParse(widthOrHeight, out result);

            if ((result % 4) != 0)
            {
                // Ceiling of 854 / 4 = 213.5 is 214, and 214 * 4 = 856.
                result = ((int)Math.Ceiling((double)result / 4)) * 4;
            }

            return result;
        }

        /// <summary>
        /// This method use ffmpeg console output to create a MediaFileMetaInformation object.
        /// </summary>
        /// <param name="path">Path a file to use ffmpeg on it.</param>
        /// <returns>A MediaFileMetaInformation object with the ffmpeg output values.</returns>
        public MediaFileMetaInformation GetVideoMetadata(string path)
        {

            // Stays null for an empty file, and callers that read its members must handle that.
            MediaFileMetaInformation mediaFileMetaData = null;

            ZlpFileInfo fileInformation = new ZlpFileInfo(path);
            if (fileInformation.Length == 0)
            {
                return mediaFileMetaData;
            }
            
            mediaFileMetaData = new MediaFileMetaInformation();
            
            
            try
            {
                // A metadata run has no output file, so ExecuteFfmpeg skips renaming and the 1 KB
                // size check. The info is read from stderr.
                FfmpegWrapperParameters arguments = new FfmpegWrapperParameters
                {
                    JustGetMetaInfo = true,
                    InputFiles = { path }
                };
               
                // Duration keeps only the first 8 characters after "Duration: ", for example
                // "00:03:25", without fractions.
                string output = ExecuteFfmpeg(arguments).Error.ToString();

                //extract playtime from console output

                mediaFileMetaData.Duration = GetSubStringAfterSearchString(output, "Duration: ", "00:00:00".Length);

                // Takes 17 characters after "bitrate: ". For "bitrate: 1254 kb/s" the part before
                // 'k' is "1254 ", which Int32.TryParse accepts despite the trailing space.
                string bitrateResult = GetSubStringAfterSearchString(output, "bitrate: ", "00000000000000000".Length);
                
                // If the 17-character window does not reach "kb/s", the video bitrate is left
                // null.
                if (bitrateResult.Contains("kb/s"))
                {
                    bitrateResult = TrimString(bitrateResult.Split('k')[0]);
                    int videoBitrate;
                    if (Int32.TryParse(bitrateResult, out videoBitrate))
                    {
                        mediaFileMetaData.VideoBitrate = videoBitrate;
                    }
                    else
                    {
                        mediaFileMetaData.VideoBitrate = null;
                    }

                }
                else
                {
                    mediaFileMetaData.VideoBitrate = null;
                }

                //Get Codec Information.
                if (output.Contains("Video: "))
                {
                    int videoIndex = output.IndexOf("Video: ", StringComparison.Ordinal);
                    if (videoIndex > -1)
                    {
                        // Reads the first word within 12 characters after the first "Video: ",
                        // e.g. "h264 (High)" gives "h264". Setting VideoCodec also sets
                        // VideoFormatType.
                        var videoCodec = output.Substring(videoIndex + "Video: ".Length, "000000000000".Length).Split()[0];
                        mediaFileMetaData.VideoCodec = TrimString(videoCodec);
                        // Splits everything from the first video stream to the end of the text by
                        // commas, so later streams are searched too, and the loops stop at the
                        // first match.
                        var splittedVideoArray = output.Substring(output.IndexOf("Video: ", StringComparison.Ordinal)).Split(',');

                        foreach (var item in splittedVideoArray)
                        {
                            if (item.Contains("x"))
                            {
                                var width = item.Split('x')[0];
                                var height = item.Split('x')[1].Split()[0];
                                // A segment is taken as the size only if neither side of the 'x'
                                // has letters. " 1920x1080 [SAR 1:1 DAR 16:9]" gives 1920 and
                                // 1080, while "0x31637661"-style tags are skipped.
                                if (!Regex.IsMatch(width, "[a-zA-Z]") && !Regex.IsMatch(height, "[a-zA-Z]"))
                                {

                                    mediaFileMetaData.VideoWidth = CorrectSize(width);
                                    mediaFileMetaData.VideoHeight = CorrectSize(height);
                                    break;
                                }
                            }
                        }
                        // The first segment that contains either "fps" or "tbr" wins. The text
                        // before that unit is stored untrimmed, e.g. " 29.97 ".
                        foreach (var frameRate in splittedVideoArray)
                        {
                            if (frameRate.Contains("fps"))
                            {
                                mediaFileMetaData.FrameRate = frameRate.Split('f')[0];
                                break;
                            }else if (frameRate.Contains("tbr"))
                            {
                                mediaFileMetaData.FrameRate = frameRate.Split('t')[0];
                                break;
                            }
                        }
                    }
                }

                if (output.Contains("Audio: "))
                {
                    int audioIndex = output.IndexOf("Audio: ", StringComparison.Ordinal);
                    if (audioIndex > -1)
                    {
                        // Takes up to 15 characters after the first "Audio: ", cuts at the first
                        // line break and keeps the first word. Setting AudioCodec also sets
                        // AudioFormatType.
                        var audioCodec = output.Substring(audioIndex + "Audio: ".Length, "000000000000000".Length).Split(Environment.NewLine.ToCharArray())[0].Split()[0];
                        mediaFileMetaData.AudioCodec = TrimString(audioCodec);

                        // This loop has no break, so the last segment with " Hz" or "kb/s" from
                        // the first audio stream to the end of the text sets the value.
                        var splittedAudioArray = output.Substring(output.IndexOf("Audio: ", StringComparison.Ordinal)).Split(',');
                        foreach (var item in splittedAudioArray)
                        {
                            if (item.Contains(" Hz"))
                            {
                                mediaFileMetaData.SampleRate = TrimString(item.Split('H')[0]);
                            }

                            // A "kb/s" segment whose number does not parse resets AudioBitrate to
                            // null.
                            if (item.Contains("kb/s"))
                            {
                                bitrateResult = TrimString(item.Split('k')[0]);
                                int bitrate;
                                if (Int32.TryParse(bitrateResult, out bitrate))
                                {
                                    mediaFileMetaData.AudioBitrate = bitrate;
                                }
                                else
                                {
                                    mediaFileMetaData.AudioBitrate = null;
                                }
                            }
                        }
                    }
                }
                
                    
            }
            catch (ArgumentNullException)
            {
                
            }

            // Without a recognised video format, the container-level bitrate is moved to
            // AudioBitrate, replacing any value read from the audio stream line, and VideoBitrate
            // is cleared.
            if (mediaFileMetaData.VideoFormatType == CodecInfo.VideoFormatType.Unknown)
            {
                mediaFileMetaData.AudioBitrate = mediaFileMetaData.VideoBitrate;
                mediaFileMetaData.VideoBitrate = null;
            }

            
            return mediaFileMetaData;
        }
      
        /// <summary>
        /// Values parsed from ffmpeg's text. Duration, sample rate and frame rate stay strings, and
        /// width and height are already rounded up to multiples of 4.
        /// </summary>
        public class MediaFileMetaInformation
        {
            public string Duration { get; set; }
            public int? VideoBitrate { get; set; }


            private string _videoCodec;
            /// <summary>
            /// Assigning the codec name is the only way VideoFormatType gets set, because that
            /// setter is private.
            /// </summary>
            public string VideoCodec
            {
                get
                {
                    return _videoCodec;
                }
                set
                {
                    _videoCodec = value;
                    VideoFormatType = new CodecInfo().GetVideoFormat(_videoCodec);
                }
            }

            public string _audioCodec;
            public string AudioCodec
            {
                get
                {
                    return _audioCodec;
                }
                set
                {
                    _audioCodec = value;
                    
                    // AudioFormatType follows the codec name in the same way, so ConvertVideo's
                    // format comparisons depend on this mapping.
                    AudioFormatType = new CodecInfo().GetAudioFormat(_audioCodec);
                    
                }
            }
            public string SampleRate { get; set; }
            public int? AudioBitrate { get; set; }
            public int VideoWidth { get; set; }
            public int VideoHeight { get; set; }
            public string FrameRate { get; set; }

            /// <summary>
            /// Stays at the enum's default value when no codec name was assigned.
            /// </summary>
            public CodecInfo.AudioFormatType AudioFormatType
            {
                get;
                private set;
            }
            public CodecInfo.VideoFormatType VideoFormatType
            {
                get;
                private set;
            }
            public string VideoFormat { get; set; }
            public bool HasAudioTrack { get; set; }
            public bool HasVideoTrack { get; set; }
        }


        #region INPC
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling member's name when no argument is passed, and
        /// Percentage passes its name explicitly.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
