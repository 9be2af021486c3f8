namespace AbDownloader.Core
{
    /// <summary>
    /// Where a download item stands; set from the download thread.
    /// </summary>
    public class DownloadStatus
    {
        public DownloadState State { get; internal set; } = DownloadState.Queued;
    }
}
