/*
 * Lists the video formats Mp4, Avi and Mkv. Mp4 is declared first, so it is the default zero
 * value.
 */
namespace YouTubeSongDownloader.ViewModel.ValueObjects
{
    public enum VideoFormat
    {
        Mp4,
        Avi,
        Mkv
    }

}
