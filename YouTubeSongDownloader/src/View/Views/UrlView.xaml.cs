/*
 * Keeps the results list bound to the newest URL search: whenever the main view model's URL
 * searches change, the last one becomes its data context.
 */
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Controls;
using YouTubeSongDownloader.ViewModel.ViewModels;

namespace YouTubeSongDownloader.View.Views
{
    /// <summary>
    /// The URL screen: the results of the latest URL search.
    /// </summary>
    public partial class UrlView : UserControl
    {
        public UrlView()
        {
            InitializeComponent();
            MainViewModel.Instance.UrlSearchModels.CollectionChanged += UrlSearchModelsOnCollectionChanged;
        }

        private void UrlSearchModelsOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // An empty collection gives null, which clears the binding.
            Results.DataContext = MainViewModel.Instance.UrlSearchModels.LastOrDefault();
        }
    }
}
