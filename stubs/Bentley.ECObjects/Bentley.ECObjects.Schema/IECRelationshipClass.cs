// Stand-in for Bentley.ECObjects.Schema.IECRelationshipClass (EC framework): a class relating source to target instances.
namespace Bentley.ECObjects.Schema
{
    public interface IECRelationshipClass : IECClass
    {
        ECRelationshipConstraint Source { get; }
        ECRelationshipConstraint Target { get; }
        StrengthType Strength { get; }
    }
}
