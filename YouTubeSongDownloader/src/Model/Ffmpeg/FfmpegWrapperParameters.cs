/*
 * Collects the settings for one ffmpeg run, and GenerateParameters turns them into a single
 * argument string. Options are appended in a fixed order: every input file, then the video option,
 * the audio options, optional scaling, quality and bitstream-filter options, and the output file
 * last. When JustGetMetaInfo is set, only the inputs are emitted and the string has no output
 * file.
 */
using System;
using System.Collections.Generic;

namespace YouTubeSongDownloader.Model.Ffmpeg
{
    public class FfmpegWrapperParameters
    {
        /// <summary>
        /// Chosen separately for each stream. Each mode makes GenerateParameters append a different
        /// fixed option string, and both streams default to ExactCopy.
        /// </summary>
        public enum FfmpegStreamCopyMode
        {
            Convert,
            ExactCopy,
            Remove,
        }

        public List<string> InputFiles { get; } = new List<string>();
        public bool JustGetMetaInfo { get; set; } = false;
        public string OutputFile { get; set; }
        /// <summary>
        /// Only read when AudioStreamCopyMode is Convert.
        /// </summary>
        public int AudioBitrate { get; set; }

        public CodecInfo.VideoFormatType VideoFormat { get; set; } = CodecInfo.VideoFormatType.None;

        public CodecInfo.AudioFormatType AudioFormat { get; set; } = CodecInfo.AudioFormatType.None;

        public FfmpegStreamCopyMode AudioStreamCopyMode { get; set; } = FfmpegStreamCopyMode.ExactCopy;
        public FfmpegStreamCopyMode VideoStreamCopyMode { get; set; } = FfmpegStreamCopyMode.ExactCopy;

        public bool UseAacAdtstoasc { get; set; } = false;
        public bool UseSameQuality { get; set; }
        /// <summary>
        /// Only read when ShouldBeScaled is set, and then written into the scaling option after a
        /// fixed prefix.
        /// </summary>
        public int Height { get; set; }
        public bool ShouldBeScaled { get; set; }

        public string GenerateParameters()
        {
            var parameters = string.Empty;

            foreach (var inputFile in InputFiles)
            {
                // Each path is appended between a fixed prefix and suffix, one per input, in list
                // order.
                parameters += "\x2d\x69\x20\x22\\\\?\\" + inputFile + "\x22\x20";
            }

            if (JustGetMetaInfo)
                return parameters;

            switch (VideoStreamCopyMode)
            {
                case FfmpegStreamCopyMode.ExactCopy:
                    parameters += "\x2d\x76\x63\x6f\x64\x65\x63\x20\x63\x6f\x70\x79\x20";
                    break;
                case FfmpegStreamCopyMode.Remove:
                    parameters += "\x2d\x76\x6e\x20";
                    break;
                case FfmpegStreamCopyMode.Convert:
                    // With None or Unknown, no video codec option is written at all.
                    if (VideoFormat != CodecInfo.VideoFormatType.None && VideoFormat != CodecInfo.VideoFormatType.Unknown)
                    {
                        // Avi uses "libxvid"; every other format uses its lowercased enum name, so
                        // Mkv gives "mkv" and Mpeg4 gives "mpeg4".
                        var videoCodec = (VideoFormat == CodecInfo.VideoFormatType.Avi) ? "libxvid" : Enum.GetName(typeof(CodecInfo.VideoFormatType), VideoFormat).ToLower();
                        parameters += "\x2d\x76\x63\x6f\x64\x65\x63\x20" + videoCodec + "\x20";
                    }
                    break;
                default:
                    // Reached only by a value outside the enum, such as a cast integer.
                    throw new Exception();
            }

            //AUDIO

            switch (AudioStreamCopyMode)
            {
                case FfmpegStreamCopyMode.ExactCopy:
                    parameters += "\x2d\x61\x63\x6f\x64\x65\x63\x20\x63\x6f\x70\x79\x20";
                    break;
                case FfmpegStreamCopyMode.Remove:
                    parameters += "\x2d\x61\x6e\x20";
                    break;
                case FfmpegStreamCopyMode.Convert:
                    // AudioBitrate is in kbps: 192 becomes "192k". Vorbis uses "libvorbis" and Opus
                    // "libopus"; others use the lowercased enum name, e.g. MP3 gives "mp3".
                    parameters += "\x2d\x61\x62\x20" + AudioBitrate.ToString() + "k" + "\x20";
                    
                    var audioCodec = (AudioFormat == CodecInfo.AudioFormatType.Vorbis) ? "libvorbis" : (AudioFormat == CodecInfo.AudioFormatType.Opus) ? "libopus" : Enum.GetName(typeof(CodecInfo.AudioFormatType), AudioFormat).ToLower();

                    parameters += "\x2d\x61\x63\x6f\x64\x65\x63\x20" + audioCodec + "\x20";
                    break;
                default:
                    throw new Exception();
            }

            if (ShouldBeScaled)
            {
                parameters += "\x2D\x76\x66\x20\x73\x63\x61\x6C\x65\x3D\x2D\x32\x3A" + Height + "\x20";
                // This sets the property on the object itself, so it stays true for later calls
                // even if ShouldBeScaled is cleared.
                UseSameQuality = true;
            }

            if (UseSameQuality)
            {
                parameters += "\x2d\x71\x73\x63\x61\x6c\x65\x20\x30\x20";
            }

            if (UseAacAdtstoasc)
            {
                parameters += "\x2d\x62\x73\x66\x3a\x61\x20\x61\x61\x63\x5f\x61\x64\x74\x73\x74\x6f\x61\x73\x63\x20";
            }

            // The output path is always appended last, after every option.
            parameters += "\x22\x5c\x5c\x3f\x5c" + OutputFile + "\x22";

            return parameters;
        }

        /// <summary>
        /// Lists each input followed by a comma, for example "InputFiles: a,b,", then the output
        /// path on a new line. Codec settings are left out.
        /// </summary>
        public override string ToString()
        {
            var result = string.Empty;
            result += "InputFiles: ";
            InputFiles.ForEach(inputFile => result += inputFile + ",");
            result += Environment.NewLine + "OutputFile: " + OutputFile;
            return result;
        }
    }
}
