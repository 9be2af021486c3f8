using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace AbMediaPlayer2.Resources.Icons
{
    /// <summary>
    /// Interaktionslogik für Shuffle.xaml
    /// </summary>
    public partial class shuffle : UserControl
    {
        /// <summary>
        /// The class name is lower-case and must match the x:Class in Shuffle.xaml, so renaming one
        /// means renaming the other.
        /// </summary>
        public shuffle()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Brush for the icon. It defaults to null and is shown in the designer under Common.
        /// </summary>
        [Browsable(true)]
        [Category("Common")]
        public Brush Color
        {
            get { return (Brush)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }
        // Using a DependencyProperty as the backing store for Color.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ColorProperty =
          DependencyProperty.Register("Color", typeof(Brush), typeof(shuffle), new UIPropertyMetadata(null));



    }
}
