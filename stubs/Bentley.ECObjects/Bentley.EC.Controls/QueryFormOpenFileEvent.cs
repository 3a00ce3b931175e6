// Stand-in for Bentley.EC.Controls.QueryFormOpenFileEvent (EC framework): the query form asks for a saved query; the
// handler sets the query and Handled.
using Bentley.EC.Persistence.Query;
using Bentley.ECSystem.Repository;

namespace Bentley.EC.Controls
{
    public class QueryFormOpenFileEvent
    {
        public QueryFormOpenFileEvent(RepositoryConnection connection) { RepositoryConnection = connection; }

        public RepositoryConnection RepositoryConnection { get; }
        public ECQuery Query { get; set; }
        public bool Handled { get; set; }
    }
}
