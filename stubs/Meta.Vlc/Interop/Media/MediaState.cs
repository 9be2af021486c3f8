// Stand-in for the Meta.Vlc package (not on NuGet): the player states, in libvlc's order.
namespace Meta.Vlc.Interop.Media
{
    public enum MediaState
    {
        NothingSpecial,
        Opening,
        Buffering,
        Playing,
        Paused,
        Stopped,
        Ended,
        Error
    }
}
