/*
 * Defines error priorities from High (zero) to Low, and the reasons an error can carry, such as
 * format, extraction, search, network and cache-access failures.
 */
namespace YouTubeSongDownloader.ViewModel.ValueObjects
{
    public enum ErrorValuePriority
    {
        High,
        Medium,
        Low
    }

    public enum ErrorValueReason
    {
        NoSuitableVideoFormatFound,
        CouldNotExtractAudio,
        NoSuitableAudioFormatFound,
        UpdateYoutubeDl,
        NoVideoFound,
        SongNotFoundInAlbumSearch,
        WebTimeoutCover,
        InernetConnectionIssue,
        FileAuthorizationIssueDownloadCache
    }
}
