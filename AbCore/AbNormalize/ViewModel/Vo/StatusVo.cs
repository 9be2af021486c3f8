using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace AbNormalize.ViewModel.Vo
{
    /// <summary>
    /// Progress and outcome of one normalization; changes are raised from the worker thread.
    /// </summary>
    public class StatusVo : INotifyPropertyChanged
    {
        private double _progress;
        private string _status;
        private bool _hasError;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Percent done, 0 to 100.
        /// </summary>
        public double Progress
        {
            get { return _progress; }
            set
            {
                if (_progress == value) return;
                _progress = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// What went wrong, when <see cref="HasError"/> is set.
        /// </summary>
        public string Status
        {
            get { return _status; }
            set
            {
                if (_status == value) return;
                _status = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// True when the file could not be normalized and was left as it was.
        /// </summary>
        public bool HasError
        {
            get { return _hasError; }
            set
            {
                if (_hasError == value) return;
                _hasError = value;
                OnPropertyChanged();
            }
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
