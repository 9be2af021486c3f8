/*
 * Displays a tutorial image with text and sizes the control to the image whenever BitmapImage
 * changes. A Grid that raises the mouse handlers fades to fully transparent on enter and back to
 * opaque on leave, each with a 0.25 duration and quadratic easing.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Artefact.Animation;

namespace YouTubeSongDownloader.View.Controls
{
    /// <summary>
    ///     Interaction logic for TutorialControl.xaml
    /// </summary>
    public partial class TutorialControl
    {
        /// <summary>
        /// Plain string property with no change callback, unlike BitmapImage.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(TutorialControl), new PropertyMetadata(null));

        public static readonly DependencyProperty BitmapImageProperty = DependencyProperty.Register(
            "BitmapImage", typeof(BitmapImage), typeof(TutorialControl), new PropertyMetadata(null, PropertyChangedCallback));

        /// <summary>
        /// Copies the new image's Width and Height onto the control; a null image, or a sender that
        /// is not a TutorialControl, leaves the current size unchanged.
        /// </summary>
        private static void PropertyChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            if (!(dependencyObject is TutorialControl tutorialControl) || tutorialControl.BitmapImage == null)
            {
                return;
            }

            tutorialControl.Width = tutorialControl.BitmapImage.Width;
            tutorialControl.Height = tutorialControl.BitmapImage.Height;
        }

        public TutorialControl()
        {
            this.InitializeComponent();
        }

        public BitmapImage BitmapImage
        {
            get
            {
                return (BitmapImage)GetValue(BitmapImageProperty);
            }
            set
            {
                SetValue(BitmapImageProperty, value);
            }
        }

        public string Text
        {
            get
            {
                return (string)GetValue(TextProperty);
            }
            set
            {
                SetValue(TextProperty, value);
            }
        }

        private void OnMouseEnter(object sender, MouseEventArgs e)
        {               
            // Only a Grid sender is animated, so the handler does nothing if it is attached to
            // another element type.
            if (!(sender is Grid grid))
            {
                return;
            }                                
            grid.AlphaTo(0.0, 0.25, AnimationTransitions.QuadEaseIn);
        }

        private void OnMouseLeave(object sender, MouseEventArgs e)
        {
            if (!(sender is Grid grid))
            {
                return;
            }
            // Eases out on the way back in, the mirror of the ease-in used when fading out.
            grid.AlphaTo(1.0, 0.25, AnimationTransitions.QuadEaseOut);
        }
    }
}
