using System;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using PrideTia.ViewModel.ValidationRules;
using PrideTia.ViewModel.ViewModels;
using YouTubeSongDownloader.Model;
using YouTubeSongDownloader.ViewModel.ViewModels;

namespace YouTubeSongDownloader.ViewModel.Commands
{
    /// <summary>
    /// Searches for the text of the search field: a web address is looked up as a URL search,
    /// any other text as a song search. The search is added to the main view model's searches and
    /// the screen of its results is opened. A web address is accepted only when a supported host
    /// finds a video in it.
    /// </summary>
    public class SearchCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            var text = parameter as string;
            if (string.IsNullOrWhiteSpace(text))
                return false;
            return !IsUrl(text.Trim()) || IsVideoUrl(text.Trim());
        }

        public void Execute(object parameter)
        {
            var text = ((string) parameter).Trim();
            var isUrl = IsUrl(text);
            var searchModel = new SearchModel { SearchString = text };

            if (isUrl)
                MainViewModel.Instance.UrlSearchModels.Add(searchModel);
            else
                MainViewModel.Instance.SongSearchModels.Add(searchModel);
            searchModel.SearchSong();

            MainViewModel.Instance.FiniteStateMaschiene.FireEvent(isUrl ? StateMaschiene.Event.SearchUrl : StateMaschiene.Event.SearchSong);
        }

        private static bool IsUrl(string text)
        {
            return Uri.IsWellFormedUriString(text, UriKind.Absolute);
        }

        private static bool IsVideoUrl(string url)
        {
            return StreamParserModel.Instance.SupportedHosts.Any(host => new ValidVideoUrl { StreamingHostSearcher = host }.Validate(url, CultureInfo.CurrentCulture).IsValid);
        }
    }
}
