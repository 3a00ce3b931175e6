// Stand-in for MicroStation's native model, cache, element, XAttribute, named-group and selection functions
// (ustation.dll) that the DGN EC plugin (003) reaches through its global Module1: they act on the host stand-in's design
// files in memory. A model's cache holds its elements; an element's file position is its index in its model; a named
// group is an element of type NamedGroup whose members name it as their parent. An element's XAttributes are kept as
// Bentley.Internal.MicroStation.XAttributes.XAttributeHandle keeps them (the element's "xattr:MAJOR:MINOR:ID" values); an
// XAttributeHandle* holds the element ref, and the handle's id, handler and a native copy of its data are kept here.
// Also the functions of the plugin's XAttribute handler and internal helpers: XAttribute iteration, element paths, the
// native memory of heap zones, wide strings and whether the graphics are up; and work files, app data on a cache and
// the completion bar.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using Bentley;
using Bentley.Ustn;
using HostStandIn;

public static unsafe partial class Mdl
{
    static DgnModelRef* ModelRefOrNull(ModelRecord model) => model == null ? null : ModelRefOf(model);

    /// <summary>The model's id: its index in its file; -2 for no model.</summary>
    public static int mdlModelRef_getModelID(DgnModelRef* modelRef) => ModelOf(modelRef)?.File.Models.IndexOf(ModelOf(modelRef)) ?? -2;

    public static int mdlModelRef_getFileName(DgnModelRef* modelRef, char* fileName, int bufferSize) =>
        ModelOf(modelRef) == null ? 1 : CopyString(ModelOf(modelRef).File.Path ?? "", fileName, bufferSize);

    public static int mdlModelRef_getModelName(DgnModelRef* modelRef, char* modelName) =>
        ModelOf(modelRef) == null ? 1 : CopyString(ModelOf(modelRef).Name ?? "", modelName, 512);

    static int CopyString(string value, char* buffer, int bufferSize)
    {
        if (value.Length >= bufferSize) return 1;
        for (int index = 0; index < value.Length; ++index) buffer[index] = value[index];
        buffer[value.Length] = '\0';
        return 0;
    }

    /// <summary>A working model ref to the model of that name in the file (its cache is always filled); 0 when found.</summary>
    public static int mdlModelRef_createWorkingByName(DgnModelRef** modelRef, DgnFile* dgnFile, string modelName, int fillCache, int loadRefs)
    {
        var model = DgnFile.FileOf(dgnFile)?.Models.FirstOrDefault(m => m.Name == modelName);
        *modelRef = ModelRefOrNull(model);
        return model == null ? 1 : 0;
    }

    public static DgnModelRef* mdlModelRef_findFromCacheInFile(DgnCache* cache, DgnFile* dgnFile)
    {
        var model = DgnCache.ModelOf(cache);
        return model == null || (dgnFile != null && DgnFile.FileOf(dgnFile) != model.File) ? null : ModelRefOrNull(model);
    }

    public static DgnFile* dgnCache_getDgnFile(DgnCache* cache) => DgnCache.ModelOf(cache) == null ? null : DgnFile.For(DgnCache.ModelOf(cache).File);

    /// <summary>
    /// searchDeleted is ignored in this stub: the lookup is the same whether or not the caller asks
    /// to include deleted elements, while in MicroStation setting it also finds deleted elements.
    /// </summary>
    public static IElementRef* dgnCache_getElemByID(DgnCache* cache, ulong elementId, void* reserved, bool searchDeleted)
    {
        var element = DgnCache.ModelOf(cache)?.Find((long)elementId);
        return element == null ? null : (IElementRef*)IElementRef.For(element);
    }

    /// <summary>The element at the file position (its index in the model), null past the last.</summary>
    public static IElementRef* dgnCache_getElemByFilePos(DgnCache* cache, uint filePos)
    {
        var model = DgnCache.ModelOf(cache);
        return model == null || filePos >= (uint)model.Elements.Count ? null : (IElementRef*)IElementRef.For(model.Elements[(int)filePos]);
    }

