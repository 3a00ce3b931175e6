// Stand-in for Bentley.ECObjects.Schema.IExtensibleMetadata (EC framework): schema items that carry custom attributes.
namespace Bentley.ECObjects.Schema
{
    public interface IExtensibleMetadata
    {
    }
}
