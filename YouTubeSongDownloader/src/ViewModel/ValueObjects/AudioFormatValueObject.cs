/*
 * Wraps an audio format type for binding and comparison. The setter notifies only on change,
 * equality and the hash follow Format alone, and the file extension is derived from the format
 * through CodecInfo.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using AbDownloader.Annotations;
using YouTubeSongDownloader.Model.Ffmpeg;

namespace YouTubeSongDownloader.ViewModel.ValueObjects
{
	public class AudioFormatValueObject : INotifyPropertyChanged
	{
		private CodecInfo.AudioFormatType _format;

		public static string GetFileExtension(CodecInfo.AudioFormatType format)
		{
			// A fresh CodecInfo is created on every call, and the extension is whatever it maps
			// the format to.
			return new CodecInfo().CreateExtension(format);
		}

		/// <summary>
		/// Derived from Format on each read and left out of XML, so it cannot disagree with the
		/// stored format.
		/// </summary>
		[XmlIgnore]
		public string FileExtension => GetFileExtension(Format);

		public CodecInfo.AudioFormatType Format
		{
			get
			{
				return _format;
			}
			set
			{
				if (value == _format)
				{
					return;
				}
				_format = value;
				OnPropertyChanged();
			}
		}

		public override bool Equals(object obj)
		{
			// Any non-AudioFormatValueObject argument, including null, gives false.
			return (obj as AudioFormatValueObject)?.Format == Format;
		}

		public override int GetHashCode()
		{
			return Format.GetHashCode();
		}

		public event PropertyChangedEventHandler PropertyChanged;

		[NotifyPropertyChangedInvocator]
		protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
