/*
 * Shows a scrollable window of songs from a list that arrives as the DataContext. Resizing sets
 * how many fixed-width tiles fit, and arrow clicks move the start offset. Both paths end in
 * Update, which clamps the offset, sets the scroll flags and arrow visibility, and publishes the
 * visible slice as CurrentTopList for binding.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using YouTubeSongDownloader.ViewModel.ValueObjects;

namespace YouTubeSongDownloader.View.Controls
{
    /// <summary>
    ///     Interaction logic for TopDownloadsControl.xaml
    /// </summary>
    public partial class TopDownloadsControl : INotifyPropertyChanged
    {
        private bool _canScrollLeft;
        private bool _canScrollRight;
      
        private List<SongValueObject> _topDownloadList;

        /// <summary>
        /// Visible slice; each Update replaces it with a new list rather than editing it.
        /// </summary>
        private List<SongValueObject> _currentTopList;
        private int _offset;
        private int _compactSongControlWidth;
        private int _maxVisible;

        public TopDownloadsControl()
        {
            this.InitializeComponent();                                       
            DataContextChanged += OnDataContextChanged;
            // No list is set yet, so this Update only sets both scroll flags to false.
            Update();
            SizeChanged += OnSizeChanged;
        }

        /// <summary>
        /// Tile width, cached after the first lookup: 150 plus the resource's left and right
        /// margins, so margins of 5 give 160.
        /// </summary>
        private int CompactSongControlWidth
        {
            get
            {
                if (_compactSongControlWidth != 0)
                {
                    return _compactSongControlWidth;
                }

                Thickness marginResource = (Thickness)TryFindResource("MarginSmallLeftRight");
                _compactSongControlWidth = (int)(150 + marginResource.Left + marginResource.Right);
                return _compactSongControlWidth;
            }
        }


        private void OnSizeChanged(object sender, SizeChangedEventArgs sizeChangedEventArgs)
        {
            // Tiles that fit between the arrows, rounded down: a width of 800, arrows 40 wide each
            // and tiles of 160 give (800 - 80) / 160 = 4.5, so 4.
            MaxVisible = (int)System.Math.Floor((ActualWidth - LeftButton.Width - RightButton.Width) / CompactSongControlWidth);
        }


        private void Update()
        {
            // Keeps the window inside the list: with 10 songs, 4 visible and offset 8, the offset
            // becomes max(10 - 4, 0) = 6. The field is written directly so the setter does not run
            // Update again, and with no list the lifted comparison is false.
            if (Offset + MaxVisible > _topDownloadList?.Count)
            {
                _offset = System.Math.Max(_topDownloadList.Count - MaxVisible, 0);
            }

            CanScrollLeft = Offset > 0;
            // Continuing the example, 6 < 6 is false, so right scrolling stops at the last full
            // window.
            CanScrollRight = Offset < _topDownloadList?.Count - MaxVisible;

            if (_topDownloadList == null)
            {
                return;
            }

            SetButtonVisibility(_topDownloadList.Count <= MaxVisible ? Visibility.Hidden : Visibility.Visible);

            List<SongValueObject> newCurrentTopList = new List<SongValueObject>();
            // After the clamp the range stays within the list; with fewer songs than MaxVisible
            // the offset is 0 and every song is taken.
            newCurrentTopList.AddRange(_topDownloadList.GetRange(Offset, System.Math.Min(_topDownloadList.Count, MaxVisible)));
            CurrentTopList = newCurrentTopList;
        }

        private void SetButtonVisibility(Visibility visibility)
        {
            LeftButton.Visibility = visibility;
            RightButton.Visibility = visibility;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            if (dependencyPropertyChangedEventArgs.NewValue == null)
            {
                return;
            }

            // Any non-null DataContext that is not a List of SongValueObject is rejected with an
            // exception; null is ignored and keeps the previous list.
            List<SongValueObject> datacontext = dependencyPropertyChangedEventArgs.NewValue as List<SongValueObject>;

            if (datacontext == null)
            {
                throw new System.ArgumentException("Datacontext wrong! is " + (dependencyPropertyChangedEventArgs.NewValue).GetType());
            }

            _topDownloadList = datacontext;

            Update();
        }

        private int MaxVisible
        {
            get
            {
                return _maxVisible;
            }

            set
            {
                if (_maxVisible == value)
                {
                    return;
                }

                _maxVisible = value;
                // Update runs only when the count actually changes, so resizes that keep the same
                // tile count do nothing.
                Update();
            }
        }

        private int Offset
        {
            get
            {
                return _offset;
            }

            set
            {
                _offset = value;
                Update();
            }
        }

        public List<SongValueObject> CurrentTopList
        {
            get
            {
                return _currentTopList;
            }

            set
            {
                if (Equals(value, _currentTopList))
                {
                    return;
                }

                _currentTopList = value;
                OnPropertyChanged();
            }
        }

        public bool CanScrollRight
        {
            get
            {
                return _canScrollRight;
            }

            set
            {
                if (value == _canScrollRight)
                {
                    return;
                }

                _canScrollRight = value;
                OnPropertyChanged();
            }
        }

        public bool CanScrollLeft
        {
            get
            {
                return _canScrollLeft;
            }

            set
            {
                if (value == _canScrollLeft)
                {
                    return;
                }

                _canScrollLeft = value;
                OnPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void GoLeftClicked(object sender, RoutedEventArgs e)
        {
            Offset--;
        }

        private void GoRightClicked(object sender, RoutedEventArgs e)
        {
            Offset++;
        }
    }
}
