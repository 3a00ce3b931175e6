// Stand-in for Bentley.ECSystem.Extensibility.TreeRefreshEvent (EC framework): asks the EC trees showing a connection
// to refresh; Trigger hands it to the event hooks registered for its application.
using Bentley.ECSystem.Repository;

namespace Bentley.ECSystem.Extensibility
{
    public class TreeRefreshEvent : ECEvent
    {
        public const string ApplicationName = "ECTree";
        public const int RefreshEventCode = 1;

        public TreeRefreshEvent(RepositoryConnection connection) { Connection = connection; }

        public RepositoryConnection Connection { get; }
        public override string Application => ApplicationName;
        public override int EventCode => RefreshEventCode;

        public void Trigger() => EventHookManager.TriggerEvent(Application, EventCode, this, false);
    }
}
