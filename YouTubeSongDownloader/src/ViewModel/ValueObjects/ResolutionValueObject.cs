/*
 * Bindable wrapper around a Resolution value that maps each supported member to its pixel height.
 * Equality and the hash depend only on Resolution.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using AbDownloader.Annotations;

namespace YouTubeSongDownloader.ViewModel.ValueObjects
{
	public class ResolutionValueObject : INotifyPropertyChanged
	{
		private Resolution _resolution;
		/// <summary>
		/// Derived rather than stored, so it is excluded from XML. For example, x720 yields 720.
		/// </summary>
		[XmlIgnore]
		public int Height
		{
			get
			{
				switch (Resolution)
				{
					case Resolution.x1080:
						return 1080;
					case Resolution.x720:
						return 720;
					case Resolution.x480:
						return 480;
					case Resolution.x360:
						return 360;
					case Resolution.x240:
						return 240;
					case Resolution.x144:
						return 144;
					default:
						// Any Resolution value outside the six listed makes reading Height throw.
						throw new ArgumentOutOfRangeException();
				}
			}
		}

		public Resolution Resolution
		{
			get
			{
				return _resolution;
			}
			set
			{
				if (value == _resolution)
				{
					return;
				}
				_resolution = value;
				OnPropertyChanged();
			}
		}

		public override bool Equals(object obj)
		{
			return (obj as ResolutionValueObject)?.Resolution == Resolution;
		}

		public override int GetHashCode()
		{
			return Resolution.GetHashCode();
		}

		public event PropertyChangedEventHandler PropertyChanged;

		[NotifyPropertyChangedInvocator]
		protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
