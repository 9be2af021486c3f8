using System.Windows.Controls;
using System.Runtime.CompilerServices;
using System.Windows;
using Artefact.Animation;
using YouTubeSongDownloader.Annotations;
using YouTubeSongDownloader.Model.Download.CommandExecutor;
using YouTubeSongDownloader.Model.Download.StatusAdapter;
using YouTubeSongDownloader.Model.History;
using AbCommons.Helper;
using YouTubeSongDownloader.Model.Download;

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
