namespace Bentley.DGNECPlugin
{
    /// <summary>
    /// What a dependency change did to the element an ECInstance or ECRelationship is stored on.
    /// </summary>
    public enum DependencyChangeStatus
    {
        None,
        Changed,
        Deleted,
        Copied,
        Moved,
    }
}
