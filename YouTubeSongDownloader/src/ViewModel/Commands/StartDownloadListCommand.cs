using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using YouTubeSongDownloader.Model;
using YouTubeSongDownloader.View.Controls;
using YouTubeSongDownloader.ViewModel.ValueObjects;
using YouTubeSongDownloader.ViewModel.ViewModels;

namespace YouTubeSongDownloader.ViewModel.Commands
{
    /// <summary>
    /// Downloads with the options of the clicked download button (its target: music, video or
    /// both): the button's song when it stands for one song, else every ticked song of the
    /// download list. Then the downloads are shown.
    /// </summary>
    public class StartDownloadListCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        /// <param name="parameter">The clicked BigDownloadButton.</param>
        public void Execute(object parameter)
        {
            var button = (BigDownloadButton) parameter;
            var downloadModel = MainViewModel.Instance.DownloadModel;
            // The list is read before the screen changes: leaving Song or Album clears it.
            var song = button.DataContext as SongValueObject;
            List<SongValueObject> songs = song != null ? new List<SongValueObject> { song } : downloadModel.DownloadList.ToList();

            foreach (var item in songs)
            {
                var options = MainViewModel.Instance.Settings.GenerateDefaultPostProcessOptions();
                options.TargetMedia = button.Type;
                downloadModel.StartDownloadProcess(item, options);
            }
            MainViewModel.Instance.FiniteStateMaschiene.FireEvent(StateMaschiene.Event.OpenDownloads);
        }
    }
}
