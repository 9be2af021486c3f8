using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using TelbeDex.Annotations;

namespace TelbeDex.ViewModel
{
    /// <summary>
    /// The state of one stream in the player: what it plays, where it is and whether it is
    /// stopped. SmallRemoteControl plays it. Holds no WPF objects, so any thread may create it.
    /// </summary>
    public class TelbeDexViewModel : INotifyPropertyChanged
    {
        private bool _autoPlay;
        private double _startingPosition;
        private Uri _streamUri;
        private LayoutViewModel _layoutViewModel = new LayoutViewModel();
        private double _progress;
        private double _duration;
        private bool _isStoped = true;

        /// <summary>
        /// Whether the stream starts as soon as the player gets it.
        /// </summary>
        public bool AutoPlay
        {
            get { return _autoPlay; }
            set
            {
                if (value == _autoPlay)
                    return;
                _autoPlay = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Where playback starts, in seconds, like Progress.
        /// </summary>
        public double StartingPosition
        {
            get { return _startingPosition; }
            set
            {
                if (value == _startingPosition)
                    return;
                _startingPosition = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The media (http(s) or HLS) to play.
        /// </summary>
        public Uri StreamUri
        {
            get { return _streamUri; }
            set
            {
                if (Equals(value, _streamUri))
                    return;
                _streamUri = value;
                OnPropertyChanged();
            }
        }

        public LayoutViewModel LayoutViewModel
        {
            get { return _layoutViewModel; }
            set
            {
                if (Equals(value, _layoutViewModel))
                    return;
                _layoutViewModel = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The playback position in seconds.
        /// </summary>
        public double Progress
        {
            get { return _progress; }
            set
            {
                if (value == _progress)
                    return;
                _progress = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The stream's length in seconds; 0 while unknown.
        /// </summary>
        public double Duration
        {
            get { return _duration; }
            set
            {
                if (value == _duration)
                    return;
                _duration = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// True until playback starts, and again when it is paused, ends or fails.
        /// </summary>
        public bool IsStoped
        {
            get { return _isStoped; }
            set
            {
                if (value == _isStoped)
                    return;
                _isStoped = value;
                OnPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
