/*
 * Turns whichever state is active in the main view model's state machine into one of a fixed set
 * of view names for a WPF binding. It checks the app-specific State values first, then the
 * BaseState values shared with the core library, and returns the first match. Callers compare the
 * result against the public constants.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using KKCore.Model;
using static YouTubeSongDownloader.Model.StateMaschiene;
using YouTubeSongDownloader.ViewModel.ViewModels;

namespace YouTubeSongDownloader.ViewModel.Converter
{
    /// <summary>
    /// The bound value is ignored. The current state is read from MainViewModel.Instance, and the
    /// binding only decides when Convert runs again.
    /// </summary>
    public class AppStateToViewConverter : IValueConverter
    {
        /// <summary>
        /// Names returned by Convert, one for each recognised state.
        /// </summary>
        public const string Overview = "Overview";
        public const string Song = "Song";
        public const string Album = "Album";
        public const string Url = "Url";
        public const string Downloads = "Downloads";
        public const string Plus = "Plus";
        public const string Tip = "Tip";
        public const string Settings = "Settings";
        public const string VideoPlayer = "VideoPlayer";
        public const string Error = "Error";
        public const string Registration = "Registration";

        /// <summary>
        /// Every call reads MainViewModel.Instance directly, so Instance and its state machine must
        /// exist before the binding first evaluates.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // States are tested in this order and the first match wins.
            if (MainViewModel.Instance.FiniteStateMaschiene.IsInState(State.Overview))
            {
                return Overview;
            }
            if (MainViewModel.Instance.FiniteStateMaschiene.IsInState(State.Song))
            {
                return Song;
            }
            if (MainViewModel.Instance.FiniteStateMaschiene.IsInState(State.Album))
            {
                return Album;
            }
            if (MainViewModel.Instance.FiniteStateMaschiene.IsInState(State.Url))
            {
                return Url;
            }
            if (MainViewModel.Instance.FiniteStateMaschiene.IsInState(State.Downloads))
            {
                return Downloads;
            }
            if (MainViewModel.Instance.FiniteStateMaschiene.IsInState(State.VideoPlayer))
            {
                return VideoPlayer;
            }
            // Every State check comes before any BaseState check. If a State and a BaseState are
            // both active, the State's name wins: Song together with Settings gives "Song".
            if (MainViewModel.Instance.FiniteStateMaschiene.IsInState(BaseState.RegistrationScreen))
            {
                return Registration;
            }
            else if (MainViewModel.Instance.FiniteStateMaschiene.IsInState(BaseState.RegistrationLoggedIn))
            {
                // The logged-in registration state shows the Plus view. This matches the
                // navigation converter, which maps RegistrationLoggedIn to OpenPlus.
                return Plus;
            }
            else if (MainViewModel.Instance.FiniteStateMaschiene.IsInState(BaseState.Settings))
            {
                return Settings;
            }
            else if (MainViewModel.Instance.FiniteStateMaschiene.IsInState(BaseState.TipScreen)){
                // TipScreen is checked only after the registration and settings states, so it
                // loses to either of them.
                return Tip;
            }
            else if (MainViewModel.Instance.FiniteStateMaschiene.IsInState(BaseState.Error))
            {
                return Error;
            }

            // Empty string when no listed state is active.
            return "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A binding using this converter must be one-way, since writing a value back always
            // throws.
            throw new NotSupportedException();
        }
    }
}
