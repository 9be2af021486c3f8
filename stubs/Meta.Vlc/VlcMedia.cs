// Stand-in for the Meta.Vlc package (not on NuGet): a loaded media file.
using System;

namespace Meta.Vlc
{
    /// <summary>
    /// A media file loaded into a player; its duration is known once the file is opened.
    /// </summary>
    public class VlcMedia
    {
        private readonly string _path;

        public VlcMedia(string path)
        {
            _path = path;
        }

        public TimeSpan Duration { get; internal set; }

        public override string ToString()
        {
            return _path;
        }
    }
}