    /// <summary>The model's header element: its element of type ModelHeader; null when it has none.</summary>
    public static IElementRef* dgnCache_getModelHeaderElementRef(DgnCache* cache)
    {
        var header = DgnCache.ModelOf(cache)?.Elements.FirstOrDefault(e => "ModelHeader".Equals(e.Type, StringComparison.OrdinalIgnoreCase));
        return header == null ? null : (IElementRef*)IElementRef.For(header);
    }

    /// <summary>
    /// fill is ignored in this stub: the cache comes back the same either way, while in
    /// MicroStation the argument decides whether the model's cache is filled.
    /// </summary>
    public static DgnCache* dgnFileObj_getModelCache(DgnFile* dgnFile, int modelId, int fill)
    {
        var file = DgnFile.FileOf(dgnFile);
        return file == null || modelId < 0 || modelId >= file.Models.Count ? null : DgnCache.For(file.Models[modelId]);
    }

    /// <summary>The cache of the element's model; null when the element is in none (deleted).</summary>
    public static DgnCache* elementRef_getCache(IElementRef* elementRef) =>
        IElementRef.Element(elementRef) == null ? null : DgnCache.For(IElementRef.Element(elementRef).Model);

    static List<ElementRecord> ComponentsOf(IElementRef* elementRef)
    {
        var element = IElementRef.Element(elementRef);
        if (element == null) return new List<ElementRecord>();
        var id = element.Id.ToString(CultureInfo.InvariantCulture);
        return element.Model.Elements.Where(e => e.Properties.TryGetValue("parent", out var parent) && parent == id).ToList();
    }

    public static int elementRef_getComponentCount(IElementRef* elementRef) => ComponentsOf(elementRef).Count;

    public static IElementRef* elementRef_getComponent(IElementRef* elementRef, int index)
    {
        var components = ComponentsOf(elementRef);
        return index < 0 || index >= components.Count ? null : (IElementRef*)IElementRef.For(components[index]);
    }

    /// <summary>A new non-graphic element of the model to hold ECInstances; its ref.</summary>
    public static IElementRef* mdlECInstanceHost_create(DgnModelRef* modelRef)
    {
        var model = ModelOf(modelRef);
        return model == null ? null : (IElementRef*)IElementRef.For(model.Add(new ElementRecord { Type = "ECInstanceHost" }));
    }

    //----------------------------------- XAttributes --------------------------------------------

    static readonly Dictionary<IntPtr, (uint handlerId, uint id, IntPtr data, uint size)> xAttributes = new Dictionary<IntPtr, (uint, uint, IntPtr, uint)>();

    static Bentley.Internal.MicroStation.XAttributes.XAttributeHandle Stored(IElementRef* elementRef, uint handlerId, uint id) =>
        new Bentley.Internal.MicroStation.XAttributes.XAttributeHandle(elementRef, (ushort)(handlerId >> 16), (ushort)handlerId, id);

    /// <summary>The ids of the element's XAttributes of the handler (at most maxIds); their count.</summary>
    public static int mdlElement_getXAttributeIds(IElementRef* elementRef, uint handlerId, uint* ids, int maxIds)
    {
        var element = IElementRef.Element(elementRef);
        if (element == null) return 0;
        var prefix = $"xattr:{handlerId >> 16}:{handlerId & 0xFFFF}:";
        int count = 0;
        foreach (var key in element.Properties.Keys.Where(k => k.StartsWith(prefix, StringComparison.Ordinal)).ToList())
            if (count < maxIds) ids[count++] = uint.Parse(key.Substring(prefix.Length), CultureInfo.InvariantCulture);
        return count;
    }

    /// <summary>A handle on the element's XAttribute (its data copied to native memory); null when there is none.</summary>
    public static Bentley.Ustn.Element.XAttributeHandle* XAttributeHandle_create(IElementRef* elementRef, uint handlerId, uint xAttrId)
    {
        var data = Stored(elementRef, handlerId, xAttrId).Data;
        if (data == null) return null;
        var handle = (Bentley.Ustn.Element.XAttributeHandle*)Marshal.AllocHGlobal(sizeof(Bentley.Ustn.Element.XAttributeHandle));
        handle->elRef = elementRef;
        Keep(handle, handlerId, xAttrId, data);
        return handle;
    }

