// Stand-in for Bentley.ECSystem.Repository.RefreshConnectionStartedEvent (EC framework: the event raised when a connection starts refreshing its schemas).
using Bentley.ECSystem.Extensibility;

namespace Bentley.ECSystem.Repository
{
    public class RefreshConnectionStartedEvent : ECEvent
    {
        public RefreshConnectionStartedEvent(RepositoryConnection repositoryConnection)
        {
            RepositoryConnection = repositoryConnection;
        }

        public RepositoryConnection RepositoryConnection { get; }
        public override string Application => RepositoryEvent.APPLICATION;
        public override int EventCode => RepositoryEvent.REFRESH_CONNECTION_STARTED_EVENT;

        /// <summary>Hands the event to the hooks of its application.</summary>
        public int Trigger(bool stopWhenHandled, EventHookManager.TriggerEventFlags flags) =>
            EventHookManager.TriggerEvent(Application, EventCode, this, stopWhenHandled, flags);
    }
}
