using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using TelbeDex.ViewModel;

namespace TelbeDex.View.Controls
{
    /// <summary>
    /// The compact player: the video with a play/pause button and a seek bar. It plays the
    /// TelbeDexViewModel of its DataContext; a new view model starts a new stream.
    /// </summary>
    public partial class SmallRemoteControl
    {
        private readonly DispatcherTimer _progressTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(500) };
        private TelbeDexViewModel _model;

        public SmallRemoteControl()
        {
            InitializeComponent();
            _progressTimer.Tick += OnProgressTimerTick;
            IsVisibleChanged += OnIsVisibleChanged;
        }

        /// <summary>
        /// Only a visible player sounds (YouTubeSongDownloader shows one view model in a full and a
        /// mini player): a hidden one pauses and leaves the model playing; shown again, it goes on
        /// from the model's progress.
        /// </summary>
        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (_model == null || _model.IsStoped)
                return;
            if (IsVisible)
            {
                Media.Position = TimeSpan.FromSeconds(_model.Progress);
                Play();
            }
            else
            {
                Media.Pause();
                _progressTimer.Stop();
            }
        }

        private void OnModelChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (_model != null)
            {
                Pause();
            }
            Media.Stop();
            _model = e.NewValue as TelbeDexViewModel;
            Media.Source = _model == null ? null : _model.StreamUri;
            if (_model != null && _model.AutoPlay)
            {
                Play();
            }
        }

        private void Play()
        {
            _model.IsStoped = false;
            if (!IsVisible)
                return;
            Media.Play();
            _progressTimer.Start();
        }

        private void Pause()
        {
            Media.Pause();
            _model.IsStoped = true;
            _progressTimer.Stop();
        }

        private void OnPlayPauseClick(object sender, RoutedEventArgs e)
        {
            if (_model == null)
                return;
            if (_model.IsStoped)
                Play();
            else
                Pause();
        }

        /// <summary>
        /// Learns the length and jumps to the starting position, or to the model's progress when
        /// another player of the model has gone further.
        /// </summary>
        private void OnMediaOpened(object sender, RoutedEventArgs e)
        {
            if (_model == null)
                return;
            if (Media.NaturalDuration.HasTimeSpan)
                _model.Duration = Media.NaturalDuration.TimeSpan.TotalSeconds;
            var start = Math.Max(_model.StartingPosition, _model.Progress);
            if (start > 0)
                Media.Position = TimeSpan.FromSeconds(start);
        }

        private void OnMediaEnded(object sender, RoutedEventArgs e)
        {
            if (_model == null)
                return;
            Pause();
            Media.Position = TimeSpan.Zero;
            _model.Progress = 0;
        }

        private void OnMediaFailed(object sender, ExceptionRoutedEventArgs e)
        {
            if (_model != null)
                Pause();
        }

        private void OnProgressTimerTick(object sender, EventArgs e)
        {
            // While the user drags the seek bar, its value is left alone.
            if (_model != null && !SeekSlider.IsMouseCaptureWithin)
                _model.Progress = Media.Position.TotalSeconds;
        }

        private void OnSeek(object sender, MouseButtonEventArgs e)
        {
            if (_model == null)
                return;
            Media.Position = TimeSpan.FromSeconds(SeekSlider.Value);
            _model.Progress = SeekSlider.Value;
        }
    }
}
