/*
 * Lists kinds of Ffmpeg failure. Unknown is declared first, so it is the zero and default value.
 */
namespace YouTubeSongDownloader.Model.Ffmpeg
{
    public enum FfmpegError
    {
        Unknown,
        NoNeededStreamDataInInputFile,
        CodecNotSupportedInContainer,
        FileNotFound,
        UseAAC_ADTSTOASCArgument,
        ConversionFailed,
        UnableToDetermineAACSamplerate
    }
}
