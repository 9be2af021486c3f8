/*
 * Icon control that builds a MagicStyleReference to itself before InitializeComponent, except at
 * design time.
 */
using System.Windows.Controls;
using AbCommons.Helper;
using AbGui.Util;

namespace YouTubeSongDownloader.View.Icon
{
    /// <summary>
    /// Interaction logic for ShoppingCartIcon.xaml
    /// </summary>
    public partial class ShoppingCartIcon
    {
        public MagicStyleReference Reference { get; }

        public ShoppingCartIcon()
        {
            // In the designer this branch is skipped, so Reference is null there.
            if (!DebugHelper.IsDesignTime())
            {
                Reference = new MagicStyleReference(this);
            }

            InitializeComponent();
        }
    }
}
