/*
 * Common data for a playlist entry; only IsPlaying is set through BaseViewModel's SetProperty,
 * while the others are plain auto-properties. MediaLength is text such as "2:05".
 */
using AbCommons.ViewModels;

namespace AbMediaPlayer2.Model
{
    public class MediaItem : BaseViewModel
    {
        
        private bool _isPlaying;


        public string Path { get; set; }
        public string MimeType { get; set; }
        public string MediaLength { get; set; }
        public long size { get; set; }

        public bool IsPlaying
        {
            get
            {
                return _isPlaying;
            }
            set
            {
                SetProperty(ref _isPlaying, value);
            }
        }

    }
}
