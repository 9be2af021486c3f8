/*
 * Video entry whose text form is only its Title.
 */
namespace AbMediaPlayer2.Model
{
    public class VideoItem : MediaItem
    {
        
        public string Title { get; set; }

        public override string ToString()
        {
            return Title;
        }


    }
}
