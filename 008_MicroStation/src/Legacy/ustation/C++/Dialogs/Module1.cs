/*
 * Connects native callers to the managed task, toolbox and detail-symbol style trees. Each entry
 * point takes raw pointers and zero-terminated char buffers and finds ECXDataTreeNode objects in
 * the TemplateExtensionManager or DetailSymbolExtender trees. It then fills a native list model,
 * wraps a node in a newly allocated native struct, or reads and writes EC properties on a node.
 * Several functions build the same FileNameList from two GUI library configuration variables,
 * optionally with the active file first, so they search the same files in the same order. Results
 * come back as the integer status constants below or as native pointers. Wrappers from @new are
 * deleted only when initialization throws; on success the pointer goes to the caller.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Bentley.Internal.MicroStation;
using Bentley.Internal.MicroStation.Interop;
using Bentley.MicroStation.Templates.Support;
using Bentley.MicroStation.WinForms.ECPropertyPane;
using Bentley.ECObjects.Instance;

internal partial class Module1
{
/// <summary>
/// Status code returned to native callers for success.
/// </summary>
const int StatusSuccess     = 0;
/// <summary>
/// Generic failure code, used for missing nodes, a file with no tools, a failed allocation and any
/// exception raised while setting a property.
/// </summary>
const int StatusError       = 32768;
/// <summary>
/// Returned when a required pointer argument is null, or when the path or access string it names is
/// empty.
/// </summary>
const int StatusBadArgument = -126;

// mdlNamedTool_populateWorkFlowNamesListModel
internal static unsafe int mdlNamedTool_populateWorkFlowNamesListModel
(
listModel*	pListModel,
int		nameColIndex,
int		storeFullPath,
int		useOnlyPrimaryWorkFlows,
char*		pathBuf
)
    {
    // Both branches read from the task tree. The path branch looks up one file by short name; the
    // other branch walks every configured GUI library file.
    ECXDataTree tree = TemplateExtensionManager.TaskDataTree;

    // A non-null buffer whose first char is nonzero selects a single file. A null pointer or an
    // empty buffer falls through to the all-files branch.
    if (null != pathBuf && 0 != *pathBuf)
        {
        // new string(char*) reads up to the first zero char, so pathBuf must be zero-terminated.
        string path = new string (pathBuf);

        // Configuration-variable references in the path are expanded. If expansion yields null or
        // an empty string, the unexpanded path is kept.
        string expandedPath = MdlConfigVar.ExpandConfigVar (path);

        if (null != expandedPath && expandedPath.Length > 0)
            path = expandedPath;

        // This branch looks files up by short name, unlike the stored-name lookup in the else
        // branch.
        DgnFileEntry entry = tree.FileList.GetEntryByShortName (path);

        // A file that is not found, or is hidden from the customize dialog, yields StatusError
        // instead of an empty success.
        if (null != entry && entry.DisplayInCustomizeDialog)
            {
            // A file entry with no top-level nodes is also reported as StatusError.
            if (entry.Nodes.Count > 0)
                {
                // The native int flags become bools, and any nonzero value counts as true; for
                // example, 2 becomes true.
                bool addNamesOnly   = 0 != useOnlyPrimaryWorkFlows  ? true : false;
                bool addFullNames   = 0 != storeFullPath            ? true : false;

                // The helper's status is returned unchanged, so this branch follows the helper's
                // return convention.
                return    Module1.addToolsToListModel
                    (
                    entry.Nodes,
                    pListModel,
                    nameColIndex,
                    addFullNames,
                    addNamesOnly
                    );
                }
            else    // Empty List of Tools
                return StatusError;
            }
        else
            return StatusError;
        }
    else
        {
        // Reference File WorkFlows
        FileNameList fileNameList = new FileNameList ();

        // Both configuration variables feed one list, and the same construction is repeated in the
        // other populate functions, so changes here should be kept in step with them.
        fileNameList.LoadUsingCfgVariable ("MS_GUIDGNLIBLIST",                false);
        fileNameList.LoadUsingCfgVariable ("_USTN_SYSTEM_GUIDGNLIBLIST", false);

        // When customizations from the active file are enabled and that file is not already
        // listed, it is inserted at index 0 so it is visited first. The FindByName check prevents
        // a duplicate entry.
        if (TemplateExtensionManager.LoadUICustomizationsFromActiveFile && null == fileNameList.FindByName (Session.Instance.GetActiveFileName ()))
            fileNameList.Insert (0, new FileName (Session.Instance.GetActiveFileName ()));

        foreach (FileName fileName in fileNameList)
            {
            // Entries are matched here by stored name, not by the short name used in the
            // single-file branch.
            DgnFileEntry entry = tree.FileList.GetEntryByName (fileName.StoredName);

            // Files with no entry, or hidden from the customize dialog, are skipped without
            // failing the call.
            if (null != entry && entry.DisplayInCustomizeDialog)
                {
                bool addNamesOnly   = 0 != useOnlyPrimaryWorkFlows ? true : false;
                bool addFullNames   = 0 != storeFullPath           ? true : false;

                // The first helper failure stops the loop and returns StatusError. Rows added for
                // earlier files stay in the list model.
                if (StatusError == Module1.addToolsToListModel (entry.Nodes, pListModel, nameColIndex, addFullNames, addNamesOnly))
                    {
                    return StatusError;
                    }
                }
            }
        }

    // Reached only from the all-files branch, including when no file matched, so an empty list
    // model still counts as success.
    return StatusSuccess;
    }

// mdlNamedTool_populateMainTaskListModel
internal static unsafe int mdlNamedTool_populateMainTaskListModel
(
listModel**     ppListModel

// <br>Populates a list model with all tasks from the Main Task (Macro) tab.
)
    {
    // The out pointer must be valid because its target is overwritten below.
    if (null == ppListModel)
        {
        return StatusError;
        }

    listModel* theNewList;

    // A new list model is created on every call and handed back through *ppListModel.
    theNewList = mdlListModel_create (1);

    *ppListModel = theNewList;

    // *ppListModel is assigned before this check, so when creation fails the caller's pointer is
    // set to null and StatusError is returned.
    if (null == theNewList)
        {
        return StatusError;
        }

    // Same file list as the other populate functions: both GUI library variables, plus the active
    // file at the front when enabled and not already present.
    FileNameList fileNameList = new FileNameList ();

    fileNameList.LoadUsingCfgVariable ("MS_GUIDGNLIBLIST",                false);
    fileNameList.LoadUsingCfgVariable ("_USTN_SYSTEM_GUIDGNLIBLIST", false);

    if (TemplateExtensionManager.LoadUICustomizationsFromActiveFile && null == fileNameList.FindByName (Session.Instance.GetActiveFileName ()))
        fileNameList.Insert (0, new FileName (Session.Instance.GetActiveFileName ()));

    // Nodes from the main task tree are merged across all listed files into one collection before
    // the list model is filled.
    SimpleDataTreeNodeCollection nodesList = ToolBoxManager.GenerateMergedListOfTreeNodes (TemplateExtensionManager.MainTaskDataTree, true, true, fileNameList, null, false);
    // A null or empty merge result leaves the new list model empty, and the call still returns
    // success.
    if (null != nodesList && nodesList.Count > 0)
        {
        // Only a treatAs3D result of exactly 1 counts as 3D. The byte is turned back into the bool
        // that PopulateToolboxList takes.
        Byte    is3D = (Byte)(1 == mdlModelRef_treatAs3D (mdlModelRef_getActive ()) ? 1 : 0);   // make sure the tools go in the right dgn file.
        ToolBoxManager.PopulateToolboxList (*ppListModel, nodesList, false, null, true, 0 != is3D);
        }

    return StatusSuccess;
    }

// mdlNamedTool_populateTaskListModel
internal static unsafe int mdlNamedTool_populateTaskListModel
(
listModel**     ppListModel

// <br>Populates a list model with all tasks from the WorkFlow Task tab.
)
    {
    // Same steps as the main task function; only the source tree differs, with TaskDataTree in
    // place of MainTaskDataTree.
    if (null == ppListModel)
        {
        return StatusError;
        }

    listModel* theNewList;

    // The new model is handed back through *ppListModel before the null check, as in the main task
    // variant.
    theNewList = mdlListModel_create (1);

    *ppListModel = theNewList;

    if (null == theNewList)
        {
        return StatusError;
        }

    FileNameList fileNameList = new FileNameList ();

    fileNameList.LoadUsingCfgVariable ("MS_GUIDGNLIBLIST",                false);
    fileNameList.LoadUsingCfgVariable ("_USTN_SYSTEM_GUIDGNLIBLIST", false);

    if (TemplateExtensionManager.LoadUICustomizationsFromActiveFile && null == fileNameList.FindByName (Session.Instance.GetActiveFileName ()))
        fileNameList.Insert (0, new FileName (Session.Instance.GetActiveFileName ()));

    // Merges the task tree across the listed files with the same flags as the main task call.
    SimpleDataTreeNodeCollection nodesList = ToolBoxManager.GenerateMergedListOfTreeNodes (TemplateExtensionManager.TaskDataTree, true, true, fileNameList, null, false);
    if (null != nodesList && nodesList.Count > 0)
        {
        // Reduces the active model's 3D test to a 0-or-1 byte, as in the other populate functions.
        Byte    is3D = (Byte)(1 == mdlModelRef_treatAs3D (mdlModelRef_getActive ()) ? 1 : 0);   // make sure the tools go in the right dgn file.
        ToolBoxManager.PopulateToolboxList (*ppListModel, nodesList, false, null, true, 0 != is3D);
        }

    return StatusSuccess;
    }

// mdlNamedTool_populateToolBoxListModel
internal static unsafe int mdlNamedTool_populateToolBoxListModel
(
listModel**     ppListModel

// <br>Populates a list model with all tools from the ToolBox tab.
)
    {
    // Toolbox variant of the two task functions. It differs in the tree it reads and the label and
    // flags passed when filling the list.
    if (null == ppListModel)
        {
        return StatusError;
        }

    listModel* theNewList;
    // The list model is created and handed back through *ppListModel before it is checked for
    // null.
    theNewList = mdlListModel_create (1);

    *ppListModel = theNewList;

    if (null == theNewList)
        {
        return StatusError;
        }

    FileNameList fileNameList = new FileNameList ();

    fileNameList.LoadUsingCfgVariable ("MS_GUIDGNLIBLIST",                false);
    fileNameList.LoadUsingCfgVariable ("_USTN_SYSTEM_GUIDGNLIBLIST", false);

    if (TemplateExtensionManager.LoadUICustomizationsFromActiveFile && null == fileNameList.FindByName (Session.Instance.GetActiveFileName ()))
        fileNameList.Insert (0, new FileName (Session.Instance.GetActiveFileName ()));

    // This merge call passes five arguments, leaving out the trailing false that the task calls
    // pass.
    SimpleDataTreeNodeCollection tooBoxNodesList=  ToolBoxManager.GenerateMergedListOfTreeNodes (TemplateExtensionManager.ToolBoxDataTree, true, true, fileNameList, null);

    // The localized label goes to PopulateToolboxList with true as its third argument, where the
    // task lists pass false and null. The fifth argument is false here and true there.
    string      toolboxMemoryString = TemplateExtensionManager.GetLocalizedString ("LABEL_CustomToolbox");


    // A null or empty merge result leaves the list model empty but still returns StatusSuccess.
    if (null != tooBoxNodesList && tooBoxNodesList.Count > 0)
        {
        Byte    is3D = (Byte)(1 == mdlModelRef_treatAs3D (mdlModelRef_getActive ()) ? 1 : 0);   // make sure the tools go in the right dgn file.

        ToolBoxManager.PopulateToolboxList (*ppListModel, tooBoxNodesList, true, toolboxMemoryString, false, 0 != is3D);
        }

    return StatusSuccess;
    }

// GetOrCreateBaseInstance
internal static unsafe IECInstance GetOrCreateBaseInstance
(
TaskNamedTool*  pNamedTool
)
    {
    // Returns the base UI class instance on the named tool's node, creating and attaching one when
    // absent. The property setters below therefore share one instance per node.
    ECXDataTreeNode dataTreeNode = GetNamedToolNode (pNamedTool);

    IECInstance foundInstance = dataTreeNode.GetECInstanceByClassName (BaseUIExtender.BaseClassName);

    // so we need to create an instance and attach it
    if (null == foundInstance)
        {
        // The instance is created from the class of that name in the schema that owns it.
        foundInstance = TemplateExtensionManager.GetSchemaByClassName(BaseUIExtender.BaseClassName).GetClass (BaseUIExtender.BaseClassName).CreateInstance();

        // make sure we find the class in the schema
        if (null == foundInstance)
            return null;

        // Adding the instance to the node's list lets later lookups on this node find it instead
        // of creating another.
        dataTreeNode.ECInstanceList.Add (foundInstance);
        }

    // Null only when the schema class yielded no instance.
    return foundInstance;
    }


// mdlNamedTool_setPropertyDoubleValue
internal static unsafe int mdlNamedTool_setPropertyDoubleValue
(
TaskNamedTool*  pNamedTool,
char*           accessString,
Double          doubleValue
)
    {
    // Both pointers are required. A null one returns StatusBadArgument before the node is touched.
    if (null == pNamedTool || null == accessString)
        {
        return StatusBadArgument;
        }

    // This can attach a new base instance to the node even if the property write below then
    // throws.
    IECInstance foundInstance = GetOrCreateBaseInstance (pNamedTool);

    if (null == foundInstance)
        {
        return StatusError;
        }

    // Any exception while building the access string, indexing the instance or assigning the value
    // is mapped to StatusError.
    try
        {
        string propertyAccessString = new string(accessString);

        // The access string selects the property. This call does not write the node to the design
        // file; mdlNamedTool_save does that.
        foundInstance[propertyAccessString].DoubleValue = doubleValue;
        }
    catch (Exception)
        {
        return StatusError;
        }

    return StatusSuccess;
    }

// mdlNamedTool_setPropertyIntegerValue
internal static unsafe int mdlNamedTool_setPropertyIntegerValue
(
TaskNamedTool*  pNamedTool,
char*           accessString,
int             intValue
)
    {
    // Same argument checks as the double setter.
    if (null == pNamedTool || null == accessString)
        {
        return StatusBadArgument;
        }

    // Shares the base instance with the other setters, so a mix of setter calls all land on one
    // instance.
    IECInstance foundInstance = GetOrCreateBaseInstance (pNamedTool);

    if (null == foundInstance)
        {
        return StatusError;
        }

    try
        {
        string propertyAccessString = new string(accessString);

        // Any exception from the indexer or the IntValue setter is turned into StatusError by the
        // catch below.
        foundInstance[propertyAccessString].IntValue = intValue;
        }
    catch (Exception)
        {
        return StatusError;
        }

    return StatusSuccess;
    }

// mdlNamedTool_setPropertyStringValue
internal static unsafe int mdlNamedTool_setPropertyStringValue
(
TaskNamedTool*  pNamedTool,
char*           accessString,
char*           stringValue
)
    {
    // Stricter than the numeric setters: the access string must also be non-empty, and the value
    // pointer must be non-null, although the value itself may be empty.
    if (null == pNamedTool || null == accessString || 0 == *accessString || null == stringValue)
        {
        return StatusBadArgument;
        }

    // Repeats GetOrCreateBaseInstance inline, but when the class yields no instance this returns
    // StatusError directly.
    ECXDataTreeNode dataTreeNode = GetNamedToolNode (pNamedTool);

    IECInstance foundInstance = dataTreeNode.GetECInstanceByClassName (BaseUIExtender.BaseClassName);

    if (null == foundInstance)
        {
        // so we need to create an instance and attach it
        foundInstance = TemplateExtensionManager.GetSchemaByClassName(BaseUIExtender.BaseClassName).GetClass (BaseUIExtender.BaseClassName).CreateInstance();

        // make sure we find the class in the schema
        if (null == foundInstance)
            return StatusError;

        dataTreeNode.ECInstanceList.Add (foundInstance);
        }

    try
        {
        string propertyAccessString = new string(accessString);

        // An empty native string is stored as string.Empty. Otherwise the text up to the first
        // zero char is stored.
        if (0 == *stringValue)
            {
            foundInstance[propertyAccessString].StringValue = string.Empty;
            }
        else
            {
            foundInstance[propertyAccessString].StringValue = new string (stringValue);
            }
        }
    catch (Exception)
        {
        return StatusError;
        }

    return StatusSuccess;
    }

// mdlNamedTool_save
internal static unsafe int mdlNamedTool_save
(
TaskNamedTool*  pNamedTool
)
    {
    // A null tool returns StatusBadArgument, while a tool with no data tree node returns
    // StatusError.
    if (null == pNamedTool)
        {
        return StatusBadArgument;
        }

    ECXDataTreeNode dataTreeNode = GetNamedToolNode (pNamedTool);

    if (null == dataTreeNode)
        {
        return StatusError;
        }

    // The node's write status is returned as is, so the result follows WriteToDesignFile's
    // convention rather than the constants above.
    return dataTreeNode.WriteToDesignFile (false);
    }

// GetSuffixFromToolDataNode
internal static unsafe int GetSuffixFromToolDataNode
(
NamedToolDataNode*  e,
char*               wSuffix
)
    {
    // A null result from TryGetDataTreeNode is reported as StatusError.
    ECXDataTreeNode dataTreeNode = TryGetDataTreeNode (&e->dataTreeNode);
    if (null != dataTreeNode)
        {
        // Fills the caller's wSuffix buffer and returns GetToolBoxSuffix's own status.
        return ToolBoxManager.GetToolBoxSuffix (wSuffix, dataTreeNode);
        }
    else
        return StatusError;
    }

// GetChildToolNodeAtIndex
internal static unsafe NamedToolDataNode* GetChildToolNodeAtIndex
(
NamedToolDataNode*  e,
int                 index
)
    {
    // Get the list of nodes
    ECXDataTreeNode dataTreeNode = TryGetDataTreeNode (&e->dataTreeNode);

    // Verify the node parameter
    if ((null != dataTreeNode) && index >= 0 && index < GetDataTreeNode (&e->dataTreeNode).GetNodeCount (false))
        {
        // Only direct children are counted, through GetNodeCount(false); with 3 children, only
        // indexes 0, 1 and 2 pass. A native wrapper is then allocated for the chosen child.
        NamedToolDataNode* tmpNode = (NamedToolDataNode*) @new ((uint)sizeof (NamedToolDataNode));
        NamedToolDataNode* retVal = null;
        // initialized stays false only if InitializeToolDataNode throws. In that case the finally
        // block deletes the wrapper before the exception propagates, and on success the caller
        // receives it.
        bool initialized = false;
        try
            {
            // If allocation returned null, retVal stays null and null is returned.
            if (null != tmpNode)
                {
                retVal = InitializeToolDataNode (tmpNode, GetDataTreeNode (&e->dataTreeNode).Nodes[index]);
                }
            initialized = true;
            }
        finally
            {
            if (!initialized)
                {
                delete (tmpNode);
                }
            }
        // Null is returned here only when allocation failed; an invalid node or index returns null
        // from the else branch.
        return retVal;
        }
    else
        return null;
    }

// CountChildToolNodes
internal static unsafe int CountChildToolNodes
(
NamedToolDataNode*  e
)
    {
    // Counts direct children only. A native node with no managed tree node counts as zero.
    ECXDataTreeNode dataTreeNode = TryGetDataTreeNode (&e->dataTreeNode);
    if (null != dataTreeNode)
        {
        return GetDataTreeNode (&e->dataTreeNode).GetNodeCount (false);
        }
    else
        return 0;
    }

// mdlNamedToolDataNode_loadByPath
internal static unsafe int mdlNamedToolDataNode_loadByPath
(
NamedToolDataNode*  *pToolNode,
char                    *wPath

// <br>Returns the specified NamedToolDataNode.
//
// @param  *pToolNode   =>  A pointer to the NamedToolDataNode.
// @param  *wPath       =>  A string (MULTI) consisting of the Tab path which can include the '/' delimiters.
//
// @bsihdr
)
    {
    // The leading backslashes choose the tree: two select the main task tree, one selects the task
    // tree, and none searches the toolbox tree file by file.
    string path = new string(wPath);

    // A null or empty wPath gives an empty string and returns StatusBadArgument.
    if (null != path && path.Length >= 1)
        {
        // Is this the "Main Macro Root" list or is this the "Reference Files" list root?
        if (path.Length > 2 && path.Substring (0, 2).Equals ("\\\\"))
            {
            // Slice off the "\\"
            string newPath = path.Substring (2);

            // A path of two backslashes followed by A/B is searched as A/B in the main task tree.
            // The file entry is null, so no single file limits the search.
            ECXDataTreeNode dataTreeNode = TemplateExtensionManager.MainTaskDataTree.FindNodeByPath (newPath, null);

            if (null == dataTreeNode)
                {
                return StatusError;
                }

            // Same allocate, initialize and delete-on-throw steps as GetChildToolNodeAtIndex. If
            // allocation fails, *pToolNode gets null while StatusSuccess is still returned.
            NamedToolDataNode* tmpNode = (NamedToolDataNode*) @new ((uint)sizeof (NamedToolDataNode));
            NamedToolDataNode* retVal = null;
            bool initialized = false;
            try
                {
                if (null != tmpNode)
                    {
                    retVal = InitializeToolDataNode (tmpNode, dataTreeNode);
                    }
                initialized = true;
                }
            finally
                {
                if (!initialized)
                    {
                    delete (tmpNode);
                    }
                }
            *pToolNode = retVal;
            return StatusSuccess;
            }
        else if (path.Length > 1 && path.Substring (0, 1).Equals ("\\"))
            {
            // Slice off the "\" since this root uses doesn't use a shortname in the Task Path.
            // In the Main Task tab, you don't start your path with the Short Name of the dgn file, because
            // it is always a list of all known tasks in all known files.

            string newPath = path.Substring (1);

            // Get a reference to the Task Data Tree root list.
            ECXDataTreeNode dataTreeNode = TemplateExtensionManager.TaskDataTree.FindNodeByPath (newPath, null);

            // A missing node in the task tree returns StatusError and leaves *pToolNode unchanged.
            if (null != dataTreeNode)
                {
                NamedToolDataNode* tmpNode = (NamedToolDataNode*) @new ((uint)sizeof (NamedToolDataNode));
                NamedToolDataNode* retVal = null;
                bool initialized = false;
                try
                    {
                    if (null != tmpNode)
                        {
                        retVal = InitializeToolDataNode (tmpNode, dataTreeNode);
                        }
                    initialized = true;
                    }
                finally
                    {
                    if (!initialized)
                        {
                        delete (tmpNode);
                        }
                    }
                *pToolNode = retVal;
                return StatusSuccess;
                }
            else
                {
                return StatusError;
                }
            }
        else
            {
            // Get a reference to the root dgn file list.
            FileNameList fileNameList = new FileNameList ();

            // The active file is not added here, unlike in the populate functions, so toolbox
            // paths resolve only in the configured library files.
            fileNameList.LoadUsingCfgVariable ("MS_GUIDGNLIBLIST",                false);
            fileNameList.LoadUsingCfgVariable ("_USTN_SYSTEM_GUIDGNLIBLIST", false);

            // Everyone else, get a reference to the ToolBox Data Tree root list.
            ECXDataTreeNode dataTreeNode;

            // Files are tried in list order. The first visible file whose tree contains the
            // untrimmed path supplies the node.
            foreach (FileName fileName in fileNameList)
                {
                DgnFileEntry entry = TemplateExtensionManager.ToolBoxDataTree.FileList.GetEntryByName (fileName.StoredName);

                if (null != entry && entry.DisplayInCustomizeDialog)
                    {
                    dataTreeNode = TemplateExtensionManager.ToolBoxDataTree.FindNodeByPath (path, entry);

                    if (null != dataTreeNode)
                        {
                        NamedToolDataNode* tmpNode = (NamedToolDataNode*) @new ((uint)sizeof (NamedToolDataNode));
                        NamedToolDataNode* retVal = null;
                        bool initialized = false;
                        try
                            {
                            if (null != tmpNode)
                                {
                                retVal = InitializeToolDataNode (tmpNode, dataTreeNode);
                                }
                            initialized = true;
                            }
                        finally
                            {
                            if (!initialized)
                                {
                                delete (tmpNode);
                                }
                            }
                        *pToolNode = retVal;
                        return StatusSuccess;
                        }
                    }
                }
            }
        }
    else
        return StatusBadArgument;

    // Reached when no listed file contained the path.
    return StatusError;
    }

// mdlNamedToolDataNode_allocateCmdToolData
internal static unsafe toolData* mdlNamedToolDataNode_allocateCmdToolData
(
char                *pName,
char                *pBalloonStr,
char                *pIconName,
char                *pTaskId,
uint                commandNumber,
char                *unparsed,
tagToolDisplay      toolDisplay

// <br>Allocates a toolData structure with the given parameters. You should use this function to create any toolData structure that you intend on passing to mdlNamedTool_addTool() and mdlNamedTool_insertTool().
//
// @param  *pName            =>  The Name.
// @param  *pBalloontStr     =>  The Balloon string.
// @param  *pIconName        =>  The Icon Name.
// @param  *pTaskId          =>  The Task ID.
// @param  commandNumber     =>  The command number.
// @param  *unparsed         =>  The unparsed.
// @param  toolDisplay       =>  The toolDisplay.
//
// @bsihdr
)
    {

    // The struct comes from a calloc-style allocator under the host's descriptor, so any field
    // whose argument is null stays zero.
    toolData    *newToolData = (toolData*)dlmSystem_mdlCallocWithDescr (sizeof (toolData), 1, mdlSystem_getUstnMdlDesc ());

    if (null != newToolData)
        {
        // Each non-null string argument is passed through mdlLinkage_addStrHolder and the result
        // is stored; null arguments leave the field zero.
        if (null != pName)      (*newToolData).toolId        = mdlLinkage_addStrHolder (pName);
        if (null != pBalloonStr)    (*newToolData).balloonStr    = mdlLinkage_addStrHolder (pBalloonStr);
        if (null != pTaskId)        (*newToolData).taskId        = mdlLinkage_addStrHolder (pTaskId);

        (*newToolData).linkageType    = 1852658796;
        (*newToolData).classId        = 0;
        (*newToolData).linkageVersion = 1464427374;

        // Icon name is handled the same way as the other optional strings.
        if (null != pIconName)      (*newToolData).pIconName    = mdlLinkage_addStrHolder (pIconName);

        (*newToolData).commandNumber = (int)commandNumber;

        // The unparsed text follows the same rule; commandNumber is stored as an int cast from the
        // unsigned argument.
        if (null != unparsed)   (*newToolData).unparsed        = mdlLinkage_addStrHolder (unparsed);

        (*newToolData).id1 = 0;
        (*newToolData).id2 = 0;

        (*newToolData).toolDisplay = toolDisplay;
        }
    // Returns null when allocation fails, and then no fields are set.
    return newToolData;
    }

// mdlNamedToolDataNode_getToolBoxSuffix
internal static unsafe int mdlNamedToolDataNode_getToolBoxSuffix
(
char                *wSuffix,
NamedToolDataNode   *pNamedTool

// <br>Return the node value of WorkFlows/ToolBox/Properties/ParensSuffix
//
// @param  *wSuffix =>  The suffix.
// @param  *pNamedTool  =>  The named tool.
//
// @bsihdr
)
    {
    // A null node returns StatusBadArgument; the suffix buffer is not checked here.
    if (null == pNamedTool)
        {
        return StatusBadArgument;
        }

    // The helper takes the node first and the buffer second, the reverse of this function's
    // parameters.
    return GetSuffixFromToolDataNode (pNamedTool, wSuffix);
    }

// mdlNamedToolDataNode_getToolData
internal static unsafe toolData* mdlNamedToolDataNode_getToolData
(
NamedToolDataNode   *pNamedTool,
int                 dimension,
int                 *group

// <br>This function returns the toolData structure associated with an item in an underlying NamedToolDataNode.
//
// @param pNamedTool    (OPT)   An already allocated NamedToolDataNode, or NULL if you want one allocated.
//                      Use mdlNamedToolDataNode_getToolNodeAtIndex to get a new node allocated for you.
// @param dimension     (IN)    The treatAsDimension you're needing toolData for, so we know which toolDsetData to allocate.
// @param group         (OUT)   If not NULL allocate and assign the group for the item.
// @return The newly allocated toolData structure, or NULL on Error.
//
//
// @bsihdr
)
    {
    // A null node returns null instead of allocating one.
    if (null == pNamedTool)
        {
        return null;
        }

    // dimension and group are passed unchanged to GetToolDataFromNode.
    return GetToolDataFromNode (pNamedTool, dimension, group);
    }

// mdlNamedToolDataNode_freeToolData
internal static unsafe void mdlNamedToolDataNode_freeToolData
(
toolData **data

// <br>This function frees the allocated memory associated with a toolData structure and all subordinate allocations.
//
// @param data (IN(OUT))   A pointer to a toolData pointer.  The toolData structure that becomes invalid during the function.
//
// @see mdlNamedToolDataNode_getToolData
//
// @bsihdr
)
    {
    // The pointer-to-pointer goes to FreeToolData; a null outer pointer does nothing.
    if (null != data)
        {
        ToolBoxManager.FreeToolData (data);
        }
    }

// mdlNamedToolDataNode_getNumberOfTools
internal static unsafe int mdlNamedToolDataNode_getNumberOfTools
(
NamedToolDataNode   *pNamedTool

// <br>Returns the number of tools immediately underneath the tool.
//
// @param pNamedTool    =>  A NamedToolDataNode
// @return A count of tab nodes immediately beneath the passed in tool.
//
// @bsihdr
)
    {
    // A null node returns StatusBadArgument, a negative value that callers must not take for a
    // count.
    if (null == pNamedTool)
        {
        return StatusBadArgument;
        }

    // A node with no managed tree node yields 0.
    return CountChildToolNodes (pNamedTool);
    }

// mdlNamedToolDataNode_getToolNodeAtIndex
internal static unsafe NamedToolDataNode* mdlNamedToolDataNode_getToolNodeAtIndex
(
NamedToolDataNode   *pNamedTool,
int                 index

// <br>Returns the specified NamedToolDataNode.
//
// @param *pNamedTool   =>  A pointer to the parent NamedToolDataNode.
// @param index         =>  The zero-based index of the node to return.
//
// @bsihdr
)
    {
    // A null parent returns null before any allocation.
    if (null == pNamedTool)
        {
        return null;
        }

    // The index is checked against the bounds in GetChildToolNodeAtIndex, which returns null when
    // it is out of range.
    return GetChildToolNodeAtIndex (pNamedTool, index);
    }

// RefreshDetailSymbolStyles
internal static void RefreshDetailSymbolStyles
(
ECXDataTreeNodeCollection nodes
)
    {
    // Depth-first walk: a node that allows children and has at least one is descended into. Every
    // other node, including an empty folder, is refreshed from its library.
    foreach (ECXDataTreeNode node in nodes)
        {
        if (node.AllowChildren && node.GetNodeCount (false) > 0)
            {
            Module1.RefreshDetailSymbolStyles (node.Nodes);
            }
        else
            {
            // Refreshes this node's style from its library file.
            DetailSymbolExtender.RefreshStyleFromDgnlib (node);
            }
        }
    return;
    }

// AddDetailSymbolStyles - Populates the requested list
internal static int AddDetailSymbolStyles
(
SimpleDataTreeNodeCollection            nodesList,
List<StandardStringPairMember>  list,
string                          requirePropertyAccessString
)
    {
    // Walks the merged display tree and reaches each data node through the Tag of its display
    // item.
    foreach (SimpleDataTreeNode item in nodesList)
        {
        // The as cast yields null when Tag holds another type.
        ECXDataTreeNode     node    = item.Tag as ECXDataTreeNode;

        // Leaf nodes are candidates for the list; folders are only recursed into.
        if (!node.AllowChildren)
            {
            IECInstance     foundInstance = null;

            // The node's original instance list is used when present; otherwise its current
            // instances are searched.
            ECInstanceList originalECInstanceList = node.OriginalECInstanceList;

            if (null != originalECInstanceList)
                {
                foundInstance = ECXDataTreeNode.GetECInstanceByClassName (originalECInstanceList, DetailSymbolExtender.BaseClassName);
                }
            else
                {
                foundInstance = node.GetECInstanceByClassName (DetailSymbolExtender.BaseClassName);
                }

            // A null access string accepts every leaf that has a detail-symbol instance. Otherwise
            // the instance must also hold a primitive value at that access string.
            if ((null != foundInstance) && ((null == requirePropertyAccessString) || ECInstanceHelper.ContainsPrimitiveValue (foundInstance, requirePropertyAccessString)))
                {
                // The full path is used as both the display string and the value.
                list.Add (new StandardStringPairMember (node.FullPath, node.FullPath));
                }
            }
        else
            {
            // Empty folders add nothing.
            if (item.Nodes.Count > 0)
                AddDetailSymbolStyles (item.Nodes, list, requirePropertyAccessString);
            }
        }

    // Always StatusSuccess; the results of recursive calls are ignored.
    return StatusSuccess;
    }

// GetDetailSymbolStyleList
internal static List<StandardStringPairMember> GetDetailSymbolStyleList
(
string      requiredAccessString
)
    {
    // The first entry is a localized none choice with an empty value, so an empty value means no
    // style.
    List<StandardStringPairMember> styleList = new List<StandardStringPairMember>();

    // Create an empty/"None" selected option.
    StandardStringPairMember    emptyMember = new StandardStringPairMember (TemplateExtensionManager.GetLocalizedString("ParensNone"), string.Empty);
    styleList.Add (emptyMember);


    // Unlike the GUI lists, the active file is always added first, followed by the two style
    // library variables, the second loaded with true.
    FileNameList    fileNameList = new FileNameList();

    fileNameList.Add (new FileName (Session.Instance.GetActiveFileName ()));

    fileNameList.LoadUsingCfgVariable ("MS_DGNLIBLIST",             false);
    fileNameList.LoadUsingCfgVariable ("_USTN_SYSTEMDGNLIBLIST",    true);

    SimpleDataTreeNodeCollection nodesList;

    // The merge passes false as its second argument, where the toolbox calls pass true.
    nodesList = ToolBoxManager.GenerateMergedListOfTreeNodes (DetailSymbolExtender.DataTree, false, true, fileNameList, null);

    // With no merged nodes, the list holds only the none entry.
    if (nodesList.Count > 0)
        {
        AddDetailSymbolStyles (nodesList, styleList, requiredAccessString);
        }
    // The list is not sorted here; CompareStyleMembers can be used for that.
    return styleList;
    }

// AddDetailSymbolStylesToListBox
internal static int AddDetailSymbolStylesToListBox
(
SimpleDataTreeNodeCollection    nodesList,
ListBox                         pListBox,   // populate list box option
string                          requirePropertyAccessString
)
    {
    // Same traversal and filter as AddDetailSymbolStyles, but matches are added directly to the
    // list box items.
    foreach (SimpleDataTreeNode item in nodesList)
        {
        ECXDataTreeNode     node    = item.Tag as ECXDataTreeNode;

        if (!node.AllowChildren)
            {
            IECInstance     foundInstance = null;

            ECInstanceList originalECInstanceList = node.OriginalECInstanceList;

            if (null != originalECInstanceList)
                foundInstance = ECXDataTreeNode.GetECInstanceByClassName (originalECInstanceList, DetailSymbolExtender.BaseClassName);
            else
                foundInstance = node.GetECInstanceByClassName (DetailSymbolExtender.BaseClassName);

            if ((null != foundInstance) && ((null == requirePropertyAccessString) || ECInstanceHelper.ContainsPrimitiveValue (foundInstance, requirePropertyAccessString)))
                {
                // Full path serves as both the display string and the value, as in the list
                // version.
                pListBox.Items.Add (new StandardStringPairMember (node.FullPath, node.FullPath));
                }
            }
        else
            {
            if (item.Nodes.Count > 0)
                AddDetailSymbolStylesToListBox (item.Nodes, pListBox, requirePropertyAccessString);
            }
        }

    return StatusSuccess;
    }

// PopulateDetailSymbolStyleListBox
internal static void PopulateDetailSymbolStyleListBox
(
ListBox     pListBox,       // populate list box option
string      requiredAccessString
)
    {
    // Create an empty/"None" selected option.
    pListBox.Items.Add (new StandardStringPairMember (TemplateExtensionManager.GetLocalizedString ("ParensNone"), string.Empty));


    // Builds the same file list as GetDetailSymbolStyleList. The none entry was added first, so it
    // stays at the top.
    FileNameList    fileNameList = new FileNameList();

    fileNameList.Add (new FileName (Session.Instance.GetActiveFileName ()));

    fileNameList.LoadUsingCfgVariable ("MS_DGNLIBLIST",             false);
    fileNameList.LoadUsingCfgVariable ("_USTN_SYSTEMDGNLIBLIST",    true);

    // Same merge arguments as the list version.
    SimpleDataTreeNodeCollection    nodesList   = ToolBoxManager.GenerateMergedListOfTreeNodes (DetailSymbolExtender.DataTree, false, true, fileNameList, null);

    if (nodesList.Count > 0)
        {
        AddDetailSymbolStylesToListBox (nodesList, pListBox, requiredAccessString);
        }
    return;
    }

// CompareStyleMembers
internal static int CompareStyleMembers
(
StandardStringPairMember    xData,
StandardStringPairMember    yData
)
    {
    // Nulls sort after non-null members: null against a value returns 1, a value against null
    // returns -1, and two nulls return 0.
    if (null == xData)
        return (null != yData) ? 1 : 0;

    if (null == yData)
        return -1;

    // Non-null members are compared by display string only; the value string plays no part.
    return ECXDataTreeNodeCollection.NodeCollectionSorter.LogicalCompareW (xData.DisplayString, yData.DisplayString);
    }

// GetActiveDetailSymbolStyle
internal static unsafe int GetActiveDetailSymbolStyle
(
ElementTemplate     **pStyle,
Int32               detailSymbolType
)
    {
    // The integer type is cast directly to the enum with no range check here.
    ECXDataTreeNode detailSymbolNode = DetailSymbolExtender.GetActiveTemplate ((DetailSymbolStyleTypes)detailSymbolType);

    if (null == detailSymbolNode)
        {
        return StatusError;
        }

    // A template already in the active file is wrapped directly. Otherwise it is added to the
    // active file's entry and the returned node is wrapped.
    Boolean    isInActiveFile = detailSymbolNode.IsInActiveFile;

    ElementTemplate *pWrapper;
    ElementTemplate *tmpStyle;
    bool            initialized;

    if (isInActiveFile)
        {
        // The wrapper is deleted only if InitializeElementTemplate throws. If allocation fails,
        // *pStyle gets null while StatusSuccess is still returned.
        tmpStyle    = (ElementTemplate*) @new ((uint)sizeof (ElementTemplate));
        pWrapper    = null;
        initialized = false;
        try
            {
            if (null != tmpStyle)
                pWrapper = InitializeElementTemplate (tmpStyle, detailSymbolNode);
            initialized = true;
            }
        finally
            {
            if (!initialized)
                delete (tmpStyle);
            }
        *pStyle  = pWrapper;

        return StatusSuccess;
        }

    // The active file pointer is used to find that file's entry in the detail-symbol tree; no
    // entry returns StatusError.
    IntPtr          dgnFilePtr      = (IntPtr)GetActiveDgnFilePointer ();
    DgnFileEntry    targetFileEntry = DetailSymbolExtender.DataTree.GetFileEntryByDgnFileP(dgnFilePtr);

    if (null == targetFileEntry)
        {
        return StatusError;
        }

    // AddToFile returns the node in the target file. A null result returns StatusError and leaves
    // *pStyle unchanged.
    ECXDataTreeNode detailSymbolStyleNode = detailSymbolNode.AddToFile (targetFileEntry);

    if (null == detailSymbolStyleNode)
        {
        return StatusError;
        }

    // Same wrapper allocation as the active-file branch, applied to the node returned by
    // AddToFile.
    tmpStyle    = (ElementTemplate*) @new ((uint)sizeof (ElementTemplate));
    pWrapper    = null;
    initialized = false;
    try
        {
        if (null != tmpStyle)
            pWrapper = InitializeElementTemplate (tmpStyle, detailSymbolStyleNode);
        initialized = true;
        }
    finally
        {
        if (!initialized)
            delete (tmpStyle);
        }
    *pStyle     = pWrapper;

    // Success means *pStyle was assigned, possibly null if allocation failed.
    return StatusSuccess;
    }

// GetActiveDetailSymbolStyle
internal static unsafe int GetActiveDetailSymbolStyle
(
ElementTemplate **style
)
    {
    // The one-argument form defaults the style type to Section.
    return Module1.GetActiveDetailSymbolStyle (style, (Int32) DetailSymbolStyleTypes.Section);
    }

// GetDetailSymbolStyleFromFile
internal static unsafe int GetDetailSymbolStyleFromFile
(
ElementTemplate     **pDetailSymbolStyle,
Bentley.WString     *styleName,
Bentley.DgnFile     *dgnFile
)
    {
    // This loads the matching Element Template XDataTreeNode.
    ECXDataTreeNode     detailSymbolNode = DetailSymbolExtender.GetActiveTemplateFromFile (ToManagedString (styleName), dgnFile);

    // If the named template is not found in dgnFile, StatusError is returned and
    // *pDetailSymbolStyle is left unchanged.
    if (null == detailSymbolNode)
        {
        return StatusError;
        }

    // Wrapper allocation with delete-on-throw, as in GetActiveDetailSymbolStyle.
    ElementTemplate *tmpStyle   = (ElementTemplate*) @new ((uint)sizeof (ElementTemplate));
    ElementTemplate *pWrapper   = null;
    bool            initialized = false;
    try
        {
        if (null != tmpStyle)
            pWrapper = InitializeElementTemplate (tmpStyle, detailSymbolNode);
        initialized = true;
        }
    finally
        {
        if (!initialized)
            delete (tmpStyle);
        }

    *pDetailSymbolStyle = pWrapper;

    return StatusSuccess;
    }

// SetActiveDetailSymbolStyle
internal static unsafe int SetActiveDetailSymbolStyle
(
ElementTemplate     *pStyle,
Int32               detailSymbolType,
Bentley.DgnFile     *file
)
    {
    // A null style clears the active template for that type in the given file, which counts as
    // success.
    if (null == pStyle)
        {
        //set the active style to no scelled type (None)
        DetailSymbolExtender.SetActiveTemplate ((ECXDataTreeNode)null, (DetailSymbolStyleTypes) detailSymbolType, file);

        return StatusSuccess;
        }

    // Maps the native template back to its managed node; a wrapper with no node returns
    // StatusError.
    ECXDataTreeNode dgnFileNode = GetElementTemplateNode (pStyle);

    if (null != dgnFileNode)
        {
        DetailSymbolExtender.SetActiveTemplate (dgnFileNode, (DetailSymbolStyleTypes) detailSymbolType, file);

        return StatusSuccess;
        }

    return StatusError;
    }
}
