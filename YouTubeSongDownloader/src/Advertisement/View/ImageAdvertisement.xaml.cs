/*
 * Image advertisement view with no logic of its own; the banner sets its DataContext to an
 * ImageAdvertisment entry.
 */
using System.Windows.Controls;

namespace YouTubeSongDownloader.Advertisement.View
{
    /// <summary>
    /// Interaction logic for ImageAdvertisement.xaml
    /// </summary>
    public partial class ImageAdvertisement : UserControl
    {
        public ImageAdvertisement()
        {
            InitializeComponent();
        }
    }
}
