using System;
using Bentley.DGNECPlugin;
using Bentley.Ustn;
using Bentley.Ustn.Element;

using IElementRef = Bentley.IElementRef;
using HeapZone = Bentley.HeapZone;

// The MicroStation native functions the relationship-block XAttribute handler's callbacks (Module1.cs beside) call:
// XAttribute iteration, element paths, the cache's heap zone and the C++ runtime's wide strings, forwarded to the host's
// global Mdl functions; and the native relationship-block layer's extraction of a block, over the host's XAttributes.
internal static unsafe partial class Module1
{
    static uint HandlerId (XAttributeHandlerId handler) { return (uint)handler.majorId << 16 | handler.minorId; }

    internal static void XAttributeHandle_Construct (XAttributeHandle* xAttr, IElementRef* elRef, XAttributeHandlerId handler, uint id) { Mdl.XAttributeHandle_construct (xAttr, elRef, HandlerId (handler), id); }
    internal static bool operator_valid (XAttributeIter* iter) { return Mdl.XAttributeHandle_isValid (&iter->handle); }
    internal static bool operator_not_equal (XAttributeIter* iter, XAttributeHandlerId handler, uint id) { return Mdl.XAttributeHandle_isOn (&iter->handle, HandlerId (handler), id); }
    internal static void post_increment (XAttributeHandle* xAttr) { Mdl.XAttributeHandle_next (xAttr); }

    internal static void PersistentElementPath_Initialize (PersistentElementPath* path, IElementRef* elRef, referenceFile* refFile, bool useFarReference, bool wantFullPath) { Mdl.PersistentElementPath_Initialize (path, elRef); }
    internal static int PersistentElementPath_OnCopy (PersistentElementPath* path, ElemHandle* eh, copyContext* cc, PersistentElementPath.CopyOption option) { return Mdl.PersistentElementPath_OnCopy (path, eh); }
    internal static int PersistentElementPath_OnCopy (PersistentElementPath* path, ElemHandle* eh, bool toOtherFile, bool remapIds, PersistentElementPath.CopyOption option) { return Mdl.PersistentElementPath_OnCopy (path, eh); }
    internal static bool PersistentElementPath_IsLoaded (PersistentElementPath* path) { return Mdl.PersistentElementPath_IsLoaded (path); }
    internal static void PersistentElementPath_OnTransform (PersistentElementPath* path, Bentley.DgnHistory.ElementAndModelIdRemapping* remapTable, ElemHandle* eh) { Mdl.PersistentElementPath_OnCopy (path, eh); }
    internal static void PersistentElementPath_OnQuery (PersistentElementPath* path, std.AttachmentList* refs, DgnModelRef* homeModel) { Mdl.PersistentElementPath_OnQuery (path, refs, homeModel); }

    internal static void HeapZone_Free (HeapZone* zone, void* memory, uint size) { Mdl.HeapZone_Free (zone, memory, size); }
    internal static int mdlModelRef_getFileName (int modelRef, sbyte* fileName, int bufferSize) { return Mdl.mdlModelRef_getFileNameByNumber (modelRef, fileName, bufferSize); }

    internal static void basic_string_construct (std.basic_string* str) { Mdl.WString_construct (str, null); }
    internal static void basic_string_construct (std.basic_string* str, char* chars) { Mdl.WString_construct (str, chars); }
    internal static void basic_string_tidy (std.basic_string* str, bool built, uint newSize) { Mdl.WString_free (str); }
    internal static char* c_str (std.basic_string* str) { return Mdl.WString_c_str (str); }
    internal static void WString_assign (std.basic_string* str, char* chars) { Mdl.WString_assign (str, chars, 0, uint.MaxValue); }
    internal static void WString_assign (std.basic_string* str, std.basic_string* other, uint offset, uint count) { Mdl.WString_assign (str, other->chars, offset, count); }
    internal static sbyte* MSWCharToChar (sbyte* buffer, char* chars, uint maxOutBytes) { return Mdl.MSWCharToChar (buffer, chars, maxOutBytes); }

    /// <summary>
    /// Reads the relationship block XAttribute of that id into the block instance: the instance is the block's data (as
    /// ECRelationshipBlock_readPep reads it), at most size bytes, only the header when onlyHeader. The block is read from
    /// the element, not from the source; the relationship's schema is not loaded here. ECRelationshipBlock_extractSource
    /// of the plugin's native relationship-block layer; 0 on success, 1 when the element has no such block.
    /// </summary>
    internal static int OnXAttributeExtractSource (ECRelationshipBlockXAttributeInstance* c, IElementRef* elRef, AbstractDataInternalizer* source, uint id, uint size, bool onlyHeader, bool skipSchemaLoading)
    {
        byte[] data = ReadBlock (elRef, id);
        if (null == data || data.Length < 20)
            return 1;
        uint length = Math.Min (Math.Min (size, (uint)data.Length), onlyHeader ? BitConverter.ToUInt32 (data, 4) : uint.MaxValue);
        fixed (byte* bytes = data)
            Buffer.MemoryCopy (bytes, c, length, length);
        return 0;
    }

    internal static uint XAttributeHandle_GetId (XAttributeHandle* xAttr) { return XAttributeHandle_getId (xAttr); }
    internal static uint XAttributeHandle_GetSize (XAttributeHandle* xAttr) { return XAttributeHandle_getSize (xAttr); }
    internal static void* XAttributeHandle_GetData (XAttributeHandle* xAttr) { return XAttributeHandle_getData (xAttr); }
}
