/*
 * Audio entry whose tag fields are filled by the media info service and whose text form combines
 * title and artist.
 */
namespace AbMediaPlayer2.Model
{
    public class AudioItem :MediaItem
    {
        public string Artist { get; set; }
        public string Title { get; set; }
        public string Album { get; set; }
        
        /// <summary>
        /// Title comes first, with a placeholder for whichever is blank; for example Title "Song"
        /// and Artist "" give "Song - Unknown Artist", and both blank give an empty string.
        /// </summary>
        public override string ToString()
        {
            if (!string.IsNullOrWhiteSpace(this.Artist) && !string.IsNullOrWhiteSpace(this.Title))
            {
                return string.Format("{0} - {1}", this.Title, this.Artist);
            }
            else if (!string.IsNullOrWhiteSpace(this.Title))
            {
                return string.Format("{0} - Unknown Artist", this.Title);
            }
            else if (string.IsNullOrWhiteSpace(this.Artist))
            {
                return string.Empty;
            }
            else
            {
                return string.Format("Unknown Title - {0}", this.Artist);
            }
        }
    }
}
