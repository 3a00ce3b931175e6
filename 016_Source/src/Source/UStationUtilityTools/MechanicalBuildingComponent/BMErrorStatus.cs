namespace Bentley.Building.Mechanical.Components
    {
    /// <summary>
    /// Every failure code is negative; only None, and its alias Success, is zero.
    /// </summary>
    public enum BMErrorStatus
        {
        CannotWriteToModel = -9,
        NoInstance = -8,
        InvalidInstance = -7,
        ComponentReadOnly = -6,
        NoNetworkSegment = -5,
        NoNetworkSystem = -4,
        PlugInException = -3,
        ScriptNotAvailable = -2,
        ScriptFailure = -1,
        None = 0,
        ObjectDisposed = -11,
        CannotAddHandler = -10,
        // names the callers in 014/015/023 use; a name that means an existing member has its value
        ErrInInitialization = -12,
        Success = None,
        }
    }
