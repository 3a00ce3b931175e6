// Stand-in for Bentley.ECSystem.ECTypedKey (EC framework): the key of what a navigation node or a policy request
// names: the type system that made it, the schema and class, and the id (an instance's key: its class and id).
using Bentley.ECObjects.Instance;

namespace Bentley.ECSystem
{
    public class ECTypedKey
    {
        public ECTypedKey(string typeSystem, string schemaName, string className, string id)
        {
            TypeSystem = typeSystem;
            SchemaName = schemaName;
            ClassName = className;
            Id = id;
        }

        public ECTypedKey(IECInstance instance)
            : this("ECInstance", instance.ClassDefinition.Schema?.Name ?? "", instance.ClassDefinition.Name, instance.InstanceId)
        {
        }

        public string TypeSystem { get; }
        public string SchemaName { get; }
        public string ClassName { get; }
        public string Id { get; }
        /// <summary>The ECInstanceId of the instance the key names (its Id).</summary>
        public string InstanceId => Id;

        public override string ToString() => TypeSystem + ":" + SchemaName + "." + ClassName + ":" + Id;
    }
}
