/*
 * Runs a WPF media player view over a VlcPlayer: it builds a media library from command-line paths
 * or the user's Music folder, offers the items through a filtered, searchable collection view, and
 * turns player events into bindable state. The constructor tries the first command-line key as a
 * language, then Init wires the commands and player events, starts an asynchronous library load
 * and sets up folder watchers. When MediaProviderHelper reports the loaded items, MediaItemsLoaded
 * swaps in the new list, attaches the filter, rebuilds the watchers and calls PreparePlayer to
 * select or load an item. Created files go through FileHandlingService, which calls back to add
 * items on the captured dispatcher, and deleted files are removed by path. The playback commands
 * share PlayingMediaItem, SelectedMediaItem and the view's current position, and IsReplay's three
 * states (false off, true list, null single) decide what happens when media ends.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using AbCommons.Commands;
using AbCommons.Helper;
using AbCommons.ViewModels;
using AbLanguage;
using AbLanguage.Model;
using AbLog;
using AbLog.Interfaces;
using AbMediaPlayer2.Helper;
using AbMediaPlayer2.Model;
using AbMediaPlayer2.Service;
using Meta.Vlc;
using Meta.Vlc.Interop.Media;
using Meta.Vlc.Wpf;

namespace AbMediaPlayer2.ViewModel.ViewModels
{
    public class MediaViewModel : BaseViewModel
    {
        /// <summary>
        /// Loads library items asynchronously and hands them to MediaItemsLoaded through
        /// OnItemsLoaded.
        /// </summary>
        private MediaProviderHelper mediaProvider;
        /// <summary>
        /// All playback goes through this control, and the command guards read its
        /// VlcMediaPlayer.State.
        /// </summary>
        public VlcPlayer mediaPlayer;
        private IAbLog logger;
        /// <summary>
        /// Holds only the watcher created last; the full set is kept in watchers.
        /// </summary>
        private FileSystemWatcher fileWatcher;
        private FileHandlingService fileHandlingService;
        /// <summary>
        /// Kept in a field so the same delegate instance stays subscribed to the service.
        /// </summary>
        private FileHandlingService.MediaItemEvent addedMediaItemEvent;
        /// <summary>
        /// Dispatcher of the constructing thread; watcher and service callbacks marshal onto it
        /// before they change MediaItemList.
        /// </summary>
        private Dispatcher dispatcher;
        /// <summary>
        /// Public so the view can subscribe; forwardErrorToView raises player exceptions through
        /// it.
        /// </summary>
        public VlcErrorHandlingHelper errorHelper;
        private String argumentPath = "";

        public MediaViewModel(VlcPlayer vlcPlayer)
        {
            dispatcher = Dispatcher.CurrentDispatcher;
            MediaItemList = new ObservableCollection<MediaItem>();
            try
            {
                // The first parameter's key is tried as a language name. With no parameters,
                // ElementAt throws ArgumentOutOfRangeException, which is logged, and the current
                // language stays.
                String languageName = App.CommandLineParameters.ElementAt(0).Key;
                SetLanguage(languageName);
            }
            catch (ArgumentOutOfRangeException)
            {
                Log.Instance.Info("Not all commandline parameters are set. The default langauge will be set instead");
            }
            Init(vlcPlayer);
        }

        /// <summary>
        /// Volume held while muted and written back by SoundMutedChangedWithCachedVolume on unmute.
        /// </summary>
        private int cached_temp_Volume;
        /// <summary>
        /// Set to the full list count on load, then to the filtered view count after each
        /// collection change; random picks are drawn below it.
        /// </summary>
        private int maxCurrentItems;
        /// <summary>
        /// True when a command-line argument named an existing file; PreparePlayer then tries to
        /// start that file.
        /// </summary>
        private bool hasArgumentPath = false;
        /// <summary>
        /// Fraction of the media length, read only while IsPositionUpdateBlocked is true and only
        /// when above zero, to show the matching time.
        /// </summary>
        public double dragPosition = 0.0;

        #region Public Properties

        private string _searchString;

        public string SearchString
        {
            get { return _searchString; }
            set
            {
                // The refresh reruns FilterPlaylist on every item. The null check covers Init,
                // which sets this before any library has loaded.
                SetProperty(ref _searchString, value);
                if (MediaItems != null)
                {
                    MediaItems.Refresh();
                }
            }
        }


        private string[] _libraryPaths;

        public string[] LibraryPaths
        {
            get { return _libraryPaths; }
            set { SetProperty(ref _libraryPaths, value); }
        }

        private bool _isRandomPlay;

        public bool IsRandomPlay
        {
            get { return _isRandomPlay; }
            set
            {
                SetProperty(ref _isRandomPlay, value);
                // Each write also picks the matching shuffle text from the application resources.
                if (value) ShuffleStatus = (string) Application.Current.FindResource("AbMediaPlayer2.Shuffle.On");
                else ShuffleStatus = (string) Application.Current.FindResource("AbMediaplayer2.Shuffle.Off");
            }
        }

        private string _shuffleStatus;

        public string ShuffleStatus
        {
            get { return _shuffleStatus; }
            set { SetProperty(ref _shuffleStatus, value); }
        }


        private bool? isReplay;

        public bool? IsReplay
        {
            get { return isReplay; }
            set
            {
                // Three states: null repeats the single item, true repeats the list, false plays
                // through once.
                SetProperty(ref isReplay, value);
                if (value == null) ReplayStatus = (string) Application.Current.FindResource("AbMediaPlayer2.Replay.Single");
                else if (Equals(true, value)) ReplayStatus = (string) Application.Current.FindResource("AbMediaPlayer2.Replay.List");
                else ReplayStatus = (string) Application.Current.FindResource("AbMediaPlayer2.Replay.Off");
            }
        }

        private string _replayStatus;

        public string ReplayStatus
        {
            get { return _replayStatus; }
            set { SetProperty(ref _replayStatus, value); }
        }

        private string _muteStatus;

        public string MuteStatus
        {
            get { return _muteStatus; }
            set { SetProperty(ref _muteStatus, value); }
        }

        private MediaItem _selectedMediaItem;

        /// <summary>
        /// The item PlayMedia loads; MediaChangedInPlayer copies it into PlayingMediaItem when the
        /// player takes the new media.
        /// </summary>
        public MediaItem SelectedMediaItem
        {
            get { return _selectedMediaItem; }
            set { SetProperty(ref _selectedMediaItem, value); }
        }

        private MediaItem _playingMediaItem;

        /// <summary>
        /// The item loaded in the player. Its IsPlaying flag is kept in step, and StopMedia sets
        /// this back to null.
        /// </summary>
        public MediaItem PlayingMediaItem
        {
            get { return _playingMediaItem; }
            set { SetProperty(ref _playingMediaItem, value); }
        }

        private string _mediaFilter;

        public string MediaFilter
        {
            get { return _mediaFilter; }
            set
            {
                // FilterPlaylist compares this string against enum names and a resource string, so
                // the view is refreshed after each change.
                SetProperty(ref _mediaFilter, value);
                if (MediaItems != null)
                {
                    MediaItems.Refresh();
                }
            }
        }

        private string[] _mediaFilters;

        public string[] MediaFilters
        {
            get { return _mediaFilters; }
            set { SetProperty(ref _mediaFilters, value); }
        }

        private ObservableCollection<MediaItem> _mediaItemList;

        public ObservableCollection<MediaItem> MediaItemList
        {
            get { return _mediaItemList; }
            set { SetProperty(ref _mediaItemList, value); }
        }


        private ICollectionView _mediaItems;

        /// <summary>
        /// Default view of MediaItemList. It carries the filter and the current position that next,
        /// previous and random navigation move.
        /// </summary>
        public ICollectionView MediaItems
        {
            get { return _mediaItems; }
            set { SetProperty(ref _mediaItems, value); }
        }

        private float _mediaPosition;

        /// <summary>
        /// Fraction of the media played. A write seeks the player unless updates are blocked; while
        /// they are blocked only the stored value changes, and unblocking applies it.
        /// </summary>
        public float MediaPosition
        {
            get
            {
                return _mediaPosition;
            }
            set
            {
                if (!IsPositionUpdateBlocked)
                {
                    mediaPlayer.Position = value;
                }

                SetProperty(ref _mediaPosition, value);
            }
        }

        private TimeSpan _currentRuntimeSpan;

        public TimeSpan CurrentRuntimeSpan
        {
            get { return _currentRuntimeSpan; }
            set { SetProperty(ref _currentRuntimeSpan, value); }
        }

        private bool _isCurrentlyPlaying;

        public bool IsCurrentlyPlaying
        {
            get { return _isCurrentlyPlaying; }
            set
            {
                SetProperty(ref _isCurrentlyPlaying, value);
            }
        }

        private bool _isPositionUpdateBlocked;

        /// <summary>
        /// While true, player position and time events don't overwrite MediaPosition or
        /// CurrentRuntimeSpan, and MediaPosition writes don't seek. Setting it false seeks the
        /// player to the held MediaPosition.
        /// </summary>
        public bool IsPositionUpdateBlocked
        {
            get { return _isPositionUpdateBlocked; }
            set
            {
                SetProperty(ref _isPositionUpdateBlocked, value);
                if (!value)
                {
                    mediaPlayer.Position = MediaPosition;
                }
            }
        }

        private bool _isLibraryLoading;

        public bool IsLibraryLoading
        {
            get { return _isLibraryLoading; }
            set { SetProperty(ref _isLibraryLoading, value); }
        }

        private Visibility _songStatusVisibility;

        public Visibility SongStatusVisibility
        {
            get => _songStatusVisibility;
            set => SetProperty(ref _songStatusVisibility, value);
        }

        private Visibility _videoPlayerVisibility;

        public Visibility VideoPlayerVisibility
        {
            get => _videoPlayerVisibility;
            set => SetProperty(ref _videoPlayerVisibility, value);
        }


        private Visibility _emptyListVisibility;

        /// <summary>
        /// Shown when the loaded library has no items at all.
        /// </summary>
        public Visibility EmptyListVisibility
        {
            get => _emptyListVisibility;
            set => SetProperty(ref _emptyListVisibility, value);
        }

        private Visibility _emptySearchVisibility;

        /// <summary>
        /// Shown when the library has items but the current filter or search leaves none visible.
        /// </summary>
        public Visibility EmptySearchVisibility
        {
            get => _emptySearchVisibility;
            set => SetProperty(ref _emptySearchVisibility, value);
        }


        public ICommand ChangeSourceCommand { get; set; }

        public ICommand PlayCommand { get; set; }
        public ICommand PauseCommand { get; set; }
        public ICommand StopCommand { get; set; }
        public ICommand PreviousMediaCommand { get; set; }
        public ICommand NextMediaCommand { get; set; }

        #endregion


        /// <summary>
        /// Order matters: the player must be stored before the property setters run, commands and
        /// events are wired before loading starts, and the library paths are settled before the
        /// asynchronous load and the watchers use them.
        /// </summary>
        private void Init(VlcPlayer vlcPlayer)
        {
            logger = Log.Instance;

            // Needed before IsPositionUpdateBlocked is set to false below, because that setter
            // writes mediaPlayer.Position.
            mediaPlayer = vlcPlayer;
            IsCurrentlyPlaying = false;
            // Besides the flags, these setters fill ReplayStatus and ShuffleStatus with their
            // initial texts.
            IsReplay = false;
            IsRandomPlay = false;
            IsPositionUpdateBlocked = false;
            CurrentRuntimeSpan = new TimeSpan(0);

            ChangeSourceCommand = new RelayCommand(ChangeSource);
            // Play is allowed with a selection, or while playing or paused so the command can
            // resume.
            PlayCommand = new RelayCommand(PlayMedia, (object param) => SelectedMediaItem != null || mediaPlayer.VlcMediaPlayer.State == MediaState.Playing || mediaPlayer.VlcMediaPlayer.State == MediaState.Paused);
            PauseCommand = new RelayCommand(PauseMedia);
            // Stop is enabled only while media is playing, paused or opening.
            StopCommand = new RelayCommand(StopMedia, (object param) => mediaPlayer.VlcMediaPlayer.State == MediaState.Playing || mediaPlayer.VlcMediaPlayer.State == MediaState.Paused || mediaPlayer.VlcMediaPlayer.State == MediaState.Opening);
            // Previous and next need a selected item to start from.
            PreviousMediaCommand = new RelayCommand(PlayPreviousMedia, (object param) => SelectedMediaItem != null);
            NextMediaCommand = new RelayCommand(PlayNextMedia, (object param) => SelectedMediaItem != null);

            mediaPlayer.StateChanged += PlayerStateChanged;
            mediaPlayer.IsMuteChanged += SoundMutedChangedWithCachedVolume;
            mediaPlayer.VlcMediaPlayer.MediaChanged += MediaChangedInPlayer;
            mediaPlayer.PositionChanged += MediaPositionChanged;
            mediaPlayer.VolumeChanged += VolumeChanged;
            mediaPlayer.TimeChanged += PlayTimeChanged;

            addedMediaItemEvent = AddedMediaItemEvent;
            fileHandlingService = new FileHandlingService();
            fileHandlingService.AddMediaItemEvent += addedMediaItemEvent;

            errorHelper = new VlcErrorHandlingHelper();

            // The status area stays hidden and the video surface collapsed until the player
            // reports Playing.
            SongStatusVisibility = Visibility.Hidden;
            VideoPlayerVisibility = Visibility.Collapsed;
            EmptyListVisibility = Visibility.Collapsed;
            EmptySearchVisibility = Visibility.Collapsed;

            // The filter list shows the enum names, but the starting filter is replaced further
            // down by a resource string, which FilterPlaylist treats as showing all items.
            MediaFilters = Enum.GetNames(typeof(MediaFilterType));
            MediaFilter = Enum.GetName(typeof(MediaFilterType), MediaFilterType.Audio_Video);

            // The search box starts with placeholder text, and FilterPlaylist treats a search
            // equal to that text as no search.
            SearchString = (string) Application.Current.FindResource("AbMediaplayer2.SearchTitleArtist");


            mediaProvider = new MediaProviderHelper();
            mediaProvider.OnItemsLoaded += MediaItemsLoaded;

            // Only gathers one space per accepted argument, for the log entry below.
            String CommandLinePath = "";

            
            if (LibraryPaths == null)
            { 
                // Manage Commandline Arguments (only if there is no existing LibraryPath Restore)
                if (App.CommandLineParameters.Count > 0)
                {
                    // One slot per parameter. A parameter that is neither an existing folder nor
                    // an existing file leaves its slot null, and the null slots are dropped below.
                    LibraryPaths = new String[App.CommandLineParameters.Count];
                    // Example: for a folder, an existing file and a language name, the slots
                    // become the folder, the file's folder and null; the null is dropped,
                    // initFilename holds the file, and hasArgumentPath is true.
                    argumentPath = App.CommandLineParameters.First().Key;
                    int parameterIndex = 0;
                    foreach (String filePathArgument in App.CommandLineParameters.Keys)
                    {
                        if (Directory.Exists(filePathArgument))
                        {
                            LibraryPaths[parameterIndex] = filePathArgument;
                            CommandLinePath += " ";
                        }
                        else if (File.Exists(filePathArgument))
                        {
                            LibraryPaths[parameterIndex] = Path.GetDirectoryName(filePathArgument);
                            // If several arguments are files, the last one wins.
                            initFilename = filePathArgument;
                            CommandLinePath += " ";
                            hasArgumentPath = true;
                        }

                        parameterIndex++;
                    }

                    LibraryPaths = LibraryPaths.Where(p => p != null).ToArray();
                }


                // otherwise fallback to default MyMusic Folder
                if (LibraryPaths == null || LibraryPaths.Length == 0)
                {
                    if (LibraryPaths == null || LibraryPaths.Length == 0)
                    {
                        LibraryPaths = new String[1];
                    }

                    // With no usable argument, the library falls back to the user's Music folder
                    // as its single path.
                    LibraryPaths[0] = Environment.GetFolderPath(Environment.SpecialFolder.MyMusic);
                    Log.Instance.Info(
                        "Invalid or no argument (Folder and File do not exist): Default MyMusic Folder is used as CurrentMediaItem instead");
                }
            }
            else
            {
                Log.Instance.Info("Get LibraryPath from VlcPlayer Restore");
            }

            Log.Instance.Info("LibraryPath: " + CommandLinePath);

            // Cleared again in MediaItemsLoaded; the load is asynchronous, so Init carries on with
            // an empty list.
            IsLibraryLoading = true;
            mediaProvider.GetMediaItemsAsync(LibraryPaths);

            MediaFilter = (string) Application.Current.FindResource("AbMediaplayer2.Audio_Video");


            // Watches the paths at once; MediaItemsLoaded rebuilds the watchers when the load
            // finishes.
            InitializeFileWatcher();
        }

        private void PlayTimeChanged(object sender, EventArgs e)
        {
            // While a drag blocks updates, MediaPositionChanged drives the shown time from
            // dragPosition instead.
            if(!IsPositionUpdateBlocked) {
                CurrentRuntimeSpan = mediaPlayer.Time;
            }
        }

        private void SetLanguage(string languageName)
        {
            try
            {
                // Switches only when the name differs from the current language and matches a
                // known one; any exception from the lookup is logged.
                if (!LanguageHelper.Instance.SelectedLanguage.LanguageName.Equals(languageName) &&
                    LanguageHelper.Instance.Languages.Where(l => l.LanguageName.Equals(languageName)).Count() > 0)
                {
                    LanguageMeta newLang = LanguageHelper.Instance.Languages
                        .Where(l => l.LanguageName.Equals(languageName)).First();

                    if (LanguageHelper.Instance.IsInitialized)
                    {
                        // Started without being awaited, so the switch finishes asynchronously
                        // after the constructor carries on.
                        DebugHelper.FireAndForget(LanguageHelper.Instance.SetLanguage(newLang.LanguageName));
                    }
                }
            }
            catch (Exception)
            {
                Log.Instance.Error("Could not load Language: " + languageName);
            }
        }

        private void VolumeChanged(object sender, EventArgs e)
        {
            // Raising the volume while muted unmutes the player. During that assignment
            // SoundMutedChanged is the subscribed handler, so the new volume stays instead of the
            // cached one being restored; the usual handler is then put back.
            if (mediaPlayer.IsMute && mediaPlayer.Volume > 0)
            {
                mediaPlayer.IsMuteChanged -= SoundMutedChangedWithCachedVolume;
                mediaPlayer.IsMuteChanged += SoundMutedChanged;
                mediaPlayer.IsMute = false;
                mediaPlayer.IsMuteChanged -= SoundMutedChanged;
                mediaPlayer.IsMuteChanged += SoundMutedChangedWithCachedVolume;
            }
        }

        private void MediaItemsLoaded(ObservableCollection<MediaItem> items)
        {
            // On null only an error is logged, and IsLibraryLoading stays true.
            if (items == null)
            {
                Log.Instance.Error("MediaItems were null");
            }
            else
            {
                MediaItemList = items;
                // Each load takes the default view of the new list and attaches the filter and
                // count handler to it.
                MediaItems = CollectionViewSource.GetDefaultView(MediaItemList);
                MediaItems.Filter = FilterPlaylist;
                MediaItems.CollectionChanged += MediaItemCollectionChanged;
                maxCurrentItems = MediaItemList.Count;
                if (maxCurrentItems > 0)
                {
                    EmptyListVisibility = Visibility.Collapsed;
                }
                else
                {
                    // An empty library hides the empty-search message so only one empty message
                    // shows.
                    if (EmptySearchVisibility == Visibility.Visible)
                        EmptySearchVisibility = Visibility.Collapsed;
                    EmptyListVisibility = Visibility.Visible;
                }

                IsLibraryLoading = false;
                // Rebuilds the watchers for the paths just loaded; ChangeSource relies on this to
                // watch a new folder.
                InitializeFileWatcher();
                PreparePlayer();
            }
        }

        /// <summary>
        /// With a command-line file, the exact-path item is made current and loaded, and the
        /// player's media-changed event then starts it. Otherwise the first visible item is only
        /// selected, not played.
        /// </summary>
        public void PreparePlayer()
        {
            if (hasArgumentPath ||
                (!string.IsNullOrWhiteSpace(initFilename) && File.Exists(initFilename)))
            {
                MediaItem mediaItem = null;
                if (MediaItemList != null)
                {
                    if (hasArgumentPath && File.Exists(initFilename))
                    {
                        try
                        {
                            // Single throws when no item or more than one item has that path;
                            // either case is logged and nothing is loaded.
                            mediaItem = MediaItemList.Single(i => i.Path.Equals(initFilename));
                        }
                        catch (Exception)
                        {
                            Log.Instance.Info("Couldn´t find file to be played immediately");
                        }
                    }

                    if (mediaItem != null)
                    {
                        MediaItems.MoveCurrentTo(mediaItem);
                        SelectedMediaItem = (MediaItem) MediaItems.CurrentItem;
                        try
                        {
                            // Loading raises the player's media change, and MediaChangedInPlayer
                            // marks the item and starts playback.
                            mediaPlayer.LoadMedia(SelectedMediaItem.Path);
                        }
                        catch (AccessViolationException e)
                        {
                            Log.Instance.Error(e.Message);
                            forwardErrorToView(e);
                        }
                    }
                }
            }
            else if (!MediaItems.IsEmpty)
            {
                MediaItems.MoveCurrentToFirst();
                SelectedMediaItem = (MediaItem) MediaItems.CurrentItem;
            }
        }

        /// <summary>
        /// Normally mirrors the player's position into MediaPosition. While blocked, a drag above
        /// zero only updates the shown time.
        /// </summary>
        private void MediaPositionChanged(object sender, EventArgs e)
        {
            if (!IsPositionUpdateBlocked)
            {
                MediaPosition = mediaPlayer.Position;
            }
            else
            {
                if (dragPosition > 0)
                {
                    CurrentRuntimeSpan = CalculateTimeForPosition(dragPosition);
                }
            }
        }

        private TimeSpan CalculateTimeForPosition(double position)
        {
            // Example: position 0.25 of a 200-second media gives 50 seconds.
            return TimeSpan.FromSeconds(position * mediaPlayer.VlcMediaPlayer.Media.Duration.TotalSeconds);
        }

        /// <summary>
        /// Example: at volume 70, muting caches 70 and sets 0; unmuting writes 70 back. Setting 0
        /// keeps VolumeChanged's above-zero check false, so the mute isn't undone there.
        /// </summary>
        private void SoundMutedChangedWithCachedVolume(object sender, EventArgs e)
        {
            if (mediaPlayer.IsMute)
            {
                cached_temp_Volume = mediaPlayer.Volume;
                mediaPlayer.Volume = 0;
                MuteStatus = (string) Application.Current.FindResource("AbMediaPlayer2.Mute.On");
            }
            else
            {
                mediaPlayer.Volume = cached_temp_Volume;
                MuteStatus = (string) Application.Current.FindResource("AbMediaPlayer2.Mute.Off");
            }
        }

        /// <summary>
        /// Variant used while VolumeChanged unmutes: on unmute it leaves the volume as the user
        /// just set it.
        /// </summary>
        private void SoundMutedChanged(object sender, EventArgs e)
        {
            if (mediaPlayer.IsMute)
            {
                mediaPlayer.Volume = 0;
                MuteStatus = (string) Application.Current.FindResource("AbMediaPlayer2.Mute.On");
            }
            else
            {
                MuteStatus = (string) Application.Current.FindResource("AbMediaPlayer2.Mute.Off");
            }
        }

        /// <summary>
        /// Every load goes through here: the selected item becomes the playing item, is flagged,
        /// and playback starts, so LoadMedia alone is enough to start an item.
        /// </summary>
        private void MediaChangedInPlayer(object sender, MediaPlayerMediaChangedEventArgs e)
        {
            if (e.NewMedia != null)
            {
                Log.Instance.Info(e.NewMedia.ToString());
                PlayingMediaItem = SelectedMediaItem;
                if (PlayingMediaItem != null)
                {
                    PlayingMediaItem.IsPlaying = true;
                }

                mediaPlayer.VlcMediaPlayer.Play();
            }
            else
            {
                Log.Instance.Info("no new media");
            }
        }

        private void MediaItemCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The sender is the filtered view, so the count is the number of visible items, not of
            // the whole library.
            Log.Instance.Info("Collection Count changed to: " + ((ListCollectionView) sender).Count);
            maxCurrentItems = ((ListCollectionView) sender).Count;
            if (maxCurrentItems > 0)
            {
                EmptySearchVisibility = Visibility.Collapsed;
            }
            else
            {
                // Zero visible items with a non-empty library means the search or filter matched
                // nothing, so the empty-search message shows.
                if (EmptyListVisibility != Visibility.Visible)
                {
                    EmptySearchVisibility = Visibility.Visible;
                }
            }
        }


        private void PlayerStateChanged(object sender, ObjectEventArgs<MediaState> e)
        {
            MediaState mediaState = e.Value;
            if (PlayingMediaItem != null)
            {
                Log.Instance.Info(PlayingMediaItem.Path + ": " + mediaState);
            }


            switch (mediaState)
            {
                case MediaState.Playing:
                    Log.Instance.Info("MediaState Playing");
                    IsCurrentlyPlaying = true;
                    if (PlayingMediaItem != null)
                    {
                        PlayingMediaItem.IsPlaying = true;
                    }
                    SongStatusVisibility = Visibility.Visible;
                    // With no item marked as playing, the video surface stays collapsed.
                    if (PlayingMediaItem?.GetType() == typeof(VideoItem))
                    {
                        VideoPlayerVisibility = Visibility.Visible;
                        mediaPlayer.IsHitTestVisible = true;
                    }
                    else
                    {
                        VideoPlayerVisibility = Visibility.Collapsed;
                        mediaPlayer.IsHitTestVisible = false;
                    }

                    break;
                // Setting MediaPosition to 0 also seeks the player to the start when updates
                // aren't blocked.
                case MediaState.Stopped:
                    IsCurrentlyPlaying = false;
                    MediaPosition = 0;
                    SongStatusVisibility = Visibility.Hidden;
                    VideoPlayerVisibility = Visibility.Collapsed;
                    break;
                case MediaState.Paused:
                    IsCurrentlyPlaying = false;
                    SongStatusVisibility = Visibility.Visible;
                    break;
                case MediaState.Ended:
                    IsCurrentlyPlaying = false;
                    if (PlayingMediaItem != null)
                    {
                        PlayingMediaItem.IsPlaying = false;
                    }

                    SongStatusVisibility = Visibility.Visible;
                    // Single repeat replays the same media; every other mode moves on through
                    // PlayNextMedia, which wraps or ends by the list-repeat flag.
                    if (IsReplay == null)
                    {
                        mediaPlayer.Replay();
                    }
                    else
                    {
                        PlayNextMedia(null);
                    }

                    break;
                case MediaState.Error:
                    break;
            }
        }

        /// <summary>
        /// Cancelling the dialog changes nothing. Accepting replaces all library paths with the one
        /// chosen folder and reloads, and MediaItemsLoaded then rebuilds the watchers.
        /// </summary>
        private void ChangeSource(object param)
        {
            System.Windows.Forms.FolderBrowserDialog folderDialog = new System.Windows.Forms.FolderBrowserDialog()
            {
                SelectedPath = Environment.GetFolderPath(Environment.SpecialFolder.MyMusic)
            };


            System.Windows.Forms.DialogResult result = folderDialog.ShowDialog();
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                try
                {
                    LibraryPaths = null;
                    LibraryPaths = new String[1];
                    LibraryPaths[0] = folderDialog.SelectedPath;
                    IsLibraryLoading = true;
                    mediaProvider.GetMediaItemsAsync(LibraryPaths);
                }
                catch (UnauthorizedAccessException e)
                {
                    logger.Error(e.Message);
                }
                catch (PathTooLongException e)
                {
                    logger.Error(e.Message);
                }
                catch (SEHException e)
                {
                    logger.Error(e.Message);
                    forwardErrorToView(e);
                }
            }
        }

        /// <summary>
        /// The view is first moved back to the playing item, because the user may have selected a
        /// different row since; the next item is counted from the one that played.
        /// </summary>
        private void PlayNextMedia(Object obj)
        {
            if (PlayingMediaItem != null)
            {
                MediaItems.MoveCurrentTo(PlayingMediaItem);
            }

            StopMedia(null);


            if (!IsRandomPlay)
            {
                // Example: with three items and the last one current, MoveCurrentToNext returns
                // false; with list repeat on, the view wraps to the first item. Otherwise the view
                // sits past the end, CurrentItem is null and PlayMedia only logs an error.
                if (!MediaItems.MoveCurrentToNext())
                {
                    if (Equals(true, IsReplay))
                    {
                        MediaItems.MoveCurrentToFirst();
                    }
                }

                // A manual skip while repeating one item turns on list repeat.
                if (IsReplay == null)
                {
                    IsReplay = true;
                }
            }
            else
            {
                // Any visible position can be drawn, including the current one.
                int nextPosition = new Random().Next(0, maxCurrentItems);
                MediaItems.MoveCurrentToPosition(nextPosition);
            }

            SelectedMediaItem = (MediaItem) MediaItems.CurrentItem;
            PlayMedia(null);
        }

        private void PlayPreviousMedia(Object obj)
        {
            if (PlayingMediaItem != null)
            {
                MediaItems.MoveCurrentTo(PlayingMediaItem);
            }

            StopMedia(null);
            // Before the first item the view has no current item, so nothing plays and PlayMedia
            // logs an error; shuffle is not consulted here.
            MediaItems.MoveCurrentToPrevious();
            SelectedMediaItem = (MediaItem) MediaItems.CurrentItem;

            if (IsReplay == null)
            {
                IsReplay = true;
            }

            PlayMedia(null);
        }

        private void PlayMedia(Object param)
        {
            try
            {
                // While paused, Play resumes the same media instead of reloading the selection.
                if (mediaPlayer.VlcMediaPlayer.State == MediaState.Paused)
                {
                    mediaPlayer.VlcMediaPlayer.PauseOrResume();
                }
                else
                {
                    // The file is checked on disk, so an item whose file vanished is logged rather
                    // than loaded.
                    if (SelectedMediaItem != null && File.Exists(SelectedMediaItem.Path))
                    {
                        if (PlayingMediaItem != null)
                        {
                            // The old item's flag is cleared here; MediaChangedInPlayer flags the
                            // new one once the load goes through.
                            PlayingMediaItem.IsPlaying = false;
                        }

                        try
                        {
                            mediaPlayer.LoadMedia(SelectedMediaItem.Path);
                        }
                        catch (AccessViolationException e)
                        {
                            Log.Instance.Error(e.Message);
                            forwardErrorToView(e);
                        }
                    }
                    else
                    {
                        logger.Error("SelectedMediaItem is null or cannot be found.");
                    }
                }
            }
            catch (SEHException e)
            {
                logger.Error(e.Message);
                forwardErrorToView(e);
            }
        }

        private void PauseMedia(Object param)
        {
            try
            {
                // Toggles, so calling this while paused resumes playback.
                mediaPlayer.VlcMediaPlayer.PauseOrResume();
            }
            catch (SEHException e)
            {
                logger.Error(e.Message);
                forwardErrorToView(e);
            }
        }

        private void StopMedia(Object obj)
        {
            // The item is unflagged and cleared before stopping, so the Stopped state handler sees
            // no playing item.
            if (PlayingMediaItem != null)
            {
                PlayingMediaItem.IsPlaying = false;
            }

            PlayingMediaItem = null;
            try
            {
                mediaPlayer.VlcMediaPlayer.Stop();
                mediaPlayer.Stop();
            }
            catch (SEHException e)
            {
                Log.Instance.Error(e.Message);
                forwardErrorToView(e);
            }
        }

        private bool FilterPlaylist(object item)
        {
            // With no search, only the type filter applies; the resource string for all media lets
            // every item through.
            if (SearchString.Equals(Application.Current.FindResource("AbMediaplayer2.SearchTitleArtist")) ||
                String.IsNullOrWhiteSpace(SearchString))
            {
                if (MediaFilter == (string) Application.Current.FindResource("AbMediaplayer2.Audio_Video"))
                {
                    return true;
                }

                if (MediaFilter == Enum.GetName(typeof(MediaFilterType), MediaFilterType.Audio) &&
                    item.GetType() == typeof(AudioItem))
                {
                    return true;
                }

                if (MediaFilter == Enum.GetName(typeof(MediaFilterType), MediaFilterType.Video) &&
                    item.GetType() == typeof(VideoItem))
                {
                    return true;
                }

                return false;
            }

            // With a search, the type filter is ignored and matching ignores case. Example: "love"
            // matches the title "Lovely Day". Audio matches on artist or title, video on title
            // only.
            if (item.GetType() == typeof(AudioItem))
            {
                return ((AudioItem) item).Artist.ToUpper().Contains(SearchString.ToUpper()) ||
                       ((AudioItem) item).Title.ToUpper().Contains(SearchString.ToUpper());
            }

            if (item.GetType() == typeof(VideoItem))
            {
                return ((VideoItem) item).Title.ToUpper().Contains(SearchString.ToUpper());
            }

            // Exact type checks, so items of any other type, subclasses included, are always
            // hidden.
            return false;
        }

        /// <summary>
        /// Draws a random visible position and redraws while it equals the current one, unless
        /// there is at most one item. Example: three items with position 1 current returns 0 or 2.
        /// </summary>
        private int GetRandomButNotLastPos()
        {
            int nextPosition = new System.Random().Next(0, maxCurrentItems);
            if (MediaItems.CurrentPosition == nextPosition && maxCurrentItems > 1)
            {
                nextPosition = GetRandomButNotLastPos();
            }

            return nextPosition;
        }

        /// <summary>
        /// File named on the command line, which PreparePlayer tries to start once the library has
        /// loaded.
        /// </summary>
        private String initFilename;
        /// <summary>
        /// One watcher per library path, disposed and replaced on each rebuild.
        /// </summary>
        List<FileSystemWatcher> watchers;

        private void InitializeFileWatcher()
        {
            // The watchers of the last load stop before new ones are made.
            watchers?.ForEach(w => w.Dispose());
            // A path that exists neither as file nor folder still gets a watcher in the list, but
            // it stays unconfigured and raises no events.
            watchers = new List<FileSystemWatcher>();

            foreach (String value in LibraryPaths)
            {
                fileWatcher = new FileSystemWatcher();

                String initPath = "";
                if (File.Exists(value))
                {
                    initPath = Path.GetDirectoryName(value);
                }
                else if (Directory.Exists(value))
                {
                    initPath = value;
                }

                if (!String.IsNullOrWhiteSpace(initPath))
                {
                    // Only the folder's top level is watched, since IncludeSubdirectories is false
                    // by default, and only creations and deletions are handled.
                    fileWatcher.Path = initPath;

                    fileWatcher.Created += MediaFileAddedEvent;
                    fileWatcher.Deleted += MediaFileRemovedEvent;

                    fileWatcher.EnableRaisingEvents = true;
                }

                watchers.Add(fileWatcher);
            }
        }

        private void MediaFileAddedEvent(object sender, FileSystemEventArgs e)
        {
            // Watcher events arrive on a thread-pool thread. New files are handed to the service,
            // which later calls AddedMediaItemEvent with the built item.
            fileHandlingService.AddIdleItem(e.FullPath);
        }

        private void AddedMediaItemEvent(object sender, MediaItem item)
        {
            if (item != null)
            {
                try
                {
                    // Invoke runs the change on the UI thread and waits, because the list is bound
                    // to the view; a path already in the list is not added twice.
                    dispatcher.Invoke(new Action(() =>
                    {
                        if (!MediaItemList.Any(x => x.Path.Equals(item.Path)))
                        {
                            MediaItemList.Add(item);
                        }
                    }));
                }
                catch (NotSupportedException e)
                {
                    Log.Instance.Error(e.Message);
                }
                catch (Exception e)
                {
                    Log.Instance.Error(e.Message);
                }
            }
        }

        private void MediaFileRemovedEvent(object sender, FileSystemEventArgs e)
        {
            try
            {
                // The lookup runs outside the dispatcher. A path with no item makes First throw,
                // and that is logged in the general catch.
                MediaItem itemToRemove = MediaItemList.Where(f => f.Path.Equals(e.FullPath)).First();
                dispatcher.Invoke(new Action(() => MediaItemList.Remove(itemToRemove)));
            }
            catch (NotSupportedException ex)
            {
                Log.Instance.Error(ex.Message);
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex.Message);
            }
        }

        private void forwardErrorToView(Exception exception)
        {
            // Raised through errorHelper so the view can show player errors that were caught here.
            errorHelper.OnRaiseVlcExceptionEvent(exception);
        }
    }
}
