/*
 * Maps audio formats and video containers to file extensions and back, and tells whether an audio
 * format may go into a given container. Extension parsing ignores case and expects the bare
 * extension without a dot. None stands for no input and Unknown for input that matched nothing;
 * neither has an extension, so passing either to CreateExtension throws. FfmpegWrapperParameters
 * lowercases these enum names to build codec names, so renaming a member changes the generated
 * command.
 */
using System;
using System.ComponentModel;

namespace YouTubeSongDownloader.Model.Ffmpeg
{
    public class CodecInfo
    {
        /// <summary>
        /// Each value equals the number in its description, for example c192kbps is 192, so casting
        /// to int yields that kbps number.
        /// </summary>
        public enum AudioBitrate
        {
            [Description("96Kbps")]
            c96kbps = 96,
            [Description("128Kbps")]
            c128kbps = 128,
            [Description("160Kbps")]
            c160kbps = 160,
            [Description("192Kbps")]
            c192kbps = 192,
            [Description("320Kbps")]
            c320kbps = 320
        }

        public enum AudioFormatType
        {
            Unknown = -1,
            None = 0,
            MP3,
            AAC,
            Vorbis,
            Opus,
        }

        public enum VideoCodecType
        {
            Unknown = -1,
            None = 0,
            Libx264,
            Mpeg2,
            Xvid,
            Vp8,
        }

        public enum VideoFormatType
        {
            Unknown = -1,
            None = 0,
            Mpeg4,
            Avi,
            Mkv,
            Webm,
        }

        /// <summary>
        /// Only the four real containers have extensions; None and Unknown fall to default and
        /// throw NotImplementedException.
        /// </summary>
        public string CreateExtension(VideoFormatType videoFormat)
        {
            switch (videoFormat)
            {
                case VideoFormatType.Avi:
                    return "avi";
                case VideoFormatType.Mkv:
                    return "mkv";
                case VideoFormatType.Mpeg4:
                    return "mp4";
                case VideoFormatType.Webm:
                    return "webm";
                default:
                    throw new NotImplementedException();
            }
        }

        public string CreateExtension(AudioFormatType audioFormat)
        {
            switch (audioFormat)
            {
                case AudioFormatType.AAC:
                    return "aac";
                case AudioFormatType.MP3:
                    return "mp3";
                case AudioFormatType.Opus:
                    return "opus";
                // Vorbis maps to "ogg" rather than to its own name, and GetAudioFormat maps "ogg"
                // back to Vorbis.
                case AudioFormatType.Vorbis:
                    return "ogg";
                default:
                    throw new NotImplementedException();
            }
        }

        public AudioFormatType GetAudioFormat(string extension)
        {
            // Null gives None, while an unmatched string, such as ".mp3" with its dot, gives
            // Unknown.
            if(extension == null)
            return AudioFormatType.None;
            if (extension.ToUpperInvariant().Equals("AAC"))
                return AudioFormatType.AAC;
            if (extension.ToUpperInvariant().Equals("MP3"))
                return AudioFormatType.MP3;
            if (extension.ToUpperInvariant().Equals("OPUS"))
                return AudioFormatType.Opus;
            if (extension.ToUpperInvariant().Equals("OGG"))
                return AudioFormatType.Vorbis;

            return AudioFormatType.Unknown;
        }

        public VideoFormatType GetVideoFormat(string extension)
        {
            if(extension == null)
                return VideoFormatType.None;
            if (extension.ToUpperInvariant().Equals("AVI"))
                return VideoFormatType.Avi;
            if(extension.ToUpperInvariant().Equals("MKV"))
                return VideoFormatType.Mkv;
            if(extension.ToUpperInvariant().Equals("MP4"))
                return VideoFormatType.Mpeg4;
            // Three spellings map to Webm, so this is not the exact inverse of CreateExtension:
            // "vp9" reads as Webm, which writes back as "webm".
            if (extension.ToUpperInvariant().Equals("VP8") 
                || extension.ToUpperInvariant().Equals("VP9") 
                || extension.ToUpperInvariant().Equals("WEBM"))
                return VideoFormatType.Webm;

            return VideoFormatType.Unknown;
        }

        /// <summary>
        /// Avi and Mkv accept any audio value, Mpeg4 accepts everything except Opus, and Webm
        /// accepts only Opus. None, Unknown or any other container returns false. For example,
        /// Mpeg4 with AAC is true, and Webm with Vorbis is false.
        /// </summary>
        public bool IsCompatible(VideoFormatType container, AudioFormatType audioCodec)
        {
            switch (container)
            {
                case VideoFormatType.Avi:
                    return true;
                case VideoFormatType.Mkv:
                    return true;
                case VideoFormatType.Mpeg4:
                    if (audioCodec == AudioFormatType.Opus)
                        return false;
                    return true;

                case VideoFormatType.Webm:
                    if (audioCodec != AudioFormatType.Opus)
                        return false;
                    return true;
            }

            return false;
        }
    }
}
