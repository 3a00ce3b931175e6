// Stand-in for Bentley.ECObjects.Schema.IECType (EC framework): the type of an EC property.
namespace Bentley.ECObjects.Schema
{
    public interface IECType
    {
        string Name { get; }
    }
}
