/*
 * Event arguments carrying one MediaItem, fixed at construction and exposed read-only.
 */
using System;

namespace AbMediaPlayer2.Model
{
    public class MediaItemAddedEvent : EventArgs
    {
        
        private readonly MediaItem _mediaItem;

        public MediaItemAddedEvent(MediaItem mediaItem)
        {
            _mediaItem = mediaItem;
        }

        public MediaItem MediaItem
        {
            get { return _mediaItem; }
        }

    }
}
