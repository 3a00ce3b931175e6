using System.Runtime.InteropServices;
using Bentley.DGNECPlugin;
using Bentley.Ustn;
using Bentley.Ustn.Element;

using IElementRef = Bentley.IElementRef;
using HeapZone = Bentley.HeapZone;

// The MicroStation native functions the relationship-block XAttribute handler's callbacks (Module1.cs beside) call:
// XAttribute iteration, element paths, the cache's heap zone and the C++ runtime's wide strings. They are the native
// entry points, so they run only inside MicroStation.
internal static unsafe partial class Module1
{
    [DllImport (Ustation, CallingConvention = CallingConvention.Cdecl)] internal static extern void XAttributeHandle_Construct (XAttributeHandle* xAttr, IElementRef* elRef, XAttributeHandlerId handler, uint id);
    [DllImport (Ustation, CallingConvention = CallingConvention.Cdecl)] internal static extern void operator_valid (XAttributeIter* iter);
    [DllImport (Ustation, CallingConvention = CallingConvention.Cdecl)] [return: MarshalAs (UnmanagedType.U1)] internal static extern bool operator_not_equal (XAttributeIter* iter, XAttributeHandlerId handler, uint id);
    [DllImport (Ustation, CallingConvention = CallingConvention.Cdecl)] internal static extern void post_increment (XAttributeHandle* xAttr);

    [DllImport (Ustation, CallingConvention = CallingConvention.Cdecl)] internal static extern void PersistentElementPath_Initialize (PersistentElementPath* path, IElementRef* elRef, referenceFile* refFile, [MarshalAs (UnmanagedType.U1)] bool useFarReference, [MarshalAs (UnmanagedType.U1)] bool wantFullPath);
    [DllImport (Ustation, CallingConvention = CallingConvention.Cdecl)] internal static extern int PersistentElementPath_OnCopy (PersistentElementPath* path, ElemHandle* eh, copyContext* cc, PersistentElementPath.CopyOption option);
    [DllImport (Ustation, EntryPoint = "PersistentElementPath_OnCopyWithinFile", CallingConvention = CallingConvention.Cdecl)] internal static extern int PersistentElementPath_OnCopy (PersistentElementPath* path, ElemHandle* eh, [MarshalAs (UnmanagedType.U1)] bool toOtherFile, [MarshalAs (UnmanagedType.U1)] bool remapIds, PersistentElementPath.CopyOption option);
    [DllImport (Ustation, CallingConvention = CallingConvention.Cdecl)] [return: MarshalAs (UnmanagedType.U1)] internal static extern bool PersistentElementPath_IsLoaded (PersistentElementPath* path);
    [DllImport (Ustation, CallingConvention = CallingConvention.Cdecl)] internal static extern void PersistentElementPath_OnTransform (PersistentElementPath* path, Bentley.DgnHistory.ElementAndModelIdRemapping* remapTable, ElemHandle* eh);
    [DllImport (Ustation, CallingConvention = CallingConvention.Cdecl)] internal static extern void PersistentElementPath_OnQuery (PersistentElementPath* path, std.AttachmentList* refs, DgnModelRef* homeModel);

    [DllImport (Ustation, CallingConvention = CallingConvention.Cdecl)] internal static extern void HeapZone_Free (HeapZone* zone, void* memory, uint size);
    [DllImport (Ustation, EntryPoint = "mdlModelRef_getFileNameByNumber", CallingConvention = CallingConvention.Cdecl)] internal static extern int mdlModelRef_getFileName (int modelRef, sbyte* fileName, int bufferSize);

    [DllImport (Ustation, CallingConvention = CallingConvention.Cdecl)] internal static extern void basic_string_construct (std.basic_string* str);
    [DllImport (Ustation, EntryPoint = "basic_string_constructFrom", CallingConvention = CallingConvention.Cdecl)] internal static extern void basic_string_construct (std.basic_string* str, char* chars);
    [DllImport (Ustation, CallingConvention = CallingConvention.Cdecl)] internal static extern void basic_string_tidy (std.basic_string* str, [MarshalAs (UnmanagedType.U1)] bool built, uint newSize);
    [DllImport (Ustation, CallingConvention = CallingConvention.Cdecl)] internal static extern char* c_str (std.basic_string* str);
    [DllImport (Ustation, CallingConvention = CallingConvention.Cdecl)] internal static extern void WString_assign (std.basic_string* str, char* chars);
    [DllImport (Ustation, EntryPoint = "WString_assignSubstring", CallingConvention = CallingConvention.Cdecl)] internal static extern void WString_assign (std.basic_string* str, std.basic_string* other, uint offset, uint count);
    [DllImport (Ustation, CallingConvention = CallingConvention.Cdecl)] internal static extern sbyte* MSWCharToChar (sbyte* buffer, char* chars, uint maxOutBytes);

    /// <summary>
    /// Parses a relationship block XAttribute (its header, and its element paths unless onlyHeader) from the data into
    /// the block instance; skipSchemaLoading leaves the relationship's schema unread. An entry point of the plugin's
    /// native relationship-block layer; 0 on success.
    /// </summary>
    [DllImport (DgnECPluginNative, EntryPoint = "ECRelationshipBlock_extractSource", CallingConvention = CallingConvention.Cdecl)]
    internal static extern int OnXAttributeExtractSource (ECRelationshipBlockXAttributeInstance* c, IElementRef* elRef, AbstractDataInternalizer* source, uint id, uint size, [MarshalAs (UnmanagedType.U1)] bool onlyHeader, [MarshalAs (UnmanagedType.U1)] bool skipSchemaLoading);

    internal static uint XAttributeHandle_GetId (XAttributeHandle* xAttr) { return XAttributeHandle_getId (xAttr); }
    internal static uint XAttributeHandle_GetSize (XAttributeHandle* xAttr) { return XAttributeHandle_getSize (xAttr); }
    internal static void* XAttributeHandle_GetData (XAttributeHandle* xAttr) { return XAttributeHandle_getData (xAttr); }
}
