// Stand-in for Bentley.ECObjects.Schema.ECType (EC framework): the base of the named EC types (the primitive types).
namespace Bentley.ECObjects.Schema
{
    public abstract class ECType : IECType
    {
        protected ECType(string name) { Name = name; }

        public string Name { get; }
    }
}
