using Bentley.Collections;

namespace Bentley.DGNECPlugin
    {
    // The member of DgnConnectionCreateContextAccessor its callers use.
    public partial class DgnConnectionCreateContextAccessor
        {
        /// <summary>The extended parameter name under which the connection's creation context is kept.</summary>
        public static string Value { get { return Key; } }
        }
    }
