/*
 * Code-behind that replays the song list's slide animation whenever the bound track's YouTubeItems
 * change. On a data context change it moves its PropertyChanged subscription from the old
 * AlbumSearchTrackViewModel to the new one and animates at once for the new track.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using AbCommons.Helper;
using YouTubeSongDownloader.ViewModel.ValueObjects;

namespace YouTubeSongDownloader.View.Fragments
{
    public partial class AlbumSongResultFragment
    {
        public AlbumSongResultFragment()
        {
            InitializeComponent();

            DataContextChanged += OnDataContextChanged;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            if (dependencyPropertyChangedEventArgs.OldValue != null)
            {
                ((AlbumSearchTrackViewModel)dependencyPropertyChangedEventArgs.OldValue).PropertyChanged -= OnPropertyChanged;
            }

            if (dependencyPropertyChangedEventArgs.NewValue != null)
            {
                ((AlbumSearchTrackViewModel)dependencyPropertyChangedEventArgs.NewValue).PropertyChanged += OnPropertyChanged;

                // A newly bound track always animates, even before any YouTubeItems notification
                // arrives.
                Show();
            }
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // The property name is compared as a literal string, so renaming the property without
            // updating this check silently stops the animation.
            if (propertyChangedEventArgs.PropertyName != "YouTubeItems")
            {
                return;
            }

            Show();
        }

        private void Show()
        {
            ViewHelper.ExecuteOnGuiThread(() =>
            {
                // Hiding before showing makes the list animate again even when it is already
                // visible.
                SongResultSlideInTabView.HideContent(SongResultListBox, 0.3);
                SongResultSlideInTabView.ShowContent(SongResultListBox, 0.3, 0.3);
            });
        }
    }
}
