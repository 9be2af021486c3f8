/*
 * Code-behind for the fragment that lists the tracks of one album release. On each DataContext
 * change, it unchecks every song in the shared download list and moves its PropertyChanged
 * subscription from the old release view model to the new one. If there is a new release, it then
 * calls Show. Show is also called whenever the release reports that Tracks changed. It starts the
 * release's YouTube search and replays the list's hide-and-show animation through the GUI-thread
 * helper. Two check-box handlers set IsChecked on every track of the release.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using AbCommons.Helper;
using YouTubeSongDownloader.Annotations;
using YouTubeSongDownloader.ViewModel.ValueObjects;
using YouTubeSongDownloader.ViewModel.ViewModels;

namespace YouTubeSongDownloader.View.Fragments
{
    /// <summary>
    /// Interaktionslogik für AlbumSongsFragment.xaml
    /// </summary>
    public partial class AlbumSongsFragment : INotifyPropertyChanged
    {
        public AlbumSongsFragment()
        {
            InitializeComponent();

            DataContextChanged += OnDataContextChanged;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            // This runs on every DataContext change, including a change to null, so songs checked
            // for the previous release do not stay in the download list.
            EmptySelectedSongsForDownload();
            // The DataContext must be null or an AlbumSearchReleaseViewModel, because any other
            // value makes these casts throw. OnPropertyChanged here resolves to the two-argument
            // handler below, not to the string notifier.
            if (dependencyPropertyChangedEventArgs.OldValue != null)
                ((AlbumSearchReleaseViewModel)dependencyPropertyChangedEventArgs.OldValue).PropertyChanged -= OnPropertyChanged;
            if (dependencyPropertyChangedEventArgs.NewValue != null)
            {
                ((AlbumSearchReleaseViewModel)dependencyPropertyChangedEventArgs.NewValue).PropertyChanged += OnPropertyChanged;
                Show();
            }
        }

        /// <summary>
        /// A null download list is left alone; otherwise every song in it is set to unchecked.
        /// Unchecking removes the song from the list, so a copy of the list is walked.
        /// </summary>
        private void EmptySelectedSongsForDownload()
        {
            ObservableCollection<SongValueObject> selectedSongs = MainViewModel.Instance.DownloadModel.DownloadList;
            if (selectedSongs != null)
            {
                foreach (SongValueObject song in selectedSongs.ToList())
                {
                    song.IsChecked = false;
                }
            }
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // Only a change to Tracks restarts the search; other release properties are ignored.
            if (propertyChangedEventArgs.PropertyName == nameof(AlbumSearchReleaseViewModel.Tracks))
                Show();
        }

        private void Show()
        {
            ViewHelper.ExecuteOnGuiThread(() =>
            {
                ((AlbumSearchReleaseViewModel)DataContext).StartYouTubeSearch();
                // Hiding the list box and then showing it again makes the tracks appear with the
                // slide-in animation, rather than swapping in place.
                SongsSlideInTabView.HideContent(SongsListBox, 0.3);
                SongsSlideInTabView.ShowContent(SongsListBox, 0.3, 0.3);
            });
        }

        private void OnCheckAll(object sender, RoutedEventArgs e)
        {
            // The check box's DataContext is the release, not a track. Nothing happens when it is
            // null or when the release has no Tracks.
            AlbumSearchReleaseViewModel viewModel = (AlbumSearchReleaseViewModel) ((CheckBox)sender).DataContext;
            if (viewModel == null)
                return;
            if (viewModel.Tracks != null)
            {
                foreach (AlbumSearchTrackViewModel track in viewModel.Tracks)
                {
                    track.IsChecked = true;
                }
            }
        }

        /// <summary>
        /// Mirrors OnCheckAll by clearing IsChecked on every track of the release.
        /// </summary>
        private void OnUncheck(object sender, RoutedEventArgs e)
        {
            AlbumSearchReleaseViewModel viewModel = (AlbumSearchReleaseViewModel)((CheckBox)sender).DataContext;
            if (viewModel == null)
                return;
            if (viewModel.Tracks != null)
            {
                foreach (AlbumSearchTrackViewModel track in viewModel.Tracks)
                {
                    track.IsChecked = false;
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
