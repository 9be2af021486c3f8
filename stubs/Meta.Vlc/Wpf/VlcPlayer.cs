// Stand-in for the Meta.Vlc.Wpf package (a WPF element around a libvlc player), which NuGet does
// not serve. Written from its callers in AbMediaPlayer2 only; playback is handed to WPF's
// MediaElement, so no libvlc is needed.
using System;
using System.Windows;
using MediaElement = System.Windows.Controls.MediaElement;
using Decorator = System.Windows.Controls.Decorator;
using System.Windows.Threading;
using Meta.Vlc.Interop.Media;

namespace Meta.Vlc.Wpf
{
    /// <summary>
    /// The video surface and the controls of one player. Volume (0..100) and IsMute are
    /// bindable; their change events are raised inside the setter. Position (0..1 of the
    /// duration) and Time are reported every 250 ms while playing.
    /// </summary>
    public class VlcPlayer : Decorator
    {
        public static readonly DependencyProperty VolumeProperty = DependencyProperty.Register("Volume", typeof(int),
            typeof(VlcPlayer), new FrameworkPropertyMetadata(100, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                OnVolumePropertyChanged, (d, value) => Math.Max(0, Math.Min(100, (int)value))));

        public static readonly DependencyProperty IsMuteProperty = DependencyProperty.Register("IsMute", typeof(bool),
            typeof(VlcPlayer), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                OnIsMutePropertyChanged));

        private readonly DispatcherTimer _progressTimer;
        private float _lastPosition = -1;

        public VlcPlayer()
        {
            _progressTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(250) };
            _progressTimer.Tick += (sender, e) =>
            {
                Raise(PositionChanged);
                Raise(TimeChanged);
            };
            Unloaded += (sender, e) => _progressTimer.Stop();
        }

        public event EventHandler<ObjectEventArgs<MediaState>> StateChanged;

        public event EventHandler IsMuteChanged;

        public event EventHandler PositionChanged;

        public event EventHandler VolumeChanged;

        public event EventHandler TimeChanged;

        /// <summary>
        /// The player itself; set by <see cref="Initialize"/>.
        /// </summary>
        public VlcMediaPlayer VlcMediaPlayer { get; private set; }

        public int Volume
        {
            get { return (int)GetValue(VolumeProperty); }
            set { SetValue(VolumeProperty, value); }
        }

        public bool IsMute
        {
            get { return (bool)GetValue(IsMuteProperty); }
            set { SetValue(IsMuteProperty, value); }
        }

        /// <summary>
        /// The played part of the media, 0..1; 0 while no duration is known. Setting the value
        /// last read or set again does not seek, so writing a reported position back keeps playing.
        /// </summary>
        public float Position
        {
            get
            {
                TimeSpan duration = Duration;
                _lastPosition = duration > TimeSpan.Zero
                    ? (float)(VlcMediaPlayer.Element.Position.TotalSeconds / duration.TotalSeconds)
                    : 0;
                return _lastPosition;
            }
            set
            {
                TimeSpan duration = Duration;
                if (value == _lastPosition || duration <= TimeSpan.Zero)
                {
                    return;
                }

                VlcMediaPlayer.Element.Position = TimeSpan.FromSeconds(value * duration.TotalSeconds);
                _lastPosition = value;
            }
        }

        public TimeSpan Time
        {
            get { return VlcMediaPlayer == null ? TimeSpan.Zero : VlcMediaPlayer.Element.Position; }
        }

        private TimeSpan Duration
        {
            get
            {
                return VlcMediaPlayer != null && VlcMediaPlayer.Element.NaturalDuration.HasTimeSpan
                    ? VlcMediaPlayer.Element.NaturalDuration.TimeSpan
                    : TimeSpan.Zero;
            }
        }

        /// <summary>
        /// Sets up the player. libvlc would be loaded from <paramref name="libVlcPath"/> with
        /// <paramref name="options"/>; the MediaElement needs neither.
        /// </summary>
        public void Initialize(string libVlcPath, params string[] options)
        {
            if (VlcMediaPlayer == null)
            {
                RebuildPlayer();
            }
        }

        /// <summary>
        /// Replaces the player with a new one (a new MediaElement), keeping volume and mute.
        /// Handlers attached to the old <see cref="VlcMediaPlayer"/> stay with the old one.
        /// </summary>
        public void RebuildPlayer()
        {
            if (VlcMediaPlayer != null)
            {
                VlcMediaPlayer.StateChanged -= OnStateChanged;
                VlcMediaPlayer.Element.Close();
            }

            var element = new MediaElement { Volume = Volume / 100.0, IsMuted = IsMute };
            Child = element;
            VlcMediaPlayer = new VlcMediaPlayer(element);
            VlcMediaPlayer.StateChanged += OnStateChanged;
        }

        /// <summary>
        /// Loads the file; VlcMediaPlayer.MediaChanged follows, and Play starts it.
        /// </summary>
        public void LoadMedia(string path)
        {
            VlcMediaPlayer.Load(path);
        }

        public void Stop()
        {
            VlcMediaPlayer.Stop();
        }

        /// <summary>
        /// Plays the current media again from its start.
        /// </summary>
        public void Replay()
        {
            VlcMediaPlayer.Replay();
        }

        private void OnStateChanged(object sender, ObjectEventArgs<MediaState> e)
        {
            if (e.Value == MediaState.Playing)
            {
                _progressTimer.Start();
            }
            else
            {
                _progressTimer.Stop();
            }

            EventHandler<ObjectEventArgs<MediaState>> handler = StateChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void Raise(EventHandler handler)
        {
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private static void OnVolumePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var player = (VlcPlayer)d;
            if (player.VlcMediaPlayer != null)
            {
                player.VlcMediaPlayer.Element.Volume = (int)e.NewValue / 100.0;
            }

            player.Raise(player.VolumeChanged);
        }

        private static void OnIsMutePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var player = (VlcPlayer)d;
            if (player.VlcMediaPlayer != null)
            {
                player.VlcMediaPlayer.Element.IsMuted = (bool)e.NewValue;
            }

            player.Raise(player.IsMuteChanged);
        }
    }
}
