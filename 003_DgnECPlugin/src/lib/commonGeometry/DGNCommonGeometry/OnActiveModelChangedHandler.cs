namespace Bentley.DGNECPlugin
    {
    /// <summary>
    /// A delegate representing a handler function for the OnActiveModelChanged event.
    /// </summary>
    public delegate void OnActiveModelChangedHandler ();
    }
