/*
 * Code-behind for a per-song download button that toggles a pop-up. IsOpen holds the pop-up state,
 * and a static field remembers the last button whose IsOpen was set. Each set first closes that
 * other button, so opening one pop-up closes the pop-up of any other button. The pop-up also
 * closes when the button becomes invisible, when the window moves, when _timeout completes, and
 * when MainViewModel reports an AppState change while the button is loaded. Offset positions the
 * pop-up and is raised together with IsOpen, and Song follows the bound SongValueObject.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Artefact.Animation;
using YouTubeSongDownloader.ViewModel.ValueObjects;
using YouTubeSongDownloader.ViewModel.ViewModels;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using YouTubeSongDownloader.Annotations;

namespace YouTubeSongDownloader.View.Controls
{
    /// <summary>
    /// Interaktionslogik für DownloadButton.xaml
    /// </summary>
    public partial class DownloadButton : INotifyPropertyChanged
    {
        private bool _isOpen;
        private readonly Timeout _timeout;
        private double _offset;
        private SongValueObject _song;
        /// <summary>
        /// Shared by every instance. It holds the last button whose IsOpen setter ran, even after
        /// that button has closed.
        /// </summary>
        private static DownloadButton _downloadButtonPopUpOpen;

        public DownloadButton()
        {
            InitializeComponent();

            DataContextChanged += OnDataContextChanged;

            // Close runs when this timeout completes.
            _timeout = new Timeout(4000, true).OnComplete(delegate { Close(); });

            // The pop-up closes when the app state changes or when the button is hidden, so it
            // does not stay open over a different screen. The state is followed only while the
            // button is loaded, so the view model does not hold discarded buttons.
            Loaded += delegate { MainViewModel.Instance.PropertyChanged += StateModelOnPropertyChanged; };
            Unloaded += delegate { MainViewModel.Instance.PropertyChanged -= StateModelOnPropertyChanged; };
            IsVisibleChanged += OnIsVisibleChanged;
        }

        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            // Only a change to invisible while the pop-up is open acts here; becoming visible
            // again does not reopen it.
            if (!(bool)dependencyPropertyChangedEventArgs.NewValue && IsOpen)
                IsOpen = false;
        }

        private void StateModelOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // Any AppState change closes an open pop-up, whatever the new state is.
            if (propertyChangedEventArgs.PropertyName == nameof(MainViewModel.AppState) && IsOpen)
                IsOpen = false;
        }

        /// <summary>
        /// A null DataContext, or the disconnected one of a row that leaves its list, leaves Song
        /// unchanged.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            SongValueObject song = dependencyPropertyChangedEventArgs.NewValue as SongValueObject;
            if (song == null) return;
            Song = song;
        }

        public bool IsOpen
        {
            get { return _isOpen; }
            set
            {
                // This runs before the equality check, so even setting the same value closes
                // another open button and takes over the static slot. Calling Close re-enters this
                // setter for the other button, where the static field still points to that button,
                // so no further close is triggered before this button replaces it.
                if (_downloadButtonPopUpOpen != null)
                {
                    if (!_downloadButtonPopUpOpen.Equals(this))
                        _downloadButtonPopUpOpen.Close();
                }
                _downloadButtonPopUpOpen = this;

                if (value == _isOpen) 
                    return;
                _isOpen = value;
                OnPropertyChanged();
                // Offset has no backing field, so raising it makes bindings read a fresh position
                // each time the pop-up opens or closes.
                OnPropertyChanged(nameof(Offset));

                // ClosePopUp is added to LocationChanged on open and removed on close, so moving
                // the window closes the pop-up. If the button is not in a window, neither happens.
                Window window = Window.GetWindow(Button);
                if (window != null)
                {
                    if (value)
                        window.LocationChanged += ClosePopUp;
                    else
                        window.LocationChanged -= ClosePopUp;
                }
            }
        }

        private void ClosePopUp(object sender, EventArgs args)
        {
            IsOpen = false;
        }

        public double Offset
        {
            get
            {
                // The starting value is half the container width plus half the button width.
                // Example: a 200-wide container and a 40-wide button give 120.
                double offset = Container.ActualWidth / 2 + Button.ActualWidth / 2;
                // If either screen conversion throws, for example while the button is not
                // connected to a presentation source, the unclamped offset is returned.
                try
                {
                    // This is the screen x of the pop-up's right edge. The long cast drops the
                    // fraction of offset in this sum only.
                    double xPositionPopUpRight = Button.PointToScreen(new Point(0, 0)).X + (long)offset;
                    double xPositionMainWindowRight = Application.Current.MainWindow.PointToScreen(new Point(0, 0)).X + Application.Current.MainWindow.ActualWidth;
                    double difference = 0;
                    // Example: a button at screen x 900 gives a right edge of 1020. A main window
                    // starting at 100 with width 880 ends at 980, so the difference is 40 and the
                    // offset shrinks from 120 to 80.
                    if (xPositionMainWindowRight < xPositionPopUpRight)
                    {
                        difference = xPositionPopUpRight - xPositionMainWindowRight;
                    }
                    offset -= difference;
                }
                catch (Exception) { }
                return offset;
            }
        }

        public SongValueObject Song
        {
            get { return _song; }
            set
            {
                // The Equals check avoids a change notification when the same song is bound again.
                if (Equals(value, _song)) return;
                _song = value;
                OnPropertyChanged();
            }
        }

        private void ButtonClicked(object sender, RoutedEventArgs e)
        {
            // This goes through the IsOpen setter, so opening also closes any other button's
            // pop-up.
            IsOpen = !IsOpen;
        }

        private void Close()
        {
            IsOpen = false;
        }

        private void OnMouseLeave(object sender, MouseEventArgs e)
        {
        }

        private void OnMouseEnter(object sender, MouseEventArgs e)
        {
        }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;
        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
