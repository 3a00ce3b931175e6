namespace Bentley.DGNECPlugin
    {
    /// <summary>
    /// Event handler for 'GraphicalelementSelectionChanged'
    /// </summary>
    /// <param name="dragEvent"></param>
    public delegate void GraphicalElementSelectionChangedEventHandler ( bool dragEvent );
    }
