// Stand-in for Bentley.EC.Presentation.Navigation.SearchNavNode (EC framework): a tree node that stands for searches.
using System.Collections.Generic;
using Bentley.EC.Persistence.Query;

namespace Bentley.EC.Presentation.Navigation
{
    public class SearchNavNode : NavNode
    {
        public SearchNavNode(string typeSystem, string schemaName, string className, string id) : base(typeSystem, schemaName, className, id) { }

        /// <summary>The queries whose results are the node's children.</summary>
        public List<ECQuery> Queries { get; } = new List<ECQuery>();
    }
}
