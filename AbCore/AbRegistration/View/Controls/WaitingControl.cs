using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using AbGui.Resources.Icons.Vector;

namespace AbRegistration.View.Controls
{
    /// <summary>
    /// "Please wait" spinner: a loading icon that turns while the control is visible.
    /// </summary>
    public class WaitingControl : UserControl
    {
        private readonly RotateTransform _rotation = new RotateTransform();

        public WaitingControl()
        {
            var icon = new LoadingIcon
            {
                RenderTransformOrigin = new Point(0.5, 0.5),
                RenderTransform = _rotation,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            };
            Content = icon;
            IsVisibleChanged += OnIsVisibleChanged;
        }

        /// <summary>
        /// Spins only while visible, so a hidden spinner costs nothing.
        /// </summary>
        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var spin = (bool)e.NewValue
                ? new DoubleAnimation(0, 360, new Duration(TimeSpan.FromSeconds(1.5))) { RepeatBehavior = RepeatBehavior.Forever }
                : null;
            _rotation.BeginAnimation(RotateTransform.AngleProperty, spin);
        }
    }
}