    static void Keep(Bentley.Ustn.Element.XAttributeHandle* handle, uint handlerId, uint xAttrId, byte[] data)
    {
        var copy = Marshal.AllocHGlobal(Math.Max(data.Length, 1));
        Marshal.Copy(data, 0, copy, data.Length);
        xAttributes[(IntPtr)handle] = (handlerId, xAttrId, copy, (uint)data.Length);
    }

    public static void XAttributeHandle_free(Bentley.Ustn.Element.XAttributeHandle* xAttr)
    {
        if (!xAttributes.TryGetValue((IntPtr)xAttr, out var x)) return;
        xAttributes.Remove((IntPtr)xAttr);
        Marshal.FreeHGlobal(x.data);
        Marshal.FreeHGlobal((IntPtr)xAttr);
    }

    public static uint XAttributeHandle_getId(Bentley.Ustn.Element.XAttributeHandle* xAttr) => xAttributes.TryGetValue((IntPtr)xAttr, out var x) ? x.id : 0;
    public static uint XAttributeHandle_getHandlerId(Bentley.Ustn.Element.XAttributeHandle* xAttr) => xAttributes.TryGetValue((IntPtr)xAttr, out var x) ? x.handlerId : 0;
    public static IElementRef* XAttributeHandle_getElementRef(Bentley.Ustn.Element.XAttributeHandle* xAttr) => xAttr == null ? null : xAttr->elRef;
    public static void* XAttributeHandle_getData(Bentley.Ustn.Element.XAttributeHandle* xAttr) => xAttributes.TryGetValue((IntPtr)xAttr, out var x) ? (void*)x.data : null;
    public static uint XAttributeHandle_getSize(Bentley.Ustn.Element.XAttributeHandle* xAttr) => xAttributes.TryGetValue((IntPtr)xAttr, out var x) ? x.size : 0;

    /// <summary>Writes (adds or replaces) the element's XAttribute; 0 when written.</summary>
    public static int mdlXAttribute_write(IElementRef* elementRef, uint handlerId, uint xAttrId, void* data, uint size)
    {
        var bytes = new byte[size];
        Marshal.Copy((IntPtr)data, bytes, 0, (int)size);
        return Stored(elementRef, handlerId, xAttrId).Write(bytes);
    }

    /// <summary>Deletes the element's XAttribute; 0 when deleted.</summary>
    public static int mdlXAttribute_delete(IElementRef* elementRef, uint handlerId, uint xAttrId) => Stored(elementRef, handlerId, xAttrId).Delete();

    /// <summary>Marks the element's XAttribute as changed: 0 when the element has it.</summary>
    public static int mdlElement_touchXAttribute(IElementRef* elementRef, uint handlerId, uint xAttrId) => Stored(elementRef, handlerId, xAttrId).IsValid ? 0 : 1;

    //----------------------------------- named groups and selection -----------------------------

    static readonly Dictionary<IntPtr, long> namedGroups = new Dictionary<IntPtr, long>();

    /// <summary>The named group an element is; 1 when the element is no named group.</summary>
    public static int mdlNamedGroup_createFromElementRef(NamedGroup** group, IElementRef* elementRef, DgnModelRef* modelRef)
    {
        *group = null;
        var element = IElementRef.Element(elementRef);
        if (element == null || !"NamedGroup".Equals(element.Type, StringComparison.OrdinalIgnoreCase)) return 1;
        *group = (NamedGroup*)Marshal.AllocHGlobal(IntPtr.Size);
        namedGroups[(IntPtr)(*group)] = element.Id;
        return 0;
    }

    delegate int NamedGroupMemberFunc(DisplayPath* path, NamedGroup* group, int index, void* args);

