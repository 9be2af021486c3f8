using System;
using AbDownloader.Data;

namespace AbDownloader.Core
{
    /// <summary>
    /// Raised by a download item when it stops, whether finished, failed or stopped.
    /// </summary>
    public delegate void DownloadItemEventHandler(IDownloadItem sender, EventArgs e);

    /// <summary>
    /// Something that can be downloaded: a file, a joined playlist or a group of items.
    /// </summary>
    public interface IDownloadItem
    {
        DownloadItemData DownloadData { get; set; }

        DownloadStatus State { get; }

        /// <summary>
        /// Raised once per run, after <see cref="State"/> holds the final state of that run.
        /// </summary>
        event DownloadItemEventHandler Stopped;

        /// <summary>
        /// Starts the download in the background; does nothing while it runs or once it is copied.
        /// </summary>
        void DownloadAsync();

        void Stop();
    }
}
