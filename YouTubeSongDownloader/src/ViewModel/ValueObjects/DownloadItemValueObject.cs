/*
 * Holds the state of one download entry as bindable properties. These cover the song and
 * post-processing settings it came from, the download item and converter in use, the current step,
 * status and error text, and the final file paths. Each setter skips unchanged values and
 * otherwise raises PropertyChanged. Downloads, PostProcessValueObject, DownloadItem and
 * ConversionItem are excluded from XML serialization. The DownloadItem setter copies the item's ID
 * into the serializable DownloadItemId string.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Xml.Serialization;
using AbDownloader.Core;
using PrideTia.Model.DataTransferObjects;
using YouTubeSongDownloader.Annotations;
using YouTubeSongDownloader.Model;

namespace YouTubeSongDownloader.ViewModel.ValueObjects
{
	public class DownloadItemValueObject : INotifyPropertyChanged
	{
		#region static methods

		/// <summary>
		/// Looks the key up in the application's resources. A missing key gives null, and a
		/// resource that is not a string throws on the cast.
		/// </summary>
		public static string GetTranslatedResource(string key)
		{
            return (string)Application.Current.TryFindResource(key);
		}
		#endregion

		#region Values
		/// <summary>
		/// Each tuple pairs a download item with its format and its per-file post-processing
		/// settings; the list starts empty.
		/// </summary>
		[XmlIgnore]
		public List<Tuple<IDownloadItem, Format, SpecificPostProcessValueObject>> Downloads
		{
			get
			{
				return _downloads;
			}
			set
			{
				// Lists compare by reference here, so assigning a new list with the same contents
				// still notifies.
				if (Equals(value, _downloads))
				{
					return;
				}
				_downloads = value;
				OnPropertyChanged();
			}
		}

		public bool HasError
		{
			get
			{
				return _hasError;
			}
			set
			{
				if (value == _hasError)
				{
					return;
				}
				_hasError = value;
				OnPropertyChanged();
			}
		}

		public Step ProcessStep
		{
			get
			{
				return _processStep;
			}
			set
			{
				if (value == _processStep)
				{
					return;
				}
				_processStep = value;
				OnPropertyChanged();
			}
		}

		public string ErrorDetail
		{
			get
			{
				return _errorDetail;
			}
			set
			{
				if (value == _errorDetail)
				{
					return;
				}
				_errorDetail = value;
				OnPropertyChanged();
			}
		}

		public string Status
		{
			get
			{
				return _status;
			}
			set
			{
				if (value == _status)
				{
					return;
				}
				_status = value;
				OnPropertyChanged();
			}
		}

		public List<string> FinalFiles
		{
			get
			{
				return _finalFiles;
			}
			set
			{
				// Reference comparison as well; unlike Downloads, this list starts as null.
				if (Equals(value, _finalFiles))
				{
					return;
				}
				_finalFiles = value;
				OnPropertyChanged();
			}
		}

		[XmlIgnore]
		public PostProcessValueObject PostProcessValueObject
		{
			get
			{
				return _postProcessValueObject;
			}
			set
			{
				if (Equals(value, _postProcessValueObject))
				{
					return;
				}
				_postProcessValueObject = value;
				OnPropertyChanged();
			}
		}

		public SongValueObject SongValueObject
		{
			get
			{
				return _songValueObject;
			}
			set
			{
				if (Equals(value, _songValueObject))
				{
					return;
				}
				_songValueObject = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Plain auto-property with no notification. It is serialized, so it survives where the
		/// ignored DownloadItem does not.
		/// </summary>
		public string DownloadItemId { get; set; }

		[XmlIgnore]
		public IDownloadItem DownloadItem
		{
			get
			{
				return _downloadItem;
			}
			set
			{
				if (value == _downloadItem)
				{
					return;
				}
				// The ID is read from the new item before it is stored. Setting null while an item
				// is held therefore throws, and a non-null item keeps both values in step.
				DownloadItemId = value.DownloadData.ID;
				_downloadItem = value;
				OnPropertyChanged();
			}
		}

		[XmlIgnore]
		public FfmpegWrapper ConversionItem
		{
			get
			{
				return _conversionItem;
			}
			set
			{
				if (value == _conversionItem)
				{
					return;
				}
				_conversionItem = value;
				OnPropertyChanged();
			}
		}

		public enum Step
		{
			/// <summary>
			/// Description attributes carry resource-style keys; Downloading and Finished have
			/// none.
			/// </summary>
			[Description("YouTubeSongDownloader.Download.Step.Preprocessing")]
			PreProcessing,

			Downloading,
			[Description("YouTubeSongDownloader.Download.Step.Postprocessing")]
			PostProcessing,

			Finished
		}

		#endregion

		#region Values

		private List<Tuple<IDownloadItem, Format, SpecificPostProcessValueObject>> _downloads = new List<Tuple<IDownloadItem, Format, SpecificPostProcessValueObject>>();
		private IDownloadItem _downloadItem;
		private SongValueObject _songValueObject;
		private PostProcessValueObject _postProcessValueObject;
		private string _status;
		private string _errorDetail;
		/// <summary>
		/// Starts at PreProcessing, the enum's first member.
		/// </summary>
		private Step _processStep;
		private bool _hasError;
		private List<string> _finalFiles;
		private FfmpegWrapper _conversionItem;
		#endregion

		public event PropertyChangedEventHandler PropertyChanged;

		[NotifyPropertyChangedInvocator]
		protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

	}
}
