// Stand-in for Bentley.ECSystem.Repository.CloseConnectionPostEvent (EC framework): raised after a connection has closed.
namespace Bentley.ECSystem.Repository
{
    public class CloseConnectionPostEvent : RepositoryConnectionEvent
    {
        public CloseConnectionPostEvent(RepositoryConnection repositoryConnection) : base(repositoryConnection) { }

        public override int EventCode => RepositoryEvent.CLOSE_CONNECTION_POST_EVENT;
    }
}
