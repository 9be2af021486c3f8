/*
 * JSON shape whose topTenAlbums array deserializes into TopTenSongs through Newtonsoft.Json.
 */
using Newtonsoft.Json;

namespace YouTubeSongDownloader.ViewModel.ValueObjects
{
	internal class TopSongs
	{
		[JsonProperty(PropertyName = "topTenAlbums")]
		public TopSongsJsonTypes.TopTenSong[] TopTenSongs { get; set; }
	}
}
