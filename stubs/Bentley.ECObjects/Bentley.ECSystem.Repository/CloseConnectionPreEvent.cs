// Stand-in for Bentley.ECSystem.Repository.CloseConnectionPreEvent (EC framework): raised before a connection closes.
namespace Bentley.ECSystem.Repository
{
    public class CloseConnectionPreEvent : RepositoryConnectionEvent
    {
        public CloseConnectionPreEvent(RepositoryConnection repositoryConnection) : base(repositoryConnection) { }

        public override int EventCode => RepositoryEvent.CLOSE_CONNECTION_PRE_EVENT;
    }
}
