using System.Windows.Controls;
using System.Runtime.CompilerServices;
using System.Windows;

namespace YouTubeSongDownloader.View.Controls
{
    /// <summary>
    /// Interaktionslogik für DownloadItemControl.xaml
    /// </summary>
    public partial class DownloadItemControl
    {
        /// <summary>
        /// Only loads the XAML; the control has no code-behind logic.
        /// </summary>
        public DownloadItemControl()
        {
            InitializeComponent();
        }
    }
}
