/*
 * Code-behind for the title bar that only loads its XAML.
 */
namespace YouTubeSongDownloader.View.Controls
{
    using System.Windows;
    using System.Windows.Controls;

    public partial class TitlebarControl : UserControl
    {
        public TitlebarControl()
        {
            InitializeComponent();
        }
    }
}
