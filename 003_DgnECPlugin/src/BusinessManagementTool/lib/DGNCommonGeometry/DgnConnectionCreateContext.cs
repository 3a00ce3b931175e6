namespace Bentley.DGNECPlugin
    {
    /// <summary>
    /// An enumeration containing values representing the possible contexts in which a DgnRepositoryConnection might be created.
    /// </summary>
    public enum DgnConnectionCreateContext
        {
        /// <summary>
        /// Creation within the context of loading a tree definition.
        /// </summary>
        TreeDefinitionLoading,
        };
    }
