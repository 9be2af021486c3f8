using System;
using System.Windows.Input;
using PrideTia.ViewModel.ViewModels;
using YouTubeSongDownloader.Model;
using YouTubeSongDownloader.ViewModel.ViewModels;

namespace YouTubeSongDownloader.ViewModel.Commands
{
    /// <summary>
    /// Searches for the text of the search field: a web address is looked up as a URL search,
    /// any other text as a song search. The search is added to the main view model's searches and
    /// the screen of its results is opened.
    /// </summary>
    public class SearchCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return !string.IsNullOrWhiteSpace(parameter as string);
        }

        public void Execute(object parameter)
        {
            var text = ((string) parameter).Trim();
            var isUrl = Uri.IsWellFormedUriString(text, UriKind.Absolute);
            var searchModel = new SearchModel { SearchString = text };

            if (isUrl)
                MainViewModel.Instance.UrlSearchModels.Add(searchModel);
            else
                MainViewModel.Instance.SongSearchModels.Add(searchModel);
            searchModel.SearchSong();

            MainViewModel.Instance.FiniteStateMaschiene.FireEvent(isUrl ? StateMaschiene.Event.SearchUrl : StateMaschiene.Event.SearchSong);
        }
    }
}
