using System.Windows.Controls;
using System.Runtime.CompilerServices;
using System.Windows;
using YouTubeSongDownloader.ViewModel.ValueObjects;
using YouTubeSongDownloader.ViewModel.ViewModels;

namespace YouTubeSongDownloader.View.Controls
{
    /// <summary>
    /// Interaktionslogik für DownloadItemControl.xaml
    /// </summary>
    public partial class DownloadItemControl
    {
        /// <summary>
        /// Only loads the XAML.
        /// </summary>
        public DownloadItemControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Removes this download from the downloads.
        /// </summary>
        private void OnRemoveClicked(object sender, RoutedEventArgs e)
        {
            MainViewModel.Instance.DownloadModel.RemoveDownloadItem(DataContext as DownloadItemValueObject);
        }
    }
}
