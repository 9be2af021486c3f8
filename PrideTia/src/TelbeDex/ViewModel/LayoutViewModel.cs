/*
 * Holds the size and padding of the player's buttons as bindable values; each setter stores a new
 * value and then raises PropertyChanged with its own property name, so views bound to it update,
 * while setting an equal value does nothing.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using TelbeDex.Annotations;

namespace TelbeDex.ViewModel
{
    /// <summary>
    /// Sizes and pads the player's buttons.
    /// </summary>
    public class LayoutViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Zero on all four sides until set.
        /// </summary>
        private Thickness _buttonPadding;
        /// <summary>
        /// Buttons are 30 wide and high until set.
        /// </summary>
        private double _buttonSize = 30;

        public Thickness ButtonPadding
        {
            get { return _buttonPadding; }
            set
            {
                if (value == _buttonPadding)
                    return;
                _buttonPadding = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Width and height of a button.
        /// </summary>
        public double ButtonSize
        {
            get { return _buttonSize; }
            set
            {
                // Exact double comparison: 30 then 30.0 raises nothing, 30 then 30.0001 raises an
                // event.
                if (value == _buttonSize)
                    return;
                _buttonSize = value;
                OnPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Copying the handler first means a subscriber that leaves between the null check and
            // the call cannot cause a NullReferenceException.
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
