namespace AbMusic
{
    /// <summary>
    /// Where <see cref="AbMusicService"/> finds the release database (MusicBrainz web service,
    /// JSON) and the cover archive (Cover Art Archive).
    /// </summary>
    public class AbMusicSettings
    {
        /// <summary>
        /// The settings a service made without its own settings uses.
        /// </summary>
        public static AbMusicSettings Default { get; } = new AbMusicSettings();

        /// <summary>
        /// Base address of the web service, ending with a slash.
        /// </summary>
        public string DatabaseUrl { get; set; } = "https://musicbrainz.org/ws/2/";

        /// <summary>
        /// Base address of the cover archive, ending with a slash.
        /// </summary>
        public string CoverArtUrl { get; set; } = "https://coverartarchive.org/";
    }
}
