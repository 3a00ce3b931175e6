namespace Bentley.DGNECPlugin
    {
    // The member of DgnECNativeHelpers that frees native user data.
    internal static partial class DgnECNativeHelpers
        {
        /// <summary>Frees native memory the module allocated (operator delete).</summary>
        private static unsafe void Delete (void* memory)
            {
            // Only memory this module allocated may be passed here.
            HeapWrapper.Delete (memory);
            }
        }
    }
