using System.Runtime.InteropServices;
using Bentley;
using Bentley.Ustn;
using Bentley.Ustn.Element;

// The MicroStation native functions on XAttributes that the plugin's mixed-mode code calls (as Module1.x, or unqualified
// through "using static Module1"), forwarded to the host's global Mdl functions (the XAttributes of the host's
// elements). The module's operator new/delete wrap the allocation functions of Module1.Host.cs.
internal static unsafe partial class Module1
{
    internal static uint XAttributeHandle_getId (XAttributeHandle* xAttr) { return Mdl.XAttributeHandle_getId (xAttr); }
    internal static uint XAttributeHandle_getHandlerId (XAttributeHandle* xAttr) { return Mdl.XAttributeHandle_getHandlerId (xAttr); }
    internal static IElementRef* XAttributeHandle_getElementRef (XAttributeHandle* xAttr) { return Mdl.XAttributeHandle_getElementRef (xAttr); }
    internal static void* XAttributeHandle_getData (XAttributeHandle* xAttr) { return Mdl.XAttributeHandle_getData (xAttr); }
    internal static uint XAttributeHandle_getSize (XAttributeHandle* xAttr) { return Mdl.XAttributeHandle_getSize (xAttr); }
    internal static XAttributeHandle* XAttributeHandle_create (IElementRef* elementRef, uint handlerId, uint xAttrId) { return Mdl.XAttributeHandle_create (elementRef, handlerId, xAttrId); }
    internal static void XAttributeHandle_free (XAttributeHandle* xAttr) { Mdl.XAttributeHandle_free (xAttr); }
    internal static uint XAttributeIter_getId (ElemHandle.XAttributeIter* iter) { return Mdl.ux (iter); }
    internal static int mdlElement_touchXAttribute (IElementRef* elementRef, uint handlerId, uint xAttrId) { return Mdl.mdlElement_touchXAttribute (elementRef, handlerId, xAttrId); }
    internal static int mdlPersistentElementPath_toString (PersistentElementPath* path, int format, int homeModelId, char* buffer, int bufferSize) { return Mdl.mdlPersistentElementPath_toString (path, format, homeModelId, buffer, bufferSize); }

    /// <summary>The C++ operator new of the mixed-mode module.</summary>
    internal static void* @new (uint size) { return operator_new (size); }

    /// <summary>The C++ operator delete of the mixed-mode module.</summary>
    internal static void delete (void* memory) { operator_delete (memory); }

    /// <summary>The handler id of the XAttributes that hold the plugin's relationship blocks (major id 22271, minor 5).</summary>
    internal const uint ECRelationshipBlockHandlerId = (22271u << 16) | 5u;

    /// <summary>The handler id of the XAttributes that hold ECInstances (major id 22271, minor 3).</summary>
    internal const uint ECInstanceHandlerId = (22271u << 16) | 3u;
}

// The plugin's native relationship-block layer (the XAttributes that hold a relationship's element paths), written over
// the host's XAttributes. A block's data: its header (block set id, offset of the first path, path count, flags, the
// relationship's direction, the relationship class's full name and the local key, both empty but in a set's first
// block), then its paths, each its size, order id, model id, path string (the related ECInstanceId) and name. A string
// is its length and its UTF-16 characters.
internal static unsafe partial class Module1
{
    /// <summary>
    /// Reads a 4-byte character count, then that many UTF-16 characters. It moves offset past both:
    /// "ab" advances it by 4 + 2 * 2 = 8. The data must hold the whole string, because no size is
    /// checked here.
    /// </summary>
    static string ReadString (byte* data, ref uint offset)
    {
        int length = *(int*)(data + offset);
        string value = new string ((char*)(data + offset + 4), 0, length);
        offset += 4 + 2 * (uint)length;
        return value;
    }

    /// <summary>
    /// A null string is written as an empty one (length 0), so it reads back as "" rather than
    /// null. Each character is written as 2 bytes, which is the layout ReadString expects.
    /// </summary>
    static void WriteString (System.IO.BinaryWriter writer, string value)
    {
        writer.Write ((value ?? "").Length);
        foreach (char c in value ?? "")
            writer.Write ((short)c);
    }

