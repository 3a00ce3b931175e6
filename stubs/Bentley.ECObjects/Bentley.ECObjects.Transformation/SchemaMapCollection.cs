// Stand-in for Bentley.ECObjects.Transformation.SchemaMapCollection (EC framework: schema transformation: the schema maps of an update).
namespace Bentley.ECObjects.Transformation
{
    public class SchemaMapCollection : System.Collections.Generic.List<SchemaMap>
    {
        /// <summary>The map of the source schema of that full name; null when the collection has none.</summary>
        public IECSchemaMap this[string sourceSchemaFullName] => Find(m => m.SourceSchemaFullName == sourceSchemaFullName);
    }
}
