/*
 * Code-behind that slides a container in while the mouse is over a grid bound to a
 * VideoPlayerViewModel and slides it out when the mouse leaves. Entering shows the container only
 * for a result that is not shallow, and leaving always hides it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AbCommons.Helper;
using YouTubeSongDownloader.ViewModel.ViewModels;

namespace YouTubeSongDownloader.View.Views
{
    /// <summary>
    /// Interaction logic for VideoPlayerView.xaml
    /// </summary>
    public partial class VideoPlayerView
    {
        public VideoPlayerView()
        {
            InitializeComponent();
        }

        private void OnMouseEnter(object sender, MouseEventArgs e)
        {
            // The sender must be a Grid whose DataContext is a VideoPlayerViewModel; any other
            // sender or context makes the cast throw.
            var vm = (VideoPlayerViewModel)((Grid)sender).DataContext;
            
            // For a shallow result this passes false, so entering hides the container instead of
            // showing it.
            Toggle(!vm.Result.IsShallow);
        }

        private void OnMouseLeave(object sender, MouseEventArgs e)
        {
            Toggle(false);
        }

        private void Toggle(bool show)
        {
            // Both animations are routed through the GUI thread.
            ViewHelper.ExecuteOnGuiThread(() =>
            {
                if (show)
                {
                    SlideInTabView.ShowContent(SlideInContainer, 0.3);
                }
                else
                {
                    SlideInTabView.HideContent(SlideInContainer, 0.3);
                }
            });
        }
    }
}
