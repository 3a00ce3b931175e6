// Stand-in for Bentley.ECObjects.Schema.ECRelationshipClass (EC framework): an in-memory relationship class; its
// instances are ECRelationshipInstances.
using Bentley.ECObjects.Instance;

namespace Bentley.ECObjects.Schema
{
    public class ECRelationshipClass : ECClass, IECRelationshipClass
    {
        public ECRelationshipClass(string name) : base(name) { }

        public ECRelationshipConstraint Source { get; } = new ECRelationshipConstraint();
        public ECRelationshipConstraint Target { get; } = new ECRelationshipConstraint();
        public StrengthType Strength { get; set; } = StrengthType.Referencing;

        /// <summary>The direction the strength runs in.</summary>
        public Bentley.EC.Persistence.Query.RelatedInstanceDirection StrengthDirection { get; set; } = Bentley.EC.Persistence.Query.RelatedInstanceDirection.Forward;

        public new IECInstance CreateInstance() => new ECRelationshipInstance(this);
    }
}
