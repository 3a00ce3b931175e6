// Stand-in for Bentley.ECObjects.XML.IECDeserializationFilter (EC framework): a filter handed to a reader of stored
// instances, saying which properties it keeps.
namespace Bentley.ECObjects.XML
{
    public interface IECDeserializationFilter
    {
    }
}
