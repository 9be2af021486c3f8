/*
 * Forwards VLC errors to subscribers and builds fallback settings: a newly initialized VlcPlayer
 * and a path to load again.
 */
using AbMediaPlayer2.ViewModel.ViewModels;

using Meta.Vlc.Interop.Media;
using Meta.Vlc.Wpf;

using System;

namespace AbMediaPlayer2.Helper
{
    public class VlcErrorHandlingHelper
    {
        public delegate void VlcExceptionEvent(object sender, Exception error);

        public event VlcExceptionEvent ErrorHandlingEvent;

        public void OnRaiseVlcExceptionEvent(Exception exception)
        {
            // With no subscribers the exception is dropped.
            if (ErrorHandlingEvent != null)
                ErrorHandlingEvent(this, exception);
        }

        public VlcPlayer getBackupVlcPlayer(MediaViewModel oldVM)
        {
            // try to start it in another way..

            VlcPlayer backupMediaPlayer = new VlcPlayer();
            // Loads libVLC from the LibVlc folder and ignores saved VLC configuration, video title
            // overlays and automatically found subtitle files.
            backupMediaPlayer.Initialize("LibVlc", new[] { "-I", "--dummy-quit", "--ignore-config", "--no-video-title", "--no-sub-autodetect-file" });
            backupMediaPlayer.Name = "VlcMediaPlayer";
            backupMediaPlayer.RebuildPlayer();

            return backupMediaPlayer;
        }

        public String getBackupLibraryPath(MediaViewModel oldVM)
        {
            // Prefers the playing item's path; otherwise the first library path, which must exist
            // or the index throws.
            if (oldVM.PlayingMediaItem != null)
                return oldVM.PlayingMediaItem.Path;

            return oldVM.LibraryPaths[0];
        }
    }
}
