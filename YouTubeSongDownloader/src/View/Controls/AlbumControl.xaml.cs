/*
 * Code-behind for the album control. The constructor loads the XAML, and the class provides
 * INotifyPropertyChanged through OnPropertyChanged.
 */
using System.Windows.Controls;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using YouTubeSongDownloader.Annotations;
using YouTubeSongDownloader.ViewModel.ValueObjects;
using YouTubeSongDownloader.ViewModel.ViewModels;

namespace YouTubeSongDownloader.View.Controls
{
    /// <summary>
    /// Interaktionslogik für AlbumControl.xaml
    /// </summary>
    public partial class AlbumControl : UserControl, INotifyPropertyChanged
    {
        #region Konstructor

        public AlbumControl()
        {
            InitializeComponent();
        }

        #endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// When a property setter calls this with no argument, CallerMemberName supplies that
        /// property's name, so bindings refresh the right property.
        /// </summary>
        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
