// Stand-in for Bentley.EC.Controls.TreeDefinitionPersistenceExtension (EC framework: EC browser: an extension that says where tree definitions are stored and opens the connections to that store).
using System.Collections.Generic;
using Bentley.Collections;
using Bentley.ECSystem.Repository;
using Bentley.ECSystem.Session;

namespace Bentley.EC.Controls
{
    public abstract class TreeDefinitionPersistenceExtension
    {
        /// <summary>Opens the connections in which tree definitions are stored.</summary>
        public abstract class ConnectionProvider
        {
            public virtual bool IsReadOnly => false;
            public abstract List<RepositoryConnection> OpenConnections(ECSession session, IExtendedParameters extendedParameters);
        }

        public abstract string CommandName { get; }
        public abstract string ToolTipText { get; }
        public abstract ConnectionProvider GetDefaultConnectionProvider(ECSession session, IExtendedParameters extendedParameters);
        public virtual int ConnectionProviderCount => 1;
        public virtual int LoadingPriority => 0;
        public virtual bool IsEnabled() => true;
    }
}
