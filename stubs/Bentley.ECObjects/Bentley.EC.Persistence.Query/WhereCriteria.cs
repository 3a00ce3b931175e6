// Stand-in for Bentley.EC.Persistence.Query.WhereCriteria (EC framework): the conditions of a query, all to be met.
using System.Collections.Generic;

namespace Bentley.EC.Persistence.Query
{
    public class WhereCriteria : List<WhereCriterion>
    {
        readonly Dictionary<int, LogicalOperator> operators = new Dictionary<int, LogicalOperator>();

        /// <summary>Sets how the criterion at the index combines with the next one (And by default).</summary>
        public void SetLogicalOperatorAfter(int index, LogicalOperator logicalOperator) => operators[index] = logicalOperator;

        public LogicalOperator GetLogicalOperatorAfter(int index) => operators.TryGetValue(index, out var op) ? op : LogicalOperator.And;
    }
}
