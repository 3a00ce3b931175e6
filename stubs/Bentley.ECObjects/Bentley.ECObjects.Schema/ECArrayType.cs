// Stand-in for the EC framework's array type: the type of a property holding a list of primitive or struct values.
namespace Bentley.ECObjects.Schema
{
    public class ECArrayType : IECArrayType
    {
        public ECArrayType(IECType elementType)
        {
            ElementType = elementType;
        }

        /// <summary>A primitive type or a struct class.</summary>
        public IECType ElementType { get; }

        public string Name => ElementType.Name + "[]";

        public override string ToString() => Name;
    }
}
