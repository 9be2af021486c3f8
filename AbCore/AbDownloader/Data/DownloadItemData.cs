using System;
using System.IO;

namespace AbDownloader.Data
{
    /// <summary>
    /// What a download item fetches and where it puts it.
    /// </summary>
    public class DownloadItemData
    {
        /// <summary>
        /// Data with a new unique ID and no source, as a group of items has.
        /// </summary>
        public DownloadItemData()
        {
            ID = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Creates the folder (throws UnauthorizedAccessException when that is not allowed). The
        /// program always overwrites: a file already at the destination is replaced.
        /// </summary>
        public DownloadItemData(Uri url, string folder, string fileName, bool overwrite) : this()
        {
            Url = url;
            Directory.CreateDirectory(folder);
            FileDestination = Path.Combine(folder, fileName);
        }

        public string ID { get; set; }

        public Uri Url { get; set; }

        /// <summary>
        /// Full path of the downloaded file.
        /// </summary>
        public string FileDestination { get; set; }
    }
}
