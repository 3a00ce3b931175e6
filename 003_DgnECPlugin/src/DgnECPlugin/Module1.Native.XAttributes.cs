using System.Runtime.InteropServices;
using Bentley;
using Bentley.Ustn;
using Bentley.Ustn.Element;

// The MicroStation native functions on XAttributes that the plugin's mixed-mode code calls (as Module1.x, or unqualified
// through "using static Module1"): native entry points, so they run only inside MicroStation. The module's operator
// new/delete wrap the allocation functions of Module1.Host.cs.
internal static unsafe partial class Module1
{
    [DllImport (Ustation, CallingConvention = CallingConvention.Cdecl)] internal static extern uint XAttributeHandle_getId (XAttributeHandle* xAttr);
    [DllImport (Ustation, CallingConvention = CallingConvention.Cdecl)] internal static extern uint XAttributeHandle_getHandlerId (XAttributeHandle* xAttr);
    [DllImport (Ustation, CallingConvention = CallingConvention.Cdecl)] internal static extern IElementRef* XAttributeHandle_getElementRef (XAttributeHandle* xAttr);
    [DllImport (Ustation, CallingConvention = CallingConvention.Cdecl)] internal static extern void* XAttributeHandle_getData (XAttributeHandle* xAttr);
    [DllImport (Ustation, CallingConvention = CallingConvention.Cdecl)] internal static extern uint XAttributeHandle_getSize (XAttributeHandle* xAttr);
    [DllImport (Ustation, CallingConvention = CallingConvention.Cdecl)] internal static extern XAttributeHandle* XAttributeHandle_create (IElementRef* elementRef, uint handlerId, uint xAttrId);
    [DllImport (Ustation, CallingConvention = CallingConvention.Cdecl)] internal static extern void XAttributeHandle_free (XAttributeHandle* xAttr);
    [DllImport (Ustation, CallingConvention = CallingConvention.Cdecl)] internal static extern uint XAttributeIter_getId (ElemHandle.XAttributeIter* iter);
    [DllImport (Ustation, CallingConvention = CallingConvention.Cdecl)] internal static extern int mdlElement_touchXAttribute (IElementRef* elementRef, uint handlerId, uint xAttrId);
    [DllImport (Ustation, CallingConvention = CallingConvention.Cdecl)] internal static extern int mdlPersistentElementPath_toString (PersistentElementPath* path, int format, int homeModelId, char* buffer, int bufferSize);

    /// <summary>The C++ operator new of the mixed-mode module.</summary>
    internal static void* @new (uint size) { return operator_new (size); }

    /// <summary>The C++ operator delete of the mixed-mode module.</summary>
    internal static void delete (void* memory) { operator_delete (memory); }

    /// <summary>The handler id of the XAttributes that hold the plugin's relationship blocks (major id 22271, minor 5).</summary>
    internal const uint ECRelationshipBlockHandlerId = (22271u << 16) | 5u;

    /// <summary>The handler id of the XAttributes that hold ECInstances (major id 22271, minor 3).</summary>
    internal const uint ECInstanceHandlerId = (22271u << 16) | 3u;
}

// The plugin's native relationship-block layer (the XAttributes that hold a relationship's element paths): read and
// written through these entry points of the mixed-mode module.
internal static unsafe partial class Module1
{
    const string DgnECPluginNative = "DgnECPlugin.native.dll";

