/*
 * Describes one navigation entry for the WPF view and raises PropertyChanged so bindings follow
 * its state. A new entry's Command is the shared state-machine fire-event command. Until
 * CommandParameter is set, the command receives the entry's Type. Setting Type also builds the
 * matching icon control or hides the entry. Flash, IsSelected and LabelReference are plain state
 * for the view.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TelbeDex.View.Icons;
using KKCore.Model;
using YouTubeSongDownloader.Annotations;
using static YouTubeSongDownloader.Model.StateMaschiene;
using YouTubeSongDownloader.View.Icon;
using BaseCommands = KKCore.ViewModel.Commands.BaseCommands;

namespace YouTubeSongDownloader.ViewModel.ValueObjects
{
	/// <summary>
	/// One navigation entry. By default its command fires a state-machine event, and Type selects
	/// both the icon and the event sent.
	/// </summary>
	public class NavigationValueObject : INotifyPropertyChanged
	{
		public ICommand Command { get; set; }

		/// <summary>
		/// Null means no explicit parameter, so the getter falls back to _type.
		/// </summary>
		private object _commandParameter;
		private IComparable _type;
		public object CommandParameter
		{
			get
			{
				// With no explicit parameter the entry's Type is passed, so the command fires the
				// event the entry stands for.
				return _commandParameter ?? _type;
			}
			set
			{
				_commandParameter = value;
			}
		}

		/// <summary>
		/// Starts as the enum default, Visible. Only the Type setter changes it, and only to
		/// Hidden.
		/// </summary>
		private Visibility _visibility;
		private UserControl _icon;
		private bool _isSelected;
		private bool _flash;

		public NavigationValueObject(string labelReference)
		{
			// Command has a public setter, so callers may replace this default command.
			Command = BaseCommands.FsmFireEventCommand;
			LabelReference = labelReference;
		}

		public bool Flash
		{
			get
			{
				return _flash;
			}
			set
			{
				// Unlike the other setters, Flash notifies even when the value is unchanged.
				_flash = value;
				OnPropertyChanged();
			}
		}

		public string LabelReference { get; }

		public bool IsSelected
		{
			get
			{
				return _isSelected;
			}
			set
			{
				if (value.Equals(_isSelected))
				{
					return;
				}

				_isSelected = value;
				OnPropertyChanged();
			}
		}

		public UserControl Icon
		{
			get
			{
				return _icon;
			}
			private set
			{
				if (Equals(value, _icon))
				{
					return;
				}
				_icon = value;
				OnPropertyChanged();
			}
		}

		public Visibility Visibility
		{
			get
			{
				return _visibility;
			}
			private set
			{
				if (value == _visibility)
				{
					return;
				}
				_visibility = value;
				OnPropertyChanged();
			}
		}

		public IComparable Type
		{
			get
			{
				return _type;
			}
			// Setting Type picks the matching icon. A type with no icon hides the entry instead.
			set
			{
				if (Equals(value, _type))
				{
					return;
				}
				_type = value;
				// Each check calls Equals on the known constant, so a null Type falls through to
				// the hidden branch. For example, Event.SearchUrl gets a UrlIcon.
				if (Event.SearchAlbum.Equals(value))
				{
					Icon = new AlbumIcon();
				}
				else if (Event.OpenDownloads.Equals(value))
				{
					Icon = new ArrowIcon();
				}
				else if (Event.OpenOverview.Equals(value))
				{
					Icon = new HomeIcon();
				}
				else if (BaseEvent.OpenShopping.Equals(value))
				{
					Icon = new ShoppingCartIcon();
				}
				else if (Event.SearchSong.Equals(value))
				{
					Icon = new SongIcon();
				}
				else if (BaseEvent.OpenSettings.Equals(value))
				{
					Icon = new SettingsIcon();
				}
				else if (Event.SearchUrl.Equals(value))
				{
					Icon = new UrlIcon();
				}
				else if ("OpenMediaPlayer".Equals(value))
				{
					Icon = new PlayIcon();
				}
				else
				{
					// Icon keeps whatever it held before; only Visibility changes.
					this.Visibility = Visibility.Hidden;
				}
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
