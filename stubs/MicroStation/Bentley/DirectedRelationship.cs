// Stand-in for Bentley.DirectedRelationship (native EC-on-DGN library (ECXAttributes), reached from mixed-mode code in namespace Bentley: a relationship class taken in one direction).
using Bentley.ECObjects.Schema;
using Bentley.EC.Persistence.Query;

namespace Bentley
{
    public class DirectedRelationship
    {
        public DirectedRelationship(IECRelationshipClass relationshipClass, RelatedInstanceDirection direction)
        {
            RelationshipClass = relationshipClass;
            RelatedDirection = direction;
        }

        public IECRelationshipClass RelationshipClass { get; }
        public RelatedInstanceDirection RelatedDirection { get; }

        /// <summary>The relationship and direction a query follows.</summary>
        public static implicit operator DirectedRelationship(RelatedClassSpecifier specifier) =>
            specifier == null ? null : new DirectedRelationship(specifier.RelationshipClass, specifier.Direction);

        /// <summary>The same relationship taken in the other direction.</summary>
        public DirectedRelationship ConstructInverse() => new DirectedRelationship(RelationshipClass,
            RelatedDirection == RelatedInstanceDirection.Forward ? RelatedInstanceDirection.Backward : RelatedInstanceDirection.Forward);

        public override bool Equals(object obj) => obj is DirectedRelationship other && Equals(RelationshipClass, other.RelationshipClass) && RelatedDirection == other.RelatedDirection;
        public override int GetHashCode() => (RelationshipClass?.GetHashCode() ?? 0) ^ RelatedDirection.GetHashCode();
        public override string ToString() => (RelationshipClass == null ? "" : RelationshipClass.Schema?.FullName + ":" + RelationshipClass.Name) + (RelatedDirection == RelatedInstanceDirection.Forward ? ">" : "<");
    }
}
