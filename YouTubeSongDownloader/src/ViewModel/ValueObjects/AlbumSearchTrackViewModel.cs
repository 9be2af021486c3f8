/*
 * Matches one release track to YouTube videos. The search string is the track title, prefixed with
 * the artist when App.IsNewVersion(2018) is true, and it goes to a PrideTia SearchModel. Every
 * returned video becomes a SongValueObject scored against the track, where a lower score means a
 * closer match. The best 20 are added to YouTubeItems on the GUI thread, and the best one becomes
 * SelectedSong, which also checks the track. StartSearch runs on the thread pool and cancels any
 * earlier search of the same track; Dispose cancels the current one.
 */
#region
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AbCommons.Helper;
using AbCommons.ViewModels;
using AbLog;
using AbMusic.Model;
using YouTubeSongDownloader.ViewModel.ViewModels;
#endregion

namespace YouTubeSongDownloader.ViewModel.ValueObjects
{

    public class AlbumSearchTrackViewModel : BaseViewModel, IDisposable
    {
        public AlbumSearchReleaseViewModel Parent { get; private set; }

        #region Fields

        private readonly ReleaseTrack _track;
        private SongValueObject _selectedSong;
        private bool _isYouTubeSearchRunning;

        /// <summary>
        /// Holds the source of the latest search. A continuation resets it to null once that search
        /// ends uncancelled.
        /// </summary>
        private CancellationTokenSource _cancelTokenSource;


        #endregion

        #region Constructors (1)

        public AlbumSearchTrackViewModel(ReleaseTrack track, AlbumSearchReleaseViewModel parent)
        {
            if (track == null) throw new ArgumentNullException(nameof(track));
            Parent = parent;
            _track = track;
            YouTubeItems = new ObservableCollection<SongValueObject>();
        }

        #endregion

        public ReleaseTrack Track
        {
            get
            {
                return _track;
            }
        }
         
        #region Properties (5)

        public string Name
        {
            get { return _track.Title; }
        }

        /// <summary>
        /// Tracks start checked, so a new track list is fully selected for the release's search
        /// command.
        /// </summary>
        private bool _isChecked = true;

        public bool IsChecked
        {
            get
            {
                return _isChecked;
            }
            set
            {
                _isChecked = value;
                // Only the selected candidate follows the track's check state; the other
                // candidates keep theirs.
                if (_selectedSong != null)
                {
                    _selectedSong.IsChecked = _isChecked;
                }
                InvokePropertyChanged();
            }
        }

        public SongValueObject SelectedSong
        {
            get
            {
                return _selectedSong;
            }
            private set
            {
                _selectedSong = value;
                // Any candidate checks the track, and null unchecks it. When StartSearch sets
                // this, it runs on a thread-pool thread.
                IsChecked = value != null;
                InvokePropertyChanged();
            }
        }

        public bool IsYouTubeSearchRunning
        {
            get
            {
                return _isYouTubeSearchRunning;
            }
            set
            {
                _isYouTubeSearchRunning = value;
                InvokePropertyChanged();
            }
        }

        public ObservableCollection<SongValueObject> YouTubeItems { get; }

        #endregion



        #region Methods

        #region SearchMatching

        public void StartSearch()
        {
            if (_cancelTokenSource != null) _cancelTokenSource.Cancel();
            _cancelTokenSource = new CancellationTokenSource();

            var ct = _cancelTokenSource.Token;

            IsYouTubeSearchRunning = true;
            // Emptying the list first keeps its count at 0 while the search runs. That count is
            // what the release view model tests before starting a search.
            YouTubeItems.Clear();

            // Task.Run lets the continuation wait for the whole search, so the source stays
            // until then and a newer search can cancel it.
            Task.Run(async () =>
            {
                var songList = await GenerateSongValueObjectList();

                // An empty result triggers one more identical search. A second empty result is
                // reported as song not found.
                if (songList.Count == 0)
                {
                    songList = await GenerateSongValueObjectList();
                }

                if (songList.Count != 0)
                {
                    // The list is ordered ascending, so the first entry has the lowest score.
                    SelectedSong = songList.First();
                    foreach (var song in songList)
                    {
                        if (ct.IsCancellationRequested) return;
                        // Items are added one by one on the GUI thread because YouTubeItems is
                        // bound to the view. A cancel between two items leaves the ones already
                        // added.
                        await ViewHelper.AwaitExecuteOnGuiThread(() =>
                        {
                            YouTubeItems.Add(song);
                        });
                    }

                    // Reached only when candidates were found and none was cancelled. Otherwise
                    // the flag stays set, and ExecuteYouTubeSearch and StartYouTubeSearch skip the track.
                    IsYouTubeSearchRunning = false;
                }
                else
                {
                    MainViewModel.Instance.ErrorModel.AddError(new ErrorValueObject(ErrorValuePriority.Medium, ErrorValueReason.SongNotFoundInAlbumSearch));
                }
            }, _cancelTokenSource.Token).ContinueWith((d) =>  { _cancelTokenSource = null; }, _cancelTokenSource.Token);
        }

