// Stand-in for the native struct Bentley.Ustn.DgnCache (MicroStation native API), used only through pointers: the
// element cache of a model; the host stand-in hands out one per model (NativeMethods.mdlModelRef_getCache).
using System;

namespace Bentley.Ustn
{
    public struct DgnCache
    {
        /// <summary>GCHandle of the host stand-in's HostStandIn.ModelRecord.</summary>
        public IntPtr model;
    }
}
