/*
 * Code-behind for the compact song control; it only loads its XAML layout.
 */
using System.Windows.Controls;

namespace YouTubeSongDownloader.View.Controls
{
    /// <summary>
    /// Interaction logic for CompactSongControl.xaml
    /// </summary>
    public partial class CompactSongControl : UserControl
    {
        public CompactSongControl()
        {
            InitializeComponent();
        }
    }
}
