using System;
using System.Collections.Generic;

namespace AbApi.Models
{
    /// <summary>
    /// Handles one kind of API event. An application registers a handler class per event name;
    /// each event then gets a new handler that runs Prepare, Validate and, if valid, ExecuteInternal.
    /// </summary>
    public abstract class AbApiEventHandler
    {
        private static readonly Dictionary<string, Func<AbApiEventHandler>> _handlers = new Dictionary<string, Func<AbApiEventHandler>>();

        /// <summary>
        /// The event being handled.
        /// </summary>
        public AbApiEvent Data { get; private set; }

        /// <summary>
        /// Lets T handle the events of that name (a later registration replaces an earlier one).
        /// </summary>
        public static void Register<T>(string eventName) where T : AbApiEventHandler, new()
        {
            lock (_handlers)
            {
                _handlers[eventName] = () => new T();
            }
        }

        /// <summary>
        /// A new handler for the event's name, or null when none is registered.
        /// </summary>
        internal static AbApiEventHandler Create(string eventName)
        {
            Func<AbApiEventHandler> create;
            lock (_handlers)
            {
                _handlers.TryGetValue(eventName ?? "", out create);
            }

            return create == null ? null : create();
        }

        /// <summary>
        /// Reads what the handler needs from Data.
        /// </summary>
        public virtual void Prepare()
        {
        }

        /// <summary>
        /// False when the event must not be executed.
        /// </summary>
        public virtual bool Validate()
        {
            return true;
        }

        public abstract void ExecuteInternal();

        /// <summary>
        /// Handles the event; returns false when it did not validate and so was not executed.
        /// </summary>
        internal bool Execute(AbApiEvent apiEvent)
        {
            Data = apiEvent;
            Prepare();
            if (!Validate())
            {
                return false;
            }

            ExecuteInternal();
            return true;
        }
    }
}
