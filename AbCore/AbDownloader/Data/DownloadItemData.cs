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
        /// Creates the folder (throws UnauthorizedAccessException when that is not allowed). Without
        /// overwrite an existing file is kept and the destination becomes "name(n).ext".
        /// </summary>
        public DownloadItemData(Uri url, string folder, string fileName, bool overwrite) : this()
        {
            Url = url;
            Directory.CreateDirectory(folder);
            var destination = Path.Combine(folder, fileName);
            for (var i = 1; !overwrite && File.Exists(destination); i++)
            {
                destination = Path.Combine(folder, Path.GetFileNameWithoutExtension(fileName) + "(" + i + ")" + Path.GetExtension(fileName));
            }
            FileDestination = destination;
        }

        public string ID { get; set; }

        public Uri Url { get; set; }

        /// <summary>
        /// Full path of the downloaded file.
        /// </summary>
        public string FileDestination { get; set; }
    }
}
