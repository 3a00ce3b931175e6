// Stand-in for Bentley.EC.Persistence.Query.RelatedClassSpecifier (EC framework): a relationship class followed in a direction.
using Bentley.ECObjects.Schema;

namespace Bentley.EC.Persistence.Query
{
    public class RelatedClassSpecifier
    {
        public RelatedClassSpecifier(IECRelationshipClass relationshipClass, RelatedInstanceDirection direction)
        {
            RelationshipClass = relationshipClass;
            Direction = direction;
        }

        public IECRelationshipClass RelationshipClass { get; }
        public RelatedInstanceDirection Direction { get; }
        /// <summary>The direction the relationship is followed in (the same as Direction).</summary>
        public RelatedInstanceDirection RelatedDirection => Direction;
        public bool IsRelationshipPolyMorphic { get; set; }
        /// <summary>"Schema.xx.yy:Class" and the direction (">" forward, "<" backward), as DirectedRelationship writes it.</summary>
        public override string ToString() => (RelationshipClass == null ? "" : RelationshipClass.Schema?.FullName + ":" + RelationshipClass.Name) + (Direction == RelatedInstanceDirection.Forward ? ">" : "<");
    }
}
