using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Bentley;
using Bentley.Ustn;
using Bentley.Ustn.Element;

// The host functions the plugin's mixed-mode code reaches through Module1 (MicroStation's MDL C API for models, caches,
// elements, element paths, scans and the selection set), forwarded to the host's global Mdl functions: a file has no
// reference attachments; an element path names an element by its id. Scan criteria are a native block holding the
// model to scan; a scan's state (ScanParameters) is the file position (index) of the next element.
internal static unsafe partial class Module1
{
    //----------------------------------- memory -------------------------------------------------

    internal static void* operator_new (uint size)
    {
        IntPtr memory = Marshal.AllocHGlobal ((int)Math.Max (size, 1u));
        for (uint index = 0; index < size; ++index)
            ((byte*)memory)[index] = 0;
        return memory.ToPointer ();
    }

    internal static void operator_delete (void* memory)
    {
        if (null != memory)
            Marshal.FreeHGlobal ((IntPtr)memory);
    }

    //----------------------------------- models -------------------------------------------------

    internal static DgnModelRef* mdlModelRef_getActive () { return Mdl.mdlModelRef_getActive (); }

    internal static Bentley.DgnCache* mdlModelRef_getCache (DgnModelRef* modelRef) { return Mdl.mdlModelRef_getCache (modelRef); }

    /// <summary>The parent of a reference attachment: the host's models are not attached anywhere.</summary>
    internal static DgnModelRef* mdlModelRef_getParent (DgnModelRef* modelRef) { return null; }

    internal static DgnFile* mdlModelRef_getDgnFile (DgnModelRef* modelRef) { return Mdl.mdlModelRef_getDgnFile (modelRef); }

    /// <summary>The model's id: its index in its file.</summary>
    internal static int mdlModelRef_getModelID (DgnModelRef* modelRef) { return Mdl.mdlModelRef_getModelID (modelRef); }

    /// <summary>The model of that name in the file: the host's models are all loaded.</summary>
    internal static int mdlModelRef_createWorkingByName (DgnModelRef** modelRef, DgnFile* dgnFile, string modelName, int fillCache, int loadRefs)
    {
        return Mdl.mdlModelRef_createWorkingByName (modelRef, dgnFile, modelName, fillCache, loadRefs);
    }

    internal static int mdlModelRef_isReadOnly (DgnModelRef* modelRef) { return Bentley.DgnCache.isReadOnly (mdlModelRef_getCache (modelRef)); }
    internal static int mdlModelRef_isReference (DgnModelRef* modelRef) { return Mdl.mdlModelRef_isReference (modelRef); }
    internal static int mdlModelRef_isActiveModel (DgnModelRef* modelRef) { return Bentley.MicroStation.Mdlmodel.mdlModelRef_isActiveModel (modelRef); }
    internal static int mdlModelRef_modelsAreSame (DgnModelRef* modelRef1, DgnModelRef* modelRef2) { return (mdlModelRef_getCache (modelRef1) == mdlModelRef_getCache (modelRef2)) ? 1 : 0; }

    internal static DgnModelRef* mdlModelRef_findFromCacheInFile (Bentley.DgnCache* cache, DgnFile* dgnFile) { return Mdl.mdlModelRef_findFromCacheInFile (cache, dgnFile); }

    internal static referenceFile* mdlRefFile_getInfo (DgnModelRef* modelRef) { return null; }
    internal static referenceFile* mdlRefFile_getParent (referenceFile* refFile) { return null; }
    internal static DgnModelRef* mdlRefFile_getModelRef (referenceFile* refFile) { return null; }

    /// <summary>The models through which a cache is reached: the cache's own model.</summary>
    internal static DgnModelRef* mdlDependency_getRootModelRef (Bentley.DgnCache* cache, int index)
    {
        return 0 == index ? mdlModelRef_findFromCacheInFile (cache, null) : null;
    }

    internal static int mdlModelRef_getFileName (DgnModelRef* modelRef, char* fileName, int bufferSize) { return Mdl.mdlModelRef_getFileName (modelRef, fileName, bufferSize); }
    internal static int mdlModelRef_getModelName (DgnModelRef* modelRef, char* modelName) { return Mdl.mdlModelRef_getModelName (modelRef, modelName); }

    /// <summary>The rights of the host's design files: nothing is protected.</summary>
    internal static int mdlModelRef_checkAllRights (DgnModelRef* modelRef, uint rights, int messageDestination) { return 0; }

    internal static int dgnFile_isComponentModelFile (DgnFile* dgnFile) { return 0; }

    internal static void mdlOutput_messageCenter (int messageType, string message, string detailedMessage, int openAlertBox)
    {
        Mdl.mdlOutput_messageCenter (messageType, message, detailedMessage, openAlertBox);
    }

    static readonly Dictionary<IntPtr, List<IntPtr>> s_modelIterators = new Dictionary<IntPtr, List<IntPtr>> ();

