namespace Bentley.DGNECPlugin
    {
    // The member of DgnECNativeHelpers that frees native user data, which the first commit lacks.
    internal static partial class DgnECNativeHelpers
        {
        /// <summary>Frees native memory the module allocated (operator delete).</summary>
        private static unsafe void Delete (void* memory)
            {
            HeapWrapper.Delete (memory);
            }
        }
    }
