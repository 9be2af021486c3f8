/*
 * Exception for a failed ffmpeg run. It keeps the error value and ffmpeg's raw output both as
 * properties and inside the message, where the output follows a blank line and a header.
 */
using System;

namespace YouTubeSongDownloader.Model.Ffmpeg
{
    public class FfmpegWrapperException : Exception
    {
        public FfmpegWrapperException(FfmpegError error, string ffmpegErrorOutput)
            : base("Error: " + error + Environment.NewLine + Environment.NewLine + "FFMPEG Output:" +
                   Environment.NewLine + ffmpegErrorOutput)
        {
            this.Error = error;
            this.FfmpegErrorOutput = ffmpegErrorOutput;
        }

        public FfmpegError Error { get; private set; }
        public string FfmpegErrorOutput { get; private set; }
    }
}
