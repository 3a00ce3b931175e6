using Bentley.ECObjects.Instance;

namespace Bentley.DGNECPlugin
    {
    /// <summary>
    /// Event handler for 'CreateInstance'
    /// </summary>
    /// <param name="inst">ECInstance that was created</param>
    public delegate void CreateInstanceEventHandler ( IECInstance inst );
    }
