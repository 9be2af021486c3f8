/*
 * Maps a JSON object with the keys title, coverArt and video onto string properties through
 * Newtonsoft.Json attributes.
 */
namespace YouTubeSongDownloader.ViewModel.ValueObjects.TopSongsJsonTypes
{
    class TopTenSong
    {
        [Newtonsoft.Json.JsonProperty("title")]
        public string Title { get; set; }

        [Newtonsoft.Json.JsonProperty("coverArt")]
        public string CoverArt { get; set; }

        [Newtonsoft.Json.JsonProperty("video")]
        public string Video { get; set; }
    }
}
