/*
 * YouTube searcher: a direct video link is looked up as it is, and any other text becomes a
 * youtube-dl search. Either way the shallow Results are tagged "youtube".
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using PrideTia.Model.DataTransferObjects;

namespace PrideTia.Model.Api
{
    /// <summary>
    /// YouTube, searched through youtube-dl's own search ("ytsearchN:").
    /// </summary>
    public class YouTubeSearcher : IStreamingHostSearcher
    {
        public string GetVideoId(string url)
        {
            return VideoUrlPattern.YouTube.GetVideoId(url);
        }

        public string GetLabel()
        {
            return "YouTube";
        }

        public BitmapImage GetLogo()
        {
            return new BitmapImage(new Uri("pack://application:,,,/PrideTia;component/Resources/BlankLogo.png"));
        }

        public string GetExtractorName()
        {
            return "youtube";
        }

        public bool IsDirectUrl(string text)
        {
            return VideoUrlPattern.YouTube.IsDirectUrl(text);
        }

        public Task<IEnumerable<Result>> Search(string query, int maxCount)
        {
            // For query "cats" and maxCount 5, the target is "ytsearch5:cats", so youtube-dl
            // returns at most maxCount entries. A link is trimmed, but search text is passed
            // untrimmed.
            var target = IsDirectUrl(query) ? query.Trim() : "ytsearch" + maxCount + ":" + query;
            return YouTubeDlWrapper.GetShallowResults(target, maxCount, GetExtractorName());
        }
    }
}
