/*
 * Holds the most recent error for the view. AddError overwrites the message and reason and raises
 * IsError, so only the latest error is visible and nothing is queued.
 */
#region
using System.ComponentModel;
using System.Runtime.CompilerServices;
using YouTubeSongDownloader.ViewModel.ValueObjects;
#endregion

namespace YouTubeSongDownloader.ViewModel.ViewModels
{
    public class ErrorModel : INotifyPropertyChanged
    {
        #region Fields

        private ErrorValueReason _errorReason;
        private string _errorMessage;
        private bool _isError;

        #endregion

        #region Methods (1)

        internal void AddError(ErrorValueObject errorValueObject)
        {
            // The message is the reason's enum name. It is set before IsError so that handlers
            // reacting to IsError already see both values.
            ErrorMessage = errorValueObject.Reason.ToString();
            ErrorReason = errorValueObject.Reason;

            // Nothing here clears the flag; only a caller of the public setter resets it.
            IsError = true;
        }

        #endregion

        #region Properties (3)

        public ErrorValueReason ErrorReason
        {
            get
            {
                return _errorReason;
            }
            set
            {
                _errorReason = value;
                OnPropertyChanged();
            }
        }

        public string ErrorMessage
        {
            get
            {
                return _errorMessage;
            }
            set
            {
                _errorMessage = value;
                OnPropertyChanged();
            }
        }

        public bool IsError
        {
            get
            {
                return _isError;
            }
            set
            {
                _isError = value;
                OnPropertyChanged();
            }
        }

        #endregion
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
