/*
 * Shows one song row. The XAML sets the row's flags and extractor image through dependency
 * properties, and the DataContext supplies the SongValueObject that OnDataContextChanged stores.
 * The checkbox handlers write the check state back to that object. The preview handler builds a
 * VideoPlayerViewModel from the object's Result and fires the state machine event that opens the
 * player.
 */
#region

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using YouTubeSongDownloader.Model;
using YouTubeSongDownloader.ViewModel.ValueObjects;
using YouTubeSongDownloader.ViewModel.ViewModels;

#endregion

namespace YouTubeSongDownloader.View.Controls
{
    public partial class SongControl : UserControl
    {
        /// <summary>
        /// The registered name and the CLR wrapper name must stay identical, spelling included, for
        /// XAML to resolve the property.
        /// </summary>
        public static readonly DependencyProperty ExtratctorImageProperty = DependencyProperty.Register(
            "ExtratctorImage",
            typeof(BitmapImage),
            typeof(SongControl),
            new PropertyMetadata(null));

        /// <summary>
        /// ShowDownloadButton, ShowThumbnail and IsChecked all default to false until XAML sets or
        /// binds them.
        /// </summary>
        public static readonly DependencyProperty ShowDownloadButtonProperty = DependencyProperty.Register(
            "ShowDownloadButton",
            typeof(bool),
            typeof(SongControl),
            new PropertyMetadata(false));

        public static readonly DependencyProperty ShowThumbnailProperty = DependencyProperty.Register(
            "ShowThumbnail",
            typeof(bool),
            typeof(SongControl),
            new PropertyMetadata(false));

        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register(
            "IsChecked",
            typeof(bool),
            typeof(SongControl),
            new PropertyMetadata(false));

        /// <summary>
        /// Null until a SongValueObject DataContext arrives; the checkbox and preview handlers
        /// dereference it, so they rely on a DataContext having been set.
        /// </summary>
        private SongValueObject _songValueObject;

        public BitmapImage ExtratctorImage
        {
            get => (BitmapImage) GetValue(ExtratctorImageProperty);
            set => SetValue(ExtratctorImageProperty, value);
        }

        public bool ShowDownloadButton
        {
            get => (bool)GetValue(ShowDownloadButtonProperty);
            set => SetValue(ShowDownloadButtonProperty, value);
        }

        public bool ShowThumbnail
        {
            get => (bool)GetValue(ShowThumbnailProperty);
            set => SetValue(ShowThumbnailProperty, value);
        }

        public bool IsChecked
        {
            get => (bool)GetValue(IsCheckedProperty);
            set => SetValue(IsCheckedProperty, value);
        }

        public SongControl()
        {
            InitializeComponent();
            // Hooked in the constructor so the first DataContext assigned after construction is
            // caught.
            DataContextChanged += OnDataContextChanged;
        }

        /// <summary>
        /// Keeps the bound value object so the checkbox handlers can update it. A row that leaves
        /// its list gets a null or disconnected DataContext and keeps its song; any other
        /// DataContext that is not a SongValueObject makes the cast throw InvalidCastException.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            if (dependencyPropertyChangedEventArgs.NewValue == null || dependencyPropertyChangedEventArgs.NewValue == BindingOperations.DisconnectedSource) return;
            var songValueObject = (SongValueObject) dependencyPropertyChangedEventArgs.NewValue;
            if (songValueObject == null)
            {
                throw new ArgumentException("SongControl: OnDataContextChanged - wrong object from type " + dependencyPropertyChangedEventArgs.NewValue.GetType());
            }
            _songValueObject = songValueObject;
        }

        private void OnCheckboxChecked(object sender, RoutedEventArgs e)
        {
            // The state is kept on the song object and not only in this control.
            _songValueObject.IsChecked = true;
        }

        private void OnCheckboxUnchecked(object sender, RoutedEventArgs e)
        {
            _songValueObject.IsChecked = false;
        }

        /// <summary>
        /// Opens the preview of this song's result in the video player.
        /// </summary>
        private void OnPreviewClicked(object sender, RoutedEventArgs e)
        {
            // The view model is assigned before the event fires, so anything reacting to
            // OpenVideoPlayer synchronously already sees the new one.
            MainViewModel.Instance.VideoPlayerViewModel = new VideoPlayerViewModel(_songValueObject.Result);
            MainViewModel.Instance.FiniteStateMaschiene.FireEvent(StateMaschiene.Event.OpenVideoPlayer);
        }
    }
}
