using System.Collections.Generic;

namespace AbMusic.Model
{
    /// <summary>
    /// An album (a release of the database).
    /// </summary>
    public class Release
    {
        /// <summary>
        /// The database's ID of the release.
        /// </summary>
        public string Id { get; set; }

        public string Title { get; set; }

        public string ArtistName { get; set; }

        public List<ReleaseTrack> ReleaseTracks { get; set; }

        /// <summary>
        /// Set by the caller once it asked for the tracks, even when that failed.
        /// </summary>
        public bool ReleaseTracksLoaded { get; set; }
    }
}
