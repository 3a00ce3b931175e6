// Stand-in for the native MDL struct msElementDescr (MicroStation native API), used only through pointers.
public unsafe struct msElementDescr
{
    // Layout as the callers address it: the user data (graphics type) at byte 32, the element at byte 40.
    public msElementDescr* next;
    public msElementDescr* previous;
    /// <summary>GCHandle of the host stand-in's HostStandIn.ElementRecord this descriptor carries.</summary>
    public System.IntPtr record;
    public msElementDescr* firstElem;
    public int userData;
    public int reserved;
    public msElementUnion el;
    /// <summary>The descriptor's header: the element reference it was read from.</summary>
    public msElementDescrHeader h;

    /// <summary>The element data under its other (older) name.</summary>
    public msElementUnion entity => el;

    /// <summary>The model of the element the descriptor carries.</summary>
    public Bentley.Ustn.DgnModelRef* dgnModel =>
        record == System.IntPtr.Zero ? null : Mdl.ModelRefOf(((HostStandIn.ElementRecord)System.Runtime.InteropServices.GCHandle.FromIntPtr(record).Target).Model);
}
