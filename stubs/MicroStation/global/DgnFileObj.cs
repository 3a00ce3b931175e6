// Stand-in for the native struct DgnFileObj (MicroStation native API), used only through pointers: a design file;
// the host stand-in hands out one per design file (NativeMethods.mdlModelRef_getDgnFile).
public struct DgnFileObj
{
    /// <summary>GCHandle of the host stand-in's HostStandIn.DesignFile.</summary>
    public System.IntPtr file;

    /// <summary>The cache of the file's non-model data.</summary>
    public static unsafe Bentley.DgnCache* getNonModelCache(Bentley.DgnFile* dgnFile) => Bentley.DgnFile.GetNonModelCache(dgnFile);
}
