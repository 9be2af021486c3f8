/*
 * Vevo searcher: a query that is not a Vevo video link gives an empty result at once, without
 * starting youtube-dl. A link is trimmed and looked up as shallow Results tagged with the
 * extractor name "Vevo".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using PrideTia.Model.DataTransferObjects;

namespace PrideTia.Model.Api
{
    /// <summary>
    /// Vevo. youtube-dl cannot search it, so only its direct URLs give a Result.
    /// </summary>
    public class VevoSearcher : IStreamingHostSearcher
    {
        public string GetVideoId(string url)
        {
            return VideoUrlPattern.Vevo.GetVideoId(url);
        }

        public string GetLabel()
        {
            return "Vevo";
        }

        public BitmapImage GetLogo()
        {
            // Returns the same blank logo resource as YouTubeSearcher.
            return new BitmapImage(new Uri("pack://application:,,,/PrideTia;component/Resources/BlankLogo.png"));
        }

        public string GetExtractorName()
        {
            return "Vevo";
        }

        public bool IsDirectUrl(string text)
        {
            return VideoUrlPattern.Vevo.IsDirectUrl(text);
        }

        public Task<IEnumerable<Result>> Search(string query, int maxCount)
        {
            // Free text cannot be searched on Vevo, so only text matched by VideoUrlPattern.Vevo
            // reaches youtube-dl.
            if (!IsDirectUrl(query))
            {
                return Task.FromResult(Enumerable.Empty<Result>());
            }
            return YouTubeDlWrapper.GetShallowResults(query.Trim(), maxCount, GetExtractorName());
        }
    }
}
