using System;
using System.IO;
using System.Threading;
using AbDownloader.ContainerParser;
using AbDownloader.Data;
using AbDownloader.ProtocolHandler;

namespace AbDownloader.Core
{
    /// <summary>
    /// Downloads the segments a playlist lists and joins them, in order, into one file.
    /// </summary>
    public class DownloadContainer : DownloadItem
    {
        private readonly M3U8Parser _parser;

        public DownloadContainer(M3U8Parser parser, Uri playlistUrl, string fileName, string folder)
            : base(new DownloadItemData(playlistUrl, folder, fileName, true))
        {
            _parser = parser;
        }

        /// <summary>
        /// Each segment goes through a ".part" file, so a retried segment is appended once.
        /// </summary>
        protected override void Transfer(CancellationToken token, bool resume)
        {
            var segments = _parser.GetSegments(DownloadData.Url, token);
            var partPath = DownloadData.FileDestination + ".part";
            try
            {
                using (var output = new FileStream(DownloadData.FileDestination, FileMode.Create, FileAccess.Write))
                {
                    foreach (var segment in segments)
                    {
                        HttpHandler.Download(segment, partPath, false, token);
                        using (var part = File.OpenRead(partPath))
                        {
                            part.CopyTo(output);
                        }
                    }
                }
            }
            finally
            {
                File.Delete(partPath);
            }
        }
    }
}