    /// <summary>
    /// A null buffer means the caller does not want the value, which counts as success. The value
    /// and its terminating '\0' must fit: a 5-character value needs a bufferSize of 6, and a
    /// smaller buffer returns 1 with nothing copied.
    /// </summary>
    static int CopyTo (string value, char* buffer, int bufferSize)
    {
        if (null == buffer)
            return 0;
        if (value.Length >= bufferSize)
            return 1;
        for (int index = 0; index < value.Length; ++index)
            buffer[index] = value[index];
        buffer[value.Length] = '\0';
        return 0;
    }

    /// <summary>The data of the element's relationship block; null when there is none.</summary>
    static byte[] ReadBlock (IElementRef* elementRef, uint xAttrId)
    {
        // Null when the element has no relationship block with this id.
        XAttributeHandle* xAttr = XAttributeHandle_create (elementRef, ECRelationshipBlockHandlerId, xAttrId);
        if (null == xAttr)
            return null;
        // The data belongs to the handle, so it is copied out before the handle is freed.
        byte[] data = new byte[XAttributeHandle_getSize (xAttr)];
        Marshal.Copy ((System.IntPtr)XAttributeHandle_getData (xAttr), data, 0, data.Length);
        XAttributeHandle_free (xAttr);
        return data;
    }

    static int WriteBlock (IElementRef* elementRef, uint xAttrId, byte[] data)
    {
        // Pins the array while the host reads it.
        fixed (byte* bytes = data)
            return Mdl.mdlXAttribute_write (elementRef, ECRelationshipBlockHandlerId, xAttrId, bytes, (uint)data.Length);
    }

    internal static int ECRelationshipBlock_readHeader (XAttributeHandle* xAttr, uint* blockSetId, uint* pepStartOffset, uint* pepCount, int* flags)
    {
        uint* header = (uint*)XAttributeHandle_getData (xAttr);
        // The header is five 4-byte fields (20 bytes). This reads the first four; the fifth is the
        // direction, read by readRelation.
        if (null == header || XAttributeHandle_getSize (xAttr) < 20)
            return 1;
        *blockSetId = header[0];
        *pepStartOffset = header[1];
        *pepCount = header[2];
        *flags = (int)header[3];
        return 0;
    }

    internal static int ECRelationshipBlock_readRelation (XAttributeHandle* xAttr, char* relationshipClassFullName, int fullNameSize, int* direction, char* localKey, int localKeySize)
    {
        byte* data = (byte*)XAttributeHandle_getData (xAttr);
        if (null == data)
            return 1;
        *direction = *(int*)(data + 16);
        uint offset = 20;
        // The strings start right after the 20-byte header. The non-short-circuit | reads both
        // strings even if the first does not fit, and returns 1 if either buffer is too small.
        return CopyTo (ReadString (data, ref offset), relationshipClassFullName, fullNameSize) | CopyTo (ReadString (data, ref offset), localKey, localKeySize);
    }

    internal static int ECRelationshipBlock_readPep (Bentley.DGNECPlugin.ECRelationshipBlockXAttributeInstance* block, uint index, uint* offset, uint* size, uint* orderId, int* modelId, char* pepString, int pepStringSize, char* name, int nameSize)
    {
        byte* data = (byte*)block;
        // index must be below the path count, which is the third header field.
        if (null == data || index >= ((uint*)data)[2])
            return 1;
        uint position = ((uint*)data)[1];
        // Paths have varying sizes, so the walk starts at the first path's offset and adds each
        // skipped path's leading size. For index 2, the sizes of paths 0 and 1 are added.
        for (uint skipped = 0; skipped < index; ++skipped)
            position += *(uint*)(data + position);
        *offset = position;
        *size = *(uint*)(data + position);
        *orderId = *(uint*)(data + position + 4);
        *modelId = *(int*)(data + position + 8);
        // Skips the size, order id and model id (3 × 4 bytes) to reach the path string and name.
        position += 12;
        return CopyTo (ReadString (data, ref position), pepString, pepStringSize) | CopyTo (ReadString (data, ref position), name, nameSize);
    }

