// Stand-in for Bentley.ECObjects.XML.IECDeserializationFilter (EC framework): a filter handed to a reader of stored
// instances, saying which properties it keeps.
namespace Bentley.ECObjects.XML
{
    public interface IECDeserializationFilter
    {
        bool AcceptableSchema(Bentley.ECObjects.Schema.IECSchema schema);
        bool AcceptableClass(Bentley.ECObjects.Schema.IECSchema schema, string className);
        bool AcceptableProperty(Bentley.ECObjects.Instance.IECNamedValueContainer container, string propertyName);
    }
}
