// Stand-in for Bentley.ConfigurableECPlugin.ConfigurableNavigationProvider (EC framework): the results of a search node
// (its queries run on the connection), kept in the node's extended data.
using System.Collections.Generic;
using Bentley.Collections;
using Bentley.EC.AbstractUI;
using Bentley.EC.Persistence;
using Bentley.EC.Presentation.Navigation;
using Bentley.ECSystem.Repository;

namespace Bentley.ConfigurableECPlugin
{
    public static class ConfigurableNavigationProvider
    {
        const string CacheKey = "Bentley.ConfigurableECPlugin.SearchNodeResultsCache";

        public static IList<NavNode> GetAndCacheSearchNodeResults(RepositoryConnection connection, AUIDisplayItem searchNode, bool refresh, IExtendedParameters extendedParameters)
        {
            if (!refresh && searchNode.ExtendedData.TryGetValue(CacheKey, out var cached)) return (IList<NavNode>)cached;
            var results = new List<NavNode>();
            if (searchNode is SearchNavNode search)
                foreach (var query in search.Queries)
                    foreach (var instance in PersistenceServiceFactory.GetService().ExecuteQuery(connection, query, -1).ElementsInAllPages)
                        results.Add(new NavNode("EC", instance.ClassDefinition.Schema.Name, instance.ClassDefinition.Name, instance.InstanceId)
                        { Key = new Bentley.ECSystem.ECTypedKey(instance) });
            searchNode.ExtendedData[CacheKey] = results;
            return results;
        }
    }
}
