using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace AbGui.Controls.Panels
{
    /// <summary>
    /// Panel whose children slide and fade in and out on demand. Every child starts hidden until
    /// ShowContent is called for it.
    /// </summary>
    public class SlideInTabView : Grid
    {
        /// <summary>
        /// Distance in pixels a child travels while it slides in or out.
        /// </summary>
        private const double SlideDistance = 30;

        /// <summary>
        /// Counts the slides of a child, so that a hide that has been overtaken by a later show
        /// does not collapse the child when it ends.
        /// </summary>
        private static readonly DependencyProperty SlideCountProperty = DependencyProperty.RegisterAttached(
            "SlideCount", typeof(int), typeof(SlideInTabView), new PropertyMetadata(0));

        protected override void OnVisualChildrenChanged(DependencyObject visualAdded, DependencyObject visualRemoved)
        {
            base.OnVisualChildrenChanged(visualAdded, visualRemoved);
            if (visualAdded is UIElement child)
            {
                child.Visibility = Visibility.Collapsed;
                child.Opacity = 0;
            }
        }

        /// <summary>
        /// Slides the child in over duration seconds.
        /// </summary>
        public void ShowContent(UIElement content, double duration)
        {
            ShowContent(content, duration, 0);
        }

        /// <summary>
        /// Slides the child in over duration seconds, starting after delay seconds, so that a hide
        /// started just before can play during the delay. A later show or hide cancels it.
        /// </summary>
        public void ShowContent(UIElement content, double duration, double delay)
        {
            int slide = NextSlide(content);
            if (delay <= 0)
            {
                SlideIn(content, duration);
                return;
            }

            var timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(delay) };
            timer.Tick += (sender, args) =>
            {
                timer.Stop();
                if ((int)content.GetValue(SlideCountProperty) == slide)
                    SlideIn(content, duration);
            };
            timer.Start();
        }

        /// <summary>
        /// Hides the child at once.
        /// </summary>
        public void HideContent(UIElement content)
        {
            HideContent(content, 0);
        }

        /// <summary>
        /// Slides the child out over duration seconds and then collapses it.
        /// </summary>
        public void HideContent(UIElement content, double duration)
        {
            int slide = NextSlide(content);
            Animate(content, 0, SlideDistance, duration, () =>
            {
                if ((int)content.GetValue(SlideCountProperty) == slide)
                    content.Visibility = Visibility.Collapsed;
            });
        }

        private static void SlideIn(UIElement content, double duration)
        {
            content.Visibility = Visibility.Visible;
            Animate(content, 1, 0, duration, null);
        }

        private static int NextSlide(UIElement content)
        {
            int slide = (int)content.GetValue(SlideCountProperty) + 1;
            content.SetValue(SlideCountProperty, slide);
            return slide;
        }

        /// <summary>
        /// Eases the child's opacity and vertical offset to the given values.
        /// </summary>
        private static void Animate(UIElement content, double opacity, double offset, double duration, Action completed)
        {
            if (!(content.RenderTransform is TranslateTransform translate) || translate.IsFrozen)
            {
                translate = new TranslateTransform(0, opacity > 0 ? SlideDistance : 0);
                content.RenderTransform = translate;
            }

            var time = new Duration(TimeSpan.FromSeconds(Math.Max(duration, 0)));
            var ease = new QuadraticEase { EasingMode = EasingMode.EaseOut };
            var fade = new DoubleAnimation(opacity, time) { EasingFunction = ease };
            var slide = new DoubleAnimation(offset, time) { EasingFunction = ease };
            if (completed != null)
                fade.Completed += (sender, args) => completed();
            content.BeginAnimation(UIElement.OpacityProperty, fade);
            translate.BeginAnimation(TranslateTransform.YProperty, slide);
        }
    }
}
