// Stand-in for Bentley.ECObjects.Schema.IECRelationshipConstraintClass (EC framework): a class allowed at one end of a relationship.
namespace Bentley.ECObjects.Schema
{
    public interface IECRelationshipConstraintClass
    {
        IECClass Class { get; }
    }
}
