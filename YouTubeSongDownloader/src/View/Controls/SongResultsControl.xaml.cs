/*
 * Hosts the results screen and refreshes its advertisement banner on each search. When the banner
 * loads, the control takes its AdvertisementViewModel and starts watching MainViewModel. Each
 * non-null LastSongSearch change then refreshes the banner with the search string, provided the
 * settings allow advertisements.
 */
#region

using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using AbLanguage;
using YouTubeSongDownloader.Advertisement.View;
using YouTubeSongDownloader.Advertisement.ViewModel;
using YouTubeSongDownloader.ViewModel.ViewModels;

#endregion

namespace YouTubeSongDownloader.View.Controls
{
    public partial class SongResultsControl : UserControl
    {
        private AdvertisementViewModel _advertisementViewModel;

        public SongResultsControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The subscription starts only once the banner has loaded. Loaded fires again each time
        /// the screen is shown again, so the subscription is first removed, keeping it to one.
        /// </summary>
        private void AdvertismentBannerOnLoaded(object sender, RoutedEventArgs e)
        {
            MainViewModel.Instance.PropertyChanged -= InstanceOnPropertyChanged;
            MainViewModel.Instance.PropertyChanged += InstanceOnPropertyChanged;
            // The as cast leaves the field null when the banner's DataContext is another type, and
            // the later ?. call then skips the refresh.
            _advertisementViewModel = ((AdvertisementBanner) sender).DataContext as AdvertisementViewModel;
        }

        private void InstanceOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if (propertyChangedEventArgs.PropertyName != "LastSongSearch")
                return;

            // A null LastSongSearch leaves the banner unchanged.
            if (MainViewModel.Instance.LastSongSearch == null)
                return;

            // Settings are read on each change, so a change to ShowAdvertisement takes effect on
            // the next search.
            var settings = MainViewModel.Instance.Settings;
            if (settings.ShowAdvertisement == false)
            {
                return;
            }
            _advertisementViewModel?.Refresh(
                KKCore.AbstractApplication.Information, LanguageHelper.Instance.SelectedLanguage.CultureInfo,
                0, 0, MainViewModel.Instance.LastSongSearch.SearchString);
        }
    }
}