    /// <summary>An iterator over the root model and its attachments (the host has none: the root model alone).</summary>
    internal static void* mdlModelRefIterator_create (DgnModelRef* rootModel, int iterateType, int depth)
    {
        IntPtr iterator = Marshal.AllocHGlobal (sizeof (int));
        *(int*)iterator = 0;
        s_modelIterators[iterator] = new List<IntPtr> { (IntPtr)rootModel };
        return iterator.ToPointer ();
    }

    internal static DgnModelRef* mdlModelRefIterator_getNext (void* iterator)
    {
        List<IntPtr> models;
        if (!s_modelIterators.TryGetValue ((IntPtr)iterator, out models) || *(int*)iterator >= models.Count)
            return null;
        return (DgnModelRef*)models[(*(int*)iterator)++];
    }

    internal static void mdlModelRefIterator_free (void** iterator)
    {
        if (null == iterator || null == *iterator)
            return;
        s_modelIterators.Remove ((IntPtr)(*iterator));
        Marshal.FreeHGlobal ((IntPtr)(*iterator));
        *iterator = null;
    }

    //----------------------------------- caches and files ---------------------------------------

    internal static DgnFile* dgnCache_getDgnFile (Bentley.DgnCache* cache) { return Mdl.dgnCache_getDgnFile (cache); }

    internal static int dgnCache_getModelID (Bentley.DgnCache* cache) { return mdlModelRef_getModelID (mdlModelRef_findFromCacheInFile (cache, null)); }
    internal static int dgnCache_isReadOnly (Bentley.DgnCache* cache) { return Bentley.DgnCache.isReadOnly (cache); }
    /// <summary>Whether the sections of the cache are loaded: the host's models hold all their elements (1), 0 for no cache.</summary>
    internal static int dgnCache_isFilled (Bentley.DgnCache* cache, DgnCacheSections sections) { return null == mdlModelRef_findFromCacheInFile (cache, null) ? 0 : 1; }

    internal static IElementRef* dgnCache_getElemByID (Bentley.DgnCache* cache, ulong elementId, void* reserved, bool searchDeleted) { return Mdl.dgnCache_getElemByID (cache, elementId, reserved, searchDeleted); }

    /// <summary>The cache of the file's elements that belong to no model (the host keeps them with its first model).</summary>
    internal static Bentley.DgnCache* dgnFileObj_getNonModelCache (DgnFile* dgnFile) { return DgnFile.GetNonModelCache (dgnFile); }

    internal static Bentley.DgnCache* dgnFileObj_getModelCache (DgnFile* dgnFile, int modelId, int fill) { return Mdl.dgnFileObj_getModelCache (dgnFile, modelId, fill); }

    /// <summary>The MicroStation file object of a file: the host's file object is the file itself.</summary>
    internal static MSDgnFile* dgnFile_getMSDgnFile (DgnFile* dgnFile) { return (MSDgnFile*)dgnFile; }

    //----------------------------------- elements -----------------------------------------------

    internal static Bentley.DgnCache* elementRef_getCache (IElementRef* elementRef) { return Mdl.elementRef_getCache (elementRef); }

    internal static ulong elementRef_getElemID (IElementRef* elementRef) { return Mdl.elementRef_getElemID (elementRef); }

    /// <summary>The MicroStation element type of the element.</summary>
    internal static int elementRef_getElemType (IElementRef* elementRef) { return Mdl.elementRef_getElemType (elementRef); }

    /// <summary>1 when the element is no longer in its model.</summary>
    internal static int elementRef_isElementDeleted (IElementRef* elementRef) { return (null == elementRef || null == elementRef_getCache (elementRef)) ? 1 : 0; }

    internal static int elementRef_getComponentCount (IElementRef* elementRef) { return Mdl.elementRef_getComponentCount (elementRef); }

    internal static IElementRef* elementRef_getComponent (IElementRef* elementRef, int index) { return Mdl.elementRef_getComponent (elementRef, index); }

    internal static void elemHandle_constructor (ElemHandle* elemHandle, IElementRef* elementRef, DgnModelRef* modelRef)
    {
        *elemHandle = new ElemHandle (elementRef, modelRef);
    }

    /// <summary>A new element of the model to hold ECInstances (a non-graphic element); its ref.</summary>
    internal static IElementRef* mdlECInstanceHost_create (DgnModelRef* modelRef) { return Mdl.mdlECInstanceHost_create (modelRef); }

    /// <summary>The ids of the element's XAttributes of the handler.</summary>
    internal static int mdlElement_getXAttributeIds (IElementRef* elementRef, uint handlerId, uint* ids, int maxIds) { return Mdl.mdlElement_getXAttributeIds (elementRef, handlerId, ids, maxIds); }

    //----------------------------------- element paths ------------------------------------------

    internal static void mdlPersistentElementPath_fromElementId (PersistentElementPath* path, ulong elementId)
    {
        path->elementId = elementId;
    }

    /// <summary>The element the path names, looked for in the cache (the home model's).</summary>
    internal static IElementRef* pep_eval (PersistentElementPath* path, Bentley.DgnCache* homeCache)
    {
        return dgnCache_getElemByID (homeCache, path->elementId, null, false);
    }

    //----------------------------------- scans --------------------------------------------------

