// Stand-in for Bentley.ECSystem.Extensibility.ECEvent (EC framework): base of events an application raises,
// named by application and event code.
using System;
using System.Collections.Generic;

namespace Bentley.ECSystem.Extensibility
{
    public abstract class ECEvent : EventArgs
    {
        public abstract string Application { get; }
        public abstract int EventCode { get; }

        /// <summary>Named values carried with the event.</summary>
        public IDictionary<string, object> ExtendedData { get; } = new Dictionary<string, object>();

        /// <summary>Hands the event to the hooks registered for its application (EventHookManager); returns their
        /// return code.</summary>
        public int Trigger(bool stopWhenHandled, int reserved) => EventHookManager.TriggerEvent(Application, EventCode, this, stopWhenHandled);
    }
}
