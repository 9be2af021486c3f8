/*
 * Runs song searches from a text input: Return or the button fires a new SearchCommand with the
 * typed text, and any other key moves focus to the input. Keys arrive through a PreviewKeyDown
 * class handler on Window and are filtered by this control's visibility. A popup opens once, the
 * first time AppState changes while the app is in Main. It closes on a search, on the next such
 * AppState change, or when the main window moves, changes state or is deactivated.
 */
#region

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using AbCommons.Helper;
using AbGui.Util;
using KKCore.Model;
using YouTubeSongDownloader.ViewModel.Commands;
using YouTubeSongDownloader.ViewModel.ViewModels;

#endregion

namespace YouTubeSongDownloader.View.Controls
{
    public partial class SearchControl : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Four thirds of the HeightSmallButton resource, rounded: 30 gives 40, and 25 gives 33.33,
        /// rounded to 33.
        /// </summary>
        public GridLength GridHeight => new GridLength(Math.Round(((double) FindResource("HeightSmallButton") / 3) * 4));

        public MagicStyleReference Reference { get; }


        private bool _isPopupOpen;
        private bool _hasUsedSearch;
        private readonly Color _highlightColor;
        private readonly Color _normalColor;
        private double _tweenDuration;
        private SolidColorBrush _popupBrush;
        private bool _openPopup;

        public SearchControl()
        {
            // These lookups run before InitializeComponent, when the control has no XAML resources
            // or parent yet, so the keys must resolve at application level or FindResource throws.
            _normalColor = (Color) FindResource("DarkestMainColor");
            _highlightColor = (Color) FindResource("ButtonBackgroundColor");
            PopupBrush = new SolidColorBrush(_normalColor);
            InitializeComponent();
            Reference = new MagicStyleReference(UserControl);
            IsPopupOpen = false;
            // Every Window's PreviewKeyDown reaches KeyDownHandler, so keys count wherever focus
            // is in the window.
            EventManager.RegisterClassHandler(typeof(Window), PreviewKeyDownEvent, new RoutedEventHandler(KeyDownHandler));
            _tweenDuration = ((Duration) FindResource("AnimationDurationShort")).TimeSpan.TotalSeconds;
            MainViewModel.Instance.PropertyChanged += StateModelOnPropertyChanged;
        }

        private void StateModelOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if (propertyChangedEventArgs.PropertyName != "AppState")
                return;
            if (!MainViewModel.Instance.FiniteStateMaschiene.IsInState(BaseState.Main))
            {
                return;
            }
            // If the popup has never been opened, this hooks three main window events and opens
            // it; if the popup is open, it closes it and stops listening to MainViewModel.
            if (!IsPopupOpen)
            {
                // Stays true after a window event closes the popup, and because this handler is
                // then still subscribed, it is what keeps the popup from reopening.
                if (opendOnce)
                    return;
                if (System.Windows.Application.Current != null)
                {
                    ViewHelper.ExecuteOnGuiThread(() =>
                    {
                        Application.Current.MainWindow.LocationChanged += MainWindowChanged;
                        Application.Current.MainWindow.StateChanged += MainWindowChanged;
                        Application.Current.MainWindow.Deactivated += MainWindowChanged;
                    });
                }
                opendOnce = true;
                IsPopupOpen = true;
            }
            else
            {
                MainViewModel.Instance.PropertyChanged -= StateModelOnPropertyChanged;
                IsPopupOpen = false;
            }
        }
        private bool opendOnce = false;

        /// <summary>
        /// Removes all three subscriptions before closing, so only the first window event has an
        /// effect.
        /// </summary>
        private void MainWindowChanged(object sender, EventArgs eventArgs)
        {
            Application.Current.MainWindow.Deactivated -= MainWindowChanged;
            Application.Current.MainWindow.LocationChanged -= MainWindowChanged;
            Application.Current.MainWindow.StateChanged -= MainWindowChanged;
            IsPopupOpen = false;
        }

        public SolidColorBrush PopupBrush
        {
            get { return _popupBrush; }
            set
            {
                if (Equals(value, _popupBrush))
                    return;
                _popupBrush = value;
                OnPropertyChanged();
            }
        }

        public bool IsPopupOpen
        {
            get { return _isPopupOpen; }
            set
            {
                if (value == _isPopupOpen)
                    return;
                _isPopupOpen = value;
                OnPropertyChanged();
            }
        }

        private void KeyDownHandler(object sender, RoutedEventArgs e)
        {
            if (Visibility != Visibility.Visible)
                return;
            // The cast holds because only PreviewKeyDown is routed here; sender is the Window, not
            // this control.
            var keyEventArgs = (KeyEventArgs) e;
            if (keyEventArgs.Key == Key.Return)
            {
                DoSearch();
            }
            else
            {
                TextControl.SetFocus();
            }
        }


        /// <summary>
        /// The popup closes even when CanExecute rejects the input and no search runs.
        /// </summary>
        private void DoSearch()
        {
            _hasUsedSearch = true;
            IsPopupOpen = false;
            var searchCommand = new SearchCommand();
            if (searchCommand.CanExecute(TextControl.Input))
            {
                searchCommand.Execute(TextControl.Input);
            }
        }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        private void OnButtonClicked(object sender, RoutedEventArgs e)
        {
            DoSearch();
        }
    }
}
