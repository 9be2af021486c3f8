/*
 * Relays a blocked flag to subscribers of updateEvent, with this object as sender; raising it
 * without subscribers does nothing.
 */
namespace AbMediaPlayer2.Helper
{
    public class SmoothSliderHelper
    {
        public delegate void SliderUpdateEvent(object sender, bool isBlocked);
        public event SliderUpdateEvent updateEvent;
        public void OnRaiseUpdateEvent(bool isBlocked)
        {
            if (this.updateEvent != null)
            {
                this.updateEvent(this, isBlocked);
            }
        }
    }
}
