using System;

namespace Bentley.DGNECPlugin
{
    /// <summary>
    /// Thrown by the DgnEC persistence provider when an ECInstance cannot be mapped to its element.
    /// </summary>
    public class DgnECPersistenceProviderException : Exception
    {
        public DgnECPersistenceProviderException (string message) : base (message) { }
    }
}
