using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace AbMediaPlayer2.Resources.Icons
{
    /// <summary>
    /// Interaktionslogik für VideoIcon.xaml
    /// </summary>
    public partial class VideoIcon : UserControl
    {
        public VideoIcon()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Color brush for the icon, shown in the designer under Common. It defaults to null until
        /// a style or binding sets it.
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
            DependencyProperty.Register("Color", typeof(Brush), typeof(VideoIcon), new UIPropertyMetadata(null));


        /// <summary>
        /// Brush for the hover state. It is null by default, so the XAML must supply a fallback or
        /// the icon draws nothing while hovered.
        /// </summary>
        [Browsable(true)]
        [Category("Common")]
        public Brush MouseOverColor
        {
            get { return (Brush)GetValue(MouseOverColorProperty); }
            set { SetValue(MouseOverColorProperty, value); }
        }
        // Using a DependencyProperty as the backing store for MouseOverColor.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty MouseOverColorProperty =
            DependencyProperty.Register("MouseOverColor", typeof(Brush), typeof(VideoIcon), new UIPropertyMetadata(null));


    }
}
