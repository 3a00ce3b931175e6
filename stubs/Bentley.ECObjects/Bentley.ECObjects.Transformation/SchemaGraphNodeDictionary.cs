// Stand-in for Bentley.ECObjects.Transformation.SchemaGraphNodeDictionary (EC framework: schema transformation: the schemas of an import by name).
namespace Bentley.ECObjects.Transformation
{
    public class SchemaGraphNodeDictionary : System.Collections.Generic.Dictionary<string, SchemaGraphNode>
    {
    }
}
