// Stand-in for Bentley.EC.Plugin.NavigationProvider (EC presentation framework): an [ECExtension] that gives the nodes of
// an EC navigation tree: the roots, the children and the parent of a node, and nodes by key or moniker.
using Bentley.Collections;
using Bentley.EC.Presentation.Navigation;
using Bentley.ECSystem;
using Bentley.ECSystem.Repository;
using Bentley.ECSystem.Session;

namespace Bentley.EC.Plugin
{
    public abstract class NavigationProvider
    {
        public abstract PageableContainer<NavNode> GetRootNodes(RepositoryConnection connection, IExtendedParameters extendedParameters);
        public abstract PageableContainer<NavNode> GetChildren(RepositoryConnection connection, NavNode navNode, int pageSize, IExtendedParameters extendedParameters);
        public abstract NavNode GetParent(RepositoryConnection connection, NavNode navNode, IExtendedParameters extendedParameters);
        public abstract NavNode GetNodeFromKey(RepositoryConnection connection, ECTypedKey key, IExtendedParameters extendedParameters);
        public abstract NavNode GetNodeByMoniker(RepositoryConnection connection, string moniker, IExtendedParameters extendedParameters);
        public abstract string GetMonikerByNode(RepositoryConnection connection, NavNode navNode, IExtendedParameters extendedParameters);
        public abstract ECPluginIdentifier GetECPluginIdentifier(ECSession session);

        /// <summary>The classes of the presentation options of the trees the provider builds (none by default).</summary>
        public virtual System.Collections.Generic.ICollection<Bentley.ECObjects.Schema.IECClass> GetTreePresentationOptionsInfo(RepositoryConnection connection, IExtendedParameters extendedParameters) =>
            new System.Collections.Generic.List<Bentley.ECObjects.Schema.IECClass>();
    }
}
