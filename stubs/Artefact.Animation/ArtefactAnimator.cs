// Stand-in for the Artefact.Animation tween library (not served by NuGet), written from this
// project's callers only: eases a dependency property over time with WPF's own animations and
// runs one-shot timers on the dispatcher.
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace Artefact.Animation
{
    /// <summary>
    /// Maps the elapsed share of the time (0 to 1) to the share of the way done.
    /// </summary>
    public delegate double PercentHandler(double percent);

    public delegate void EaseObjectHandler(EaseObject easeObject, double percent);

    /// <summary>
    /// One running ease; Complete is raised when it has reached its end value.
    /// </summary>
    public class EaseObject
    {
        public event EaseObjectHandler Complete;

        internal void RaiseComplete()
        {
            Complete?.Invoke(this, 1.0);
        }
    }

    /// <summary>
    /// The easing curves.
    /// </summary>
    public static class AnimationTransitions
    {
        public static readonly PercentHandler QuadEaseIn = percent => percent * percent;

        public static readonly PercentHandler QuadEaseOut = percent => -percent * (percent - 2);
    }

    /// <summary>
    /// Starts eases of double dependency properties.
    /// </summary>
    public static class ArtefactAnimator
    {
        /// <summary>
        /// Eases the property (a DependencyProperty) of obj (an element or other animatable) from
        /// its current value to endValues (a number) in time seconds. A time of 0 or less sets the
        /// value at once.
        /// </summary>
        public static EaseObject AddEase(object obj, object props, object endValues, double time, PercentHandler ease)
        {
            var target = (IAnimatable)obj;
            var property = (DependencyProperty)props;
            double endValue = Convert.ToDouble(endValues);
            var easeObject = new EaseObject();

            if (time <= 0)
            {
                target.BeginAnimation(property, null);
                ((DependencyObject)obj).SetValue(property, endValue);
                Dispatcher.CurrentDispatcher.BeginInvoke(new Action(easeObject.RaiseComplete));
                return easeObject;
            }

            var animation = new DoubleAnimation(endValue, TimeSpan.FromSeconds(time))
            {
                EasingFunction = new PercentEasingFunction(ease)
            };
            animation.Completed += (sender, args) => easeObject.RaiseComplete();
            target.BeginAnimation(property, animation);
            return easeObject;
        }

        /// <summary>
        /// Lets a PercentHandler serve as WPF easing function.
        /// </summary>
        private class PercentEasingFunction : IEasingFunction
        {
            private readonly PercentHandler _ease;

            public PercentEasingFunction(PercentHandler ease)
            {
                _ease = ease;
            }

            public double Ease(double normalizedTime) => _ease == null ? normalizedTime : _ease(normalizedTime);
        }
    }

    /// <summary>
    /// Short forms of the eases used on elements.
    /// </summary>
    public static class ArtefactAnimatorExtensions
    {
        /// <summary>
        /// Eases the element's opacity to alpha.
        /// </summary>
        public static EaseObject AlphaTo(this UIElement element, double alpha, double time, PercentHandler ease)
        {
            return ArtefactAnimator.AddEase(element, UIElement.OpacityProperty, alpha, time, ease);
        }

        /// <summary>
        /// Eases the angle of the element's rotation (in its normalized transform group) to rotation
        /// degrees.
        /// </summary>
        public static EaseObject RotateTo(this UIElement element, double rotation, double time, PercentHandler ease)
        {
            RotateTransform rotate = ((FrameworkElement)element).NormalizeTransformGroup().Children.OfType<RotateTransform>().First();
            return ArtefactAnimator.AddEase(rotate, RotateTransform.AngleProperty, rotation, time, ease);
        }

        /// <summary>
        /// Makes the element's render transform a group of scale, skew, rotate and translate
        /// transforms (keeping their values where a group was there) and returns it.
        /// </summary>
        public static TransformGroup NormalizeTransformGroup(this FrameworkElement element)
        {
            if (element.RenderTransform is TransformGroup group && !group.IsFrozen
                && group.Children.Count == 4
                && group.Children[0] is ScaleTransform && group.Children[1] is SkewTransform
                && group.Children[2] is RotateTransform && group.Children[3] is TranslateTransform)
            {
                return group;
            }

            var old = element.RenderTransform as TransformGroup;
            group = new TransformGroup();
            group.Children.Add(old?.Children.OfType<ScaleTransform>().FirstOrDefault()?.Clone() ?? new ScaleTransform());
            group.Children.Add(old?.Children.OfType<SkewTransform>().FirstOrDefault()?.Clone() ?? new SkewTransform());
            group.Children.Add(old?.Children.OfType<RotateTransform>().FirstOrDefault()?.Clone() ?? new RotateTransform());
            group.Children.Add(old?.Children.OfType<TranslateTransform>().FirstOrDefault()?.Clone() ?? new TranslateTransform());
            element.RenderTransform = group;
            return group;
        }
    }

    public delegate void TimeoutHandler(Timeout timeout);

    /// <summary>
    /// A one-shot timer on the dispatcher of the thread that creates it.
    /// </summary>
    public class Timeout
    {
        private readonly DispatcherTimer _timer;

        internal event TimeoutHandler Complete;

        public Timeout(double milliseconds, bool autoStart)
        {
            _timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(milliseconds) };
            _timer.Tick += TimerOnTick;
            if (autoStart)
                Start();
        }

        /// <summary>
        /// Starts the time again from zero.
        /// </summary>
        public Timeout Start()
        {
            _timer.Stop();
            _timer.Start();
            return this;
        }

        private void TimerOnTick(object sender, EventArgs e)
        {
            _timer.Stop();
            Complete?.Invoke(this);
        }
    }

    public static class TimeoutExtensions
    {
        /// <summary>
        /// Calls handler when the timeout has run out.
        /// </summary>
        public static Timeout OnComplete(this Timeout timeout, TimeoutHandler handler)
        {
            timeout.Complete += handler;
            return timeout;
        }
    }
}
