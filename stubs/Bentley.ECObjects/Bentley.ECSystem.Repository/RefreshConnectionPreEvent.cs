// Stand-in for Bentley.ECSystem.Repository.RefreshConnectionPreEvent (EC framework: the event raised before a connection
// is refreshed, asking its hooks whether the connection is to be refreshed; a hook that returns non-zero keeps it as is).
using Bentley.ECSystem.Extensibility;

namespace Bentley.ECSystem.Repository
{
    public class RefreshConnectionPreEvent : ECEvent
    {
        public RefreshConnectionPreEvent(RepositoryConnection repositoryConnection)
        {
            RepositoryConnection = repositoryConnection;
        }

        public RepositoryConnection RepositoryConnection { get; }
        public override string Application => RepositoryEvent.APPLICATION;
        public override int EventCode => RepositoryEvent.REFRESH_CONNECTION_PRE_EVENT;

        /// <summary>Hands the event to the hooks of its application; returns their return code.</summary>
        public int Trigger(bool stopWhenHandled, EventHookManager.TriggerEventFlags flags) =>
            EventHookManager.TriggerEvent(Application, EventCode, this, stopWhenHandled, flags);
    }
}
