/*
 * A check box control whose IsChecked and Label are dependency properties that XAML can bind to.
 * Reference, a MagicStyleReference built from the Ref element, is a plain property that raises
 * PropertyChanged when replaced.
 */
#region

using System.ComponentModel;
using System.Runtime.CompilerServices;
using AbGui.Util;

#endregion

namespace YouTubeSongDownloader.View.Controls
{
    using System.Windows;
    using System.Windows.Controls;

    public partial class SimpleCheckBox : UserControl, INotifyPropertyChanged
    {
        #region Fields
        /// <summary>
        /// Unchecked by default; Label defaults to null until a value is set or bound.
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register(
            "IsChecked",
            typeof(bool),
            typeof(SimpleCheckBox),
            new PropertyMetadata(false));

        public static readonly DependencyProperty LabelProperty = DependencyProperty.Register(
            "Label",
            typeof(string),
            typeof(SimpleCheckBox),
            new PropertyMetadata(null));
        #endregion

        private MagicStyleReference _reference;

        public SimpleCheckBox()
        {
            this.InitializeComponent();
            // Ref is a named element from the XAML, so it exists only after InitializeComponent
            // has run.
            Reference = new MagicStyleReference(Ref);
        }

        #region Properties
        public bool IsChecked
        {
            get => (bool)this.GetValue(IsCheckedProperty);

            set => this.SetValue(IsCheckedProperty, value);
        }

        public string Label
        {
            get => (string)this.GetValue(LabelProperty);

            set => this.SetValue(LabelProperty, value);
        }

        public MagicStyleReference Reference
        {
            get => _reference;

            set
            {
                // A reference equality check, so assigning the same object raises no
                // PropertyChanged.
                if (value == _reference) return;
                _reference = value;
                OnPropertyChanged();
            }
        }
#endregion

        #region Implemented Interfaces

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
        #endregion
    }
}
