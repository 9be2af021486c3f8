/*
 * Runs a text search for album releases on a background task and fills an observable list of
 * release view models for the UI. ExecuteSearch, reached through StartSearchCommand, cancels the
 * token of any earlier search, clears Releases and asks the music service for matches. Results are
 * added on the GUI thread, and then each release's image is loaded. A failing service call is
 * reported to the main view model's error model as a low-priority connection issue and treated as
 * an empty result, which turns on ShowItemsNotFoundError. Selecting a release starts loading its
 * tracks, and Dispose cancels a running search and disposes every listed release.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AbCommons.Commands;
using AbCommons.Helper;
using AbCommons.ViewModels;
using AbMusic;
using YouTubeSongDownloader.ViewModel.ViewModels;

namespace YouTubeSongDownloader.ViewModel.ValueObjects
{
	public class AlbumSearchViewModel : BaseViewModel, IDisposable
	{
		private string _searchString;
		private AlbumSearchReleaseViewModel _selectedRelease;
		private readonly ObservableCollection<AlbumSearchReleaseViewModel> _releases = new ObservableCollection<AlbumSearchReleaseViewModel>();
		/// <summary>
		/// Source for the search now running. ExecuteSearch replaces it each time, and the search's
		/// continuation sets it back to null.
		/// </summary>
		private CancellationTokenSource _cancelTokenSource;
		/// <summary>
		/// This one service instance is also handed to every release view model built from its
		/// results.
		/// </summary>
		private readonly AbMusicService _abMusicService = new AbMusicService(null);
		private bool _isReleaseLoading;
		private bool _showItemsNotFoundError;

		public AlbumSearchViewModel()
		{
			StartSearchCommand = new RelayCommand(ExecuteSearch);
		}

		public string SearchString
		{
			get
			{
				return _searchString;
			}
			set
			{
				_searchString = value;
				// Editing the query hides the not-found message left by the previous search.
				ShowItemsNotFoundError = false;
			}
		}

		public ObservableCollection<AlbumSearchReleaseViewModel> Releases
		{
			get
			{
				return _releases;
			}
		}

		public AlbumSearchReleaseViewModel SelectedRelease
		{
			get
			{
				return _selectedRelease;
			}
			set
			{
				_selectedRelease = value;
                // Assigning null skips loading; any non-null selection starts loading that
                // release's tracks.
                _selectedRelease?.LoadTracks();
				InvokePropertyChanged();
			}
		}

		public bool IsReleaseLoading
		{
			get
			{
				return _isReleaseLoading;
			}
			set
			{
				_isReleaseLoading = value;
				InvokePropertyChanged();
			}
		}

		public bool ShowItemsNotFoundError
		{
			get
			{
				return _showItemsNotFoundError;
			}
			private set
			{
				_showItemsNotFoundError = value;
				InvokePropertyChanged();
			}
		}

		public RelayCommand StartSearchCommand { get; private set; }

		private void ExecuteSearch(object o)
		{
			IsReleaseLoading = true;
			// Cancelling the previous source makes an earlier search that has not yet reached its
			// cancellation check return without adding its releases.
			_cancelTokenSource?.Cancel();
			_cancelTokenSource = new CancellationTokenSource();
			var ct = _cancelTokenSource.Token;
			ShowItemsNotFoundError = false;

			// Cleared on the calling thread before the task starts, so old results disappear at
			// once.
			Releases.Clear();
			Task.Factory.StartNew(delegate
			{
				// A blank query ends the task with the spinner off and no not-found message.
				if (string.IsNullOrWhiteSpace(SearchString))
				{
					IsReleaseLoading = false;
					return;
				}

				List<global::AbMusic.Model.Release> albumsList;
				try
				{
					albumsList = _abMusicService.RecognizeReleasesByText(SearchString);
				}
				catch
				{
					// Any exception from the lookup is reported, and the empty list that follows
					// shows the not-found message.
					MainViewModel.Instance.ErrorModel?.AddError(new ErrorValueObject(ErrorValuePriority.Low,
						ErrorValueReason.InernetConnectionIssue));

					albumsList = new List<global::AbMusic.Model.Release>();
				}

				IsReleaseLoading = false;
				if (albumsList == null || albumsList.Count == 0)
				{
					ShowItemsNotFoundError = true;
				}
				else
				{
					var tmpModels = albumsList.Select(
						release => new AlbumSearchReleaseViewModel(release, _abMusicService)).ToList();

					// Checked after the view models are built and before the shared collection is
					// touched, so a superseded search adds nothing.
					if (ct.IsCancellationRequested)
					{
						return;
					}

					// Releases is bound to the view, so it is only filled on the GUI thread.
					ViewHelper.ExecuteOnGuiThread(delegate
					{
						foreach (var model in tmpModels)
						{
							Releases.Add(model);
						}
					});

					// Images load on the background task after the models have been handed to the
					// GUI.
					foreach (var albumSearchReleaseViewModel in tmpModels)
					{
						albumSearchReleaseViewModel.LoadAlbumImage();
					}
				}
			}, _cancelTokenSource.Token).ContinueWith(delegate
			{
				// Because the token is passed here, this continuation is not run once this search
				// has been cancelled.
				_cancelTokenSource = null;
			}, _cancelTokenSource.Token);
		}

		public bool IsSearchButtonEnabled
		{
			get
			{
				// Computed from the query on every read.
				return !string.IsNullOrWhiteSpace(SearchString);
			}
		}

        public void Dispose()
		{
			// Stops a search still in flight so it does not add releases after disposal.
			if (_cancelTokenSource != null)
			{
				_cancelTokenSource.Cancel();
			}
			if (_releases.Count > 0)
			{
				foreach (var albumSearchReleaseViewModel in _releases)
				{
					albumSearchReleaseViewModel.Dispose();
				}
			}
		}
	}
}
