/*
 * Drives the video player for one search result. A shallow Result is completed on a background
 * task through YouTubeDlWrapper, while a full Result picks a default format. Choosing a Format
 * creates a new TelbeDexViewModel that streams that format's URL from the previous player's
 * position. Property changes of the current player are re-raised from this object under the same
 * names.
 */
#region
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using PrideTia.Model;
using PrideTia.Model.DataTransferObjects;
using TelbeDex.ViewModel;
using YouTubeSongDownloader.ViewModel.ValueObjects;
#endregion

namespace YouTubeSongDownloader.ViewModel.ViewModels
{
    public class VideoPlayerViewModel : INotifyPropertyChanged
    {
        #region Fields

        private string _parseError;
        private bool _isParsing;
        private Result _result;
        private TelbeDexViewModel _telbeDexViewModel;
        private Format _format;

        #endregion

        #region Constructors (1)

        public VideoPlayerViewModel(Result result)
        {
            Result = result;
        }

        #endregion

        #region Methods (2)

        /// <summary>
        /// Runs on a thread-pool task started from the Result setter, with IsParsing set for the
        /// duration of the work for the view. A failure is reported as an UpdateYoutubeDl error,
        /// and the shallow Result stays.
        /// </summary>
        private void Parse()
        {
            IsParsing = true;
            var wrapper = new YouTubeDlWrapper();
            try
            {
                var result = wrapper.GetResultsForUrl(Result.WebpageUrl, null);
                // A result that is still shallow is not assigned, because the Result setter would
                // start another Parse for it.
                if (result.IsShallow)
                {
                    IsParsing = false;
                    return ;
                }
                // The setter now takes the full branch and picks the default format on this
                // background thread.
                Result = result;
            }
            catch (Exception)
            {
                wrapper.GetErrorString();
                MainViewModel.Instance.ErrorModel.AddError(new ValueObjects.ErrorValueObject(ErrorValuePriority.Medium , ErrorValueReason.UpdateYoutubeDl ));
            }
            IsParsing = false;
        }

        private void SetDefaultFormat()
        {
            // Prefers the best video format with audio, then the best audio format, with -1
            // meaning none. Otherwise it takes the first format, or null when the list is empty.
            if (Result.BestVideoFormatWithAudio != -1)
                Format = Result.Formats[Result.BestVideoFormatWithAudio];
            else if (Result.BestAudioFormat != -1)
                Format = Result.Formats[Result.BestAudioFormat];
            else
                Format = Result.Formats.FirstOrDefault();
        }

        #endregion

        #region Properties (5)

        public string ParseError
        {
            get
            {
                return _parseError;
            }
            set
            {
                if (value == _parseError) return;
                _parseError = value;
                OnPropertyChanged();
            }
        }

        public bool IsParsing
        {
            get
            {
                return _isParsing;
            }
            set
            {
                if (value == _isParsing) return;
                _isParsing = value;
                OnPropertyChanged();
            }
        }

        public Result Result
        {
            get
            {
                return _result;
            }
            private set
            {
                if (Equals(value, _result)) return;
                _result = value;

                // A shallow result is announced at once and replaced later by Parse. A full one
                // gets its format and player before the change is raised.
                if (_result.IsShallow)
                    System.Threading.Tasks.Task.Factory.StartNew(() => Parse());
                else
                    SetDefaultFormat();

                OnPropertyChanged();
            }
        }

        public Format Format
        {
            get
            {
                return _format;
            }
            set
            {
                if (Equals(value, _format)) return;
                _format = value;

                // Passing the old player's progress lets a format switch continue at the same
                // position; the first player starts at 0.
                var progress = TelbeDexViewModel == null ? 0 : (float) TelbeDexViewModel.Progress;

                TelbeDexViewModel = new TelbeDexViewModel
                {
                    AutoPlay = true,
                    StartingPosition = progress,
                    StreamUri = new Uri(_format.Url),                                        
                    LayoutViewModel = new LayoutViewModel
                    {
                        ButtonPadding = new Thickness(6),
                        ButtonSize = 30
                    }
                };
                OnPropertyChanged();
            }
        }

        public TelbeDexViewModel TelbeDexViewModel
        {
            get
            {
                return _telbeDexViewModel;
            }
            private set
            {
                if (Equals(value, _telbeDexViewModel)) return;
                // Unhooking the replaced player stops its events from reaching this object's
                // listeners.
                if (_telbeDexViewModel != null)
                {
                    _telbeDexViewModel.PropertyChanged -= TelbeDexViewModelOnPropertyChanged;
                }


                _telbeDexViewModel = value;
                _telbeDexViewModel.PropertyChanged += TelbeDexViewModelOnPropertyChanged;
                OnPropertyChanged();
            }
        }

        private void TelbeDexViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Forwarded with the player's own property name, so bindings to that name on this
            // object refresh.
            OnPropertyChanged(e.PropertyName);
        }

        #endregion
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
