/*
 * Code-behind for the tip screen that only loads its XAML, with no logic of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace YouTubeSongDownloader.View.Controls
{
    /// <summary>
    /// Interaction logic for TipScreenControl.xaml
    /// </summary>
    public partial class TipScreenControl : UserControl
    {
        public TipScreenControl()
        {
            InitializeComponent();
        }
    }
}
