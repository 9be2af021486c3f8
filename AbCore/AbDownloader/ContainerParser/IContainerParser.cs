using System;
using System.Collections.Generic;
using System.Threading;

namespace AbDownloader.ContainerParser
{
    /// <summary>
    /// Reads a playlist and lists the segments to join.
    /// </summary>
    public interface IContainerParser
    {
        IList<Uri> GetSegments(Uri playlistUrl, CancellationToken token);
    }
}
