/*
 * Code-behind for a large download button whose command, caption and download target are
 * dependency properties that XAML can bind. The target (music, video, or both) drives three
 * computed visibility properties, one per icon. Because those properties are computed, the Type
 * callback raises a change for all three whenever Type changes. When no command is bound, the
 * button uses a StartDownloadListCommand from the default metadata. Outside the designer, the
 * constructor also wraps the element named Ref in a MagicStyleReference.
 */
using System;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AbCommons.Helper;
using AbGui.Util;
using YouTubeSongDownloader.Annotations;
using YouTubeSongDownloader.ViewModel.Commands;
using YouTubeSongDownloader.ViewModel.ValueObjects;
using Target = YouTubeSongDownloader.ViewModel.ValueObjects.PostProcessValueObject.Target;

namespace YouTubeSongDownloader.View.Controls
{
    /// <summary>
    /// Interaktionslogik für BigDownloadButton.xaml
    /// </summary>
    public partial class BigDownloadButton : INotifyPropertyChanged
    {
        /// <summary>
        /// The default command is created once, when the class initializes. As with any WPF default
        /// value, every button that does not set DownloadCommand shares that same instance.
        /// </summary>
        public static readonly DependencyProperty DownloadCommandProperty =
            DependencyProperty.Register("DownloadCommand", typeof(ICommand), typeof(BigDownloadButton), new PropertyMetadata(new StartDownloadListCommand()));

        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(String), typeof(BigDownloadButton), new PropertyMetadata(default(string)));

        /// <summary>
        /// Defaults to Target.Music, so a new button shows only the music icon.
        /// </summary>
        public static readonly DependencyProperty TypeProperty =
            DependencyProperty.Register("Type", typeof(Target), typeof(BigDownloadButton), new PropertyMetadata(Target.Music, PropertyChangedCallback));

        /// <summary>
        /// Example: setting Type to Video makes VideoIconVisibility Visible and the other two
        /// Hidden. All three are raised because any of them may have flipped.
        /// </summary>
        private static void PropertyChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            BigDownloadButton control = ((BigDownloadButton)dependencyObject);
            control.OnPropertyChanged(nameof(MusicIconVisibility));
            control.OnPropertyChanged(nameof(VideoIconVisibility));
            control.OnPropertyChanged(nameof(MusicAndVideoIconVisibility));
        }

        public ICommand DownloadCommand
        {
            get { return (ICommand)GetValue(DownloadCommandProperty); }
            set { SetValue(DownloadCommandProperty, value);  }
        }

        public MagicStyleReference Reference { get; }

        public String Text
        {
            get { return (String)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public Target Type
        {
            get { return (Target)GetValue(TypeProperty); }
            set { SetValue(TypeProperty, value); }
        }

        /// <summary>
        /// Hidden, rather than Collapsed, keeps each icon's layout space reserved. If Type matches
        /// none of the three values, every icon is hidden.
        /// </summary>
        public Visibility MusicIconVisibility => (Type == Target.Music) ? Visibility.Visible : Visibility.Hidden;

        public Visibility VideoIconVisibility => (Type == Target.Video) ? Visibility.Visible : Visibility.Hidden;

        public Visibility MusicAndVideoIconVisibility => (Type == Target.MusicAndVideo) ? Visibility.Visible : Visibility.Hidden;

        public BigDownloadButton()
        {
            InitializeComponent();
            // At design time Reference stays null, so any code that reads it must handle null
            // there.
            if (!DebugHelper.IsDesignTime())
                Reference = new MagicStyleReference(Ref);
        }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;
        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] String propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }


        #endregion
    }
}
