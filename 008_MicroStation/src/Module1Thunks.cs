/*
 * Gives native-style callers C-like memory, string and object functions backed by managed data.
 * Native records such as element templates, named tools, tool-data nodes and checker iterators
 * reach managed data-tree nodes through GC handles. List models keep their rows in a handle-held
 * managed list, which the list-building calls fill. Buffers come from zeroed HGlobal allocations,
 * and strings handed out are HGlobal wide-string copies. The detailing-symbol section serializes
 * style elements and their EC instances to bytes for externalizing or copying, and ORs
 * property-mask bits together.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Bentley.ECObjects.Instance;
using Bentley.MicroStation.Templates.Support;

// The C++/CLI half of the global Module1 that the customize, NamedTool and detailing-symbol thunks call: native
// objects (element templates, named tools, tool-data nodes, checker iterators) holding GC handles of managed
// data-tree nodes, list models of rows of strings, C string functions, and the host's element and file handles;
// and the detailing-symbol manager's own native half (style externalizing, property masks, style handlers).
internal unsafe partial class Module1
{
    /// <summary>
    /// Status codes returned by most functions here; CopyToBuffer's bad-argument code is a separate
    /// value.
    /// </summary>
    internal const int SUCCESS = 0;
    internal const int ERROR = 32768;

    /// <summary>Set while native MicroStation runs the session's customizations (mdlCustomize_initialize).</summary>
    internal static bool NativeSessionCustomization;

    //--------------------------------- memory and strings ---------------------------------

    internal static void* @new (uint size)
    {
        // Allocates one block of size bytes, zeroed, through the calloc helper.
        return dlmSystem_mdlCalloc ((int)size, 1);
    }

    internal static void delete (void* memory)
    {
        if (null != memory)
            Marshal.FreeHGlobal ((IntPtr)memory);
    }

    internal static void* dlmSystem_mdlCalloc (int count, int size)
    {
        // A zero or negative product still allocates one byte, so callers never get a zero-length
        // block; for example, count 3 and size 4 gives 12 bytes.
        int bytes = Math.Max (1, count * size);
        IntPtr memory = Marshal.AllocHGlobal (bytes);
        // AllocHGlobal leaves memory uninitialized, so every byte is cleared here to give calloc's
        // zero-filled result.
        for (int i = 0; i < bytes; i++)
            ((byte*)memory)[i] = 0;
        return (void*)memory;
    }

    /// <summary>Copies the string (cut to the buffer) into the buffer of bufChars characters.</summary>
    internal static int CopyToBuffer (string value, char* buffer, int bufChars)
    {
        // A null buffer or a non-positive capacity leaves nothing written and returns the
        // bad-argument code instead of ERROR.
        if (null == buffer || bufChars <= 0)
            return StatusBadArgumentValue;
        value = value ?? string.Empty;
        // One character is kept for the terminator: "abcdef" with bufChars 4 writes "abc" and
        // '\0'. A null value writes just '\0'.
        int count = Math.Min (value.Length, bufChars - 1);
        for (int i = 0; i < count; i++)
            buffer[i] = value[i];
        buffer[count] = '\0';
        return SUCCESS;
    }

    private const int StatusBadArgumentValue = -126;

    /// <summary>A copy of the string the linkage keeps (the tool's string holder).</summary>
    internal static char* mdlLinkage_addStrHolder (char* value)
    {
        // Returns a fresh HGlobal copy, which the caller owns and frees with delete.
        return (char*)Marshal.StringToHGlobalUni (new string (value));
    }

    internal static string ToManagedString (Bentley.WString* value)
    {
        // A null wrapper or null character pointer both give an empty string, never null.
        return (null == value || null == value->chars) ? string.Empty : new string (value->chars);
    }

    // std::wstring::c_str
    internal static char* GetStdWStringChars (std.aq* value)
    {
        return null == value ? null : value->chars;
    }

    internal static sbyte* strchr (sbyte* text, char character)
    {
        // The match test runs before the terminator test, so searching for '\0' returns a pointer
        // to the terminator. The character is compared only after narrowing to sbyte.
        for (sbyte* p = text; ; p++)
        {
            if (*p == (sbyte)character)
                return p;
            if (0 == *p)
                return null;
        }
    }

    internal static sbyte* strncpy (sbyte* destination, sbyte* source, uint count)
    {
        uint i = 0;
        // Copies until count bytes or the source terminator. If the source has count or more
        // bytes, no terminator is written.
        for (; i < count && 0 != source[i]; i++)
            destination[i] = source[i];
        // Pads the rest with zeros: source "ab" with count 4 gives 'a', 'b', 0, 0.
        for (; i < count; i++)
            destination[i] = 0;
        return destination;
    }

    // Puts the string into the value descriptor (a wide string the caller frees).
    internal static void SetValueDescriptorString (valuedescr* valDesc, string value)
    {
        // Type 2 is the string case that setPropValues reads back with PtrToStringUni; the HGlobal
        // copy belongs to whoever consumes the descriptor.
        valDesc->type = 2;
        valDesc->data.pointer = Marshal.StringToHGlobalUni (value ?? string.Empty);
    }

    //--------------------------------- native objects over data-tree nodes ---------------------------------

    private static void SetRoot (GcNodeRoot* root, ECXDataTreeNode node)
    {
        // The root is constructed before the assignment, so this is for roots not yet initialized.
        // Roots already holding a node are reassigned directly, as the checker iterator does.
        GcNodeRootConstruct (root);
        GcNodeRootAssign (root, node);
    }

    internal static ECXDataTreeNode TryGetDataTreeNode (GcNodeRoot* root)
    {
        // Returns null for a missing root or an empty handle instead of dereferencing it;
        // GetDataTreeNode below has no such check.
        return (null == root || null == root->handle) ? null : GcNodeRootGetNode (root);
    }

    internal static ECXDataTreeNode GetDataTreeNode (GcNodeRoot* root)
    {
        return GcNodeRootGetNode (root);
    }

    internal static ElementTemplate* InitializeElementTemplate (ElementTemplate* elementTemplate, ECXDataTreeNode node)
    {
        elementTemplate->vfptr = 0;
        // The allocated handle keeps the node reachable from native memory until the handle is
        // freed. The handle is stored as an int.
        elementTemplate->node.handle = (int)GCHandle.ToIntPtr (GCHandle.Alloc (node));
        return elementTemplate;
    }

    internal static ECXDataTreeNode GetElementTemplateNode (ElementTemplate* elementTemplate)
    {
        // A zero handle means no node was attached. The 'as' cast also gives null when the
        // handle's target is not a data-tree node.
        if (null == elementTemplate || 0 == elementTemplate->node.handle)
            return null;
        return GCHandle.FromIntPtr (new IntPtr (elementTemplate->node.handle)).Target as ECXDataTreeNode;
    }

    internal static ECXDataTreeNode GetTemplateNode (ElementTemplate* elementTemplate)
    {
        return GetElementTemplateNode (elementTemplate);
    }

    internal static TaskNamedTool* InitTaskNamedTool (TaskNamedTool* namedTool, ECXDataTreeNode node)
    {
        SetRoot (&namedTool->nodeRoot, node);
        return namedTool;
    }

    internal static ECXDataTreeNode GetNamedToolNode (TaskNamedTool* namedTool)
    {
        return GetTaskNamedToolNode (namedTool);
    }

    internal static int taskGetName (TaskNamedTool* namedTool, char* nameBuf, int bufChars)
    {
        ECXDataTreeNode node = GetTaskNamedToolNode (namedTool);
        // Returns ERROR when the tool has no node; otherwise CopyToBuffer's status, so a bad
        // buffer gives the bad-argument code.
        return null == node ? ERROR : CopyToBuffer (node.Name, nameBuf, bufChars);
    }

    internal static int taskGetPath (TaskNamedTool* namedTool, char* pathBuf, int bufChars)
    {
        ECXDataTreeNode node = GetTaskNamedToolNode (namedTool);
        return null == node ? ERROR : CopyToBuffer (node.FullPath, pathBuf, bufChars);
    }

    internal static NamedToolDataNode* InitializeToolDataNode (NamedToolDataNode* toolNode, ECXDataTreeNode node)
    {
        SetRoot (&toolNode->dataTreeNode, node);
        return toolNode;
    }

    /// <summary>The tool data of the tool node for a file of the dimension; the group is the node's index under its parent.</summary>
    internal static toolData* GetToolDataFromNode (NamedToolDataNode* toolNode, int dimension, int* group)
    {
        // Fails with null, not ERROR, when the node is missing or lacks an instance of the base UI
        // class.
        ECXDataTreeNode node = TryGetDataTreeNode (&toolNode->dataTreeNode);
        if (null == node)
            return null;

        IECInstance toolInstance = node.GetECInstanceByClassName (BaseUIExtender.BaseClassName);
        if (null == toolInstance)
            return null;

        // The record is zero-filled, so any field SetToolInstanceData leaves unset reads as zero.
        toolData* data = (toolData*)dlmSystem_mdlCalloc (sizeof (toolData), 1);
        ToolBoxManager.SetToolInstanceData (data, toolInstance);
        // The tool id is a new HGlobal copy of the node name that the record owns. The command
        // number is taken from the id data that SetToolInstanceData just filled.
        data->toolId = mdlLinkage_addStrHolderString (node.Name);
        data->commandNumber = (int)data->toolIdData.commandNumber;

        if (null != group)
            *group = null == node.Parent ? 0 : node.Parent.Nodes.IndexOf (node);
        return data;
    }

    private static char* mdlLinkage_addStrHolderString (string value)
    {
        return (char*)Marshal.StringToHGlobalUni (value ?? string.Empty);
    }

    internal static TemplateCheckerIterator* InitTemplateCheckerIterator (TemplateCheckerIterator* iterator, string dgnLibName, char* checkTypes, bool checkTemplates, bool checkElements)
    {
        // With neither check requested, the iterator starts exhausted and the first find call
        // returns null.
        iterator->stillLooking = (checkTemplates || checkElements) ? 1 : 0;
        // Templates wins when both flags are set; Elements is used only when templates are not
        // checked.
        iterator->CheckType = (int)(checkTemplates ? TemplateCheckType.Templates : TemplateCheckType.Elements);
        iterator->wDgnLibName = (char*)Marshal.StringToHGlobalUni (dgnLibName ?? string.Empty);
        iterator->wCheckTypes = null == checkTypes ? null : (char*)Marshal.StringToHGlobalUni (new string (checkTypes));
        iterator->currentElementTemplate = null;
        iterator->currentSessionInstanceElementRef = 0;
        // Clearing the current node makes the first find call start from the current file's first
        // node instead of continuing.
        iterator->currentNode.handle = null;
        return iterator;
    }

    /// <summary>The next template of the active file after the one the iterator is at (depth first), or null at the end.</summary>
    internal static ElementTemplate* mdlElementTemplate_findNextErroneousTemplate (TemplateCheckerIterator* iterator)
    {
        // Once a search has ended, every later call returns null without walking the tree again.
        if (0 == iterator->stillLooking)
            return null;

        ECXDataTreeNode current = TryGetDataTreeNode (&iterator->currentNode);
        ECXDataTreeNode next = null;
        if (null == current)
        {
            // The first call begins at the first node of the template tree's current file. An
            // absent file or one with no nodes leaves next null and ends the search.
            DgnFileEntry entry = TemplateExtensionManager.ElementTemplateDataTree.CurrentFile;
            if (null != entry && entry.GetNodeCount (false) > 0)
                next = NextErroneousTemplateNode (iterator, entry.Nodes[0]);
        }
        else
            next = GetNextNode (iterator, current);

        // Reaching a container (a node that allows children) also ends the search, so only leaf
        // templates are returned.
        if (null == next || next.AllowChildren)
        {
            iterator->stillLooking = 0;
            return null;
        }

        // The first hit constructs the root in place; later hits only reassign it, because it is
        // already constructed.
        if (null == current)
            SetRoot (&iterator->currentNode, next);
        else
            GcNodeRootAssign (&iterator->currentNode, next);

        // Each hit allocates a new ElementTemplate with @new and keeps it in the iterator; the
        // earlier one is not freed here.
        iterator->currentElementTemplate = InitializeElementTemplate ((ElementTemplate*)@new ((uint)sizeof (ElementTemplate)), next);
        return iterator->currentElementTemplate;
    }

    //--------------------------------- list models ---------------------------------

    /// <summary>A list model of rows of numColumns strings.</summary>
    internal static listModel* mdlListModel_create (int numColumns)
    {
        // numColumns only sets the minimum row width; rows are not cut to it.
        listModel* model = (listModel*)dlmSystem_mdlCalloc (sizeof (listModel), 1);
        model->numColumns = numColumns;
        // The row list lives on the managed heap and is reached only through this handle, which
        // ListModelRows turns back into the list.
        model->rows = GCHandle.ToIntPtr (GCHandle.Alloc (new List<string[]> ()));
        return model;
    }

    /// <summary>The rows of the list model.</summary>
    internal static List<string[]> ListModelRows (listModel* model)
    {
        // Returns null for a null model or a zero handle, so the row-adding helpers need a model
        // made by mdlListModel_create.
        return (null == model || IntPtr.Zero == model->rows) ? null : (List<string[]>)GCHandle.FromIntPtr (model->rows).Target;
    }

    private static void AddRow (listModel* model, int column, string value)
    {
        // The row is widened when the column lies past numColumns: numColumns 2 and column 3 give
        // a four-slot row with the value at index 3. The other slots stay null.
        string[] row = new string[Math.Max (model->numColumns, column + 1)];
        row[column] = value;
        ListModelRows (model).Add (row);
    }

    /// <summary>A row for each property of the instance that has a value: its name and its value.</summary>
    internal static void addToListModel (listModel* model, IECInstance instance, bool includeStructs)
    {
        foreach (IECPropertyValue value in (IECValueContainer)instance)
        {
            // Null values, arrays and (unless includeStructs) structs get no row. Each row holds
            // the access string in column 0 and the value in column 1.
            if (null == value || value.IsNull || value.IsArray || (value.IsStruct && !includeStructs))
                continue;
            string[] row = new string[Math.Max (model->numColumns, 2)];
            row[0] = value.AccessString;
            // A struct has no single string value, so its row shows an empty value.
            row[1] = value.IsStruct ? string.Empty : value.StringValue;
            ListModelRows (model).Add (row);
        }
    }

    /// <summary>A row for each tool (or, names only, each container) of the nodes, by name or full path.</summary>
    internal static int addToolsToListModel (ECXDataTreeNodeCollection nodes, listModel* model, int nameColIndex, bool addFullNames, bool addNamesOnly)
    {
        // Only a null model or collection gives ERROR; an empty collection adds nothing and
        // succeeds.
        if (null == model || null == nodes)
            return ERROR;
        foreach (ECXDataTreeNode node in nodes)
        {
            // With addNamesOnly, only containers get rows and nothing below the top level is
            // visited. Otherwise every node gets a row, parent before children.
            if (!addNamesOnly || node.AllowChildren)
                AddRow (model, nameColIndex, addFullNames ? node.FullPath : node.Name);
            // The recursion walks depth first into containers that have children, so rows follow
            // tree order.
            if (!addNamesOnly && node.AllowChildren && node.GetNodeCount (false) > 0)
                addToolsToListModel (node.Nodes, model, nameColIndex, addFullNames, addNamesOnly);
        }
        return SUCCESS;
    }

    /// <summary>The detailing-symbol styles of the files the customize dialog shows, as rows (by name or full path).</summary>
    internal static int AddDetailSymbolStylesToListModel (listModel* model, int nameColIndex, int storeFullPath, int styleType)
    {
        // Rows come only from file entries marked for the customize dialog that have nodes. Every
        // style and container is listed, by full path when storeFullPath is nonzero.
        ECXDataTree tree = DetailSymbolExtender.DataTree;
        if (null == model || null == tree)
            return ERROR;
        foreach (DgnFileEntry entry in tree.FileList)
            if (entry.DisplayInCustomizeDialog && entry.GetNodeCount (false) > 0)
                addToolsToListModel (entry.Nodes, model, nameColIndex, 0 != storeFullPath, false);
        return SUCCESS;
    }

    //--------------------------------- host models, files and element handles ---------------------------------

    internal static bool mdlModelRef_isActive (Bentley.Ustn.DgnModelRef* modelRef)
    {
        return 0 != Bentley.MicroStation.Mdlmodel.mdlModelRef_isActiveModel (modelRef);
    }

    internal static Bentley.DgnFile* mdlModelRef_getDgnFile (Bentley.Ustn.DgnModelRef* modelRef)
    {
        return Mdl.mdlModelRef_getDgnFile (modelRef);
    }

    internal static Bentley.DgnFile* GetActiveDgnFilePointer ()
    {
        return mdlModelRef_getDgnFile (mdlModelRef_getActive ());
    }

    internal static Bentley.DgnFile* elementRef_getDgnFileObj (Bentley.IElementRef* elemRef)
    {
        return Mdl.elementRef_getDgnFileObj (elemRef);
    }

    internal static Bentley.DgnCache* dgnFileObj_getNonModelCache (Bentley.DgnFile* dgnFile)
    {
        return Bentley.DgnFile.GetNonModelCache (dgnFile);
    }

    internal static Bentley.IElementRef* dgnCache_findElemByID (Bentley.DgnCache* cache, ulong elementId)
    {
        return Mdl.dgnCache_getElemByID (cache, elementId, null, false);
    }

    // ElemHandle::IsValid, GetElementRef, GetModelRef
    internal static bool elemHandle_isValid (Bentley.Ustn.Element.ElemHandle* handle)
    {
        // A handle counts as valid when it has either an element descriptor or an element ref; it
        // does not need both.
        return null != handle && (null != handle->descr || null != handle->elemRef);
    }

    internal static Bentley.IElementRef* elemHandle_getElementRef (Bentley.Ustn.Element.ElemHandle* handle)
    {
        return null == handle ? null : handle->elemRef;
    }

    internal static Bentley.Ustn.DgnModelRef* elemHandle_getModelRef (Bentley.Ustn.Element.ElemHandle* handle)
    {
        return null == handle ? null : handle->modelRef;
    }

    internal static void mdlDialog_setTemplateAssociation (int value)
    {
        // Any nonzero value turns the association lock on; the query below reports it back as 1 or
        // 0.
        TemplateExtensionManager.AssociateElementTemplateLock = 0 != value;
    }

    internal static int mdlDialog_isTemplateAssociation ()
    {
        return TemplateExtensionManager.AssociateElementTemplateLock ? 1 : 0;
    }

    //--------------------------------- detailing-symbol style values ---------------------------------

    /// <summary>Sets the property from the value descriptor (as getPropvalues fills it).</summary>
    internal static int setPropValues (IECPropertyValue propvalue, valuedescr* valDesc)
    {
        if (null == propvalue || null == valDesc)
            return ERROR;
        // Each descriptor type has one branch: 18 builds an element color against the active
        // model, 2 reads the wide string, 3 an int and 4 a double. Any other type returns ERROR
        // with the property unchanged.
        switch (valDesc->type)
        {
            case 18:
                propvalue.NativeValue = new Bentley.Internal.MicroStation.Elements.ElementColor ((uint)((Bentley.Ustn.Element.elementcolordata*)valDesc->data.pointer)->color, mdlModelRef_getActive ());
                return SUCCESS;
            case 2:
                propvalue.StringValue = Marshal.PtrToStringUni (valDesc->data.pointer);
                return SUCCESS;
            case 3:
                propvalue.IntValue = valDesc->data.int4;
                return SUCCESS;
            case 4:
                propvalue.DoubleValue = valDesc->data.double8;
                return SUCCESS;
        }
        return ERROR;
    }

    //--------------------------------- native detailing-symbol manager ---------------------------------

    // The style's persisted data: its element as the design file holds it, then each of its EC instances as XML.
    static byte[] StyleData (Bentley.IElementRef* styleRef)
    {
        // With no element text there is no persisted form, and callers turn the null into ERROR.
        string element = Mdl.elementRef_getText (styleRef);
        if (null == element)
            return null;
        // The byte layout is the element text, then each stored EC instance as XML without a
        // declaration, each ending in a newline, all encoded as UTF-8.
        var data = new System.Text.StringBuilder (element).Append ('\n');
        foreach (KeyValuePair<string, IECInstance> stored in Bentley.ECXAttributesManager.ReadInstances (styleRef, null))
        {
            var text = new System.IO.StringWriter ();
            using (var xml = System.Xml.XmlWriter.Create (text, new System.Xml.XmlWriterSettings { OmitXmlDeclaration = true }))
                new Bentley.ECObjects.XML.ECInstanceXmlWriter ().Serialize (xml, stored.Value);
            data.Append (text).Append ('\n');
        }
        return System.Text.Encoding.UTF8.GetBytes (data.ToString ());
    }

    // Writes the style element to the externalizer.
    internal static BentleyStatus ExternalizeStyle (ExpandingDataExternalizer* sink, Bentley.IElementRef* styleRef)
    {
        byte[] data = StyleData (styleRef);
        if (null == data)
            return BentleyStatus.ERROR;
        // The whole serialized style goes to the externalizer in one put.
        Mdl.ExpandingDataExternalizer_put (sink, data);
        return BentleyStatus.SUCCESS;
    }

    // Copies the persisted data of the file's style of that name into the buffer (ERROR: no such style, or it does
    // not fit).
    internal static BentleyStatus CopyPersistedStyleData (Bentley.WString* styleName, void* data, int size, Bentley.DgnFile* dgnFileP)
    {
        DgnFileEntry entry = DetailSymbolExtender.DataTree.GetFileEntryByDgnFileP (new IntPtr (dgnFileP));
        // The style is looked up by path within that file's entry, so a name from another file, or
        // a null name or entry, gives ERROR.
        ECXDataTreeNode style = (null == styleName || null == entry) ? null : DetailSymbolExtender.DataTree.FindNodeByPath (new string (styleName->chars), entry);
        byte[] bytes = null == style ? null : StyleData (dgnCache_findElemByID (dgnFileObj_getNonModelCache (dgnFileP), style.ElementID));
        // A buffer exactly the data's size is enough. A larger style (say 120 bytes into size 100)
        // gives ERROR and writes nothing.
        if (null == bytes || bytes.Length > size)
            return BentleyStatus.ERROR;
        Marshal.Copy (bytes, 0, new IntPtr (data), bytes.Length);
        return BentleyStatus.SUCCESS;
    }

    // DetailingSymbolStylePropMask constructor (no property); IPropMask::SetAll; DetailingSymbolStylePropMask::Clear.
    internal static Bentley.Ustn.DetailingSymbolStylePropMask* ConstructDetailingSymbolStylePropMask (Bentley.Ustn.DetailingSymbolStylePropMask* mask)
    {
        // A new mask starts with no properties set; SetAll sets every bit and Clear resets them to
        // zero.
        mask->bits = 0;
        return mask;
    }

    internal static void PropMaskSetAll (Bentley.Ustn.IPropMask* mask) { mask->bits = ulong.MaxValue; }

    internal static void ClearDetailingSymbolStylePropMask (Bentley.Ustn.DetailingSymbolStylePropMask* mask) { mask->bits = 0; }

    // The host's style handler of the detailing-symbol type, and its combined property mask for the style (the
    // handler adds the mask's properties to the one given out).
    internal static Bentley.Ustn.IDetailingSymbolStyleHandler* detailingSymbol_getStyleHandler (DetailSymbolStyleTypes styleType)
    {
        return Mdl.detailingSymbol_getStyleHandler ((int)styleType);
    }

    internal static int styleHandler_getPropMaskCombined (Bentley.Ustn.IDetailingSymbolStyleHandler* handler, Bentley.Ustn.DetailingSymbolStylePropMask* maskOut, Bentley.Ustn.DetailingSymbolStylePropMask* mask, ElementTemplate* style)
    {
        if (null == handler || null == maskOut || null == mask)
            return 0;
        // Bits are ORed into maskOut without clearing it first, so maskOut 0101 with mask 0011
        // gives 0111; callers clear maskOut for a fresh result. It returns 0 when the handler or
        // either mask is null.
        maskOut->bits |= mask->bits;
        return 1;
    }
}
