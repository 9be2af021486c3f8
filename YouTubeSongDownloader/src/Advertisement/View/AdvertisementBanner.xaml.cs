/*
 * Shows a rotating banner of advertisements taken from an AdvertisementViewModel set as the
 * DataContext. When the context or its Advertisements property changes, the first advertisement
 * becomes current, and its first content entry is shown through either the HtmlAdvertisement or
 * the ImageAdvertisement child control. A System.Timers timer then steps through the remaining
 * entries, and each step is moved onto the GUI thread. _currentAdvertisement and
 * _advertisementIndex are the state shared between the setup path and the timer path.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using AbApi.Model.DataTransferObjects.Responses;
using AbApi.Model.DataTransferObjects.Responses.Advertisements;
using AbCommons.Helper;
using YouTubeSongDownloader.Advertisement.ViewModel;
using Ad = AbApi.Model.DataTransferObjects.Responses.Advertisement;
using Timer = System.Timers.Timer;

namespace YouTubeSongDownloader.Advertisement.View
{
    /// <summary>
    /// Interaction logic for AdvertisementBanner.xaml
    /// </summary>
    public partial class AdvertisementBanner : UserControl
    {
        /// <summary>
        /// In milliseconds, since it goes straight into Timer.Interval. It is used when an entry's
        /// Showtime is 0.
        /// </summary>
        private const int DefaultShowtime = 15000;
        private AdvertisementViewModel _advertisementViewModel;
        private Ad _currentAdvertisement;
        /// <summary>
        /// Position in _currentAdvertisement.Content of the entry on screen. It is reset to 0
        /// whenever a new advertisement becomes current.
        /// </summary>
        private int _advertisementIndex;
        /// <summary>
        /// A new System.Timers.Timer starts disabled, so nothing cycles until
        /// SetCurrentAdvertisement enables it.
        /// </summary>
        private readonly Timer _cycleTimer;
        public AdvertisementBanner()
        {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
            _cycleTimer = new Timer
            {
                Interval = DefaultShowtime
            };
            _cycleTimer.Elapsed += CycleTimerOnElapsed;
        }

        /// <summary>
        /// The PropertyChanged handler leaves the old context and joins each non-null new one. A
        /// context of another type throws on the cast.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            if (dependencyPropertyChangedEventArgs.OldValue != null)
                ((AdvertisementViewModel) dependencyPropertyChangedEventArgs.OldValue).PropertyChanged -= AdvertisementViewModelOnPropertyChanged;
            if (dependencyPropertyChangedEventArgs.NewValue == null)
                return;

            _advertisementViewModel = (AdvertisementViewModel) dependencyPropertyChangedEventArgs.NewValue;

            if (_advertisementViewModel == null)
                throw new ArgumentException();

            _advertisementViewModel.PropertyChanged += AdvertisementViewModelOnPropertyChanged;
            SetAdvertisements();
        }

        private void AdvertisementViewModelOnPropertyChanged(object sender,
            PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // Only a change of the Advertisements property restarts the banner; other properties
            // are ignored.
            if (propertyChangedEventArgs.PropertyName != nameof(AdvertisementViewModel.Advertisements))
                return;

            SetAdvertisements();
        }

        private void SetAdvertisements()
        {
            // A missing context or a null or empty list leaves the current banner and the timer as
            // they are.
            if (_advertisementViewModel == null || _advertisementViewModel.Advertisements == null ||
                _advertisementViewModel.Advertisements.Count == 0)
                return;

            // Only the first advertisement in the list is ever shown here.
            SetCurrentAdvertisement(_advertisementViewModel.Advertisements[0]);
        }

        /// <summary>
        /// Restarts the display at entry 0 of the given advertisement. The interval comes from that
        /// first entry's Showtime and is kept for every later entry in the cycle: a Showtime of 0
        /// gives 15000 ms, and 8000 gives 8000 ms. The timer runs only with more than one entry, so
        /// a single entry stays on screen. Content must hold at least one entry, because index 0 is
        /// read without a check.
        /// </summary>
        private void SetCurrentAdvertisement(Ad advertisement)
        {
            _currentAdvertisement = advertisement;
            _advertisementIndex = 0;
            var advertisment = _currentAdvertisement.Content[_advertisementIndex];
            _cycleTimer.Interval = (advertisment.Showtime == 0) ? DefaultShowtime : advertisment.Showtime;
            ChangeAdvertisement(advertisment);
            _cycleTimer.Enabled = (_currentAdvertisement.Content.Count > 1);
        }

        /// <summary>
        /// Picks the child control by the entry's runtime type name. The chosen control becomes
        /// visible with the entry as its DataContext, and the other one collapses. An entry of any
        /// other type changes nothing, so the previous entry stays on screen.
        /// </summary>
        private void ChangeAdvertisement(IAdvertisment advertisment)
        {
            switch (advertisment.GetType().Name)
            {
                case nameof(HtmlAdvertisment):
                    HtmlAdvertisement.Visibility = Visibility.Visible;
                    ImageAdvertisement.Visibility = Visibility.Collapsed;
                    HtmlAdvertisement.DataContext = advertisment;
                    break;
                case nameof(ImageAdvertisment):
                    ImageAdvertisement.Visibility = Visibility.Visible;
                    HtmlAdvertisement.Visibility = Visibility.Collapsed;
                    ImageAdvertisement.DataContext = advertisment;
                    break;
            }
        }

        private void CycleTimerOnElapsed(object sender, System.Timers.ElapsedEventArgs elapsedEventArgs)
        {
            // All of it runs on the GUI thread, where SetCurrentAdvertisement replaces the content,
            // so the index always belongs to the content it indexes.
            ViewHelper.ExecuteOnGuiThread(() =>
            {
                // The count is checked again on each tick, so content that shrank to one entry or
                // none stops the timer.
                _cycleTimer.Enabled = (_currentAdvertisement.Content.Count > 1);
                if (_currentAdvertisement.Content.Count == 0)
                    return;
                // Pre-increments and wraps. With 3 entries, index 1 becomes 2, and index 2 becomes
                // 3, which equals the count and so turns into 0.
                _advertisementIndex = (_currentAdvertisement.Content.Count == ++_advertisementIndex) ? 0 : _advertisementIndex;
                ChangeAdvertisement(_currentAdvertisement.Content[_advertisementIndex]);
            });
            
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
