/*
 * Sets the running application's main window to minimized. CanExecute returns true for any
 * parameter, so a bound control stays enabled.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace AbMediaPlayer2.ViewModel.Commands
{
    /// <summary>
    /// Minimizes the main window.
    /// </summary>
    public class MinimizeApplicationCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            Application.Current.MainWindow.WindowState = WindowState.Minimized;
        }
    }
}
