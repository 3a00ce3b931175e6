// Stand-in for Bentley.ECObjects.Schema.ECRelationshipConstraintClass (EC framework): one class of a relationship end.
namespace Bentley.ECObjects.Schema
{
    public class ECRelationshipConstraintClass : IECRelationshipConstraintClass
    {
        public ECRelationshipConstraintClass(IECClass ecClass) { Class = ecClass; }

        public IECClass Class { get; }
    }
}
