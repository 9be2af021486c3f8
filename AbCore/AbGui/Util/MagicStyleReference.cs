using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace AbGui.Util
{
    /// <summary>
    /// Follows one element's state (normal, hovered, disabled) and offers the theme
    /// colour for that state, so that vector icons and buttons bound to it recolour themselves.
    /// </summary>
    public class MagicStyleReference : INotifyPropertyChanged
    {
        /// <summary>
        /// Theme key of the colour of a hovered element.
        /// </summary>
        public const string HoverBrushKey = "ControlHoverForegroundSolidBrush";

        /// <summary>
        /// Theme key of the colour of a disabled element.
        /// </summary>
        public const string DisabledBrushKey = "ControlDisabledForegroundSolidBrush";

        private readonly FrameworkElement _element;

        public MagicStyleReference(FrameworkElement element)
        {
            _element = element;
            _element.Loaded += OnStateChanged;
            _element.MouseEnter += OnStateChanged;
            _element.MouseLeave += OnStateChanged;
            _element.IsEnabledChanged += OnEnabledChanged;
        }

        /// <summary>
        /// The colour for the element's state: the theme's disabled or hover colour, otherwise its
        /// own foreground.
        /// </summary>
        public Brush Foreground
        {
            get
            {
                if (!_element.IsEnabled)
                    return _element.TryFindResource(DisabledBrushKey) as Brush ?? Brushes.Gray;
                Brush normal = TextElement.GetForeground(_element);
                if (_element.IsMouseOver)
                    return _element.TryFindResource(HoverBrushKey) as Brush ?? normal;
                return normal;
            }
        }

        private void OnEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            OnPropertyChanged(nameof(Foreground));
        }

        private void OnStateChanged(object sender, RoutedEventArgs e)
        {
            OnPropertyChanged(nameof(Foreground));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
