using System;
using System.Windows;
using System.Windows.Input;

namespace AbMediaPlayer2.ViewModel.Commands
{
    /// <summary>
    /// Closes the window given as parameter, else the main window (which ends the program).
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
            Window window = parameter as Window ?? Application.Current.MainWindow;
            if (window != null)
            {
                window.Close();
            }
        }
    }
}
