// Stand-in for Bentley.SchemaCacheAdapter (native EC-on-DGN library (ECXAttributes), reached from mixed-mode code in namespace Bentley: base of the adapter that finds schemas stored in a design file).
namespace Bentley
{
    public abstract class SchemaCacheAdapter
    {
        public abstract string GetKeyForSchema(Bentley.ECObjects.Schema.IECSchema schema);
        public abstract Bentley.ECObjects.Schema.IECSchema GetSchemaByKey(string schemaKey);
    }
}
