using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using AbCommons.Helper;
using YouTubeSongDownloader.ViewModel.ValueObjects;
using YouTubeSongDownloader.ViewModel.ViewModels;
using State = YouTubeSongDownloader.Model.StateMaschiene.State;

namespace YouTubeSongDownloader.View.Views
{
    /// <summary>
    /// The album screen with its own album search. Choosing a release (AlbumResultFull to
    /// AlbumResultSmall) shows its tracks, choosing a track (to AlbumDetail) its videos; Next goes
    /// on to the songs (AlbumSongsSmall with the videos, AlbumSongsFull without), where the ticked
    /// songs are downloaded.
    /// </summary>
    public partial class AlbumView : UserControl
    {
        public AlbumView()
        {
            InitializeComponent();
            var albumSearch = new AlbumSearchViewModel();
            MainViewModel.Instance.AlbumSearchModels.Add(albumSearch);
            DataContext = albumSearch;

            MainViewModel.Instance.PropertyChanged += MainViewModelOnPropertyChanged;
            UpdatePanes();
        }

        private void MainViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(MainViewModel.AppState))
                return;
            ViewHelper.ExecuteOnGuiThread(UpdatePanes);
        }

        private void UpdatePanes()
        {
            var fsm = MainViewModel.Instance.FiniteStateMaschiene;
            bool detail = fsm.IsInState(State.AlbumDetail);
            Tutorial.Visibility = ToVisibility(fsm.IsInState(State.AlbumResultFull));
            Releases.Visibility = ToVisibility(fsm.IsInState(State.AlbumResult));
            Songs.Visibility = ToVisibility(fsm.IsInState(State.AlbumResultSmall) || detail || fsm.IsInState(State.AlbumSongs));
            SongResults.Visibility = ToVisibility(detail || fsm.IsInState(State.AlbumSongsSmall));
            BackButton.Visibility = ToVisibility(!fsm.IsInState(State.AlbumResultFull));
            NextButton.Visibility = ToVisibility(detail || fsm.IsInState(State.AlbumSongsSmall));
        }

        private static Visibility ToVisibility(bool visible)
        {
            return visible ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
