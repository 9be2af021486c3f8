/*
 * Code-behind for the album tutorial fragment; it only loads its XAML layout.
 */
using System.Windows.Controls;

namespace YouTubeSongDownloader.View.Fragments
{
    /// <summary>
    /// Interaction logic for AlbumTutorialFragment.xaml
    /// </summary>
    public partial class AlbumTutorialFragment : UserControl
    {
        public AlbumTutorialFragment()
        {
            InitializeComponent();
        }
    }
}
