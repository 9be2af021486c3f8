/*
 * Wraps a video format type for binding and comparison. The setter notifies only on change,
 * equality and the hash follow Format alone, and the file extension comes from CodecInfo.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using AbDownloader.Annotations;
using YouTubeSongDownloader.Model.Ffmpeg;

namespace YouTubeSongDownloader.ViewModel.ValueObjects
{
	public class VideoFormatValueObject : INotifyPropertyChanged
	{
		private CodecInfo.VideoFormatType _format;

		public static string GetFileExtension(CodecInfo.VideoFormatType format)
		{
			// A new CodecInfo is created for each lookup.
			return new CodecInfo().CreateExtension(format);
		}

		/// <summary>
		/// Builds the extension directly, giving the same result as GetFileExtension(Format), and
		/// is recomputed on every read.
		/// </summary>
		[XmlIgnore]
		public string FileExtension => new CodecInfo().CreateExtension(Format);

		public CodecInfo.VideoFormatType Format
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
			// Null or any other type yields false; only matching formats are equal.
			return (obj as VideoFormatValueObject)?.Format == Format;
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
