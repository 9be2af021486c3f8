// Stand-in for the Meta.Vlc package (a libvlc media player), which NuGet does not serve.
// Written from its callers in AbMediaPlayer2 only; playback is handed to WPF's MediaElement,
// so no libvlc is needed.
using System;
using Meta.Vlc.Interop.Media;
using MediaElement = System.Windows.Controls.MediaElement;
using WpfMediaState = System.Windows.Controls.MediaState;

namespace Meta.Vlc
{
    /// <summary>
    /// Plays one media at a time through a MediaElement. State and media changes are raised
    /// later on the UI dispatcher (never inside the call that caused them), as libvlc's
    /// callbacks are.
    /// </summary>
    public class VlcMediaPlayer
    {
        private readonly MediaElement _element;

        internal VlcMediaPlayer(MediaElement element)
        {
            _element = element;
            _element.LoadedBehavior = WpfMediaState.Manual;
            _element.UnloadedBehavior = WpfMediaState.Close;
            _element.MediaOpened += (sender, e) =>
            {
                if (Media != null && _element.NaturalDuration.HasTimeSpan)
                {
                    Media.Duration = _element.NaturalDuration.TimeSpan;
                }
            };
            _element.MediaEnded += (sender, e) => SetState(MediaState.Ended);
            _element.MediaFailed += (sender, e) => SetState(MediaState.Error);
        }

        public event EventHandler<MediaPlayerMediaChangedEventArgs> MediaChanged;

        internal event EventHandler<ObjectEventArgs<MediaState>> StateChanged;

        public MediaState State { get; private set; }

        public VlcMedia Media { get; private set; }

        internal MediaElement Element
        {
            get { return _element; }
        }

        public void Play()
        {
            if (Media == null)
            {
                return;
            }

            _element.Play();
            SetState(MediaState.Playing);
        }

        /// <summary>
        /// Pauses while playing, resumes while paused; else does nothing.
        /// </summary>
        public void PauseOrResume()
        {
            if (State == MediaState.Playing)
            {
                _element.Pause();
                SetState(MediaState.Paused);
            }
            else if (State == MediaState.Paused)
            {
                Play();
            }
        }

        public void Stop()
        {
            if (Media == null)
            {
                return;
            }

            _element.Stop();
            SetState(MediaState.Stopped);
        }

        internal void Load(string path)
        {
            Media = new VlcMedia(path);
            _element.Source = new Uri(System.IO.Path.GetFullPath(path));
            SetState(MediaState.Opening);
            VlcMedia media = Media;
            _element.Dispatcher.BeginInvoke(new Action(() =>
            {
                EventHandler<MediaPlayerMediaChangedEventArgs> handler = MediaChanged;
                if (handler != null)
                {
                    handler(this, new MediaPlayerMediaChangedEventArgs(media));
                }
            }));
        }

        internal void Replay()
        {
            if (Media == null)
            {
                return;
            }

            _element.Position = TimeSpan.Zero;
            Play();
        }

        private void SetState(MediaState state)
        {
            if (State == state)
            {
                return;
            }

            State = state;
            _element.Dispatcher.BeginInvoke(new Action(() =>
            {
                EventHandler<ObjectEventArgs<MediaState>> handler = StateChanged;
                if (handler != null)
                {
                    handler(this, new ObjectEventArgs<MediaState>(state));
                }
            }));
        }
    }
}
