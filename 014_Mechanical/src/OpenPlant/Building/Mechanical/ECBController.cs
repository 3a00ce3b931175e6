using System;
using System.Collections.Generic;

using Bentley.EC.Controls;
using Bentley.ECSystem.Repository;

namespace Bentley.Building.Mechanical.Api
{
    /// <summary>
    /// The tree definitions shown for the repository connections (BMECApi.DgnTree).
    /// </summary>
    public static class ECBController
    {
        static Dictionary<RepositoryConnection, TreeDefinition> s_treeDefinitions = new Dictionary<RepositoryConnection, TreeDefinition>();

        public static void SetTreeDefinitionForConnection(RepositoryConnection connection, TreeDefinition treeDefinition)
        {
            s_treeDefinitions[connection] = treeDefinition;
        }

        /// <summary>
        /// Returns the tree definition of the connection, or null.
        /// </summary>
        public static TreeDefinition GetTreeDefinitionForConnection(RepositoryConnection connection)
        {
            TreeDefinition treeDefinition;
            return (null != connection && s_treeDefinitions.TryGetValue(connection, out treeDefinition)) ? treeDefinition : null;
        }
    }
}
