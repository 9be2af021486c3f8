/*
 * Loads a thumbnail image on demand: when a ThumbnailValueObject with no Image becomes the
 * DataContext, DownloadModel.LoadImage is awaited for it.
 */
#region

using System.Windows;
using System.Windows.Controls;
using YouTubeSongDownloader.ViewModel.ValueObjects;
using YouTubeSongDownloader.ViewModel.ViewModels;

#endregion

namespace YouTubeSongDownloader.View.Controls
{
    public partial class ThumbnailControl : UserControl
    {
        public ThumbnailControl()
        {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
        }

        private async void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            // A null DataContext stops here; any other type makes the cast throw.
            var thumbnailValueObject = (ThumbnailValueObject) dependencyPropertyChangedEventArgs.NewValue;
            if (thumbnailValueObject == null)
            {
                return;
            }
            // An object that already has an Image is not loaded again.
            if (thumbnailValueObject.Image != null)
            {
                return;
            }
            await DownloadModel.LoadImage(thumbnailValueObject);
        }
    }
}
