// Stand-in for Bentley.ConfigurableECPlugin.ConfigurableNavigationProvider (EC framework): the navigation provider
// (plugin id "ConfigurableNavigationProvider", registered by the extension directory) of the EC browser's configurable
// trees: the class of their presentation options, and the results of a search node (its queries run on the
// connection), kept in the node's extended data. Its nodes are the EC browser's; none is asked of it here.
using System.Collections.Generic;
using Bentley.Collections;
using Bentley.EC.AbstractUI;
using Bentley.EC.Persistence;
using Bentley.EC.Presentation.Navigation;
using Bentley.ECSystem.Repository;

namespace Bentley.ConfigurableECPlugin
{
    public class ConfigurableNavigationProvider : Bentley.EC.Plugin.NavigationProvider
    {
        const string CacheKey = "Bentley.ConfigurableECPlugin.SearchNodeResultsCache";

        /// <summary>The presentation options of a tree: how it shows schemas, classes, filtered, hidden and relationship
        /// classes, how many items at most, and its hierarchy.</summary>
        static readonly Bentley.ECObjects.Schema.ECClass presentationOptions = PresentationOptionsClass();

        static Bentley.ECObjects.Schema.ECClass PresentationOptionsClass()
        {
            var options = new Bentley.ECObjects.Schema.ECClass("TreePresentationOptions");
            foreach (var name in new[] { "SchemaShowing", "ClassShowing", "ClassFiltering", "HiddenFiltering", "RelationshipClassShowing", "MaximumNumberOfItems", "HierarchyType" })
                options.Add(new Bentley.ECObjects.Schema.ECProperty(name, Bentley.ECObjects.ECObjects.IntegerType));
            return options;
        }

        public override ICollection<Bentley.ECObjects.Schema.IECClass> GetTreePresentationOptionsInfo(RepositoryConnection connection, IExtendedParameters extendedParameters) =>
            new List<Bentley.ECObjects.Schema.IECClass> { presentationOptions };

        public override Bentley.ECSystem.ECPluginIdentifier GetECPluginIdentifier(Bentley.ECSystem.Session.ECSession session) =>
            new Bentley.ECSystem.ECPluginIdentifier("ConfigurableNavigationProvider", "Configurable navigation provider");

        public override PageableContainer<NavNode> GetRootNodes(RepositoryConnection connection, IExtendedParameters extendedParameters) => throw new System.NotSupportedException();
        public override PageableContainer<NavNode> GetChildren(RepositoryConnection connection, NavNode navNode, int pageSize, IExtendedParameters extendedParameters) => throw new System.NotSupportedException();
        public override NavNode GetParent(RepositoryConnection connection, NavNode navNode, IExtendedParameters extendedParameters) => throw new System.NotSupportedException();
        public override NavNode GetNodeFromKey(RepositoryConnection connection, Bentley.ECSystem.ECTypedKey key, IExtendedParameters extendedParameters) => throw new System.NotSupportedException();
        public override NavNode GetNodeByMoniker(RepositoryConnection connection, string moniker, IExtendedParameters extendedParameters) => throw new System.NotSupportedException();
        public override string GetMonikerByNode(RepositoryConnection connection, NavNode navNode, IExtendedParameters extendedParameters) => throw new System.NotSupportedException();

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
