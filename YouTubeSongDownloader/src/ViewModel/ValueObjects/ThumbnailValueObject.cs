/*
 * Bindable thumbnail state made of the remote origin URL, a local URL, the loaded bitmap and a
 * loading flag. Each instance gets a new Guid in its constructor. Because Id is publicly settable,
 * XML deserialization can replace that Guid with the stored one. The bitmap itself is excluded
 * from XML. Equals is not overridden, so thumbnails compare by reference.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Media.Imaging;
using System.Xml.Serialization;
using AbDownloader.Annotations;

namespace YouTubeSongDownloader.ViewModel.ValueObjects
{
	public class ThumbnailValueObject : INotifyPropertyChanged
	{
		public ThumbnailValueObject()
		{
			// Unique by default; any value assigned later to Id takes its place.
			Id = Guid.NewGuid();
		}

		private string _originUrl;
		private string _localUrl;
		private BitmapImage _image;
		private bool _isLoading;

		public bool IsLoading
		{
			get
			{
				return _isLoading;
			}
			set
			{
				if (value == _isLoading)
				{
					return;
				}
				_isLoading = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Images are not written to XML, so a restored thumbnail has only its URLs and must be
		/// reloaded.
		/// </summary>
		[XmlIgnore]
		public BitmapImage Image
		{
			get
			{
				return _image;
			}
			set
			{
				if (Equals(value, _image))
				{
					return;
				}
				_image = value;
				OnPropertyChanged();
			}
		}

		public Guid Id { get; set; }

		public string LocalUrl
		{
			get
			{
				return _localUrl;
			}
			set
			{
				if (value == _localUrl)
				{
					return;
				}
				_localUrl = value;
				OnPropertyChanged();
			}
		}

		public string OriginUrl
		{
			get
			{
				return _originUrl;
			}
			set
			{
				if (value == _originUrl)
				{
					return;
				}
				_originUrl = value;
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