        /// <summary>
        /// Returns at most 20 candidates ordered by score. A failed search is logged and reported
        /// as a connection issue, then returns an empty list, which StartSearch treats like no
        /// results.
        /// </summary>
        private async Task<List<SongValueObject>> GenerateSongValueObjectList()
        {
            var searchString = string.Empty;
            var year = 0;
            int.TryParse(Properties.Settings.Default.Year, out year);

            if (App.IsNewVersion(2018))
            {
                searchString += _track.ArtistName + " ";
            }
            searchString += _track.Title;

            var searchModel = new PrideTia.ViewModel.ViewModels.SearchModel
            {
                SearchString = searchString
            };
            
            try
            {
                await searchModel.StartSongSearch();
            }
            catch(Exception ex)
            {
                Log.Instance.Error("Error while AlbumSearch", ex);
                MainViewModel.Instance.ErrorModel.AddError(new ErrorValueObject(ErrorValuePriority.Medium, ErrorValueReason.InernetConnectionIssue));
                return new List<SongValueObject>();
            }
            var songList = new List<SongValueObject>();
            // Each search result holds its own list of videos. Every video gets the track's title
            // and artist, while the video's own data stays in Result for scoring.
            foreach (var result in searchModel.Results)
            {
                foreach (var r in result.Results)
                {
                    var song = new SongValueObject();
                    song.Title = _track.Title;
                    song.Artist = _track.ArtistName;
                    song.Result = r;
                    song.MatchScore = GetScore(_track, song);
                    song.Duration = r.Duration;
                    // Only the first thumbnail address is kept; a video without thumbnails leaves
                    // Thumbnail unset.
                    if (r.Thumbnails.Count > 0)
                    {
                        song.Thumbnail = new ThumbnailValueObject()
                        {
                            OriginUrl = r.Thumbnails[0]
                        };
                    }
                    songList.Add(song);
                }
            }

            var ordered = songList.OrderBy((song) =>
            {
                return song.MatchScore;
            }).ToList();

            // GetRange needs a count within the list, so 35 candidates give 20, 7 give 7 and none
            // give an empty list.
            var maxCount = Math.Min(20, ordered.Count);

            return ordered.GetRange(0, maxCount);
        }

        /// <summary>
        /// Adds the artist score and twice the title score, using 250 and 500 when a side has no
        /// data. For example, artist 10 and title 30 give 10 + 60 = 70. When the artist score is
        /// above 50 and the title score above 200, a known duration score replaces the sum. So
        /// artist 60 and title 250 give 560, unless a duration score such as 6 is available.
        /// </summary>
        private static int GetScore(ReleaseTrack track, SongValueObject song)
        {
            var score = 0;

            var artistScore = CompareArtist(track, song);
            score += (artistScore != int.MaxValue ? artistScore : 250);

            var titleScore = CompareTitle(track, song);
            score += 2* (titleScore != int.MaxValue ? titleScore : 500);


            if (artistScore > 50 && titleScore > 200)
            {
                var durationScore = CompareDuration(track, song);
                score = (durationScore != int.MaxValue ? durationScore : score);
            }

            return score;
        }

        /// <summary>
        /// Starts from the edit distance between the artist names, or 50 when the video has no
        /// artist. A video title containing the track artist, ignoring case, takes 30 off; a
        /// missing video title adds 50 when the difference already exceeds 30. For example,
        /// distance 12 with the artist in the title gives -18, which is clamped to 0. int.MaxValue
        /// means the track has no artist.
        /// </summary>
        private static int CompareArtist(ReleaseTrack track, SongValueObject song)
        {
            if ( string.IsNullOrWhiteSpace(track.ArtistName)) return int.MaxValue;

            var diff = 0;

            if (string.IsNullOrWhiteSpace(song?.Result?.Artist))
            {
                diff += 50;
            }
            else
            {
                diff += StringHelper.ComputeLevenshteinDistance(track.ArtistName, song.Result.Artist);
            }

            if (!string.IsNullOrWhiteSpace(song?.Result?.Title))
            {
                if (song.Result.Title.IndexOf(track.ArtistName, StringComparison.OrdinalIgnoreCase) > -1)
                {
                    diff -= 30;
                }
            }
            else
            {
                if (diff > 30) diff += 50;
            }

            return Math.Max(0, diff);
        }

        /// <summary>
        /// int.MaxValue marks a blank title on either side, which GetScore turns into 500;
        /// otherwise the result is the edit distance.
        /// </summary>
        private static int CompareTitle(ReleaseTrack track, SongValueObject song)
        {
            if (string.IsNullOrWhiteSpace(track.Title)) return int.MaxValue;
            if (string.IsNullOrWhiteSpace(song?.Result?.Title)) return int.MaxValue;

            return StringHelper.ComputeLevenshteinDistance(track.Title, song.Result.Title);
        }

        /// <summary>
        /// The track duration is read in milliseconds and the video's parsed duration in seconds.
        /// Each full tenth of the track length that they differ by costs 3. For example, 200000 ms
        /// gives 200 s and a step of 20; a 245 s video differs by 45, floor(45 / 20) = 2, so the
        /// score is 6.
        /// </summary>
        private static int CompareDuration(ReleaseTrack track, SongValueObject song)
        {
            if (!track.Duration.HasValue)
                return int.MaxValue;

            if (song?.Result?.Duration == null)
                return int.MaxValue;

            
            var durationTrackSeconds = track.Duration.Value / 1000;
            // At least one second, so a track shorter than ten seconds does not divide by zero.
            var errorSeconds = Math.Max(1, durationTrackSeconds / 10);
            var durationResultSeconds = StringHelper.ParseTime(song?.Result?.Duration);
            return (int)Math.Floor((double)Math.Abs(durationTrackSeconds - durationResultSeconds) / errorSeconds) * 3;
        }
        #endregion

        #endregion

        /// <summary>
        /// Cancels the running search so no more items are added; YouTubeItems keeps what it
        /// already has.
        /// </summary>
        public void Dispose()
        {
            _cancelTokenSource?.Cancel();
        }
    }
}
