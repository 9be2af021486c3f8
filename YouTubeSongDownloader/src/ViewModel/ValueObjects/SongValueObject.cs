/*
 * Represents one found song with its artist, title, duration, thumbnail, match score and
 * underlying Result. Its IsChecked flag is tied to membership in the main view model's shared
 * download list. Ticking adds the song to that list on the GUI thread and subscribes to the list's
 * changes; unticking unsubscribes and removes it. When the list is reset, or other code removes or
 * replaces the song, the handler clears IsChecked so the checkbox and the list agree.
 */
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using AbCommons.Helper;
using AbDownloader.Annotations;
using PrideTia.Model.DataTransferObjects;
using YouTubeSongDownloader.ViewModel.ViewModels;

namespace YouTubeSongDownloader.ViewModel.ValueObjects
{
	public class SongValueObject : INotifyPropertyChanged
	{
		private Result _result;
		private bool _isChecked;
		private bool _downloadTriggert;
		private string _artist;

		private string _title;

		private ThumbnailValueObject _thumbnail;

		private string _duration;
		private int _matchScore;

		public bool IsChecked
		{
			get
			{
				return _isChecked;
			}
			set
			{
				if (value == _isChecked)
				{
					return;
				}
				// Stored before the list is updated, so a re-entrant set of the same value returns
				// at the guard above.
				_isChecked = value;
                if (value)
                {
                    AddToDownloadList();
                }
                else
                {
                    RemoveFromDownloadList();
                }
				OnPropertyChanged();
			}
		}

	    private void RemoveFromDownloadList()
	    {
            ViewHelper.ExecuteOnGuiThread(() =>
            {
                // Unsubscribing first keeps the removal of this item from re-entering the handler.
                MainViewModel.Instance.DownloadModel.DownloadList.CollectionChanged -= DownloadListOnCollectionChanged;
                MainViewModel.Instance.DownloadModel.DownloadList.Remove(this);
            });
        }

	    private void AddToDownloadList()
	    {
	        ViewHelper.ExecuteOnGuiThread(() =>
	        {
                // Removing the handler before adding it keeps at most one subscription per song,
                // even if it is added twice. It also means the addition itself is not seen by the
                // handler.
                MainViewModel.Instance.DownloadModel.DownloadList.CollectionChanged -= DownloadListOnCollectionChanged;
                MainViewModel.Instance.DownloadModel.DownloadList.Add(this);
                MainViewModel.Instance.DownloadModel.DownloadList.CollectionChanged += DownloadListOnCollectionChanged;
	        });
	    }

	    /// <summary>
	    /// Additions carry no OldItems and are ignored. A clear, and removals or replacements that
	    /// include this item, untick it, since it has left the list.
	    /// </summary>
	    private void DownloadListOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
        {
            if (notifyCollectionChangedEventArgs.OldItems == null)
            {
                if (notifyCollectionChangedEventArgs.Action == NotifyCollectionChangedAction.Reset) IsChecked = false;
                return;
            }

            // Compares by reference. The cast requires every removed item to be a SongValueObject;
            // any other type throws.
            if (!notifyCollectionChangedEventArgs.OldItems.Cast<SongValueObject>().Any(oldItem => oldItem == this))
            {
                return;
            }

            // Goes through the IsChecked setter, which unsubscribes and calls Remove. The song has
            // already left the list, so Remove finds nothing.
            IsChecked = false;
        }

		/// <summary>
		/// Excluded from XML, so a restored song starts with this flag false.
		/// </summary>
		[XmlIgnore]
		public bool DownloadTriggert
		{
			get
			{
				return _downloadTriggert;
			}
			set
			{
				if (value == _downloadTriggert)
				{
					return;
				}
				_downloadTriggert = value;
				OnPropertyChanged();
			}
		}

		public int MatchScore
		{
			get
			{
				return _matchScore;
			}
			set
			{
				if (value == _matchScore)
				{
					return;
				}
				_matchScore = value;
				OnPropertyChanged();
			}
		}

		public string Artist
		{
			get
			{
				return _artist;
			}
			set
			{
				if (value == _artist)
				{
					return;
				}
				_artist = value;
				OnPropertyChanged();
			}
		}

		public Result Result
		{
			get
			{
				return _result;
			}
			set
			{
				if (value == _result)
				{
					return;
				}
				_result = value;
				OnPropertyChanged();
			}
		}

		public string Duration
		{
			get
			{
				return _duration;
			}
			set
			{
				if (value == _duration)
				{
					return;
				}
				_duration = value;
				OnPropertyChanged();
			}
		}

		public ThumbnailValueObject Thumbnail
		{
			get
			{
				return _thumbnail;
			}
			set
			{
				// ThumbnailValueObject does not override Equals, so this is a reference check.
				if (Equals(value, _thumbnail))
				{
					return;
				}
				_thumbnail = value;
				OnPropertyChanged();
			}
		}

		public string Title
		{
			get
			{
				return _title;
			}
			set
			{
				if (value == _title)
				{
					return;
				}
				_title = value;
				OnPropertyChanged();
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
