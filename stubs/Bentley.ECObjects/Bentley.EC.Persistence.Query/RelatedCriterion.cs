// Stand-in for Bentley.EC.Persistence.Query.RelatedCriterion (EC framework: queries: a where-criterion on the instances related to a candidate).
namespace Bentley.EC.Persistence.Query
{
    public class RelatedCriterion : WhereCriterion
    {
        public RelatedCriterion(QueryRelatedClassSpecifier relatedClassSpecifier)
        {
            RelatedClassSpecifier = relatedClassSpecifier;
        }

        public QueryRelatedClassSpecifier RelatedClassSpecifier { get; }
        /// <summary>The criteria the related instances must meet.</summary>
        public WhereCriteria RelatedWhereCriteria { get; } = new WhereCriteria();

        /// <summary>Related instances are only known to the repository: the query's EvaluationHelper evaluates it.</summary>
        public override bool Matches(Bentley.ECObjects.Instance.IECInstance instance) =>
            throw new System.NotSupportedException("a related criterion is evaluated by the repository's EvaluationHelper");
    }
}
