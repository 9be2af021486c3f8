namespace AbMusic.Model
{
    /// <summary>
    /// A track of a release.
    /// </summary>
    public class ReleaseTrack
    {
        public string Title { get; set; }

        public string ArtistName { get; set; }

        /// <summary>
        /// Length in milliseconds, when the database knows it.
        /// </summary>
        public int? Duration { get; set; }
    }
}
