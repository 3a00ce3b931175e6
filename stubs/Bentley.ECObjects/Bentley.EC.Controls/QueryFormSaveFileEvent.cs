// Stand-in for Bentley.EC.Controls.QueryFormSaveFileEvent (EC framework): the query form asks to save its query under
// a name; the handler that saves it sets Handled.
using Bentley.EC.Persistence.Query;
using Bentley.ECSystem.Repository;

namespace Bentley.EC.Controls
{
    public class QueryFormSaveFileEvent
    {
        public QueryFormSaveFileEvent(RepositoryConnection connection, ECQuery query, string name)
        {
            RepositoryConnection = connection;
            Query = query;
            Name = name;
        }

        public RepositoryConnection RepositoryConnection { get; }
        public ECQuery Query { get; }
        public string Name { get; }
        public bool Handled { get; set; }
    }
}
