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

        /// <summary>Whether the where criteria hold an instance id expression, which then constrains the query to those ids.</summary>
        public static bool IsConstrainedByInstanceId(WhereCriteria whereCriteria, out ECInstanceIdExpression instanceIdExpression)
        {
            instanceIdExpression = whereCriteria?.OfType<ECInstanceIdExpression>().FirstOrDefault();
            return instanceIdExpression != null;
        }
    }
}
