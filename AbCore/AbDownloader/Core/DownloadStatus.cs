using System.ComponentModel;
using System.Runtime.CompilerServices;
using AbDownloader.Annotations;

namespace AbDownloader.Core
{
    /// <summary>
    /// The state and progress of a download item; changes are raised from the download thread.
    /// </summary>
    public class DownloadStatus : INotifyPropertyChanged
    {
        private DownloadState _state = DownloadState.Queued;
        private double _progress;

        public event PropertyChangedEventHandler PropertyChanged;

        public DownloadState State
        {
            get { return _state; }
            internal set
            {
                if (_state == value) return;
                _state = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Percent done, 0 to 100.
        /// </summary>
        public double Progress
        {
            get { return _progress; }
            internal set
            {
                if (_progress == value) return;
                _progress = value;
                OnPropertyChanged();
            }
        }

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
