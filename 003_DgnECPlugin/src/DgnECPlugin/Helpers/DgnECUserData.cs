using System;
using System.Runtime.InteropServices;

namespace Bentley.DGNECPlugin
    {
    /// <summary>
    /// The plugin's native user data on an MSDgnFile (seen only through pointers): its native vtable, then the
    /// GCHandle (as IntPtr) of the managed object it keeps alive.
    /// </summary>
    [StructLayout (LayoutKind.Sequential)]
    internal struct DGNECFileUserData
        {
        public IntPtr vtable;
        public IntPtr managedRoot;
        }

    /// <summary>
    /// The plugin's native user data on a DgnCache (seen only through pointers): its native vtable, then the
    /// GCHandle (as IntPtr) of the managed object it keeps alive.
    /// </summary>
    [StructLayout (LayoutKind.Sequential)]
    internal struct DgnECCacheUserData
        {
        public IntPtr vtable;
        public IntPtr managedRoot;
        }
    }
