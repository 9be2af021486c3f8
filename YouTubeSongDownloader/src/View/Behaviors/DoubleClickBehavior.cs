/*
 * Selects all the text of a TextControl when it is double-clicked. It subscribes to
 * MouseDoubleClick on attach and unsubscribes on detach, so a detached control keeps no handler
 * from this behavior.
 */
using System.Windows.Controls;
using System.Windows.Interactivity;

using AbGui.Controls.TextBoxes;

namespace YouTubeSongDownloader.View.Behaviors
{
    internal class DoubleClickBehavior : Behavior<TextControl>
    {
        protected override void OnAttached()
        {
            AssociatedObject.MouseDoubleClick += AssociatedObjectMouseDoubleClick;

            base.OnAttached();
        }

        protected override void OnDetaching()
        {
            AssociatedObject.MouseDoubleClick -= AssociatedObjectMouseDoubleClick;

            base.OnDetaching();
        }

        private void AssociatedObjectMouseDoubleClick(object sender, System.Windows.RoutedEventArgs routedEventArgs)
        {                        
            AssociatedObject.SelectAll();
        }
    }
}
