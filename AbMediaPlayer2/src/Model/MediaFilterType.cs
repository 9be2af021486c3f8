/*
 * Lists the media kinds a filter can be set to.
 */
namespace AbMediaPlayer2.Model
{
    public enum MediaFilterType
    {
        Audio,
        Video,
        Audio_Video
    }
}
