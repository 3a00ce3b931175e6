// Stand-in for Bentley.ECSystem.Repository.RefreshConnectionPostEvent (EC framework: the event raised when a connection has refreshed its schemas).
using Bentley.ECSystem.Extensibility;

namespace Bentley.ECSystem.Repository
{
    public class RefreshConnectionPostEvent : ECEvent
    {
        public RefreshConnectionPostEvent(RepositoryConnection repositoryConnection)
        {
            RepositoryConnection = repositoryConnection;
        }

        public RepositoryConnection RepositoryConnection { get; }
        public override string Application => RepositoryEvent.APPLICATION;
        public override int EventCode => RepositoryEvent.REFRESH_CONNECTION_POST_EVENT;

        /// <summary>Hands the event to the hooks of its application.</summary>
        public int Trigger(bool stopWhenHandled, EventHookManager.TriggerEventFlags flags) =>
            EventHookManager.TriggerEvent(Application, EventCode, this, stopWhenHandled, flags);
    }
}
