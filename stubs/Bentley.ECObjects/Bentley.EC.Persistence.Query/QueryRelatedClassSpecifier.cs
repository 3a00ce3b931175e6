// Stand-in for Bentley.EC.Persistence.Query.QueryRelatedClassSpecifier (EC framework): which relationship class and
// related class a query follows, in which direction.
using Bentley.ECObjects.Schema;

namespace Bentley.EC.Persistence.Query
{
    public class QueryRelatedClassSpecifier
    {
        public QueryRelatedClassSpecifier(IECSchema schema, string relationshipSchemaName, string relationshipClassName, RelatedInstanceDirection direction, string relatedClassName)
        {
            RelationshipClass = schema.GetClass(relationshipClassName) as IECRelationshipClass;
            RelatedClass = schema.GetClass(relatedClassName);
            Direction = direction;
        }

        public QueryRelatedClassSpecifier(IECRelationshipClass relationshipClass, RelatedInstanceDirection direction, IECClass relatedClass)
        {
            RelationshipClass = relationshipClass;
            RelatedClass = relatedClass;
            Direction = direction;
        }

        public IECRelationshipClass RelationshipClass { get; }
        public IECClass RelatedClass { get; }
        public RelatedInstanceDirection Direction { get; }
        public bool IsRelationshipPolyMorphic { get; set; }
        public bool IsRelatedPolyMorphic { get; set; }
    }
}
