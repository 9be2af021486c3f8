using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace AbGui.Controls.TextBoxes
{
    /// <summary>
    /// Styled one-line text box that exposes its text as Input.
    /// </summary>
    public class TextControl : UserControl
    {
        public static readonly DependencyProperty InputProperty = DependencyProperty.Register(
            "Input", typeof(string), typeof(TextControl),
            new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        private readonly TextBox _textBox;

        public TextControl()
        {
            _textBox = new TextBox { VerticalContentAlignment = VerticalAlignment.Center };
            _textBox.SetBinding(TextBox.TextProperty, new Binding(nameof(Input))
            {
                Source = this,
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });
            Content = _textBox;
        }

        /// <summary>
        /// The text typed in.
        /// </summary>
        public string Input
        {
            get { return (string)GetValue(InputProperty); }
            set { SetValue(InputProperty, value); }
        }

        /// <summary>
        /// Moves the keyboard focus into the text box.
        /// </summary>
        public void SetFocus()
        {
            _textBox.Focus();
            Keyboard.Focus(_textBox);
        }

        /// <summary>
        /// Selects the whole text.
        /// </summary>
        public void SelectAll()
        {
            _textBox.SelectAll();
        }
    }
}
