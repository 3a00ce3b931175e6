// Stand-in for Bentley.ECObjects.Transformation.SchemaMapCollection (EC framework: schema transformation: the schema maps of an update).
namespace Bentley.ECObjects.Transformation
{
    public class SchemaMapCollection : System.Collections.Generic.List<SchemaMap>
    {
    }
}
