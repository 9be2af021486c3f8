using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using PrideTia.Model.DataTransferObjects;

namespace PrideTia.Model.Api
{
    /// <summary>
    /// One streaming host: its name and logo, its URL forms and its search.
    /// </summary>
    public interface IStreamingHostSearcher
    {
        /// <summary>
        /// The host's video id in the URL, or an empty string when the URL is not one of this host's.
        /// </summary>
        string GetVideoId(string url);

        string GetLabel();

        BitmapImage GetLogo();

        /// <summary>
        /// The youtube-dl extractor name that this host's Results carry.
        /// </summary>
        string GetExtractorName();

        /// <summary>
        /// Whether the text is a link to a video of this host.
        /// </summary>
        bool IsDirectUrl(string text);

        /// <summary>
        /// Up to maxCount shallow Results for the query; for a direct URL, that one video. A failed
        /// search gives no Results.
        /// </summary>
        Task<IEnumerable<Result>> Search(string query, int maxCount);
    }
}
