namespace Bentley.DGNECPlugin
    {
    /// <summary>
    /// Delegate that will be called for each parent ECInstance when based on the traversal criteria. Return true to abort traversal.
    /// </summary>
    /// <param name="relationArgs">This argument contains the DGN elementRef that attaches or stores the ECInstance being traversed.</param>
    /// <param name="extendedRelationshipData">Extra data identifying the relationship being traversed.</param>
    /// <param name="userValue">Caller-specific data that can be used by the caller's instance of the delegate and related call-chain.</param>
    public delegate bool TraverseRelatedInstancesDelegate ( RelationArgs relationArgs, ExtendedRelationshipData extendedRelationshipData, object userValue );
    }
