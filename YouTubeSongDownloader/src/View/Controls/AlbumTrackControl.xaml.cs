/*
 * Code-behind for one track row in the album search results. Its selected state is a dependency
 * property, and changing it raises a notification for the background brush, which is computed from
 * that state. The row follows whichever track view model becomes its DataContext and watches that
 * track's YouTube search. When the search stops running, the check mark shows the approving brush
 * if any YouTube items were found, and otherwise the default hover brush. Clicking the row selects
 * it and, in the small album result state, advances the app's state machine.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using KKCore.Model;
using YouTubeSongDownloader.Annotations;
using static YouTubeSongDownloader.Model.StateMaschiene;
using YouTubeSongDownloader.ViewModel.ValueObjects;
using YouTubeSongDownloader.ViewModel.ViewModels;

namespace YouTubeSongDownloader.View.Controls
{
    /// <summary>
    /// Interaktionslogik für AlbumTrackControl.xaml
    /// </summary>
    public partial class AlbumTrackControl : INotifyPropertyChanged
    {
        /// <summary>
        /// Defaults to false. A change runs PropertyChangedCallback, which is how bindings on
        /// BackgroundSolidColorBrush learn that the computed brush changed.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected", typeof(bool), typeof(AlbumTrackControl),
                new PropertyMetadata(false, PropertyChangedCallback));

        /// <summary>
        /// Defaults to false. Unlike IsSelected, it raises no extra notification.
        /// </summary>
        public static readonly DependencyProperty IsLoadingProperty =
            DependencyProperty.Register("IsLoading", typeof(bool), typeof(AlbumTrackControl),
                new PropertyMetadata(false));

        public SolidColorBrush BackgroundSolidColorBrush
        {
            // Computed on every read: DarkMainColorBrush when selected, LightMainColorBrush
            // otherwise. The cast throws if the resource is not a SolidColorBrush.
            get { return (SolidColorBrush)(IsSelected ? FindResource("DarkMainColorBrush") : FindResource("LightMainColorBrush")); }
        }

        /// <summary>
        /// Metadata callbacks must be static, so this one casts the sender back to the control and
        /// forwards to its INotifyPropertyChanged event.
        /// </summary>
        private static void PropertyChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            ((AlbumTrackControl) dependencyObject).OnPropertyChanged(nameof(BackgroundSolidColorBrush));
        }

        public bool IsSelected
        {
            get { return (bool) GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        public bool IsLoading
        {
            get { return (bool) GetValue(IsLoadingProperty); }
            set { SetValue(IsLoadingProperty, value); }
        }

        public AlbumTrackControl()
        {
            // This runs before InitializeComponent, so the key must resolve outside this control's
            // own XAML resources, and FindResource throws if it is missing. It gives the check
            // mark its default brush before any search result is known.
            CheckMarkColor = (SolidColorBrush) FindResource("ControlHoverForegroundSolidBrush");
            InitializeComponent();
           
            DataContextChanged += OnDataContextChanged;
        }

        /// <summary>
        /// Follows the bound track view model and unsubscribes from the old one, so a reused
        /// control does not react to a track it no longer shows. A row that leaves its list gets
        /// the disconnected DataContext, which is no track.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            if (dependencyPropertyChangedEventArgs.OldValue is AlbumSearchTrackViewModel)
                ((AlbumSearchTrackViewModel)dependencyPropertyChangedEventArgs.OldValue).PropertyChanged -= ModelOnPropertyChanged;
            if (dependencyPropertyChangedEventArgs.NewValue is AlbumSearchTrackViewModel)
                ((AlbumSearchTrackViewModel)dependencyPropertyChangedEventArgs.NewValue).PropertyChanged += ModelOnPropertyChanged;
        }

        private void ModelOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // Only the IsYouTubeSearchRunning property is of interest; changes to any other track
            // property are ignored.
            if (propertyChangedEventArgs.PropertyName != nameof(AlbumSearchTrackViewModel.IsYouTubeSearchRunning))
                return;
            AlbumSearchTrackViewModel viewModel = (AlbumSearchTrackViewModel)sender;
            // A search that has just started leaves the current brush as it is.
            if (viewModel.IsYouTubeSearchRunning)
                return;
            // Example: a search that ends with 3 YouTube items switches to
            // ApprovingForegroundSolidBrush, and one that ends with 0 restores the default brush
            // set in the constructor.
            if (viewModel.YouTubeItems.Count > 0)
                CheckMarkColor = (SolidColorBrush) FindResource("ApprovingForegroundSolidBrush");
            else
                CheckMarkColor = (SolidColorBrush) FindResource("ControlHoverForegroundSolidBrush");
        }
       
        /// <summary>
        /// Marks this track as selected. From the small album result state it moves on to the
        /// track's details (AlbumDetail).
        /// </summary>
        private void SearchItemButtomClicked(object sender, RoutedEventArgs e)
        {
            // Through the property callback, this also refreshes BackgroundSolidColorBrush, so the
            // row takes the selected background.
            IsSelected = true;
            if (MainViewModel.Instance.FiniteStateMaschiene.IsInState(State.AlbumResultSmall))
                MainViewModel.Instance.FiniteStateMaschiene.FireEvent(BaseEvent.Succeeded);
        }

        #region Properties

        private SolidColorBrush _checkMarkColor;
        public SolidColorBrush CheckMarkColor
        {
            get
            {
                return _checkMarkColor;
            }
            set
            {
                // The Equals check skips the assignment and the notification when the same brush
                // is set again, for example when repeated searches keep finding items.
                if (Equals(value, _checkMarkColor)) return;
                _checkMarkColor = value;
                OnPropertyChanged();
            }
        }
        #endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;
        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
