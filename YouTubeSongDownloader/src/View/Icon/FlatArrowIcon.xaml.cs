/*
 * Icon control that builds a MagicStyleReference to itself before InitializeComponent, except at
 * design time, when Reference stays null.
 */
using System.Windows.Controls;
using AbCommons.Helper;
using AbGui.Util;

namespace YouTubeSongDownloader.View.Icon
{
    public partial class FlatArrowIcon
    {
        public MagicStyleReference Reference { get; }

        public FlatArrowIcon()
        {
            if (!DebugHelper.IsDesignTime())
            {
                Reference = new MagicStyleReference(this);
            }

            InitializeComponent();
        }
    }
}
