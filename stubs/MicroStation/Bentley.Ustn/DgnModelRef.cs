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
    }
}
