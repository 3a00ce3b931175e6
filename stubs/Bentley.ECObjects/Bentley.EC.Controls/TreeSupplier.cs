// Stand-in for Bentley.EC.Controls.TreeSupplier (EC framework): an extension that creates or loads the tree
// definitions of one tree type.
using Bentley.ECObjects.Instance;
using Bentley.ECSystem.Session;

namespace Bentley.EC.Controls
{
    public abstract class TreeSupplier
    {
        public abstract string Name { get; }
        /// <summary>Whether the supplier creates new trees (true unless it says otherwise).</summary>
        public virtual bool SupportsTreeCreation => true;
        /// <summary>The trees the supplier shows by default; none unless it gives some.</summary>
        public virtual TreeDefinition[] GetDefaultTrees(ECSession session) => new TreeDefinition[0];
        public abstract TreeDefinition CreateTreeDefinition(ECSession session);
        public abstract TreeDefinition LoadTreeDefinition(ECSession session, IECInstance instance);
        /// <summary>Whether a connection may hold the supplier's data (SetQuery is then called).</summary>
        public virtual bool MayHaveData(Bentley.ECSystem.Repository.RepositoryConnection connection) => true;
        /// <summary>Sets the query the supplier's trees run on a connection; nothing by default.</summary>
        public virtual void SetQuery(Bentley.ECSystem.Repository.RepositoryConnection connection, Bentley.EC.Persistence.Query.ECQuery query) { }
    }
}
