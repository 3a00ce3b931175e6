// Stand-in for the native MDL struct MdlDisplayPath (MicroStation native API), used only through pointers: a path to an
// element of a model (Mdl.mdlDisplayPath_new).
using System;

public struct MdlDisplayPath
{
    /// <summary>The id of the element.</summary>
    public long elementId;

    /// <summary>GCHandle of the host stand-in's HostStandIn.ModelRecord (as DgnModelRef.model).</summary>
    public IntPtr model;
}
