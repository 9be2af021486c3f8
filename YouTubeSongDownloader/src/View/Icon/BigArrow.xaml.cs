using System.Windows.Controls;

namespace YouTubeSongDownloader.View.Icon
{
    /// <summary>
    /// Interaction logic for BigArrow.xaml
    /// </summary>
    public partial class BigArrow : UserControl
    {
        /// <summary>
        /// Plain UserControl with no Reference and nothing beyond its XAML.
        /// </summary>
        public BigArrow()
        {
            InitializeComponent();
        }
    }
}
