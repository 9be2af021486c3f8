using System.ComponentModel;
using System.Windows;
using AbCommons.Helper;
using YouTubeSongDownloader.ViewModel.ViewModels;
using State = YouTubeSongDownloader.Model.StateMaschiene.State;

namespace YouTubeSongDownloader
{
    /// <summary>
    /// The main window: title bar, navigation, the screen of the current state and the overlays.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            MainViewModel.Instance.PropertyChanged += MainViewModelOnPropertyChanged;
            UpdateStateControls();
        }

        private void MainViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(MainViewModel.AppState))
                return;
            ViewHelper.ExecuteOnGuiThread(UpdateStateControls);
        }

        /// <summary>
        /// The search field belongs to the search screens (it reacts to keys only while visible);
        /// the bar that downloads the ticked songs to the song results and the album's songs.
        /// </summary>
        private void UpdateStateControls()
        {
            var fsm = MainViewModel.Instance.FiniteStateMaschiene;
            SearchControl.Visibility = fsm.IsInState(State.Overview) || fsm.IsInState(State.Song) || fsm.IsInState(State.Url)
                ? Visibility.Visible
                : Visibility.Collapsed;
            DownloadSelected.IsAddtionalTestValid = fsm.IsInState(State.Song) || fsm.IsInState(State.AlbumSongs);
        }
    }
}
