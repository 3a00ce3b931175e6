// Stand-in for the EC framework's cardinality and direction helpers of IECRelationshipClass.
namespace Bentley.ECObjects.Schema
{
    public static class ECRelationshipClassExtensions
    {
        /// <summary>Many sources to one target.</summary>
        public static bool IsManyToOne(this IECRelationshipClass relationshipClass) =>
            relationshipClass.Source.UpperLimit > 1 && relationshipClass.Target.UpperLimit == 1;

        /// <summary>One source to many targets.</summary>
        public static bool IsOneToMany(this IECRelationshipClass relationshipClass) =>
            relationshipClass.Source.UpperLimit == 1 && relationshipClass.Target.UpperLimit > 1;

        extension(IECRelationshipClass relationshipClass)
        {
            /// <summary>The direction the strength of the relationship runs in (from source to target, the default).</summary>
            public Bentley.EC.Persistence.Query.RelatedInstanceDirection StrengthDirection =>
                (relationshipClass as ECRelationshipClass)?.StrengthDirection ?? Bentley.EC.Persistence.Query.RelatedInstanceDirection.Forward;
        }
    }
}
