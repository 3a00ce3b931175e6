namespace Bentley.DGNECPlugin
    {
    /// <summary>
    /// Delegate that will be called for each parent ECInstance when based on the traversal criteria. Return true to abort traversal.
    /// </summary>
    /// <param name="instanceArgs">This argument contains the DGN elementRef that attaches or stores the ECInstance being traversed.</param>
    /// <param name="loadModifiers">This flag is set if the ECInstance is supportive. See LoadModifiers.cs for a description of the flags available.</param>
    /// <param name="userValue">Caller-specific data that can be used by the caller's instance of the delegate and related call-chain</param>
    public delegate bool TraverseECInstancesDelegate ( InstanceArgs instanceArgs, Bentley.EC.Persistence.LoadModifiers loadModifiers, object userValue );
    }
