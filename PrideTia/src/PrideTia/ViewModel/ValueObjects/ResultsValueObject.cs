/*
 * Pairs one streaming host with the search results it returned, for binding in WPF. Results starts
 * as an empty observable collection that callers fill in place, while the setter is private.
 * Setting Hoster raises change notifications for Hoster and for HosterLabel and HosterLogo, whose
 * getters ask the host again on each read.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Media.Imaging;
using PrideTia.Model.Api;
using PrideTia.Model.DataTransferObjects;

namespace PrideTia.ViewModel.ValueObjects
{
    public class ResultsValueObject : INotifyPropertyChanged
    {
        private ObservableCollection<Result> _results;
        private IStreamingHostSearcher _hoster;

        public int Take { get; set; } = 4;

        public ResultsValueObject()
        {
            Results = new ObservableCollection<Result>();
        } 
        public ObservableCollection<Result> Results
        {
            get { return _results; }
            private set
            {
                if (Equals(value, _results))
                    return;
                _results = value;
                OnPropertyChanged();
            }
        }

        public IStreamingHostSearcher Hoster
        {
            get { return _hoster; }
            set
            {
                if (Equals(value, _hoster))
                    return;
                _hoster = value;
                OnPropertyChanged("Hoster");
                // HosterLabel and HosterLogo have no setters or fields of their own, so their
                // changes can only be announced here, whenever the host changes.
                OnPropertyChanged("HosterLabel");
                OnPropertyChanged("HosterLogo");
            }
        }

        public string HosterLabel
        {
            // Hoster starts null, so reading this before a host is assigned throws.
            get { return Hoster.GetLabel(); }
        }

        public BitmapImage HosterLogo
        {
            get { return Hoster.GetLogo(); }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Copying the handler to a local keeps an unsubscribe between the null check and the
            // call from causing a null invocation.
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
