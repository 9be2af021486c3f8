using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Input;
using YouTubeSongDownloader.ViewModel.ViewModels;

namespace YouTubeSongDownloader.ViewModel.Commands
{
    /// <summary>
    /// Starts the media player (AbMediaPlayer2.exe beside this program) on the music download
    /// folder.
    /// </summary>
    public class OpenAbMediaPlayerCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            var player = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AbMediaPlayer2.exe");
            Process.Start(player, "\"" + MainViewModel.Instance.Settings.MusicDownloadFolder + "\"");
        }
    }
}
