using System;
using System.Windows;
using System.Windows.Input;

namespace AbMediaPlayer2.ViewModel.Commands
{
    /// <summary>
    /// Maximizes the main window, or restores it when it is maximized.
    /// </summary>
    public class ToggleApplicationSizeCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            Window window = Application.Current.MainWindow;
            window.WindowState = window.WindowState == WindowState.Maximized ? WindowState.Normal : WindowState.Maximized;
        }
    }
}
