// Stand-in for Bentley.ECSystem.Repository.RepositoryConnectionEvent (EC framework): an event about one repository connection.
using Bentley.ECSystem.Extensibility;

namespace Bentley.ECSystem.Repository
{
    public abstract class RepositoryConnectionEvent : ECEvent
    {
        protected RepositoryConnectionEvent(RepositoryConnection repositoryConnection)
        {
            RepositoryConnection = repositoryConnection;
        }

        public RepositoryConnection RepositoryConnection { get; }
        public override string Application => RepositoryEvent.APPLICATION;
    }
}
