// Stand-in for Bentley.EC.Persistence.Query.WhereCriteria (EC framework): the conditions of a query, all to be met.
using System.Collections.Generic;

namespace Bentley.EC.Persistence.Query
{
    public class WhereCriteria : List<WhereCriterion>
    {
    }
}
