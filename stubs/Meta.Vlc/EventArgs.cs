// Stand-in for the Meta.Vlc package (not on NuGet): the event arguments its callers read.
using System;

namespace Meta.Vlc
{
    /// <summary>
    /// Carries one value, e.g. the new state of a player.
    /// </summary>
    public class ObjectEventArgs<T> : EventArgs
    {
        public ObjectEventArgs(T value)
        {
            Value = value;
        }

        public T Value { get; private set; }
    }

    /// <summary>
    /// Raised when a player got new media.
    /// </summary>
    public class MediaPlayerMediaChangedEventArgs : EventArgs
    {
        public MediaPlayerMediaChangedEventArgs(VlcMedia newMedia)
        {
            NewMedia = newMedia;
        }

        public VlcMedia NewMedia { get; private set; }
    }
}
