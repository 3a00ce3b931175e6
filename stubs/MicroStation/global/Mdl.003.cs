// Stand-in for MicroStation's native model, cache, element, XAttribute, named-group and selection functions
// (ustation.dll) that the DGN EC plugin (003) reaches through its global Module1: they act on the host stand-in's design
// files in memory. A model's cache holds its elements; an element's file position is its index in its model; a named
// group is an element of type NamedGroup whose members name it as their parent. An element's XAttributes are kept as
// Bentley.Internal.MicroStation.XAttributes.XAttributeHandle keeps them (the element's "xattr:MAJOR:MINOR:ID" values); an
// XAttributeHandle* holds the element ref, and the handle's id, handler and a native copy of its data are kept here.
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
        var copy = Marshal.AllocHGlobal(Math.Max(data.Length, 1));
        Marshal.Copy(data, 0, copy, data.Length);
        xAttributes[(IntPtr)handle] = (handlerId, xAttrId, copy, (uint)data.Length);
        return handle;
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
        var function = Marshal.GetDelegateForFunctionPointer<NamedGroupMemberFunc>((IntPtr)callback);
        int index = 0;
        foreach (var member in ComponentsOf((IElementRef*)IElementRef.For(groupElement)))
        {
            var path = (IntPtr*)Marshal.AllocHGlobal(2 * IntPtr.Size);
            path[0] = (IntPtr)ModelRefOrNull(member.Model);
            path[1] = IElementRef.For(member);
            int status = function((DisplayPath*)path, group, index++, args);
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
}
