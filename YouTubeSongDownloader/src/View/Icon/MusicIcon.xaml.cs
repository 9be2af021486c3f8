/*
 * Icon control that builds a MagicStyleReference to itself before InitializeComponent, at design
 * time as well as at run time, so Reference is never null.
 */
using System.Windows.Controls;
using AbGui.Util;

namespace YouTubeSongDownloader.View.Icon
{
    /// <summary>
    /// Interaction logic for MusicIcon.xaml
    /// </summary>
    public partial class MusicIcon
    {
        public MagicStyleReference Reference { get; }

        public MusicIcon()
        {
            Reference = new MagicStyleReference(this);
            InitializeComponent();
        }
    }
}
