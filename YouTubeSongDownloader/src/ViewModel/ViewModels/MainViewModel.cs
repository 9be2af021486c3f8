/*
 * Holds application-wide state in a single instance, created when the type is first used. It owns
 * the settings, download, API and error models and the search collections, which other view models
 * reach through Instance. Initialise loads the settings from XML and fetches the download and API
 * models, and Finalise stores the settings and downloads. Initialise therefore has to run before
 * Settings is read.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using YouTubeSongDownloader.ViewModel.ValueObjects;
using AbLanguage.ViewModels;
using PrideTia.ViewModel.ViewModels;
using KKCore.Model.Api;
using KKCore.ViewModel;
using YouTubeSongDownloader.Model;

namespace YouTubeSongDownloader.ViewModel.ViewModels
{
    public class MainViewModel : BaseMainViewModel
    {

        /// <summary>
        /// Typed as object because XmlModelStorer takes it by ref and may replace the instance; the
        /// Settings property casts it back.
        /// </summary>
        private object _settings;
        private VideoPlayerViewModel _videoPlayerViewModel;

        #region Properties

        public Settings Settings
        {
            get
            {
                return (Settings)_settings;
            }
        }


        public DownloadModel DownloadModel { get; }


        public ApiModel ApiModel { get; }

        public ErrorModel ErrorModel { get; }

        public ObservableCollection<SearchModel> SongSearchModels { get; private set; }
        public ObservableCollection<AlbumSearchViewModel> AlbumSearchModels { get; private set; }

        public ObservableCollection<SearchModel> UrlSearchModels { get; private set; }

        /// <summary>
        /// Other classes reach the error and search models through this field.
        /// </summary>
        public static MainViewModel Instance = new MainViewModel();

        #endregion

        private MainViewModel()
        {
            FiniteStateMaschiene = new StateMaschiene();


            _settings = new Settings();


            DownloadModel = new DownloadModel();

            ApiModel = new ApiModel();
            ErrorModel = new ErrorModel();



            SongSearchModels = new ObservableCollection<SearchModel>();
            AlbumSearchModels = new ObservableCollection<AlbumSearchViewModel>();
            UrlSearchModels = new ObservableCollection<SearchModel>();

            SongSearchModels.CollectionChanged += SongSearchModelsOnCollectionChanged;
        }




        public void Initialise()
        {
            XmlModelStorer.FetchModel(ref _settings, AppInformation);

            // Loaded settings without a language get a new LanguageViewModel.
            Settings.Language = Settings.Language ?? new LanguageViewModel();

            DownloadModel.FetchModel();
            ApiModel.FetchModel();
        }

        public void Finalise()
        {
            XmlModelStorer.StoreModel(ref _settings, AppInformation);
            DownloadModel.StoreModel();
        }

        private void SongSearchModelsOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
        {
            // LastSongSearch is computed from the collection, so every add, remove or reset
            // reports it as changed.
            OnPropertyChanged("LastSongSearch");
        }

        public SearchModel LastSongSearch
        {
            get
            {
                // Returns null before the first song search, otherwise the last item in the
                // collection.
                if (SongSearchModels.Count == 0) return null;
                return SongSearchModels.Last();
            }
        }

        public VideoPlayerViewModel VideoPlayerViewModel
        { 
            get
            {
                return _videoPlayerViewModel;
            }
            set
            {
                // Setting the same player again raises no change.
                if (Equals(value, _videoPlayerViewModel)) return;
                _videoPlayerViewModel = value;
                OnPropertyChanged();
            }
        }
    }
}