    /// <summary>Calls the callback with a display path (the member's model and element) for each member until one
    /// returns non-zero.</summary>
    public static int mdlNamedGroup_traverseMembers(NamedGroup* group, void* callback, void* args, int traverseSubGroups)
    {
        if (group == null || !namedGroups.TryGetValue((IntPtr)group, out var id)) return 1;
        var groupElement = Session.ActiveFile.Models.Select(m => m.Find(id)).FirstOrDefault(e => e != null);
        if (groupElement == null) return 1;
        // Mono hands back the caller's own delegate (of the caller's delegate type) for a pointer made from it
        var function = Marshal.GetDelegateForFunctionPointer((IntPtr)callback, typeof(NamedGroupMemberFunc));
        int index = 0;
        foreach (var member in ComponentsOf((IElementRef*)IElementRef.For(groupElement)))
        {
            var path = (IntPtr*)Marshal.AllocHGlobal(2 * IntPtr.Size);
            path[0] = (IntPtr)ModelRefOrNull(member.Model);
            path[1] = IElementRef.For(member);
            int status = (int)function.DynamicInvoke((IntPtr)path, (IntPtr)group, index++, (IntPtr)args);
            Marshal.FreeHGlobal((IntPtr)path);
            if (status != 0) break;
        }
        return 0;
    }

    public static void mdlNamedGroup_free(NamedGroup** group)
    {
        if (group == null || *group == null) return;
        namedGroups.Remove((IntPtr)(*group));
        Marshal.FreeHGlobal((IntPtr)(*group));
        *group = null;
    }

    /// <summary>A display path of a named group member: its model and one element.</summary>
    public static DgnModelRef* mdlDisplayPath_getPathRoot(DisplayPath* path) => path == null ? null : (DgnModelRef*)((IntPtr*)path)[0];
    public static IElementRef* mdlDisplayPath_getElem(DisplayPath* path, int index) => path == null || index != 0 ? null : (IElementRef*)((IntPtr*)path)[1];

    public static int mdlSelect_numSelected() => Session.SelectionSet.Count;

    public static int mdlSelect_getElementRef(int index, IElementRef** elementRef, DgnModelRef** modelRef)
    {
        if (index < 0 || index >= Session.SelectionSet.Count) return 1;
        *elementRef = (IElementRef*)IElementRef.For(Session.SelectionSet[index]);
        *modelRef = ModelRefOrNull(Session.SelectionSet[index].Model);
        return 0;
    }

    //----------------------------------- XAttribute iteration -----------------------------------
    // An iterator is an XAttributeHandle the caller holds, kept here as a created handle is; it stands on the element's
    // XAttributes of one handler by id order (of one id unless the id is 0xFFFFFFFF, any) and is at its end on none.

    static void Release(Bentley.Ustn.Element.XAttributeHandle* xAttr)
    {
        if (xAttributes.TryGetValue((IntPtr)xAttr, out var x)) Marshal.FreeHGlobal(x.data);
        xAttributes.Remove((IntPtr)xAttr);
    }

    static void MoveTo(Bentley.Ustn.Element.XAttributeHandle* xAttr, uint handlerId, uint fromId, bool anyId)
    {
        Release(xAttr);
        var ids = new uint[1024];
        int count;
        fixed (uint* first = ids) count = mdlElement_getXAttributeIds(xAttr->elRef, handlerId, first, ids.Length);
        var next = ids.Take(count).Where(id => anyId ? id >= fromId : id == fromId).DefaultIfEmpty(uint.MaxValue).Min();
        if (next != uint.MaxValue) Keep(xAttr, handlerId, next, Stored(xAttr->elRef, handlerId, next).Data);
    }

    public static void XAttributeHandle_construct(Bentley.Ustn.Element.XAttributeHandle* xAttr, IElementRef* elementRef, uint handlerId, uint id)
    {
        xAttr->elRef = elementRef;
        MoveTo(xAttr, handlerId, id == uint.MaxValue ? 0 : id, id == uint.MaxValue);
    }

    public static void XAttributeHandle_next(Bentley.Ustn.Element.XAttributeHandle* xAttr)
    {
        if (xAttributes.TryGetValue((IntPtr)xAttr, out var x)) MoveTo(xAttr, x.handlerId, x.id + 1, true);
    }

    public static bool XAttributeHandle_isValid(Bentley.Ustn.Element.XAttributeHandle* xAttr) => xAttributes.ContainsKey((IntPtr)xAttr);

