// Stand-in for Bentley.ECSystem.RepositoryConnectionFilter (EC framework): restricts a request to the connections it
// lists, passed in extended parameters.
using System.Collections.Generic;
using Bentley.ECSystem.Repository;

namespace Bentley.ECSystem
{
    public class RepositoryConnectionFilter
    {
        public RepositoryConnectionFilter(params RepositoryConnection[] criteria) { Criteria = new List<RepositoryConnection>(criteria); }

        public ICollection<RepositoryConnection> Criteria { get; }
    }
}
