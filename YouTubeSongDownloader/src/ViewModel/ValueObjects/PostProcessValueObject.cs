/*
 * Holds the post-processing choices for a download. These are which media to keep, where audio and
 * video files go, the audio and video formats, the resolution, whether to overwrite existing files
 * and a specific format index. Every setter notifies only when the value changes. The format and
 * resolution setters compare with ==, which is reference comparison for those classes because they
 * override Equals but not the operator. An equal but distinct instance therefore still replaces
 * the field and raises a notification.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace YouTubeSongDownloader.ViewModel.ValueObjects
{
	public class PostProcessValueObject : INotifyPropertyChanged
	{
		#region enums

		/// <summary>
		/// Music is the first member, so a new instance targets Music.
		/// </summary>
		public enum Target
		{
			Music,
			MusicAndVideo,
			Video
		}
		#endregion

		#region Values

		private Target _targetMedia;
		private bool _overrideExisting;
		private string _videoTargetLocation;
		private string _audioTargetLocation;
		private VideoFormatValueObject _videoFormat;
		private AudioFormatValueObject _audioFormat;
		private ResolutionValueObject _resolution;
		private bool _useAudioFormat;
		/// <summary>
		/// Starts at -1, a value no zero-based list index takes.
		/// </summary>
		private int _specificFormatIndex = -1;
		#endregion

		public bool UseAudioFormat
		{
			get
			{
				return _useAudioFormat;
			}
			set
			{
				if (value == _useAudioFormat)
				{
					return;
				}
				_useAudioFormat = value;
				OnPropertyChanged();
			}
		}

		public ResolutionValueObject Resolution
		{
			get
			{
				return _resolution;
			}
			set
			{
				// Reference comparison: a different ResolutionValueObject with the same Resolution
				// still counts as a change.
				if (value == _resolution)
				{
					return;
				}
				_resolution = value;
				OnPropertyChanged();
			}
		}

		public AudioFormatValueObject AudioFormat
		{
			get
			{
				return _audioFormat;
			}
			set
			{
				if (value == _audioFormat)
				{
					return;
				}
				_audioFormat = value;
				OnPropertyChanged();
			}
		}

		public VideoFormatValueObject VideoFormat
		{
			get
			{
				return _videoFormat;
			}
			set
			{
				if (value == _videoFormat)
				{
					return;
				}
				_videoFormat = value;
				OnPropertyChanged();
			}
		}

		public Target TargetMedia
		{
			get
			{
				return _targetMedia;
			}
			set
			{
				if (value == _targetMedia)
				{
					return;
				}
				_targetMedia = value;
				OnPropertyChanged();
			}
		}

		public string VideoTargetLocation
		{
			get
			{
				return _videoTargetLocation;
			}
			set
			{
				if (value == _videoTargetLocation)
				{
					return;
				}
				_videoTargetLocation = value;
				OnPropertyChanged();
			}
		}

		public string AudioTargetLocation
		{
			get
			{
				return _audioTargetLocation;
			}
			set
			{
				if (value == _audioTargetLocation)
				{
					return;
				}
				_audioTargetLocation = value;
				OnPropertyChanged();
			}
		}

		public bool OverrideExisting
		{
			get
			{
				return _overrideExisting;
			}
			set
			{
				if (value == _overrideExisting)
				{
					return;
				}
				_overrideExisting = value;
				OnPropertyChanged();
			}
		}

		public int SpecificFormatIndex
		{
			get
			{
				return _specificFormatIndex;
			}
			set
			{
				if (value == _specificFormatIndex)
				{
					return;
				}
				_specificFormatIndex = value;
				OnPropertyChanged();
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
