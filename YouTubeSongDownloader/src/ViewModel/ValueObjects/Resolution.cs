/*
 * Lists resolutions from x1080 down to x144. Declaration order makes x1080 the zero value.
 */
namespace YouTubeSongDownloader.ViewModel.ValueObjects
{
    public enum Resolution
    {
        x1080,
        x720,
        x480,
        x360,
        x240,
        x144
    }
}
