// Stand-in for Bentley.ECSystem.Extensibility.ECEvent (EC framework): base of events an application raises,
// named by application and event code.
using System;

namespace Bentley.ECSystem.Extensibility
{
    public abstract class ECEvent : EventArgs
    {
        public abstract string Application { get; }
        public abstract int EventCode { get; }
    }
}
