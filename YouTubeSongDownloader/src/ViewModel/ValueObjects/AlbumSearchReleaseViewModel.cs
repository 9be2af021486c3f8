/*
 * Presents one album release in the album search. Title and artist come from the Release, and the
 * cover is fetched on a background task. The track list is fetched once per Release and cached on
 * it through ReleaseTracks and ReleaseTracksLoaded. Each fetched track becomes an
 * AlbumSearchTrackViewModel that points back here. Selecting a track, or running the search
 * command, starts that track's YouTube search when it has no candidates yet. Each kind of load
 * keeps its own cancellation source, so a newer call or Dispose stops an older load's result from
 * being applied.
 */
#region
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using AbCommons.Commands;
using AbCommons.Helper;
using AbCommons.ViewModels;
using AbMusic;
using AbMusic.Model;
using YouTubeSongDownloader.ViewModel.ViewModels;
#endregion

namespace YouTubeSongDownloader.ViewModel.ValueObjects
{
    public class AlbumSearchReleaseViewModel : BaseViewModel, IDisposable
    {
        #region Fields

        /// <summary>
        /// LoadTracks stores the fetched tracks on this Release and fills Tracks only while its
        /// ReleaseTracksLoaded flag is still false.
        /// </summary>
        private readonly Release _release;
        private readonly AbMusicService _abMusicService;

        private BitmapImage _image;
        
        private bool _isTracksLoading;
        private AlbumSearchTrackViewModel _selectedTrack;

        /// <summary>
        /// There is one source per kind of load. Each new load cancels the previous token, and a
        /// continuation sets the field back to null once the task ends uncancelled.
        /// </summary>
        private CancellationTokenSource _cancelTokenSourceAlbumImage;
        private CancellationTokenSource _cancelTokenSourceLoadingTracks;


        #endregion 

        #region Constructors (1)

        public AlbumSearchReleaseViewModel(Release release, AbMusicService service )
        {
            if (release == null) throw new ArgumentNullException(nameof(Release));
            _release = release;
            _abMusicService = service;

            Tracks = new ObservableCollection<AlbumSearchTrackViewModel>();

            StartYouTubeSearchCommand = new RelayCommand(ExecuteYouTubeSearch);
        }

        #endregion

        #region Properties (5)

        public string Title
        {
            get { return _release.Title; }
        }

        public string Artist
        {
            get { return _release.ArtistName; }
        }

        public BitmapImage Image
        {
            get
            {
                return _image;
            }

            set
            {
                _image = value;
                InvokePropertyChanged();
            }
        }

        public bool IsTracksLoading
        {
            get
            {
                return _isTracksLoading;
            }
            set
            {
                _isTracksLoading = value;
                InvokePropertyChanged();
            }
        }

        public AlbumSearchTrackViewModel SelectedTrack
        {
            get
            {
                return _selectedTrack;
            }
            set
            {
                _selectedTrack = value;
                // A null selection gives null rather than 0, so no search starts. A track with an
                // empty candidate list gets a fresh StartSearch, which cancels any earlier search;
                // this includes a track whose running search has just cleared the list.
                if (_selectedTrack?.YouTubeItems.Count == 0) _selectedTrack.StartSearch();
                InvokePropertyChanged();
            }
        }

        #endregion 

        #region Methods

        #region Loading

        /// <summary>
        /// The cover is fetched synchronously inside a thread-pool task. A result that arrives
        /// after a newer call or Dispose has cancelled the token is dropped.
        /// </summary>
        public void LoadAlbumImage()
        {
            if (_cancelTokenSourceAlbumImage != null) _cancelTokenSourceAlbumImage.Cancel();
            _cancelTokenSourceAlbumImage = new CancellationTokenSource();

            var ct = _cancelTokenSourceAlbumImage.Token;

            Task.Factory.StartNew(() =>
            {
                try
                {
                    var image = _abMusicService.GetCover(_release);
                    if (ct.IsCancellationRequested) return;
                    // Image is bound to the view, so it is set and announced on the GUI thread.
                    ViewHelper.ExecuteOnGuiThread(() => { Image = image; });
                }
                catch
                {
                    // Any failure, not only a timeout, is reported as a low-priority cover error,
                    // and Image keeps its old value.
                    MainViewModel.Instance.ErrorModel?.AddError(new ErrorValueObject(ErrorValuePriority.Low, ErrorValueReason.WebTimeoutCover));
                }
            },_cancelTokenSourceAlbumImage.Token).ContinueWith((d)=> { _cancelTokenSourceAlbumImage = null; }, _cancelTokenSourceAlbumImage.Token);
        }

        #endregion

        #region Tracks 

        public ObservableCollection<AlbumSearchTrackViewModel> Tracks { get; }

        public Release Release {
            get
            {
                return _release;
            }
        } 

