// Stand-in for Bentley.ECObjects.Schema.IECArrayType (EC framework): the type of an array property, with the type of its elements.
namespace Bentley.ECObjects.Schema
{
    public interface IECArrayType : IECType
    {
        IECType ElementType { get; }
    }
}
