using System.Windows.Controls;

namespace YouTubeSongDownloader.View.Views
{
    /// <summary>
    /// The settings screen; it only binds what Settings offers.
    /// </summary>
    public partial class SettingsView : UserControl
    {
        public SettingsView()
        {
            InitializeComponent();
        }
    }
}
