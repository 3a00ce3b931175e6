// Stand-in for Bentley.EC.Persistence.Query.QueryRelatedClassSpecifier (EC framework): which relationship class and
// related class a query follows, in which direction.
using Bentley.ECObjects.Schema;

namespace Bentley.EC.Persistence.Query
{
    /// <summary>
    /// Holds the relationship, direction and related class a query follows; given no related class
    /// name, the name-based constructor picks the first class at the relationship's far end,
    /// polymorphically.
    /// </summary>
    public class QueryRelatedClassSpecifier : RelatedClassSpecifier
    {
        public QueryRelatedClassSpecifier(IECSchema schema, string relationshipSchemaName, string relationshipClassName, RelatedInstanceDirection direction, string relatedClassName)
            : base(schema.GetClass(relationshipClassName) as IECRelationshipClass, direction)
        {
            RelatedClass = relatedClassName == null ? null : schema.GetClass(relatedClassName);
            // no related class named: the class at the relationship's other end, and its subclasses
            if (RelatedClass != null || RelationshipClass == null) return;
            RelatedClass = System.Linq.Enumerable.FirstOrDefault(System.Linq.Enumerable.Select(
                (direction == RelatedInstanceDirection.Forward ? RelationshipClass.Target : RelationshipClass.Source).GetClasses(), c => c.Class));
            IsRelatedPolyMorphic = true;
        }

        public QueryRelatedClassSpecifier(IECRelationshipClass relationshipClass, RelatedInstanceDirection direction, IECClass relatedClass)
            : base(relationshipClass, direction)
        {
            RelatedClass = relatedClass;
        }

        public QueryRelatedClassSpecifier(IECRelationshipClass relationshipClass, bool isRelationshipPolymorphic, RelatedInstanceDirection direction, IECClass relatedClass, bool isRelatedPolymorphic)
            : this(relationshipClass, direction, relatedClass)
        {
            IsRelationshipPolyMorphic = isRelationshipPolymorphic;
            IsRelatedPolyMorphic = isRelatedPolymorphic;
        }

        public IECClass RelatedClass { get; }
        public bool IsRelatedPolyMorphic { get; set; }
    }
}
