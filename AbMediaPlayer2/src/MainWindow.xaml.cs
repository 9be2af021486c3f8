using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AbLog;
using AbMediaPlayer2.ViewModel.ViewModels;

namespace AbMediaPlayer2
{
    /// <summary>
    /// The player window: hosts the player (VlcMediaPlayer) and shows the MediaViewModel made
    /// for it. When the player fails, it is replaced by a backup player with a new view model.
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// The player's options, the same VlcErrorHandlingHelper starts its backup player with.
        /// </summary>
        private static readonly string[] VlcOptions = { "-I", "--dummy-quit", "--ignore-config", "--no-video-title", "--no-sub-autodetect-file" };

        private MediaViewModel _viewModel;

        public MainWindow()
        {
            InitializeComponent();
            VlcMediaPlayer.Initialize("LibVlc", VlcOptions);
            ShowViewModel(new MediaViewModel(VlcMediaPlayer));
        }

        private void ShowViewModel(MediaViewModel viewModel)
        {
            _viewModel = viewModel;
            _viewModel.errorHelper.ErrorHandlingEvent += PlayerFailed;
            VolumePanel.DataContext = VlcMediaPlayer;
            DataContext = _viewModel;
        }

        /// <summary>
        /// Puts a backup player in place of the failed one. The new view model gets the backup
        /// path (the playing file, else the first library folder) as its command-line path, so it
        /// scans that folder and plays that file again.
        /// </summary>
        private void PlayerFailed(object sender, Exception error)
        {
            Log.Instance.Error("The player failed and is rebuilt.", error);
            MediaViewModel oldViewModel = _viewModel;
            oldViewModel.errorHelper.ErrorHandlingEvent -= PlayerFailed;
            string backupPath = oldViewModel.errorHelper.getBackupLibraryPath(oldViewModel);

            VlcMediaPlayer = oldViewModel.errorHelper.getBackupVlcPlayer(oldViewModel);
            PlayerHost.Child = VlcMediaPlayer;

            App.CommandLineParameters = new Dictionary<string, string>();
            if (!string.IsNullOrEmpty(backupPath))
            {
                App.CommandLineParameters.Add(backupPath, null);
            }

            ShowViewModel(new MediaViewModel(VlcMediaPlayer));
        }

        private void TitleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        /// <summary>
        /// Selects the text, so that typing replaces the search placeholder.
        /// </summary>
        private void SearchBox_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            ((TextBox)sender).SelectAll();
        }

        /// <summary>
        /// Seeking: while the mouse holds the slider, the player is not moved and the time shown
        /// follows the slider; on release the player seeks to the slider's position.
        /// </summary>
        private void PositionSlider_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _viewModel.IsPositionUpdateBlocked = true;
        }

        private void PositionSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (_viewModel != null && _viewModel.IsPositionUpdateBlocked)
            {
                _viewModel.dragPosition = e.NewValue;
            }
        }

        private void PositionSlider_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            _viewModel.IsPositionUpdateBlocked = false;
        }
    }
}