    /// <summary>Whether the iterator stands on an XAttribute of the handler (of the id unless any).</summary>
    public static bool XAttributeHandle_isOn(Bentley.Ustn.Element.XAttributeHandle* xAttr, uint handlerId, uint id) =>
        xAttributes.TryGetValue((IntPtr)xAttr, out var x) && x.handlerId == handlerId && (id == uint.MaxValue || id == x.id);

    /// <summary>Destroys the handle whose node it is (the node lies 4 bytes into its handle, as the plugin passes it).</summary>
    public static void DestroyXAttributeHandleNode(Bentley.Ustn.Element.XAttributeHandle.Node* node) => Release((Bentley.Ustn.Element.XAttributeHandle*)((byte*)node - 4));

    //----------------------------------- element paths ------------------------------------------
    // A persistent element path names its element by id. The host's files have no reference attachments and a copy or a
    // merge keeps the ids, so a path is never remapped and needs no attachment.

    public static void PersistentElementPath_Initialize(Bentley.Ustn.Element.PersistentElementPath* path, IElementRef* elementRef) =>
        path->elementId = (ulong)(IElementRef.Element(elementRef)?.Id ?? 0);

    /// <summary>Whether the path's element is in a model of the active file.</summary>
    public static bool PersistentElementPath_IsLoaded(Bentley.Ustn.Element.PersistentElementPath* path)
    {
        long id = (long)path->elementId;
        return Session.ActiveFile.Models.Any(m => m.Find(id) != null);
    }

    /// <summary>Remaps the path of a copied (or merged) element: it stays; 0.</summary>
    public static int PersistentElementPath_OnCopy(Bentley.Ustn.Element.PersistentElementPath* path, Bentley.Ustn.Element.ElemHandle* eh) => 0;

    /// <summary>Adds the attachments that reach the path's element to the list: there are none.</summary>
    public static void PersistentElementPath_OnQuery(Bentley.Ustn.Element.PersistentElementPath* path, std.AttachmentList* refs, DgnModelRef* homeModel) { }

    /// <summary>The path as a string, in either format its element's id (there are no attachments to name); 0 when it fits.</summary>
    public static int mdlPersistentElementPath_toString(Bentley.Ustn.Element.PersistentElementPath* path, int format, int homeModelId, char* buffer, int bufferSize) =>
        CopyString(path->elementId.ToString(CultureInfo.InvariantCulture), buffer, bufferSize);

    //----------------------------------- work files, cache app data, completion bar ------------
    // A work file is a design file read beside the active one (read-only when asked). Closing it empties its models'
    // caches: each cleanup an application attached to one of them is called once, with the cache.

    static readonly HashSet<DesignFile> workFiles = new HashSet<DesignFile>();
    static readonly Dictionary<IntPtr, HashSet<Action<IntPtr>>> cacheAppData = new Dictionary<IntPtr, HashSet<Action<IntPtr>>>();

    /// <summary>Opens the file as a work file; its model of that name in modelRef. 0 when opened, 1 for no such file or model.</summary>
    public static int mdlWorkDgn_openFile(DgnModelRef** modelRef, string fileName, string modelName, int readOnly)
    {
        *modelRef = null;
        var model = System.IO.File.Exists(fileName) ? DesignFile.Open(fileName).Models.FirstOrDefault(m => m.Name == modelName) : null;
        if (model == null) return 1;
        workFiles.Add(model.File);
        DgnCache.setReadOnly(DgnCache.For(model), readOnly);
        *modelRef = ModelRefOf(model);
        return 0;
    }

    /// <summary>Closes the work file of the model and empties its caches; 1 when it is no open work file.</summary>
    public static int mdlWorkDgn_closeFile(DgnModelRef* modelRef)
    {
        var file = ModelOf(modelRef)?.File;
        if (file == null || !workFiles.Remove(file)) return 1;
        foreach (var cache in cacheAppData.Keys.Where(c => DgnCache.ModelOf((DgnCache*)c).File == file).ToList())
        {
            var cleanups = cacheAppData[cache];
            cacheAppData.Remove(cache);
            foreach (var cleanup in cleanups) cleanup(cache);
        }
        return 0;
    }