    [DllImport (DgnECPluginNative, CallingConvention = CallingConvention.Cdecl)] internal static extern int ECRelationshipBlock_readHeader (XAttributeHandle* xAttr, uint* blockSetId, uint* pepStartOffset, uint* pepCount, int* flags);
    [DllImport (DgnECPluginNative, CallingConvention = CallingConvention.Cdecl)] internal static extern int ECRelationshipBlock_readRelation (XAttributeHandle* xAttr, char* relationshipClassFullName, int fullNameSize, int* direction, char* localKey, int localKeySize);
    [DllImport (DgnECPluginNative, CallingConvention = CallingConvention.Cdecl)] internal static extern int ECRelationshipBlock_readPep (Bentley.DGNECPlugin.ECRelationshipBlockXAttributeInstance* block, uint index, uint* offset, uint* size, uint* orderId, int* modelId, char* pepString, int pepStringSize, char* name, int nameSize);
    [DllImport (DgnECPluginNative, CallingConvention = CallingConvention.Cdecl)] internal static extern int ECRelationshipBlock_create (IElementRef* elementRef, uint blockSetId, [MarshalAs (UnmanagedType.LPWStr)] string relationshipClassFullName, int direction, [MarshalAs (UnmanagedType.LPWStr)] string localKey, int flags, uint* newXAttrId);
    [DllImport (DgnECPluginNative, CallingConvention = CallingConvention.Cdecl)] internal static extern int ECRelationshipBlock_appendPep (IElementRef* elementRef, uint xAttrId, IElementRef* target, DgnModelRef* targetModel, [MarshalAs (UnmanagedType.LPWStr)] string targetLocalKey, uint orderId, [MarshalAs (UnmanagedType.LPWStr)] string name, uint* offset, uint* size);
    [DllImport (DgnECPluginNative, CallingConvention = CallingConvention.Cdecl)] internal static extern int ECRelationshipBlock_removePep (IElementRef* elementRef, uint xAttrId, uint offset, uint size);
    [DllImport (DgnECPluginNative, CallingConvention = CallingConvention.Cdecl)] internal static extern int ECRelationshipBlock_delete (IElementRef* elementRef, uint xAttrId);
}

internal static unsafe partial class Module1
{
}

// Scanning, model iteration, locate and completion bar entry points of the mixed-mode module.
internal static unsafe partial class Module1
{
    [DllImport (DgnECPluginNative, CallingConvention = CallingConvention.Cdecl)] internal static extern void IndexerDgnCacheTracker_attach (Bentley.DgnCache* dgnCache);
    [DllImport (Ustation, CallingConvention = CallingConvention.Cdecl)] internal static extern void mdlDialog_completionBarUpdate (guidialog* dialog, sbyte* message, int percentComplete);

    /// <summary>The size of the native scan state an ElementRefEnumerator holds.</summary>
    internal static int ScanParametersSize { get { return ScanParameters_size (); } }

    /// <summary>
    /// Attaches the indexer's tracker to the cache, so the cache's index is dropped when MicroStation empties the cache.
    /// </summary>
    internal static void sn (Bentley.DgnCache* dgnCache)
    {
        IndexerDgnCacheTracker_attach (dgnCache);
    }
}

// Model opening entry points.
internal static unsafe partial class Module1
{
    [DllImport (Ustation, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)] internal static extern int mdlModelRef_createWorkingByName (DgnModelRef** modelRef, DgnFile* dgnFile, string modelName, int fillCache, int loadRefs);
    [DllImport (Ustation, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)] internal static extern int mdlWorkDgn_openFile (DgnModelRef** modelRef, string fileName, string modelName, int readOnly);
    [DllImport (Ustation, CallingConvention = CallingConvention.Cdecl)] internal static extern IElementRef* dgnCache_getModelHeaderElementRef (Bentley.DgnCache* dgnCache);
}

// Selection set, named group and display path entry points.
internal static unsafe partial class Module1
{

    /// <summary>
    /// Whether the connection reaches one model twice (the same cache through two attachments): the tree of such a
    /// connection is repopulated on each expansion.
    /// </summary>
    internal static bool afg (Bentley.ECSystem.Repository.RepositoryConnection connection)
    {
        Bentley.DGNECPlugin.DgnRepositoryConnection dgnConnection = Bentley.DGNECPlugin.Utils.GetDgnRepositoryConnection (connection);
        if (null == dgnConnection)
            return false;
        System.Collections.Generic.HashSet<System.IntPtr> caches = new System.Collections.Generic.HashSet<System.IntPtr> ();
        foreach (System.IntPtr model in dgnConnection.GetScopeModels ())
        {
            if (!caches.Add ((System.IntPtr)mdlModelRef_getCache ((DgnModelRef*)model)))
                return true;
        }
        return false;
    }
}
