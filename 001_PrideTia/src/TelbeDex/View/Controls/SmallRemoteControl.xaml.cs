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
            Media.Play();
            _model.IsStoped = false;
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
        /// Learns the length and jumps to the starting position.
        /// </summary>
        private void OnMediaOpened(object sender, RoutedEventArgs e)
        {
            if (_model == null)
                return;
            if (Media.NaturalDuration.HasTimeSpan)
                _model.Duration = Media.NaturalDuration.TimeSpan.TotalSeconds;
            if (_model.StartingPosition > 0)
                Media.Position = TimeSpan.FromSeconds(_model.StartingPosition);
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