        /// <summary>
        /// This is called without awaiting. The tracks are fetched on the thread pool, stored on
        /// the Release and copied into Tracks on the GUI thread. The first track is then selected,
        /// which starts its YouTube search through SelectedTrack.
        /// </summary>
        public async void LoadTracks()
        {
            // Cancelling comes before the cached check, so even a call that returns early cancels
            // a pending load. That load then skips storing its result if it has not yet passed its
            // own cancellation check.
            _cancelTokenSourceLoadingTracks?.Cancel();

            if (_release.ReleaseTracksLoaded) return;

            _cancelTokenSourceLoadingTracks = new CancellationTokenSource();
            var ct = _cancelTokenSourceLoadingTracks.Token;
            IsTracksLoading = true;
            try
            {

                // Task.Run awaits the inner lambda to its end, not only to its first await.
                await Task.Run(async () =>
                {
                    List<ReleaseTrack> tracks;
                    try
                    {
                        tracks = _abMusicService.GetTracksForRelease(_release);
                    }
                    catch (Exception)
                    {
                        // A failed fetch is stored as an empty list and still marks the Release as
                        // loaded, so later LoadTracks calls for this Release do not fetch again.
                        tracks = new List<ReleaseTrack>();
                        MainViewModel.Instance.ErrorModel?.AddError(new ErrorValueObject(ErrorValuePriority.Medium, ErrorValueReason.InernetConnectionIssue));
                    }
                    // A load cancelled by Dispose or a newer load applies nothing; the newer load
                    // fetches again, because ReleaseTracksLoaded is still false.
                    if (ct.IsCancellationRequested) return;
                    _release.ReleaseTracks = tracks;
                    _release.ReleaseTracksLoaded = true;

                    await ViewHelper.AwaitExecuteOnGuiThread(() =>
                    {
                        Tracks.Clear();

                        if (tracks != null)
                        {
                            foreach (var track in tracks)
                            {
                                Tracks.Add(new AlbumSearchTrackViewModel(track, this));
                            }
                        }
                        // With no tracks, SelectedTrack keeps its previous value.
                        if (Tracks.Count > 0)
                        {
                            SelectedTrack = Tracks[0];
                        }
                    });

                    IsTracksLoading = false;
                }, _cancelTokenSourceLoadingTracks.Token).ContinueWith((d) => { _cancelTokenSourceLoadingTracks = null; }, _cancelTokenSourceLoadingTracks.Token);
                // This runs on the caller's context after the fetch and its continuation end. When
                // either token was cancelled, awaiting the cancelled continuation throws
                // TaskCanceledException, which is caught below, and this notification is skipped.
                InvokePropertyChanged("Tracks");
            }
            catch (TaskCanceledException)
            {
                
            }
        }

        #endregion

        #region YouTube Songs

        public RelayCommand StartYouTubeSearchCommand { get; private set; }

        /// <summary>
        /// True when at least one track is checked. Tracks start checked, so a freshly loaded list
        /// enables the search.
        /// </summary>
        public bool IsYouTubeSearchEnabled
        {
            get
            {
                if (Tracks != null && Tracks.Count > 0)
                {
                    return Tracks.Any(p => p.IsChecked);
                }
                return false;
            }
        }

        /// <summary>
        /// The command parameter is ignored. Only checked tracks with no candidates and no running
        /// search start, so repeated invocations do not restart searches that are running or
        /// finished.
        /// </summary>
        private void ExecuteYouTubeSearch(object o)
        {
            if (Tracks != null)
            {
                foreach (var song in Tracks)
                {
                    if(song.IsChecked && song.YouTubeItems.Count == 0 && song.IsYouTubeSearchRunning == false)
                    {
                        song.StartSearch(); 
                    }
                }   
            }
        }

        /// <summary>
        /// Applies the same filter as ExecuteYouTubeSearch, without a command parameter.
        /// </summary>
        public void StartYouTubeSearch()
        {
            if (Tracks != null)
            {
                foreach (var song in Tracks)
                {
                    if (song.IsChecked && song.YouTubeItems.Count == 0 && song.IsYouTubeSearchRunning == false)
                    {
                        song.StartSearch();
                    }
                }
            }
        }


        #endregion 

        #endregion 

        /// <summary>
        /// Cancels both loads so their pending results are dropped, then disposes each track, which
        /// cancels its search. Tracks keeps its items.
        /// </summary>
        public void Dispose()
        {
            if(_cancelTokenSourceAlbumImage != null)
                _cancelTokenSourceAlbumImage.Cancel();
            if(_cancelTokenSourceLoadingTracks != null)
                _cancelTokenSourceLoadingTracks.Cancel();
            if (Tracks.Count > 0)
            {
                foreach(var track in Tracks)
                    track.Dispose();
            }
            
        }
    }
}