    /// <summary>Writes a new empty block on the element (a set's first block when blockSetId is 0); its id in newXAttrId.</summary>
    internal static int ECRelationshipBlock_create (IElementRef* elementRef, uint blockSetId, string relationshipClassFullName, int direction, string localKey, int flags, uint* newXAttrId)
    {
        // Only the first 1024 existing ids are considered. The new id is one above the highest of
        // them, or 1 when there are none: existing ids 1 and 3 give 4.
        uint* ids = stackalloc uint[1024];
        int count = mdlElement_getXAttributeIds (elementRef, ECRelationshipBlockHandlerId, ids, 1024);
        uint newId = 1;
        for (int index = 0; index < count; ++index)
            newId = System.Math.Max (newId, ids[index] + 1);
        System.IO.MemoryStream stream = new System.IO.MemoryStream ();
        System.IO.BinaryWriter writer = new System.IO.BinaryWriter (stream);
        // A set's first block takes its own new id as the block set id. Later blocks carry the id
        // of the set they join.
        writer.Write (0 == blockSetId ? newId : blockSetId);
        // The offset of the first path is a placeholder until the block's length is known.
        writer.Write (0u);
        writer.Write (0u);
        writer.Write (flags);
        writer.Write (direction);
        WriteString (writer, relationshipClassFullName);
        WriteString (writer, localKey);
        byte[] data = stream.ToArray ();
        // The first path will start right after the header and strings. A 10-character class name
        // and an empty key give 20 + (4 + 20) + 4 = 48.
        System.BitConverter.GetBytes ((uint)data.Length).CopyTo (data, 4);
        *newXAttrId = newId;
        return WriteBlock (elementRef, newId, data);
    }

    /// <summary>Appends the path to the target (element and instance of the local key) to the block; where it is written in offset and size.</summary>
    internal static int ECRelationshipBlock_appendPep (IElementRef* elementRef, uint xAttrId, IElementRef* target, DgnModelRef* targetModel, string targetLocalKey, uint orderId, string name, uint* offset, uint* size)
    {
        // The whole block is read, extended and written back.
        byte[] data = ReadBlock (elementRef, xAttrId);
        if (null == data)
            return 1;
        System.IO.MemoryStream stream = new System.IO.MemoryStream ();
        System.IO.BinaryWriter writer = new System.IO.BinaryWriter (stream);
        writer.Write (data);
        // The path's size is a placeholder; it is filled in once the path has been written.
        writer.Write (0u);
        writer.Write (orderId);
        // -2 stands for a path with no target model.
        writer.Write (null == targetModel ? -2 : mdlModelRef_getModelID (targetModel));
        WriteString (writer, Bentley.DGNECPlugin.Utils.CreatePEPString (null, targetModel, target, targetLocalKey));
        WriteString (writer, name);
        byte[] written = stream.ToArray ();
        *offset = (uint)data.Length;
        *size = (uint)(written.Length - data.Length);
        System.BitConverter.GetBytes (*size).CopyTo (written, data.Length);
        // Adds one to the path count held at byte 8.
        System.BitConverter.GetBytes (System.BitConverter.ToUInt32 (written, 8) + 1).CopyTo (written, 8);
        return WriteBlock (elementRef, xAttrId, written);
    }

