/*
 * Shows one group of search results as a short, expandable list of song rows. A new
 * ResultsValueObject DataContext is converted into SongValueObjects held in _all, and the first
 * ShowCount are copied into the bound SongList. The maximize handler appends or trims the rest,
 * and the toggle handler collapses the whole group by moving SongList into _hiddenList and back.
 * CanShowMoreVisibility and ShowLessVisibility report their changes through PropertyChanged so the
 * XAML bindings follow.
 */
#region

using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using PrideTia.Model.DataTransferObjects;
using PrideTia.ViewModel.ValueObjects;
using YouTubeSongDownloader.ViewModel.ValueObjects;
using System.Linq;
using System.ComponentModel;
using System.Runtime.CompilerServices;

#endregion

namespace YouTubeSongDownloader.View.Controls
{
    public partial class SongResultControl : UserControl, INotifyPropertyChanged
    {
        private Visibility _canShowMoreVisibility;
        private Visibility _showLessVisibility;


        /// <summary>
        /// Null until the first ResultsValueObject DataContext arrives, so the click handlers that
        /// read its Count rely on one having been set.
        /// </summary>
        private List<SongValueObject> _all;
        private static readonly int ShowCount = 3;
        /// <summary>
        /// Holds the rows taken out of SongList while the group is collapsed; an empty list means
        /// expanded, and OnToggleClicked uses that to pick its direction.
        /// </summary>
        private ObservableCollection<SongValueObject> _hiddenList;
        private ObservableCollection<SongValueObject> _songList;

        public SongResultControl()
        {
            SongList = new ObservableCollection<SongValueObject>();
            _hiddenList = new ObservableCollection<SongValueObject>();
            InitializeComponent();
            CanShowMoreVisibility = Visibility.Hidden;
            DataContextChanged += OnDataContextChanged;
            ShowLessVisibility = Visibility.Hidden;
        }

        /// <summary>
        /// Rebuilds the visible list on every DataContext change. _all keeps every result in source
        /// order, and SongList shows the first ShowCount. Five results show three with "more"
        /// visible; two results show both with "more" hidden. A group that leaves its list gets a
        /// null or disconnected DataContext and keeps its results.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            if (dependencyPropertyChangedEventArgs.NewValue == null || dependencyPropertyChangedEventArgs.NewValue == BindingOperations.DisconnectedSource) return;
            var resultsValueObject = (ResultsValueObject) dependencyPropertyChangedEventArgs.NewValue;
            _all = new List<SongValueObject>();
            foreach (var result in resultsValueObject.Results)
            {
                _all.Add(ConvertResult(result));
            }

            SongList.Clear();
            // The new results start expanded, so a collapsed group's old results are dropped.
            _hiddenList.Clear();
            if (ShowCount >= _all.Count)
            {
                foreach (var songValueObject in _all)
                {
                    SongList.Add(songValueObject);
                }
                CanShowMoreVisibility = Visibility.Hidden;
            }
            else
            {
                for (int i = 0; i < ShowCount; i++)
                {
                    SongList.Add(_all[i]);
                }
                CanShowMoreVisibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Only the first thumbnail URL is used; a result without thumbnails gets an empty
        /// ThumbnailValueObject rather than null, so Thumbnail is never null here.
        /// </summary>
        private SongValueObject ConvertResult(Result result)
        {
            return new SongValueObject
            {
                Duration = result.Duration,
                Thumbnail = result.Thumbnails.Count == 0 ? new ThumbnailValueObject() : new ThumbnailValueObject {OriginUrl = result.Thumbnails[0]},
                Title = result.Title,
                Result = result,
            };
        }

        /// <summary>
        /// Collapses or expands the whole group. With five results and three shown, a click moves
        /// the three into _hiddenList, empties SongList and hides "more"; the next click moves them
        /// back and shows "more" again. With three or fewer results the more visibility is left as
        /// it was.
        /// </summary>
        private void OnToggleClicked(object sender, RoutedEventArgs e)
        {
            if (_hiddenList.Count == 0)
            {
                foreach (var songValueObject in SongList)
                {
                    _hiddenList.Add(songValueObject);
                }
                SongList.Clear();
            }
            else
            {
                foreach (var valueObject in _hiddenList)
                {
                    SongList.Add(valueObject);
                }
                _hiddenList.Clear();
            }
            if (ShowCount < _all.Count)
            {
                CanShowMoreVisibility = SongList.Count == 0 ? Visibility.Hidden:Visibility.Visible;
            }
        }

        /// <summary>
        /// Switches between ShowCount rows and all rows. With five results and three shown, it
        /// appends _all[3] and _all[4] and shows "less". The next click sees five rows, removes
        /// index 3 twice to get back to three, and hides "less". With three or fewer results
        /// nothing is added and ShowLessVisibility is unchanged.
        /// </summary>
        private void OnMaximizeClicked(object sender, MouseButtonEventArgs e)
        {
            if (SongList.Count > ShowCount)
            {
                while (SongList.Count != ShowCount)
                {
                    SongList.RemoveAt(ShowCount);
                    ShowLessVisibility = Visibility.Hidden;
                }
                return;
            }
            for (int i = SongList.Count; i < _all.Count; i++)
            {
                SongList.Add(_all[i]);
                ShowLessVisibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// In this file only the constructor assigns the collection; the handlers change the items
        /// of the same instance, and ObservableCollection's own events keep the bindings current.
        /// </summary>
        public ObservableCollection<SongValueObject> SongList
        {
            get { return _songList; }
            set
            {
                if (Equals(value, _songList)) return;
                _songList = value;
                OnPropertyChanged();
            }
        }

        public Visibility CanShowMoreVisibility
        {
            get { return _canShowMoreVisibility; }
            set
            {
                if (value == _canShowMoreVisibility) return;
                _canShowMoreVisibility = value;
                OnPropertyChanged();
            }
        }

        public Visibility ShowLessVisibility
        {
            get { return _showLessVisibility; }
            set
            {
                if (value == _showLessVisibility) return;
                _showLessVisibility = value;
                OnPropertyChanged();
            }
        }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        private void CheckBox_OnChecked(object sender, RoutedEventArgs e)
        {
        }

        private void CheckBox_OnUnchecked(object sender, RoutedEventArgs e)
        {
        }
    }
}
