/*
 * Lists the TagLib MIME strings that getMediaInfo accepts as audio or as video.
 */
namespace AbMediaPlayer2.Model
{
    class AbMimeTypes
    {
        internal static string[] YTSD_AUDIO_FORMATS = new[] { "taglib/mp3", "taglib/ogg", "taglib/aac", "taglib/opus" };
        internal static string[] YTSD_VIDEO_FORMATS = new[] { "taglib/mp4", "taglib/avi", "taglib/mkv" };

    }
}