    /// <summary>New scan criteria: a native block holding the model to scan (none yet).</summary>
    internal static scanCriteria* mdlScanCriteria_create ()
    {
        return (scanCriteria*)operator_new ((uint)IntPtr.Size);
    }

    internal static int mdlScanCriteria_setModel (scanCriteria* criteria, DgnModelRef* modelRef)
    {
        if (null == criteria)
            return 1;
        *(IntPtr*)criteria = (IntPtr)modelRef;
        return 0;
    }

    internal static int mdlScanCriteria_setModel (int criteria, DgnModelRef* modelRef)
    {
        return mdlScanCriteria_setModel ((scanCriteria*)new IntPtr (criteria).ToPointer (), modelRef);
    }

    internal static DgnModelRef* mdlScanCriteria_getModel (scanCriteria* criteria)
    {
        return null == criteria ? null : (DgnModelRef*)(*(IntPtr*)criteria);
    }

    internal static scanCriteria* mdlScanCriteria_clone (scanCriteria* criteria)
    {
        scanCriteria* clone = mdlScanCriteria_create ();
        mdlScanCriteria_setModel (clone, mdlScanCriteria_getModel (criteria));
        return clone;
    }

    internal static int mdlScanCriteria_free (scanCriteria* criteria)
    {
        operator_delete (criteria);
        return 0;
    }

    /// <summary>The criteria return element refs of every element of the model: nothing more to set.</summary>
    internal static int mdlScanCriteria_setReturnType (scanCriteria* criteria, int returnType, int stopAtEndOfCycle, int nestCells) { return 0; }

    /// <summary>0 when the element is one the criteria accept (an element of its model), 1 when not.</summary>
    internal static int mdlScanCriteria_checkElement (scanCriteria* criteria, IElementRef* elementRef, int checkRange, int checkAttributes, int checkType)
    {
        Bentley.DgnCache* cache = elementRef_getCache (elementRef);
        DgnModelRef* model = mdlScanCriteria_getModel (criteria);
        return (null != cache && (null == model || mdlModelRef_getCache (model) == cache)) ? 0 : 1;
    }

    internal static int ScanParameters_size () { return sizeof (int); }

    internal static Bentley.DGNECPlugin.MdlHelpers.ScanParameters* ConstructScanParameters (Bentley.DGNECPlugin.MdlHelpers.ScanParameters* scanParameters, int scanBufSize)
    {
        return scanParameters;
    }

    /// <summary>The element of the criteria's model at the file position (an index), moving past it; 0 while there is
    /// one, 10 (END_OF_DGN) at the end. As MicroStation's, it skips the components of complex elements (they are part
    /// of their element: the scan's caller walks them there).</summary>
    internal static int ScanParameters_next (Bentley.DGNECPlugin.MdlHelpers.ScanParameters* scanParameters, scanCriteria* criteria, uint* filePos, IElementRef** elementRef)
    {
        do
            *elementRef = Mdl.dgnCache_getElemByFilePos (mdlModelRef_getCache (mdlScanCriteria_getModel (criteria)), (*filePos)++);
        while (null != *elementRef && 0 != (*elementRef)->IsComplexComponent ());
        return null == *elementRef ? 10 : 0;
    }

    //----------------------------------- named groups, selection and locate ---------------------

    internal static int mdlNamedGroup_createFromElementRef (NamedGroup** group, IElementRef* elementRef, DgnModelRef* modelRef) { return Mdl.mdlNamedGroup_createFromElementRef (group, elementRef, modelRef); }
    internal static int mdlNamedGroup_traverseMembers (NamedGroup* group, void* callback, void* args, int traverseSubGroups) { return Mdl.mdlNamedGroup_traverseMembers (group, callback, args, traverseSubGroups); }
    internal static void mdlNamedGroup_free (NamedGroup** group) { Mdl.mdlNamedGroup_free (group); }

    /// <summary>A display path of a named group member: its model and one element.</summary>
    internal static int mdlDisplayPath_getCount (DisplayPath* path) { return null == path ? 0 : 1; }
    internal static DgnModelRef* mdlDisplayPath_getPathRoot (DisplayPath* path) { return Mdl.mdlDisplayPath_getPathRoot (path); }
    internal static IElementRef* mdlDisplayPath_getElem (DisplayPath* path, int index) { return Mdl.mdlDisplayPath_getElem (path, index); }

    internal static int mdlSelect_numSelected () { return Mdl.mdlSelect_numSelected (); }
    internal static int mdlSelect_getElementRef (int index, IElementRef** elementRef, DgnModelRef** modelRef) { return Mdl.mdlSelect_getElementRef (index, elementRef, modelRef); }

    static readonly Dictionary<int, IntPtr> s_locateFunctions = new Dictionary<int, IntPtr> ();

    /// <summary>Registers a locate callback (the host stand-in keeps it; it has no locate of its own).</summary>
    internal static int mdlLocate_setFunction (int callbackType, void* function)
    {
        s_locateFunctions[callbackType] = (IntPtr)function;
        return 0;
    }
}
