/*
 * Maps the current application state to the matching entry of one shared navigation list and marks
 * that entry as selected. The static constructor builds the list once, in display order. Convert
 * turns a State or BaseState value into an event through the private overloads, then compares that
 * event with each entry's Type. Every entry is updated on each call: the matching one gets
 * IsSelected set to true and all others false. The converter works one way only.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using KKCore;
using KKCore.Model;
using static YouTubeSongDownloader.Model.StateMaschiene;
using YouTubeSongDownloader.ViewModel.Commands;
using YouTubeSongDownloader.ViewModel.ValueObjects;

namespace YouTubeSongDownloader.ViewModel.Converter
{
    public class AppStatesToNavigationConverter : IValueConverter
    {
        /// <summary>
        /// Static, so every converter instance reads and mutates the same entries; IsSelected set
        /// by one Convert call is what every binding sees.
        /// </summary>
        public static readonly List<NavigationValueObject> List;

        /// <summary>
        /// Runs once before first use, so the feature flag below is read only at that moment.
        /// </summary>
        static AppStatesToNavigationConverter()
        {
            List = new List<NavigationValueObject>();

            List.Add(new NavigationValueObject("YouTubeSongDownloader.Navi.Overview") { Type = Event.OpenOverview });
            List.Add(new NavigationValueObject("YouTubeSongDownloader.Navi.Song") { Type = Event.SearchSong });
            List.Add(new NavigationValueObject("YouTubeSongDownloader.Navi.Album") { Type = Event.SearchAlbum });
            List.Add(new NavigationValueObject(null));
            List.Add(new NavigationValueObject("YouTubeSongDownloader.Navi.Downloads") { Type = Event.OpenDownloads });
            // Type here is a string, while the state conversion only yields Event, BaseEvent or
            // null, so Convert never selects this entry.
            List.Add(new NavigationValueObject("YouTubeSongDownloader.Navi.MediaPlayer") { Type = "OpenMediaPlayer", Command = new OpenAbMediaPlayerCommand() });
            List.Add(new NavigationValueObject(null));
            List.Add(new NavigationValueObject(null));
            List.Add(new NavigationValueObject(null));
            // Both branches add exactly one entry, so the list always holds 11 items and Settings
            // stays last.
            if (AbstractApplication.Information.Features.TipScreen)
            {
                List.Add(new NavigationValueObject("YouTubeSongDownloader.Navi.Plus") { Type = BaseEvent.OpenPlus });
            }
            else
            {
                List.Add(new NavigationValueObject(null));
            }
            List.Add(new NavigationValueObject("YouTubeSongDownloader.Navi.Settings") { Type = BaseEvent.OpenSettings });
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Returned when nothing matches; this fresh object is not part of List.
            var result = new NavigationValueObject(null);
            foreach (var navigationValueObject in List)
            {
                // The result depends only on value, so it is the same on every pass.
                var type = this.ConvertStateToNavigationType(value);
                // The static Equals tolerates null on either side and compares boxed enums by type
                // and value, so an Event never equals a BaseEvent. Example: State.AlbumDetail
                // gives Event.SearchAlbum, which selects the third entry. If several entries
                // match, each is marked selected and the last one is returned.
                if (Equals(navigationValueObject.Type, type))
                {
                    navigationValueObject.IsSelected = true;
                    result = navigationValueObject;
                }
                else
                {
                    navigationValueObject.IsSelected = false;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns null for null or for any value that is neither enum type.
        /// </summary>
        private IComparable ConvertStateToNavigationType(object parameter)
        {
            if (!(parameter is State) && !(parameter is BaseState))
            {
                return null;
            }

            State state;
            if (parameter is State)
            {
                // Round-trips the value through its enum name; a numeric value with no named
                // member gets no name, TryParse fails, and the exception below is thrown.
                if (!Enum.TryParse(Enum.GetName(parameter.GetType(), parameter), out state))
                {
                    throw new NullReferenceException();
                }
                // The local is typed State, so this calls the static State overload, not this
                // method again.
                return ConvertStateToNavigationType(state);
            }

            BaseState internalState;
            if (!Enum.TryParse(Enum.GetName(parameter.GetType(), parameter), out internalState))
            {
                throw new NullReferenceException();
            }

            return ConvertStateToNavigationType(internalState);
        }

        /// <summary>
        /// Url maps to SearchUrl and the default maps to OpenVideoPlayer; no list entry carries
        /// either, so those states leave every entry deselected.
        /// </summary>
        private static Event ConvertStateToNavigationType(State state)
        {
            switch (state)
            {
                case State.Overview:
                    return Event.OpenOverview;
                case State.Song:
                    return Event.SearchSong;
                case State.Album:
                case State.AlbumResult:
                case State.AlbumResultFull:
                case State.AlbumResultSmall:
                case State.AlbumDetail:
                case State.AlbumSongs:
                case State.AlbumSongsSmall:
                case State.AlbumSongsFull:
                    return Event.SearchAlbum;
                case State.Url:
                    return Event.SearchUrl;
                case State.Downloads:
                    return Event.OpenDownloads;
                default:
                    return Event.OpenVideoPlayer;
            }
        }

        private static BaseEvent ConvertStateToNavigationType(BaseState state)
        {
            switch (state)
            {
                case BaseState.RegistrationLoggedIn:
                    return BaseEvent.OpenPlus;
                case BaseState.Settings:
                    return BaseEvent.OpenSettings;
                default:
                    // BaseEvent.Null matches no list entry, so other base states select nothing.
                    return BaseEvent.Null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
