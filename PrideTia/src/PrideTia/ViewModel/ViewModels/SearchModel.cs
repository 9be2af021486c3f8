/*
 * Runs a song search across the supported streaming hosts and publishes one ResultsValueObject for
 * each host it queried. SearchSong starts StartSongSearch on a background task and returns at
 * once. StartSongSearch first looks for a host that recognises SearchString as a direct URL and
 * searches only that host; otherwise it searches every supported host, one after another. The
 * collected list replaces Results in a single assignment, so bindings see a new list rather than
 * incremental changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using PrideTia.Model.Api;
using PrideTia.ViewModel.ValueObjects;

namespace PrideTia.ViewModel.ViewModels
{
    public class SearchModel : INotifyPropertyChanged
    {
        private string _searchString;
        private bool _isSearching;
        private List<ResultsValueObject> _results;

        public SearchModel()
        {
        }

        public bool SearchSong()
        {
            // Returns true before any search has run; the started task is not kept, so its outcome
            // is not reported to the caller.
            Task.Factory.StartNew(StartSongSearch);
            return true;
        }

        private async Task<ResultsValueObject> GetResultsFromStreamingHostSearcher(IStreamingHostSearcher streamingHostSearcher)
        {
            // Each host gets its own value object, so results from different hosts never share a
            // collection.
            var resultsValueObject = new ResultsValueObject
            {
                Hoster = streamingHostSearcher
            };

            // Passes the current SearchString and 20 to the host's Search, and copies the returned
            // results into the collection one at a time.
            foreach (var result in await streamingHostSearcher.Search(SearchString, 20))
            {
                resultsValueObject.Results.Add(result);
            }
            return resultsValueObject;
        }

        public async Task StartSongSearch()
        {
            IsSearching = true;

            // Results are gathered in this local list and published only at the end, so bindings
            // never see a search that is halfway done.
            var tmpResults = new List<ResultsValueObject>();

            try
            {
                // if it's a direct link:
                foreach (var streamingHostSearcher in StreamParserModel.Instance.SupportedHosts)
                {
                    // test for direct url
                    if (streamingHostSearcher.IsDirectUrl(SearchString))
                    {
                        // This adds one entry even when that host returns no results, so the count
                        // is 1 and the search of all hosts below does not run. For example, with
                        // YouTube and Vevo registered, a URL that YouTube recognises is searched
                        // on YouTube only.
                        tmpResults.Add(await GetResultsFromStreamingHostSearcher(streamingHostSearcher));
                        // directUrl -> only search this service than skip rest
                        break;
                    }
                }

                // directUrl failed -> search for results
                if (tmpResults.Count == 0)
                {
                    // Hosts are awaited in collection order, so the entries in Results follow the
                    // order of SupportedHosts.
                    foreach (var streamingHostSearcher in StreamParserModel.Instance.SupportedHosts)
                    {
                        tmpResults.Add(await GetResultsFromStreamingHostSearcher(streamingHostSearcher));
                    }
                }
            }
            finally
            {
                // Also when a host's search throws: the busy flag clears and the results of the hosts
                // asked so far are published; the exception still reaches an awaiting caller.
                IsSearching = false;

                Results = tmpResults;
            }
        }

        public List<ResultsValueObject> Results
        {
            get { return _results; }
            set
            {
                // Lists compare by reference, so each finished search, which builds a new list,
                // raises a change notification.
                if (Equals(value, _results)) return;
                _results = value;
                OnPropertyChanged();
            }
        }

        public bool IsSearching
        {
            get { return _isSearching; }
            set
            {
                if (value == _isSearching)
                    return;
                _isSearching = value;
                OnPropertyChanged();
            }
        }

        public string SearchString
        {
            get { return _searchString; }
            set
            {
                if (value == _searchString)
                    return;
                _searchString = value;
                OnPropertyChanged();
            }
        }


        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
