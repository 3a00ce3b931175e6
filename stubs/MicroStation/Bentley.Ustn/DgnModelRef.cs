// Stand-in for the native struct Bentley.Ustn.DgnModelRef (MicroStation native API), used only through pointers: the
// host stand-in hands out one per model of its design file (Mdl.mdlModelRef_getActive), holding that model.
using System;

namespace Bentley.Ustn
{
    public struct DgnModelRef
    {
        /// <summary>GCHandle of the host stand-in's HostStandIn.ModelRecord.</summary>
        public IntPtr model;

        /// <summary>Managed value form of a model ref (C++/CLI wrappers): the native pointer it wraps.</summary>
        public IntPtr m_value;
        public static DgnModelRef Null => default(DgnModelRef);

        /// <summary>The element cache of the model (null for a model ref that holds none).</summary>
        public unsafe Bentley.DgnCache* GetCache() =>
            model == IntPtr.Zero ? null : Bentley.DgnCache.For((HostStandIn.ModelRecord)System.Runtime.InteropServices.GCHandle.FromIntPtr(model).Target);
    }
}
