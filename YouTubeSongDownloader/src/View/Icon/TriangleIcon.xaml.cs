using System.Windows.Controls;

namespace YouTubeSongDownloader.View.Icon
{
    /// <summary>
    /// Interaction logic for TriangleIcon.xaml
    /// </summary>
    public partial class TriangleIcon : UserControl
    {
        /// <summary>
        /// Plain UserControl with no Reference and nothing beyond its XAML.
        /// </summary>
        public TriangleIcon()
        {
            InitializeComponent();
        }
    }
}
