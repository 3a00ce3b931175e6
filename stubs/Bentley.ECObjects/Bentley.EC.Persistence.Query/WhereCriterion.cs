// Stand-in for Bentley.EC.Persistence.Query.WhereCriterion (EC framework): one condition of a query's where clause.
using Bentley.ECObjects.Instance;

namespace Bentley.EC.Persistence.Query
{
    public abstract class WhereCriterion
    {
        /// <summary>True when the instance meets the condition.</summary>
        public abstract bool Matches(IECInstance instance);
    }
}
