using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using PrideTia.Model.DataTransferObjects;
using PrideTia.ViewModel.ViewModels;
using TelbeDex.Annotations;
using TelbeDex.ViewModel;

namespace TelbeDex.View
{
    /// <summary>
    /// Has a shallow Result parsed by ParseModel and plays the best format of the full Result.
    /// </summary>
    public partial class PlayerWindow : INotifyPropertyChanged
    {
        private readonly ParseModel _parseModel = new ParseModel();
        private TelbeDexViewModel _telbeDexViewModel;

        public PlayerWindow(Result result)
        {
            InitializeComponent();
            DataContext = this;
            Title = result.WebpageUrl;
            _parseModel.PropertyChanged += ParseModelOnPropertyChanged;
            _parseModel.Result = result;
        }

        /// <summary>
        /// The player's model; SmallRemoteControl plays it.
        /// </summary>
        public TelbeDexViewModel TelbeDexViewModel
        {
            get { return _telbeDexViewModel; }
            private set
            {
                if (Equals(value, _telbeDexViewModel))
                    return;
                _telbeDexViewModel = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Runs on ParseModel's worker thread. Prefers a format with video and audio, then audio only.
        /// A lookup that ends with the Result still shallow has failed.
        /// </summary>
        private void ParseModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var result = _parseModel.Result;
            if (e.PropertyName == "IsParsing" && !_parseModel.IsParsing && result.IsShallow)
            {
                Dispatcher.Invoke(() => Title = "Could not load " + result.WebpageUrl);
            }
            if (e.PropertyName != "Result" || result.IsShallow)
                return;
            var index = result.BestVideoFormatWithAudio != -1 ? result.BestVideoFormatWithAudio : result.BestAudioFormat;
            if (index == -1)
                return;
            var model = new TelbeDexViewModel { AutoPlay = true, StreamUri = new Uri(result.Formats[index].Url) };
            Dispatcher.Invoke(() =>
            {
                Title = result.Title;
                TelbeDexViewModel = model;
            });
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
