// Stand-in for the Appccelerate.StateMachine package (not served by NuGet), written from its callers
// only: a hierarchical state machine with initial sub-states, history (none or deep), exit
// actions and event transitions, defined through DefineHierarchyOn/In/On/Goto/ExecuteOnExit.
using System;
using System.Collections.Generic;

namespace Appccelerate.StateMachine
{
    /// <summary>
    /// Which sub-state a super state enters when a transition targets the super state itself.
    /// </summary>
    public enum HistoryType
    {
        /// <summary>The initial sub-state.</summary>
        None,

        /// <summary>The last active sub-state on every level down to a leaf.</summary>
        Deep
    }

    /// <summary>
    /// A state machine that runs the events on the thread that fires them. An event fired while
    /// a transition runs (e.g. from an exit action) is queued and runs after it. An event that no
    /// state of the active path handles is declined and changes nothing.
    /// </summary>
    public class PassiveStateMachine<TState, TEvent>
        where TState : IComparable
        where TEvent : IComparable
    {
        private readonly Dictionary<TState, StateNode> _states = new Dictionary<TState, StateNode>();
        private readonly Queue<TEvent> _queue = new Queue<TEvent>();
        private readonly object _lock = new object();
        private StateNode _initial;
        private StateNode _current;
        private bool _running;

        /// <summary>
        /// Raised after every transition; <see cref="CurrentStateId"/> then holds the new active leaf.
        /// </summary>
        public event EventHandler TransitionCompleted;

        /// <summary>
        /// The active leaf state; the default value before the machine is started.
        /// </summary>
        public TState CurrentStateId
        {
            get { return _current == null ? default(TState) : _current.Id; }
        }

        public HierarchySyntax DefineHierarchyOn(TState superStateId)
        {
            return new HierarchySyntax(GetNode(superStateId), this);
        }

        public StateSyntax In(TState stateId)
        {
            return new StateSyntax(GetNode(stateId), this);
        }

        /// <summary>
        /// Sets the state Start enters (with its initial sub-states).
        /// </summary>
        public void Initialize(TState initialStateId)
        {
            _initial = GetNode(initialStateId);
        }

        /// <summary>
        /// Enters the initial state, its super states and, by their history, its sub-states.
        /// </summary>
        public void Start()
        {
            lock (_lock)
            {
                _current = EnterByHistory(_initial);
            }
        }

        /// <summary>
        /// True if the given state is the active leaf or one of its super states.
        /// </summary>
        public bool IsInState(TState stateId)
        {
            for (var node = _current; node != null; node = node.Parent)
            {
                if (Equals(node.Id, stateId))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Runs the transition that the nearest state of the active path (from the leaf upwards)
        /// defines for the event.
        /// </summary>
        public void Fire(TEvent eventId)
        {
            lock (_lock)
            {
                _queue.Enqueue(eventId);
                if (_running)
                {
                    return;
                }
                _running = true;
                try
                {
                    while (_queue.Count > 0)
                    {
                        Execute(_queue.Dequeue());
                    }
                }
                finally
                {
                    _queue.Clear();
                    _running = false;
                }
            }
        }

        private void Execute(TEvent eventId)
        {
            StateNode source = _current;
            StateNode target = null;
            while (source != null && !source.Transitions.TryGetValue(eventId, out target))
            {
                source = source.Parent;
            }
            if (source == null)
            {
                return;
            }

            // Leave the active sub-states of the handling state first.
            for (var node = _current; node != source; node = node.Parent)
            {
                Exit(node);
            }

            // Then leave the handling state and its super states up to the common ancestor of it
            // and the target (a self transition leaves and re-enters the state).
            var ancestor = source;
            if (source == target)
            {
                Exit(source);
                ancestor = source.Parent;
            }
            while (ancestor != null && !IsAncestor(ancestor, target))
            {
                Exit(ancestor);
                ancestor = ancestor.Parent;
            }

            // The states from below the common ancestor down to the target are entered (they have
            // no entry actions), then the target's sub-states by their history.
            _current = EnterByHistory(target);

            TransitionCompleted?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// True if the ancestor is the state itself or one of its super states.
        /// </summary>
        private static bool IsAncestor(StateNode ancestor, StateNode state)
        {
            for (var node = state; node != null; node = node.Parent)
            {
                if (node == ancestor)
                {
                    return true;
                }
            }
            return false;
        }

        private static void Exit(StateNode node)
        {
            foreach (var action in node.ExitActions)
            {
                action();
            }
            if (node.Parent != null)
            {
                node.Parent.LastActive = node;
            }
        }

        /// <summary>
        /// Returns the leaf reached from the state: the initial sub-states, or from a deep history
        /// state down the last active sub-state on every level.
        /// </summary>
        private static StateNode EnterByHistory(StateNode state)
        {
            var deep = false;
            var node = state;
            while (node.Initial != null)
            {
                deep = deep || node.History == HistoryType.Deep;
                node = deep ? node.LastActive ?? node.Initial : node.Initial;
            }
            return node;
        }

        private StateNode GetNode(TState id)
        {
            StateNode node;
            if (!_states.TryGetValue(id, out node))
            {
                node = new StateNode(id);
                _states.Add(id, node);
            }
            return node;
        }

        internal class StateNode
        {
            public StateNode(TState id)
            {
                Id = id;
            }

            public TState Id { get; }

            public StateNode Parent { get; set; }

            public StateNode Initial { get; set; }

            public StateNode LastActive { get; set; }

            public HistoryType History { get; set; }

            public List<Action> ExitActions { get; } = new List<Action>();

            public Dictionary<TEvent, StateNode> Transitions { get; } = new Dictionary<TEvent, StateNode>();
        }

        /// <summary>
        /// Defines the sub-states of one super state.
        /// </summary>
        public class HierarchySyntax
        {
            private readonly StateNode _superState;
            private readonly PassiveStateMachine<TState, TEvent> _machine;

            internal HierarchySyntax(StateNode superState, PassiveStateMachine<TState, TEvent> machine)
            {
                _superState = superState;
                _machine = machine;
            }

            public HierarchySyntax WithHistoryType(HistoryType historyType)
            {
                _superState.History = historyType;
                return this;
            }

            public HierarchySyntax WithInitialSubState(TState stateId)
            {
                _superState.Initial = WithSub(stateId);
                return this;
            }

            public HierarchySyntax WithSubState(TState stateId)
            {
                WithSub(stateId);
                return this;
            }

            private StateNode WithSub(TState stateId)
            {
                var node = _machine.GetNode(stateId);
                node.Parent = _superState;
                return node;
            }
        }

        /// <summary>
        /// Defines the exit actions and transitions of one state.
        /// </summary>
        public class StateSyntax
        {
            private readonly StateNode _state;
            private readonly PassiveStateMachine<TState, TEvent> _machine;
            private TEvent _event;

            internal StateSyntax(StateNode state, PassiveStateMachine<TState, TEvent> machine)
            {
                _state = state;
                _machine = machine;
            }

            public StateSyntax ExecuteOnExit(Action action)
            {
                _state.ExitActions.Add(action);
                return this;
            }

            public StateSyntax On(TEvent eventId)
            {
                _event = eventId;
                return this;
            }

            public StateSyntax Goto(TState targetId)
            {
                _state.Transitions[_event] = _machine.GetNode(targetId);
                return this;
            }
        }
    }
}
