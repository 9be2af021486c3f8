using System;
using System.Windows.Input;

namespace KKCore.ViewModel.Commands
{
    /// <summary>
    /// Commands every application binds.
    /// </summary>
    public static class BaseCommands
    {
        /// <summary>
        /// Fires the command parameter (an event of the state machine) on the main view model's
        /// state machine.
        /// </summary>
        public static ICommand FsmFireEventCommand { get; } = new FireEventCommand();

        private class FireEventCommand : ICommand
        {
            public event EventHandler CanExecuteChanged;

            public bool CanExecute(object parameter)
            {
                return parameter is IComparable;
            }

            public void Execute(object parameter)
            {
                BaseMainViewModel.Current?.FiniteStateMaschiene?.FireEvent((IComparable)parameter);
            }
        }
    }
}
