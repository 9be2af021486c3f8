using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using AbCommons.Models;
using KKCore.Annotations;
using KKCore.Model;

namespace KKCore.ViewModel
{
    /// <summary>
    /// Base of the application's main view model: holds the state machine and publishes its state
    /// as AppState, raised after every transition.
    /// </summary>
    public abstract class BaseMainViewModel : INotifyPropertyChanged
    {
        private BaseStateMaschiene _finiteStateMaschiene;

        /// <summary>
        /// The main view model whose state machine the base commands drive.
        /// </summary>
        internal static BaseMainViewModel Current { get; private set; }

        public event PropertyChangedEventHandler PropertyChanged;

        public BaseStateMaschiene FiniteStateMaschiene
        {
            get { return _finiteStateMaschiene; }
            protected set
            {
                if (_finiteStateMaschiene != null)
                {
                    _finiteStateMaschiene.StateChanged -= OnStateChanged;
                }
                _finiteStateMaschiene = value;
                Current = this;
                if (_finiteStateMaschiene != null)
                {
                    _finiteStateMaschiene.StateChanged += OnStateChanged;
                }
                OnPropertyChanged();
                OnStateChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The active leaf state of the state machine.
        /// </summary>
        public IComparable AppState { get; private set; }

        /// <summary>
        /// The running application's information.
        /// </summary>
        public AppInformation AppInformation
        {
            get { return AbstractApplication.Information; }
        }

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void OnStateChanged(object sender, EventArgs e)
        {
            AppState = _finiteStateMaschiene?.CurrentState;
            OnPropertyChanged(nameof(AppState));
        }
    }
}
