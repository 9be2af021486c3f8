/*
 * Wraps a codec bitrate so it can be bound and compared. The setter raises PropertyChanged only on
 * a real change. Equality and the hash code depend solely on Bitrate, so two instances holding the
 * same bitrate count as equal in lists and lookups.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using TelbeDex.Annotations;
using YouTubeSongDownloader.Model.Ffmpeg;

namespace YouTubeSongDownloader.ViewModel.ValueObjects
{
	public class AudioBitrateValueObject : INotifyPropertyChanged
	{
		private CodecInfo.AudioBitrate _bitrate;

		public CodecInfo.AudioBitrate Bitrate
		{
			get
			{
				return _bitrate;
			}
			set
			{
				if (value == _bitrate)
				{
					return;
				}
				_bitrate = value;
				OnPropertyChanged();
			}
		}

		public override bool Equals(object obj)
		{
			return (obj as AudioBitrateValueObject)?.Bitrate == Bitrate;
		}

		public override int GetHashCode()
		{
			// Hashes the same single field Equals compares, so equal instances land in the same
			// bucket.
			return Bitrate.GetHashCode();
		}

		public event PropertyChangedEventHandler PropertyChanged;

		[NotifyPropertyChangedInvocator]
		protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
