// Stand-in for the native struct DgnFileObj (MicroStation native API), used only through pointers: a design file;
// the host stand-in hands out one per design file (NativeMethods.mdlModelRef_getDgnFile).
public struct DgnFileObj
{
    /// <summary>GCHandle of the host stand-in's HostStandIn.DesignFile.</summary>
    public System.IntPtr file;
}
