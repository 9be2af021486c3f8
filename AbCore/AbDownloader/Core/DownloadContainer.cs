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
        private readonly IContainerParser _parser;

        public DownloadContainer(IContainerParser parser, Uri playlistUrl, string fileName, string folder)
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
                    for (var i = 0; i < segments.Count; i++)
                    {
                        HttpHandler.Download(segments[i], partPath, false, token, null);
                        using (var part = File.OpenRead(partPath))
                        {
                            part.CopyTo(output);
                        }
                        State.Progress = (i + 1) * 100.0 / segments.Count;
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
