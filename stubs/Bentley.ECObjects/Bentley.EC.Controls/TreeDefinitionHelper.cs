// Stand-in for Bentley.EC.Controls.TreeDefinitionHelper (EC framework: EC browser: helpers of tree suppliers).
using Bentley.ECObjects.Schema;
using Bentley.ECSystem.Repository;

namespace Bentley.EC.Controls
{
    public class TreeDefinitionHelper
    {
        /// <summary>The class of that name in the schema of the tree definitions; null when it has none.</summary>
        public static IECClass GetClassFromSchemaInRepository(RepositoryConnection connection, IECSchema schema, string className) => schema[className];
    }
}
