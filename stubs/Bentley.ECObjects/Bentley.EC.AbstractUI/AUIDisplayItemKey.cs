// Stand-in for the key of an EC browser display item (EC framework, Bentley.EC.AbstractUI): the type system that made
// the item, the schema and class of what it shows, and its id.
namespace Bentley.EC.AbstractUI
{
    public class AUIDisplayItemKey
    {
        public AUIDisplayItemKey(string typeSystem, string schemaName, string className, string id)
        {
            TypeSystem = typeSystem;
            SchemaName = schemaName;
            ClassName = className;
            Id = id;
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
