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
        public static void SelectAllRelatedInstances(ECQuery query, IECSchema schema, bool selectAllProperties, RelatedInstanceDirection direction)
        {
            foreach (var relationship in schema.GetClasses().OfType<IECRelationshipClass>())
                query.SelectClause.SelectedRelatedInstances.Add(new RelatedInstanceSelectCriteria(
                    new QueryRelatedClassSpecifier(schema, null, relationship.Name, direction, null), selectAllProperties));
        }
    }
}
