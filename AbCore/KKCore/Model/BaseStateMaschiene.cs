using System;
using Appccelerate.StateMachine;

namespace KKCore.Model
{
    /// <summary>
    /// The application's state machine. It defines the base states (see BaseState), lets the
    /// application add its states and transitions in FsmLinkStates and FsmSetupTransitions, and
    /// starts in Idle, which enters Main, Playback and WindowsOpen with its initial sub-states.
    /// OpenSettings leads from any state to Settings.
    /// </summary>
    public abstract class BaseStateMaschiene
    {
        protected BaseStateMaschiene()
        {
            Fsm = new PassiveStateMachine<IComparable, IComparable>();

            Fsm.DefineHierarchyOn(BaseState.Idle)
                .WithHistoryType(HistoryType.None)
                .WithInitialSubState(BaseState.Main)
                .WithSubState(BaseState.TipScreen)
                .WithSubState(BaseState.Error)
                .WithSubState(BaseState.RegistrationScreen)
                .WithSubState(BaseState.RegistrationLoggedIn);
            Fsm.DefineHierarchyOn(BaseState.Main)
                .WithHistoryType(HistoryType.None)
                .WithInitialSubState(BaseState.Playback);
            Fsm.DefineHierarchyOn(BaseState.Playback)
                .WithHistoryType(HistoryType.None)
                .WithInitialSubState(BaseState.WindowsOpen)
                .WithSubState(BaseState.Settings);
            FsmLinkStates();

            Fsm.In(BaseState.Idle)
                .On(BaseEvent.OpenSettings).Goto(BaseState.Settings);
            FsmSetupTransitions();

            Fsm.TransitionCompleted += (sender, args) => StateChanged?.Invoke(this, EventArgs.Empty);
            Fsm.Initialize(BaseState.Idle);
            Fsm.Start();
        }

        /// <summary>
        /// Raised after every transition.
        /// </summary>
        public event EventHandler StateChanged;

        /// <summary>
        /// The active leaf state.
        /// </summary>
        public IComparable CurrentState
        {
            get { return Fsm.CurrentStateId; }
        }

        protected PassiveStateMachine<IComparable, IComparable> Fsm { get; }

        /// <summary>
        /// Defines the application's states below the base states.
        /// </summary>
        protected abstract void FsmLinkStates();

        /// <summary>
        /// Defines the application's transitions and exit actions.
        /// </summary>
        protected abstract void FsmSetupTransitions();

        /// <summary>
        /// True if the state is the active state or one of its super states.
        /// </summary>
        public bool IsInState(IComparable state)
        {
            return Fsm.IsInState(state);
        }

        /// <summary>
        /// Runs the transition the nearest active state defines for the event; an event no active
        /// state handles is ignored.
        /// </summary>
        public void FireEvent(IComparable e)
        {
            Fsm.Fire(e);
        }
    }
}
