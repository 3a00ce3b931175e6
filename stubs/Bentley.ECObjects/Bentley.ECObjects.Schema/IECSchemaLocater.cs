// Stand-in for Bentley.ECObjects.Schema.IECSchemaLocater (EC framework): finds a schema by name and version;
// registered with ECObjects.AddSchemaLocater.
namespace Bentley.ECObjects.Schema
{
    public interface IECSchemaLocater
    {
        /// <summary>Locaters with a higher priority are asked first.</summary>
        int GetPriority(object context);
        IECSchema LocateSchema(string schemaName, int versionMajor, int versionMinor, SchemaMatchType matchType, IECSchema parentSchema, object context);
    }
}
