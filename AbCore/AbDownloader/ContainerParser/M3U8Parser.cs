/*
 * Reads an HLS playlist over HTTP and returns the URIs to download, in order. Each URI line and
 * EXT-X-MAP URI is resolved against the playlist's address. A URI line right after an
 * EXT-X-STREAM-INF tag is a variant rather than a segment, and the variant with the highest
 * bandwidth is fetched recursively.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading;
using AbDownloader.ProtocolHandler;

namespace AbDownloader.ContainerParser
{
    /// <summary>
    /// HLS (.m3u8) playlists: a media playlist gives its initialization section (EXT-X-MAP) and
    /// segments; a master playlist is followed to its variant of the highest bandwidth.
    /// </summary>
    public class M3U8Parser
    {
        /// <summary>
        /// The files to join, in order.
        /// </summary>
        public IList<Uri> GetSegments(Uri playlistUrl, CancellationToken token)
        {
            var segments = new List<Uri>();
            Uri bestVariant = null;
            long bestBandwidth = -1;
            // Bandwidth of a pending stream tag, or -1 when the next URI line is a plain segment;
            // a tag without a parsable BANDWIDTH gives 0, so its URI still counts as a variant.
            long variantBandwidth = -1;
            foreach (var rawLine in HttpHandler.GetString(playlistUrl, token).Split('\n'))
            {
                var line = rawLine.Trim();
                if (line.StartsWith("#EXT-X-STREAM-INF", StringComparison.Ordinal))
                {
                    long.TryParse(ReadAttribute(line, "BANDWIDTH"), out variantBandwidth);
                }
                else if (line.StartsWith("#EXT-X-MAP", StringComparison.Ordinal))
                {
                    segments.Add(new Uri(playlistUrl, ReadAttribute(line, "URI")));
                }
                else if (line.Length > 0 && !line.StartsWith("#", StringComparison.Ordinal))
                {
                    var uri = new Uri(playlistUrl, line);
                    if (variantBandwidth < 0)
                    {
                        segments.Add(uri);
                    }
                    else if (variantBandwidth > bestBandwidth)
                    {
                        bestBandwidth = variantBandwidth;
                        bestVariant = uri;
                    }
                    // The tag applies only to the one URI line that follows it.
                    variantBandwidth = -1;
                }
            }
            // With variants 800000 and 2000000, the second is followed and any segments listed
            // here are discarded.
            return bestVariant != null ? GetSegments(bestVariant, token) : segments;
        }

        private static string ReadAttribute(string line, string name)
        {
            // The lookbehind keeps BANDWIDTH from matching inside AVERAGE-BANDWIDTH; a quoted
            // value may contain commas.
            var match = Regex.Match(line, "(?<=[:,])" + name + "=(\"(?<v>[^\"]*)\"|(?<v>[^,]*))");
            return match.Success ? match.Groups["v"].Value : string.Empty;
        }
    }
}