    /// <summary>Removes the path written at offset (of that size) from the block.</summary>
    internal static int ECRelationshipBlock_removePep (IElementRef* elementRef, uint xAttrId, uint offset, uint size)
    {
        byte[] data = ReadBlock (elementRef, xAttrId);
        // Only a whole path is removed. It must lie inside the block, and the size stored at its
        // start must equal size.
        if (null == data || offset + size > data.Length || System.BitConverter.ToUInt32 (data, (int)offset) != size)
            return 1;
        byte[] written = new byte[data.Length - size];
        System.Array.Copy (data, written, offset);
        // Moves the later paths down. Offsets reported earlier for paths after this one are now
        // size bytes too high.
        System.Array.Copy (data, offset + size, written, offset, data.Length - offset - size);
        // Takes one from the path count held at byte 8.
        System.BitConverter.GetBytes (System.BitConverter.ToUInt32 (written, 8) - 1).CopyTo (written, 8);
        return WriteBlock (elementRef, xAttrId, written);
    }

    internal static int ECRelationshipBlock_delete (IElementRef* elementRef, uint xAttrId) { return Mdl.mdlXAttribute_delete (elementRef, ECRelationshipBlockHandlerId, xAttrId); }
}

internal static unsafe partial class Module1
{
}

// Scanning, model iteration, locate and completion bar entry points of the mixed-mode module.
internal static unsafe partial class Module1
{
    /// <summary>
    /// The plugin's native IndexerDgnCacheTracker, app data on a cache whose cleanup drops the cache's index when the host
    /// empties the cache (IndexerDgnCacheTracker_Free_Impl; the host's caches have no heap zone to free its 4 bytes to).
    /// </summary>
    static readonly System.Action<System.IntPtr> s_indexerDgnCacheTracker = Bentley.DGNECPlugin.Utils.ResetIndexForDgnCache;

    internal static void IndexerDgnCacheTracker_attach (Bentley.DgnCache* dgnCache) { Mdl.dgnCache_addAppData (dgnCache, s_indexerDgnCacheTracker); }
    /// <summary>
    /// A null message is passed on as null. Otherwise it is read as a null-terminated 8-bit string.
    /// </summary>
    internal static void mdlDialog_completionBarUpdate (guidialog* dialog, sbyte* message, int percentComplete) { Mdl.mdlDialog_completionBarUpdate (dialog, null == message ? null : new string (message), percentComplete); }

    /// <summary>The size of the native scan state an ElementRefEnumerator holds.</summary>
    internal static int ScanParametersSize { get { return ScanParameters_size (); } }

    /// <summary>
    /// Attaches the indexer's tracker to the cache, so the cache's index is dropped when MicroStation empties the cache.
    /// </summary>
    internal static void AttachIndexerDgnCacheTracker (Bentley.DgnCache* dgnCache)
    {
        IndexerDgnCacheTracker_attach (dgnCache);
    }
}

// Model opening entry points.
internal static unsafe partial class Module1
{
    internal static int mdlWorkDgn_openFile (DgnModelRef** modelRef, string fileName, string modelName, int readOnly) { return Mdl.mdlWorkDgn_openFile (modelRef, fileName, modelName, readOnly); }
    internal static IElementRef* dgnCache_getModelHeaderElementRef (Bentley.DgnCache* dgnCache) { return Mdl.dgnCache_getModelHeaderElementRef (dgnCache); }
}

// Selection set, named group and display path entry points.
internal static unsafe partial class Module1
{

    /// <summary>
    /// Whether the connection reaches one model twice (the same cache through two attachments): the tree of such a
    /// connection is repopulated on each expansion.
    /// </summary>
    internal static bool HasDuplicateModel (Bentley.ECSystem.Repository.RepositoryConnection connection)
    {
        Bentley.DGNECPlugin.DgnRepositoryConnection dgnConnection = Bentley.DGNECPlugin.Utils.GetDgnRepositoryConnection (connection);
        if (null == dgnConnection)
            return false;
        // Models are compared by their cache. The first model whose cache has already been seen
        // makes the answer true. No connection, or an empty scope, gives false.
        System.Collections.Generic.HashSet<System.IntPtr> caches = new System.Collections.Generic.HashSet<System.IntPtr> ();
        foreach (System.IntPtr model in dgnConnection.GetScopeModels ())
        {
            if (!caches.Add ((System.IntPtr)mdlModelRef_getCache ((DgnModelRef*)model)))
                return true;
        }
        return false;
    }
}
