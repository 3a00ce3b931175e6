/*
 * Holds the raw value of a native reference-counted pointer in a 4-byte sequential struct, with
 * copying and releasing done by native calls.
 */
using System.Runtime.InteropServices;
using Bentley.Geometry;
using static NativeMethods;

namespace Bentley
    {
    /// <summary>
    /// Structure representing the VALUE of a reference counted pointer.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size=4)]
    struct NativeHandle
        {
        internal int p;

        public static unsafe void CopyFrom(NativeHandle* destination, NativeHandle* source)
            {
            CopyNativeHandle(destination, source);
            }

        public static unsafe void Release(NativeHandle* handle)
            {
            ReleaseNativeHandle(handle);
            }
        }
    }
