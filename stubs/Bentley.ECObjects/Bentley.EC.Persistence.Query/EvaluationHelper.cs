// Stand-in for Bentley.EC.Persistence.Query.EvaluationHelper (EC framework: queries: evaluates where-criteria on instances).
using System.Linq;
using Bentley.ECObjects.Instance;

namespace Bentley.EC.Persistence.Query
{
    public abstract class EvaluationHelper
    {
        /// <summary>Whether the instance meets the criterion on its related instances; only the repository knows them.</summary>
        public abstract bool EvaluateRelationalExpression(IECInstance instance, IECModel model, RelatedCriterion relatedCriterion);

        /// <summary>Whether the instance's id is one the expression names.</summary>
        public virtual bool EvaluateECInstanceIdExpression(IECInstance instance, ECInstanceIdExpression instanceIdExpression) =>
            instanceIdExpression.Matches(instance);

        /// <summary>Whether the instance id is one the expression names.</summary>
        public virtual bool EvaluateECInstanceIdExpression(string instanceId, ECInstanceIdExpression instanceIdExpression) =>
            instanceIdExpression.InstanceIdSet.Contains(instanceId);

        /// <summary>Whether the instance meets every criterion of the where criteria (none: it does); related criteria
        /// and instance id expressions are evaluated by this helper, the others by themselves.</summary>
        public bool EvaluateWhereCriteria(IECModel model, IECInstance instance, WhereCriteria whereCriteria)
        {
            if (whereCriteria == null || whereCriteria.Count == 0) return true;
            // criteria joined by Or form groups; the instance meets the clause when it meets every criterion of a group
            bool group = true;
            for (int index = 0; index < whereCriteria.Count; ++index)
            {
                var criterion = whereCriteria[index];
                group = group && (criterion is RelatedCriterion related ? EvaluateRelationalExpression(instance, model, related)
                    : criterion is ECInstanceIdExpression idExpression ? EvaluateECInstanceIdExpression(instance, idExpression)
                    : criterion.Matches(instance));
                if (index == whereCriteria.Count - 1 || whereCriteria.GetLogicalOperatorAfter(index) == LogicalOperator.Or)
                {
                    if (group) return true;
                    group = true;
                }
            }
            return false;
        }

        /// <summary>Whether the where criteria hold an instance id expression, which then constrains the query to those ids.</summary>
        public static bool IsConstrainedByInstanceId(WhereCriteria whereCriteria, out ECInstanceIdExpression instanceIdExpression)
        {
            instanceIdExpression = whereCriteria?.OfType<ECInstanceIdExpression>().FirstOrDefault();
            return instanceIdExpression != null;
        }
    }
}
