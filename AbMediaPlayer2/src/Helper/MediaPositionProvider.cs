/*
 * Passes a playback position to subscribers of positionEvent; OnRaiseUpdateEvent sends this object
 * as sender and does nothing when no handler is attached.
 */
using System;

namespace AbMediaPlayer2.Helper
{
    public class MediaPositionProvider
    {
        public delegate void ReportPositionUpdateEvent(object sender, TimeSpan currentPosition);
        public event ReportPositionUpdateEvent positionEvent;
        public void OnRaiseUpdateEvent(TimeSpan currentPosition)
        {
            if (this.positionEvent != null)
            {
                this.positionEvent(this, currentPosition);
            }
        }
    }
}