    /// <summary>Attaches application data to the cache: its cleanup is called when the host empties the cache.</summary>
    public static void dgnCache_addAppData(DgnCache* cache, Action<IntPtr> cleanup)
    {
        if (!cacheAppData.TryGetValue((IntPtr)cache, out var cleanups)) cacheAppData[(IntPtr)cache] = cleanups = new HashSet<Action<IntPtr>>();
        cleanups.Add(cleanup);
    }

    /// <summary>Advances a completion bar, with a new message unless null: the message and the percentage are printed.</summary>
    public static void mdlDialog_completionBarUpdate(guidialog* dialog, string message, int percent)
    {
        if (message != null) Session.Message(message);
        mdlDialog_completionBarUpdate((IntPtr)dialog, 0, percent);
    }

    //----------------------------------- memory, strings, system --------------------------------
    // The host's native memory (memutil, the C runtime's free, a heap zone's pools) is Marshal.AllocHGlobal's; a
    // Bentley::WString (std.basic_string) holds its zero-ended characters in it.

    public static int mdlSystem_isGraphicsInitialized() => Bentley.Internal.MicroStation.Session.Instance.IsGraphicsInitialized ? 1 : 0;

    public static void* memutil_malloc(uint size, int tag) => (void*)Marshal.AllocHGlobal((int)Math.Max(size, 1u));

    public static void memutil_free(void* memory)
    {
        if (memory != null) Marshal.FreeHGlobal((IntPtr)memory);
    }

    /// <summary>A block of a heap zone's pool of small blocks (up to 6 units of 8 bytes): the head of its free list, else a new one.</summary>
    public static void* SmallSize_alloc(boost.h* pool)
    {
        var freeList = (Bentley.FixedSizePool1*)pool;
        if (freeList->freeList == null) return memutil_malloc(48, 0);
        void* block = freeList->freeList;
        freeList->freeList = *(void**)block;
        return block;
    }

    /// <summary>Chunks of 32 bytes of a heap zone's boost pool.</summary>
    public static void* boost_allocate(boost.h* pool, uint chunks) => memutil_malloc(chunks * 32, 0);
    public static void boost_free(boost.h* pool, void* memory, uint chunks) => memutil_free(memory);
    public static void HeapZone_Free(Bentley.HeapZone* zone, void* memory, uint size) => memutil_free(memory);

    public static void WString_construct(std.basic_string* str, char* chars)
    {
        str->chars = null;
        WString_assign(str, chars, 0, uint.MaxValue);
    }

    /// <summary>Assigns count characters (at most) of the zero-ended characters from offset.</summary>
    public static void WString_assign(std.basic_string* str, char* chars, uint offset, uint count)
    {
        var value = chars == null ? "" : new string(chars);
        value = value.Substring((int)Math.Min(offset, (uint)value.Length));
        value = value.Substring(0, (int)Math.Min(count, (uint)value.Length));
        WString_free(str);
        str->chars = (char*)Marshal.StringToHGlobalUni(value);
    }

    public static void WString_free(std.basic_string* str)
    {
        memutil_free(str->chars);
        str->chars = null;
    }

    public static char* WString_c_str(std.basic_string* str) => str->chars;

    /// <summary>The characters in the host's multibyte encoding, at most maxOutBytes with the ending zero; the buffer.</summary>
    public static sbyte* MSWCharToChar(sbyte* buffer, char* chars, uint maxOutBytes)
    {
        if (maxOutBytes == 0) return buffer;
        var bytes = System.Text.Encoding.Default.GetBytes(chars == null ? "" : new string(chars));
        int length = (int)Math.Min((uint)bytes.Length, maxOutBytes - 1);
        Marshal.Copy(bytes, 0, (IntPtr)buffer, length);
        buffer[length] = 0;
        return buffer;
    }

    /// <summary>The file name of the active file's model of that id; 1 for no such model.</summary>
    public static int mdlModelRef_getFileNameByNumber(int modelId, sbyte* fileName, int bufferSize)
    {
        var models = Session.ActiveFile.Models;
        if (modelId < 0 || modelId >= models.Count) return 1;
        fixed (char* path = models[modelId].File.Path ?? "") MSWCharToChar(fileName, path, (uint)bufferSize);
        return 0;
    }
}
