namespace AbDownloader.Core
{
    /// <summary>
    /// Where a download item stands.
    /// </summary>
    public enum DownloadState
    {
        Queued,
        Downloading,
        Stopped,
        Error,
        LocalCopied
    }
}
