// Stand-in for Bentley.EC.Persistence.Query.QueryHelper (EC framework): builds common queries.
using System.Linq;
using Bentley.ECObjects.Schema;

namespace Bentley.EC.Persistence.Query
{
    public static class QueryHelper
    {
        /// <summary>A query for the instances of the named classes of the schema.</summary>
        public static ECQuery CreateQuery(IECSchema schema, string[] classNames) =>
            new ECQuery(classNames.Select(schema.GetClass).Where(c => c != null).ToArray());

        /// <summary>Selects every relationship of the schema, with its related instances, along with the found ones.</summary>
        /// <summary>Same, the direction given as flags: 1 forward, 2 backward, 3 both.</summary>
        public static void SelectAllRelatedInstances(ECQuery query, IECSchema schema, bool selectAllProperties, int direction)
        {
            if ((direction & 1) != 0) SelectAllRelatedInstances(query, schema, selectAllProperties, RelatedInstanceDirection.Forward);
            if ((direction & 2) != 0) SelectAllRelatedInstances(query, schema, selectAllProperties, RelatedInstanceDirection.Backward);
        }

        /// <summary>Selects the logical children of the query's instances, down to the depth: the instances related to them
        /// forward through the embedding and holding relationships of their schemas.</summary>
        public static void SelectLogicalChildInstances(ECQuery query, Bentley.ECSystem.Repository.RepositoryConnection connection, bool selectAllProperties, int nestingDepth)
        {
            foreach (var searchClass in query.SearchClasses)
                AddLogicalChildren(query.SelectClause.SelectedRelatedInstances, searchClass, selectAllProperties, nestingDepth);
        }

        static void AddLogicalChildren(System.Collections.Generic.List<RelatedInstanceSelectCriteria> criteria, IECClass parentClass, bool selectAllProperties, int depth)
        {
            if (depth <= 0 || parentClass?.Schema == null) return;
            foreach (var relationship in parentClass.Schema.GetClasses().OfType<IECRelationshipClass>())
            {
                if (relationship.Strength == StrengthType.Referencing || !relationship.Source.SupportsClass(parentClass)) continue;
                foreach (var target in relationship.Target.GetClasses())
                {
                    var specifier = new QueryRelatedClassSpecifier(relationship, RelatedInstanceDirection.Forward, target.Class) { IsRelatedPolyMorphic = true };
                    var child = new RelatedInstanceSelectCriteria(specifier, selectAllProperties);
                    criteria.Add(child);
                    AddLogicalChildren(child.SelectedRelatedInstances, target.Class, selectAllProperties, depth - 1);
                }
            }
        }

        public static void SelectAllRelatedInstances(ECQuery query, IECSchema schema, bool selectAllProperties, RelatedInstanceDirection direction)
        {
            foreach (var relationship in schema.GetClasses().OfType<IECRelationshipClass>())
                query.SelectClause.SelectedRelatedInstances.Add(new RelatedInstanceSelectCriteria(
                    new QueryRelatedClassSpecifier(schema, null, relationship.Name, direction, null), selectAllProperties));
        }
    }
}
