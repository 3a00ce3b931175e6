// Stand-in for Bentley.EC.Persistence.Query.RelatedInstanceSelectCriteria (EC framework): related instances a query
// selects with the found ones (the in-memory instances carry their relationship instances already).
using System.Collections.Generic;

namespace Bentley.EC.Persistence.Query
{
    public class RelatedInstanceSelectCriteria : SelectCriteria
    {
        public RelatedInstanceSelectCriteria(QueryRelatedClassSpecifier relatedClassSpecifier, bool selectAllProperties)
        {
            RelatedClassSpecifier = relatedClassSpecifier;
            SelectAllProperties = selectAllProperties;
        }

        public QueryRelatedClassSpecifier RelatedClassSpecifier { get; }
    }
}
