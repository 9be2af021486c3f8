using System;
using System.Windows;
using System.Windows.Input;

namespace AbMediaPlayer2.ViewModel.Commands
{
    /// <summary>
    /// Closes the main window, which ends the program.
    /// </summary>
    public class CloseApplicationCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            Application.Current.MainWindow.Close();
        }
    }
}
