/*
 * Process-wide singleton that owns the collection of supported streaming host searchers, filled in
 * the private constructor with YouTube first and Vevo second. The search and parse models read
 * Instance.SupportedHosts, so this order decides which host claims a direct URL first and the
 * order in which search results are listed.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using AbCommons.Collections;
using PrideTia.Model.Api;

namespace PrideTia.ViewModel.ViewModels
{
    public class StreamParserModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Created during type initialisation; because the constructor is private, this class alone
        /// can create instances.
        /// </summary>
        public static StreamParserModel Instance = new StreamParserModel();
        private ThreadSafeObservableCollection<IStreamingHostSearcher> _supportedHosts;

        private StreamParserModel()
        {
            _supportedHosts = new ThreadSafeObservableCollection<IStreamingHostSearcher>();
            // The property getter returns the field, so adding through either one reaches the same
            // collection.
            SupportedHosts.Add(new YouTubeSearcher());
            _supportedHosts.Add(new VevoSearcher());
        }

        public ThreadSafeObservableCollection<IStreamingHostSearcher> SupportedHosts
        {
            get { return _supportedHosts; }
            set
            {
                if (Equals(value, _supportedHosts))
                    return;
                _supportedHosts = value;
                OnPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }

}
