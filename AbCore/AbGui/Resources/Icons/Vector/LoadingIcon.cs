/*
 * Builds a fixed 32×32 ring whose stroke follows the control's Foreground.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;

namespace AbGui.Resources.Icons.Vector
{
    /// <summary>
    /// Spinner drawing: a three-quarter ring in the foreground colour. Whoever shows it rotates it.
    /// </summary>
    public class LoadingIcon : UserControl
    {
        public LoadingIcon()
        {
            Width = 32;
            Height = 32;
            // Stretch.Uniform scales the path to the control's size without distorting it.
            var ring = new Path
            {
                Data = Geometry.Parse("M 16,2 A 14,14 0 1 1 2,16"),
                StrokeThickness = 3,
                Stretch = Stretch.Uniform,
                StrokeStartLineCap = PenLineCap.Round,
                StrokeEndLineCap = PenLineCap.Round
            };
            // Binding the stroke to Foreground makes the ring recolour whenever that property
            // changes.
            ring.SetBinding(Shape.StrokeProperty, new Binding(nameof(Foreground)) { Source = this });
            Content = ring;
        }
    }
}
