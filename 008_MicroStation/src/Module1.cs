/*
 * Bridges native template, customization and named-tool entry points to the managed template and
 * tool data trees, converting raw pointers and wide strings into tree lookups and status codes.
 * Callers pass a template pointer, a file pointer or a path. Each function resolves it to an
 * ECXDataTreeNode, then hands the node to the extension manager or extender helpers. Native
 * TaskNamedTool and GcNodeRoot blocks refer to managed nodes through GCHandles. The GcNodeRoot
 * functions manage those handles and must be used in construct, assign, destruct order.
 * Module-wide state lives in NativeSessionCustomization and in TemplateExtensionManager's caches
 * and active file.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Runtime.InteropServices;
using System.IO;

using Bentley.MicroStation.Templates.Support;
using Bentley.Ustn.Element;
using Bentley.Ustn;
using Bentley.ECObjects.Instance;

#pragma warning disable 1591 // "Missing XML comment for publicly visible type or member" warning
#pragma warning disable 0105 // "Using namespace directive indirectly imports ..." warning
#pragma warning disable 1591 // "Missing XML comment for publicly visible type or member" warning

#region --------------- TEMPLATES ---------------
internal partial class Module1
{
    /// <summary>
    /// Looks the wide-string path up in the element template tree, scoped to the tree's current
    /// file. The ID is written through pTemplateID only when a node is found. A null path returns
    /// StatusBadArgument, and an unknown path returns ERROR with the output left untouched.
    /// </summary>
    internal static unsafe int mdlElementTemplate_getTemplateIDFromPath(ulong* pTemplateID, char* wPath)
    {
        if (IntPtr.Zero != (IntPtr)wPath)
        {
            // The native string is copied into a managed string here, so the path must be
            // null-terminated.
            ECXDataTreeNode node = TemplateExtensionManager.ElementTemplateDataTree.FindNodeByPath(new string(wPath), TemplateExtensionManager.ElementTemplateDataTree.CurrentFile);
            if (null != node)
            {
                *pTemplateID = node.ElementID;
                return SUCCESS;
            }

            return ERROR; /* Not found */
        }

        return StatusBadArgument; /* Bad arg value */
    }

    /// <summary>
    /// Builds a list model holding every EC instance attached to the template at pwPath in the
    /// given file. Returns null when the path does not resolve in that file's entry.
    /// </summary>
    internal static unsafe listModel* mdlElementTemplate_createPropertiesListModel(Bentley.DgnFile* dgnFileP, char* pwPath)
    {
        listModel* pListModel = mdlListModel_create(2);

        IntPtr dgnFilePointer = (IntPtr)dgnFileP;
        // The file pointer is mapped to its entry in the template tree's file list, so the path
        // search is limited to that one file.
        DgnFileEntry entry = TemplateExtensionManager.ElementTemplateDataTree.FileList.GetEntryByDgnFileP(dgnFilePointer);
        ECXDataTreeNode node = TemplateExtensionManager.ElementTemplateDataTree.FindNodeByPath(new string(pwPath), entry);
        if (null != node)
        {
            // Each instance on the node is added to the model in list order, with the flag passed
            // as true.
            foreach (IECInstance eci in node.ECInstanceList)
                addToListModel(pListModel, eci, true);

            return pListModel;
        }

        return null;
    }

    #region SymbologyRemapper
    /// <summary>
    /// A null template pointer selects the active element template rather than being rejected.
    /// ERROR is returned only when neither source yields a node. Otherwise the extender's remapper
    /// setup status is returned as is.
    /// </summary>
    internal static unsafe int mdlElementTemplate_setupSymbologyRemapper(ElementTemplate* elementTemplate,
                                                                         SymbologyRemapper* symbologyRemapper,
                                                                         Bentley.Ustn.DgnModelRef* modelRef)
    {
        ECXDataTreeNode treenode = (IntPtr.Zero == (IntPtr)elementTemplate)
                                 ? TemplateExtensionManager.ActiveElementTemplate
                                 : GetTemplateNode(elementTemplate);

        return (null == treenode)
             ? ERROR
             : BaseElementParamsExtender.SetupSymbologyRemapper(symbologyRemapper, treenode, modelRef);
    }
    #endregion

    /// <summary>
    /// Resolves the template the same way as the remapper setup, with null meaning the active
    /// template. The template's symbology is then applied to the element in the handle. ERROR is
    /// returned only when no template node is found.
    /// </summary>
    internal static unsafe int mdlElementTemplate_applySymbology(ElementTemplate* elementTemplate, EditElemHandle* graphicElemHandle)
    {
        ECXDataTreeNode treenode = (IntPtr.Zero == (IntPtr)elementTemplate)
                                 ? TemplateExtensionManager.ActiveElementTemplate
                                 : GetTemplateNode(elementTemplate);

        if (null == treenode)
            return ERROR;

        // The handle must carry a model ref before symbology is applied. The fallback order is the
        // handle's own ref, then the model of its element, then the active model.
        Bentley.Ustn.DgnModelRef* mrf = ((ElemHandle*)graphicElemHandle)->GetDgnModelRef();
        if (IntPtr.Zero == (IntPtr)mrf)
        {
            if (IntPtr.Zero != (IntPtr)graphicElemHandle->PeekElement(false))
                mrf = graphicElemHandle->PeekElement(false)->dgnModel;

            if (IntPtr.Zero == (IntPtr)mrf)
                mrf = mdlModelRef_getActive();

            // The resolved ref is stored back on the handle, so later use of the handle sees the
            // same model.
            graphicElemHandle->SetDgnModelRef(mrf);
        }

        TemplateExtensionManager.ApplySymbologyToElement(graphicElemHandle, treenode);

        return SUCCESS;
    }

    /// <summary>
    /// Delegates entirely to the template reference attributes. The ID comes from the attribute
    /// stored on the graphic element, not from a tree lookup.
    /// </summary>
    internal static unsafe ulong mdlElementTemplate_getAssociatiedTemplateID(ElemHandle* graphicElemHandle)
    {
        return TemplateReferenceAttributes.GetReferencedTemplateIDFromHandle(graphicElemHandle);
    }

    #region PatternParams
    /// <summary>
    /// The output pointer is checked before any template lookup, so a null patternParams returns
    /// StatusBadArgument even when no template exists. A null template pointer falls back to the
    /// active template, as in the symbology functions.
    /// </summary>
    internal static unsafe int mdlElementTemplate_getPatternParameters(ElementTemplate* elementTemplate,
                                                                       patternParams* patternParams,
                                                                       Bentley.Ustn.DgnModelRef* modelRef)
    {
        if (IntPtr.Zero == (IntPtr)patternParams)
            return StatusBadArgument;

        ECXDataTreeNode treenode = (IntPtr.Zero == (IntPtr)elementTemplate)
                                 ? TemplateExtensionManager.ActiveElementTemplate
                                 : GetTemplateNode(elementTemplate);

        return (null == treenode)
             ? ERROR
             : BaseElementParamsExtender.GetPatternParams(treenode, patternParams, modelRef);

    }
    #endregion

    /// <summary>
    /// Unlike the symbology and pattern functions, a null template is not replaced by the active
    /// template here; it returns StatusBadArgument. The node's own write status is returned, with
    /// false passed to WriteToDesignFile.
    /// </summary>
    internal static unsafe int mdlElementTemplate_save(ElementTemplate* elementTemplate)
    {
        if (IntPtr.Zero == (IntPtr)elementTemplate)
            return StatusBadArgument;

        ECXDataTreeNode treenode = GetTemplateNode(elementTemplate);

        if (null == treenode)
            return ERROR;

        return treenode.WriteToDesignFile(false);
    }

    /// <summary>
    /// Reloads only the element template tree's cache for the given file. Named-tool trees are
    /// reloaded through mdlNamedTool_reloadCacheFromFile.
    /// </summary>
    internal static unsafe void mdlElementTemplate_reloadCacheFromFile(Bentley.DgnFile* dgnFileObj)
    {
        TemplateExtensionManager.ReLoadCache(dgnFileObj, TemplateExtensionManager.ElementTemplateDataTree);
    }

    /// <summary>
    /// Rebuilds the template caches of the active file rather than redrawing any dialog directly.
    /// </summary>
    internal static void mdlElementTemplate_refreshUserInterface()
    {
        TemplateExtensionManager.ReLoadActiveFileTemplateCaches();
    }

    /// <summary>
    /// Returns the first non-container node reached by depth-first descent from node. A node whose
    /// AllowChildren is false is returned unchanged. A container with children moves to its first
    /// child. An empty container hands off to GetNextNode, which moves past it to a following
    /// sibling or an ancestor's sibling. Example: for container A with children [B (empty
    /// container), C (leaf)], calling this on A descends to B, finds no children, and GetNextNode
    /// returns C.
    /// </summary>
    internal static unsafe ECXDataTreeNode NextErroneousTemplateNode(TemplateCheckerIterator* pIterator, ECXDataTreeNode node)
    {
        if (true == node.AllowChildren)
        {
            while (true == node.AllowChildren)
            {
                if (node.GetNodeCount(false) > 0)
                {
                    node = node.Nodes[0];
                    continue;
                }

                // An empty container is never returned as a result. The walk continues to the next
                // node in document order, which may be null if nothing follows.
                return GetNextNode(pIterator, node);
            }
        }

        return node;
    }

    /// <summary>
    /// Finds the node after currentTemplateNode in depth-first order, descending into it through
    /// NextErroneousTemplateNode. Mutual recursion between the two functions lets empty containers
    /// anywhere in the path be skipped.
    /// </summary>
    internal static unsafe ECXDataTreeNode GetNextNode(TemplateCheckerIterator* pIterator, ECXDataTreeNode currentTemplateNode)
    {
        IECXDataTreeNodeCollectionOwner nodeCollectionOwner = currentTemplateNode.Parent;
        int index = nodeCollectionOwner.Nodes.IndexOf(currentTemplateNode);

        // A following sibling exists in the same collection, so the search continues there.
        if ((index + 1) < nodeCollectionOwner.Nodes.Count)
        {
            var nextNode = nodeCollectionOwner.Nodes[index + 1];
            return NextErroneousTemplateNode(pIterator, nextNode);
        }
        else
        {
            // There is no next sibling, so the loop climbs one level at a time while the owner is
            // itself a tree node, checking each ancestor for a next sibling. The loop stops when
            // the owner is a collection owner that is not an ECXDataTreeNode, which is the tree
            // root, and null is returned.
            for(ECXDataTreeNode node = nodeCollectionOwner as ECXDataTreeNode;
                node != null;
                node = nodeCollectionOwner as ECXDataTreeNode)
            {
                nodeCollectionOwner = node.Parent;
                index = nodeCollectionOwner.Nodes.IndexOf(node);
                if ((index + 1) < nodeCollectionOwner.Nodes.Count)
                    return NextErroneousTemplateNode(pIterator, nodeCollectionOwner.Nodes[index + 1]);
            }
        }

        return null;
    }


    /// <summary>
    /// Pulls templates from the native finder until one is reported as a standards error, skipping
    /// templates that compare clean. differenceXmlText and fixableError keep the values set by the
    /// last isStdsError call. Null is returned when the finder is exhausted or the iterator's
    /// stillLooking becomes zero.
    /// </summary>
    internal static unsafe ElementTemplate* mdlElementTemplate_retrieveErroneousTemplate(TemplateCheckerIterator* pIterator, ref string differenceXmlText, ref bool fixableError)
    {
        bool lookingForTemplates = true;

        while (0 != pIterator->stillLooking)
        {
            ElementTemplate* eTemplateP = mdlElementTemplate_findNextErroneousTemplate(pIterator);

            if (IntPtr.Zero == (IntPtr)eTemplateP)
                return null;

            // lookingForTemplates is always true, so a template is returned only when isStdsError
            // reports an error.
            if (lookingForTemplates != mdlElementTemplate_isStdsError(pIterator, eTemplateP, ref differenceXmlText, ref fixableError))
                continue;

            return eTemplateP;
        }

        return null;
    }

    /// <summary>
    /// Compares a template with the dgnlib template at the same full path, filling
    /// differenceXmlText and fixableError. If a dgnlib match exists, the result is
    /// CompareInstanceData's verdict. If none exists, a missing-template report is produced only
    /// when the iterator's library name is "*" or contains the TemplateError_MissingDgnLibEntry|
    /// marker. Otherwise false is returned.
    /// </summary>
    internal static unsafe bool mdlElementTemplate_isStdsError(TemplateCheckerIterator* pIterator, ElementTemplate* pTemplate, ref string differenceXmlText, ref bool fixableError)
    {
        // fixableError is reset first, so a false result never carries a stale true from an
        // earlier template.
        fixableError = false;
        string dgnLibName = new string(pIterator->wDgnLibName);

        ECXDataTreeNode templateNode = GetTemplateNode(pTemplate);

        // The match is made on the template's full path, so a template that was renamed or moved
        // shows up as missing from the library.
        ECXDataTreeNode dgnLibNode = templateNode.ParentTree.FindDgnLibNodeByPath(templateNode.FullPath, true);
        if (null != dgnLibNode)
        {
            if (TemplateExtensionManager.Instance.CompareInstanceData(templateNode, dgnLibNode, ref differenceXmlText, dgnLibName, ref fixableError))
                return true;
        }
        else
        {
            if (null != dgnLibName)
            {
                if (dgnLibName.Equals("*") || (-1 != dgnLibName.IndexOf("TemplateError_MissingDgnLibEntry|")))
                {
                    // Builds a small StandardsError document in memory. It has a StandardSource
                    // block with a title, column labels and one row giving the template path and
                    // its file name, plus an Error block with the heading. Labels come from
                    // localized strings, so the text varies by language.
                    MemoryStream memStream = new MemoryStream();

                    XmlTextWriter xmlWriter = new XmlTextWriter(memStream, Encoding.Unicode);
                    xmlWriter.Formatting = Formatting.None;

                    xmlWriter.WriteStartElement("StandardsError");
                    xmlWriter.WriteStartElement("StandardSource");
                    xmlWriter.WriteElementString("Title", TemplateExtensionManager.GetLocalizedString("ERROR_NoMatchingDgnlibTemplate"));
                    xmlWriter.WriteStartElement("Columns");
                    xmlWriter.WriteAttributeString("name", TemplateExtensionManager.GetLocalizedString("SCLABEL_Attribute_ElementTemplate"));
                    xmlWriter.WriteAttributeString("source", TemplateExtensionManager.GetLocalizedString("SCLABEL_Attribute_Library"));
                    xmlWriter.WriteEndElement();
                    xmlWriter.WriteStartElement("Row");
                    xmlWriter.WriteAttributeString("name", templateNode.FullPath);
                    xmlWriter.WriteAttributeString("source", templateNode.ParentDgnFile.FileName);
                    xmlWriter.WriteEndElement();
                    xmlWriter.WriteEndElement();

                    xmlWriter.WriteStartElement("Error");
                    xmlWriter.WriteElementString("ErrorHeading", TemplateExtensionManager.GetLocalizedString("ERROR_NoMatchingDgnlibTemplate"));
                    xmlWriter.WriteEndElement();

                    xmlWriter.WriteEndElement();

                    // Flush pushes the writer's buffered output into the memory stream. Without it
                    // the read below could return a partial document.
                    xmlWriter.Flush();

                    // Writing leaves the stream position at the end, so it is rewound before
                    // reading. Otherwise ReadToEnd would return an empty string.
                    memStream.Seek(0, SeekOrigin.Begin);

                    StreamReader sr = new StreamReader(memStream);
                    differenceXmlText = sr.ReadToEnd();
                    // A missing library template is reported as not fixable, unlike comparison
                    // results, which may set fixableError to true.
                    fixableError = false;

                    sr.Close();
                    xmlWriter.Close();

                    return true;
                }
            }
        }
        return false;
    }


    /// <summary>
    /// Searches only the local file's nodes for the path, then asks the manager to refresh that
    /// template from its dgnlib copy. ERROR is returned when no local template has that path.
    /// </summary>
    internal static unsafe int mdlElementTemplate_updateLocalTemplate(char* templatePath)
    {
        ECXDataTreeNode treeNode = TemplateExtensionManager.ElementTemplateDataTree.FindLocalFileNodeByPath(new string(templatePath));
        if (null != treeNode)
            return TemplateExtensionManager.Instance.RefreshTemplateFromDgnlib(treeNode);

        return ERROR;
    }

    /// <summary>
    /// Creates a standards-checking iterator and returns it through pIterator. The output is set to
    /// null before any other work, so callers see null on every failure path after the argument
    /// check. Only the value 1 enables checkTemplates or checkElements. For example, checkTemplates
    /// = 1 gives true, while 2 or -1 give false.
    /// </summary>
    internal static unsafe int mdlElementTemplate_initializeStandardsChecking(TemplateCheckerIterator** pIterator,
                                                                              char* dgnlibName,
                                                                              char* checkTypes,
                                                                              int checkTemplates,
                                                                              int checkElements)
    {
        if (IntPtr.Zero == (IntPtr)pIterator)
            return StatusBadArgument;

        *pIterator = null;

        // The raw block is allocated first, and InitTemplateCheckerIterator constructs the
        // iterator inside it. A null allocation skips construction and leads to the ERROR return
        // below.
        TemplateCheckerIterator* pNewIterator = (TemplateCheckerIterator*)@new(44u);
        TemplateCheckerIterator* pRetIterator = null;
        bool constructed = false;

        try
        {
            if (null != pNewIterator)
                pRetIterator = InitTemplateCheckerIterator(pNewIterator, new string(dgnlibName), checkTypes, (1 == checkTemplates), (1 == checkElements));

            constructed = true;
        }
        finally
        {
            // constructed stays false only when InitTemplateCheckerIterator throws. In that case
            // the finally block frees the raw allocation before the exception propagates.
            if (!constructed)
                delete(pNewIterator);
        }

        if (IntPtr.Zero != (IntPtr)pRetIterator)
        {
            *pIterator = pRetIterator;
            return SUCCESS;
        }

        return ERROR;
    }

    /// <summary>
    /// Records who ignored the iterator's current error and when. For session-instance checks, the
    /// element ref comes straight from the iterator. For all other check types, it comes from the
    /// current template's tree node. ERROR is returned when there is no current template or the
    /// template has no node.
    /// </summary>
    internal static unsafe int mdlElementTemplate_markCurrentErrorIgnored(TemplateCheckerIterator* iterator, char* isIgnoredBy, double ignoredWhen)
    {
        if (IntPtr.Zero == (IntPtr)iterator)
            return StatusBadArgument;

        if (TemplateCheckType.SessionInstances != (TemplateCheckType)iterator->CheckType)
        {
            ElementTemplate* eTemplateP = iterator->currentElementTemplate;

            if (IntPtr.Zero != (IntPtr)eTemplateP)
            {
                ECXDataTreeNode treeNode = GetTemplateNode(eTemplateP);

                if (null != treeNode)
                {
                    IntPtr eRef = treeNode.ElementRefPtr;

                    return TemplateIgnoreErrorAttribute.Set(new string(isIgnoredBy), ignoredWhen, eRef);
                }
            }
            return ERROR;
        }
        else
        {
            IntPtr eRef = (IntPtr)iterator->currentSessionInstanceElementRef; // making an IntPtr from an int32 is ONLY ok because this is based on a 32-bit pointer now.
            return TemplateIgnoreErrorAttribute.Set(new string(isIgnoredBy), ignoredWhen, eRef);
        }
    }

    /// <summary>
    /// Clears the ignore attribute set by mdlElementTemplate_markCurrentErrorIgnored, choosing the
    /// element ref in the same way. When a current template exists but has no tree node, nothing is
    /// removed and SUCCESS is still returned.
    /// </summary>
    internal static unsafe int mdlElementTemplate_markCurrentErrorNotIgnored(TemplateCheckerIterator* iterator)
    {
        if (IntPtr.Zero == (IntPtr)iterator)
            return StatusBadArgument;

        if (TemplateCheckType.SessionInstances != (TemplateCheckType)iterator->CheckType)
        {
            ElementTemplate* eTemplateP = iterator->currentElementTemplate;

            if (IntPtr.Zero != (IntPtr)eTemplateP)
            {
                ECXDataTreeNode treeNode = GetTemplateNode(eTemplateP);

                if (null != treeNode)
                    TemplateIgnoreErrorAttribute.Remove(treeNode.ElementRefPtr);

                return SUCCESS;
            }
            return ERROR;
        }
        else
            return TemplateIgnoreErrorAttribute.Remove((IntPtr)iterator->currentSessionInstanceElementRef);
    }
}
#endregion --------------- TEMPLATES ---------------

#region --------------- CUSTOMIZATION ---------------
internal partial class Module1
{
    /// <summary>
    /// Runs startup at most once per session. The first call sets NativeSessionCustomization and
    /// informs the extender, and it returns true. Later calls return false without side effects
    /// until a SHUTDOWN event clears the flag.
    /// </summary>
    internal static bool mdlCustomize_initialize(CustomizationCondition condition)
    {
        if (true == NativeSessionCustomization)
            return false;

        NativeSessionCustomization = true;

        TemplateExtensionManager.InformExtenderOfStartup();

        return true;
    }

    internal static void mdlCustomize_loadSessionCustomizations()
    {
        TemplateExtensionManager.RefreshAllSessionBasedData();    
    }

    internal static void mdlCustomize_loadTemplateTreeModel()
    {
        TemplateExtensionManager.RefreshTemplateSelector(null, false);
    }

    /// <summary>
    /// Any nonzero load3dTasks is treated as true by Convert.ToBoolean, so 2 builds the 3D task
    /// nodes just as 1 does.
    /// </summary>
    internal static void mdlCustomize_loadTaskToolsTreeModel(int load3dTasks)
    {
        bool load3dNode = Convert.ToBoolean(load3dTasks);
        ToolBoxManager.ConstructTasksTreeModel(load3dNode);
    }

    /// <summary>
    /// Dispatches one file lifecycle event. The merged task tree collection is cleared and the QV
    /// timer is cancelled before any branch runs, so every event discards them, including unlisted
    /// conditions.
    /// </summary>
    internal static unsafe int mdlCustomize_processFileEvents(CustomizationCondition condition, Bentley.DgnFile* fileObjToProcess, char* fileNameToClose)
    {
        TemplateExtensionManager.Instance.MergedTaskTreeNodeCollection = null;
        TemplateExtensionManager.CancelQvTimer();

        if (CustomizationCondition.LOADED_DGN == condition)
        {
            TemplateExtensionManager.Instance.SetActiveDgnFile(fileObjToProcess);
            // On a plain load, the file's caches are filled with both flags true, and nothing else
            // is refreshed.
            TemplateExtensionManager.LoadFileBasedCaches(fileObjToProcess, true, true);
        }
        else if (CustomizationCondition.NEW_ACTIVE_DGN == condition)
        {
            TemplateExtensionManager.Instance.SetActiveDgnFile(fileObjToProcess);
            // On a new active file, caches are loaded with both flags false. Initialization is
            // then attempted, and it does nothing if the session is already initialized. The
            // template selector and edit dialogs are refreshed after the caches, so they show the
            // new file's data.
            TemplateExtensionManager.LoadFileBasedCaches(fileObjToProcess, false, false);
            mdlCustomize_initialize(CustomizationCondition.NEW_ACTIVE_DGN);
            TemplateExtensionManager.RefreshTemplateSelector(null, true);
            TemplateExtensionManager.RefreshEditDialogs(true);
            TemplateExtensionManager.HandleNewFileOpened();
        }
        else if (CustomizationCondition.SHUTDOWN == condition)
        {
            TemplateExtensionManager.InformExtenderOfShutdown();
            // Shutdown empties the caches and clears NativeSessionCustomization. Clearing the flag
            // lets a later mdlCustomize_initialize run startup again.
            TemplateExtensionManager.EmptyAllCaches(true);
            NativeSessionCustomization = false;
            TemplateExtensionManager.Instance.SetActiveDgnFile(null);
        }
        else if (CustomizationCondition.CLOSE_DGN_TEARDOWN == condition)
        {
            // The teardown event identifies the file by its object, whereas CLOSE_DGN below
            // identifies it by name through fileNameToClose.
            TemplateExtensionManager.ClearOutdatedFiles();
            TemplateExtensionManager.ClearFileObj(fileObjToProcess);
            if(TemplateExtensionManager.Instance.IsActiveDgnFile(fileObjToProcess)) // KNOWN HOLE CONDITION in base UI... we may not get a NEW_ACTIVE_DGN event if the close dgn we are closing puts us to no-open-dgn-files state.
                TemplateExtensionManager.Instance.SetActiveDgnFile(null);
        }
        else if (CustomizationCondition.CLOSE_DGN == condition)
        {
            TemplateExtensionManager.ClearFileByName(fileNameToClose);
            if (TemplateExtensionManager.Instance.IsActiveDgnFile(fileObjToProcess)) // KNOWN HOLE CONDITION in base UI... we may not get a NEW_ACTIVE_DGN event if the close dgn we are closing puts us to no-open-dgn-files state.
                TemplateExtensionManager.Instance.SetActiveDgnFile(null);
        }

        return ERROR;
    }
 
    /// <summary>
    /// The count is zeroed before the file check, so callers read 0 when ERROR is returned. Removal
    /// runs only when pFileObj is the file of the active model, and the count comes from
    /// RemoveUnusedTemplateData.
    /// </summary>
    internal static unsafe int mdlCustomize_deleteUnusedElementTemplates(int* pDeletedCount, Bentley.DgnFile* pFileObj, uint options)
    {
        *pDeletedCount = 0;

        if (pFileObj != mdlModelRef_getDgnFile(mdlModelRef_getActive()))
            return ERROR;

        *pDeletedCount = TemplateExtensionManager.RemoveUnusedTemplateData();
        return SUCCESS;
    }

    /// <summary>
    /// Pass-through to the dialog module's template association setting; the value is forwarded
    /// unchanged.
    /// </summary>
    internal static void mdlElementTemplate_setTemplateAssociationLock(int bValue)
    {
        mdlDialog_setTemplateAssociation(bValue);
    }

    internal static int mdlElementTemplate_getTemplateAssociationLock()
    {
        return mdlDialog_isTemplateAssociation();
    }
}
#endregion --------------- CUSTOMIZATION ---------------

#region --------------- TOOL TASKS ---------------
internal partial class Module1
{
    /// <summary>
    /// Allocates a normal GCHandle with no target and stores it as a raw pointer in the native
    /// root. Each Construct needs a matching Destruct, or the handle is never freed.
    /// DebuggerStepThrough makes the debugger step over these helpers.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe GcNodeRoot* GcNodeRootConstruct(GcNodeRoot* root)
    {
        IntPtr handle = (IntPtr)GCHandle.Alloc(null);
        root->handle = handle.ToPointer();
        return root;
    }

    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe void GcNodeRootDestruct(GcNodeRoot* root)
    {
        // The raw pointer is turned back into the same GCHandle and freed. The field is then
        // nulled, because the old pointer must not be converted back into a handle after Free.
        GCHandle handle = (GCHandle)new IntPtr(root->handle);
        handle.Free();
        root->handle = null;
    }

    /// <summary>
    /// Points the root's handle at node. A normal handle keeps its target reachable, so the node
    /// stays alive for as long as the native struct holds the handle.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe GcNodeRoot* GcNodeRootAssign(GcNodeRoot* root, ECXDataTreeNode node)
    {
        GCHandle handle = (GCHandle)new IntPtr(root->handle);
        handle.Target = node;
        return root;
    }

    /// <summary>
    /// Returns the handle's current target. This is null until GcNodeRootAssign has been called.
    /// </summary>
    internal static unsafe ECXDataTreeNode GcNodeRootGetNode(GcNodeRoot* root)
    {
        GCHandle handle = (GCHandle)new IntPtr(root->handle);
        return (ECXDataTreeNode)handle.Target;
    }

    /// <summary>
    /// Same lookup as GcNodeRootGetNode; the tool readers below use this version.
    /// </summary>
    internal static unsafe ECXDataTreeNode GcNodeRootGetNodeConst(GcNodeRoot* root)
    {
        GCHandle handle = (GCHandle)new IntPtr(root->handle);
        return (ECXDataTreeNode)handle.Target;
    }

    internal static unsafe ECXDataTreeNode GetTaskNamedToolNode(TaskNamedTool* namedTool)
    {
        return GcNodeRootGetNode(&namedTool->nodeRoot);
    }

    internal static unsafe int taskActivate(TaskNamedTool* namedTool)
    {
        return TemplateExtensionManager.ActivateToolInstance(GcNodeRootGetNode(&namedTool->nodeRoot));
    }

    /// <summary>
    /// Reads one lock from the tool's base-class instance, at NamedTool.Tool_Settings.Locks. The
    /// lock type is mapped to a property name inside that struct. isSet is written only when the
    /// value exists and is not null; every other case returns ERROR and leaves isSet unchanged.
    /// </summary>
    internal static unsafe int taskgetLockValue(TaskNamedTool* namedTool, int* isSet, LockType @lock)
    {
        IECInstance instance = GcNodeRootGetNodeConst(&namedTool->nodeRoot).GetECInstanceByClassName(BaseUIExtender.BaseClassName);
        if (null == instance)
            return ERROR;

        IECValueContainer locks = ((IECValueContainer)instance).GetPropertyValue("NamedTool.Tool_Settings.Locks") as IECValueContainer;
        if (null == locks)
            return ERROR;

        string propertyName = ToolApiSupport.GetPropertyNameFromLockType(@lock);
        IECPropertyValue lockValue = locks.GetPropertyValue(propertyName);
        if (null != lockValue && !lockValue.IsNull)
        {
            *isSet = lockValue.IntValue;
            return SUCCESS;
        }

        return ERROR;
    }

    /// <summary>
    /// CommandString and TemplatePath are read from the tool's ProcessingData. Every other setting
    /// type is mapped to a property in the Tool_Settings.Settings struct. For those two string
    /// settings, only a missing property gives ERROR, whereas the other settings also return ERROR
    /// when the value is null.
    /// </summary>
    internal static unsafe int taskgetToolSetting(TaskNamedTool* namedTool, valuedescr* valDesc, ToolSettingsType setting)
    {
        IECInstance instance = GcNodeRootGetNodeConst(&namedTool->nodeRoot).GetECInstanceByClassName(BaseUIExtender.BaseClassName);
        if (null == instance)
            return ERROR;

        if (ToolSettingsType.CommandString == setting)
        {
            IECPropertyValue cmdString = ((IECValueContainer)instance).GetPropertyValue("NamedTool.ProcessingData.CmdString");
            if (null == cmdString)
                return ERROR;

            return ToolApiSupport.SetValueDescrStringValue(valDesc, cmdString.StringValue);
        }

        if (ToolSettingsType.TemplatePath == setting)
        {
            IECPropertyValue templatePath = ((IECValueContainer)instance).GetPropertyValue("NamedTool.ProcessingData.TemplatePath");
            if (null == templatePath)
                return ERROR;

            return ToolApiSupport.SetValueDescrStringValue(valDesc, templatePath.StringValue);
        }

        IECValueContainer settings = ((IECValueContainer)instance).GetPropertyValue("NamedTool.Tool_Settings.Settings") as IECValueContainer;
        if (null == settings)
            return ERROR;

        string propertyName = ToolApiSupport.GetPropertyNameFromSettingsType(setting);
        IECPropertyValue settingValue = settings.GetPropertyValue(propertyName);
        if (null != settingValue && !settingValue.IsNull)
            return ToolApiSupport.SetValueDescr(valDesc, setting, settingValue);

        return ERROR;
    }

    /// <summary>
    /// Allocates a raw TaskNamedTool block and constructs it around node, using the same guard as
    /// iterator creation. The block is freed if InitTaskNamedTool throws. A null allocation returns
    /// null.
    /// </summary>
    private static unsafe TaskNamedTool* NewTaskNamedTool(ECXDataTreeNode node)
    {
        TaskNamedTool* pAllocated = (TaskNamedTool*)@new(8u);
        TaskNamedTool* pTaskNamedTool = null;
        bool constructed = false;

        try
        {
            if (null != pAllocated)
                pTaskNamedTool = InitTaskNamedTool(pAllocated, node);

            constructed = true;
        }
        finally
        {
            if (!constructed)
                delete(pAllocated);
        }

        return pTaskNamedTool;
    }

    /// <summary>
    /// Finds a named tool by path in the data tree chosen by dataTypeMinorId. A non-null file
    /// limits the search to that file's entry, and an unknown file returns ERROR. A null file
    /// passes a null entry, leaving the search scope to FindNodeByPath. The output is nulled up
    /// front, so every ERROR after the pointer check leaves it null.
    /// </summary>
    internal static unsafe int mdlNamedTool_loadByPathAndFile(TaskNamedTool** pNamedTool, Bentley.DgnFile* libFileObj, UInt16 dataTypeMinorId, char* wPath)
    {
        if (IntPtr.Zero == (IntPtr)pNamedTool)
            return ERROR;

        DgnFileEntry entry = null;
        *pNamedTool = null;

        ECXDataTree dataTree = TemplateExtensionManager.GetAssociatedDataTree(dataTypeMinorId);
        if (null == dataTree)
            return ERROR;

        if (IntPtr.Zero != (IntPtr)libFileObj)
        {
            entry = dataTree.FileList.GetEntryByDgnFileP((IntPtr)libFileObj);
            if (null == entry)
                return ERROR;
        }

        ECXDataTreeNode node = dataTree.FindNodeByPath(new string(wPath), entry);
        if (null != node)
        {
            *pNamedTool = NewTaskNamedTool(node);
            return SUCCESS;
        }

        return ERROR;
    }

    /// <summary>
    /// Creates a node at wPath in the given file's tree and wraps it in a new TaskNamedTool. Null
    /// is returned when there is no manager instance, the file or path is null, the path is empty
    /// (its first char is 0), the tree or file entry is missing, or creation fails. allowChildren
    /// decides whether the node acts as a container or a tool.
    /// </summary>
    internal static unsafe TaskNamedTool* createTaskItem(Bentley.DgnFile* libFileObj, UInt16 dataTypeMinorId, char* wPath, bool allowChildren)
    {
        if (null == TemplateExtensionManager.Instance || IntPtr.Zero == (IntPtr)libFileObj || IntPtr.Zero == (IntPtr)wPath || 0 == *wPath)
            return null;

        ECXDataTree dataTree = TemplateExtensionManager.GetAssociatedDataTree(dataTypeMinorId);
        if (null == dataTree)
            return null;

        DgnFileEntry entry = dataTree.FileList.GetEntryByDgnFileP((IntPtr)libFileObj);
        if (null == entry)
            return null;

        ECXDataTreeNode node = dataTree.CreateByPath(new string(wPath), entry);
        if (null == node)
            return null;

        node.AllowChildren = allowChildren;

        return NewTaskNamedTool(node);
    }

    /// <summary>
    /// Creates a node that accepts children; mdlNamedTool_createTool below creates one that does
    /// not.
    /// </summary>
    internal static unsafe TaskNamedTool* mdlNamedTool_createToolContainer(Bentley.DgnFile* libFileObj, UInt16 dataTypeMinorId, char* name)
    {
        return createTaskItem(libFileObj, dataTypeMinorId, name, true);
    }

    internal static unsafe TaskNamedTool* mdlNamedTool_createTool(Bentley.DgnFile* libFileObj, UInt16 dataTypeMinorId, char* name)
    {
        return createTaskItem(libFileObj, dataTypeMinorId, name, false);
    }

    /// <summary>
    /// Reloads the cache only when dataTypeMinorId maps to a data tree. An unknown ID does nothing.
    /// </summary>
    internal static unsafe void mdlNamedTool_reloadCacheFromFile(Bentley.DgnFile* dgnFileObj, UInt16 dataTypeMinorId)
    {
        ECXDataTree dataTree = TemplateExtensionManager.GetAssociatedDataTree(dataTypeMinorId);
        if (null != dataTree)
            TemplateExtensionManager.ReLoadCache(dgnFileObj, dataTree);
    }

    internal static unsafe int mdlNamedTool_populateToolBoxTreeModel(guiTreeModel* pTreeModel, char* wPath)
    {
        return ERROR;
    }

    /// <summary>
    /// Searches the whole toolbox tree, passing a null file entry, and writes a new TaskNamedTool
    /// only on success. On ERROR the output is left unchanged.
    /// </summary>
    internal static unsafe int mdlNamedTool_loadByPathInToolBoxTree(TaskNamedTool** pNamedTool, char* wPath)
    {
        ECXDataTreeNode node = TemplateExtensionManager.ToolBoxDataTree.FindNodeByPath(new string(wPath), null);

        if (null != node)
        {
            TaskNamedTool* pTaskNamedTool = NewTaskNamedTool(node);

            *pNamedTool = pTaskNamedTool;

            return SUCCESS;
        }
        else
            return ERROR;
    }

    /// <summary>
    /// Same lookup as the toolbox version above, but over the task data tree.
    /// </summary>
    internal static unsafe int mdlNamedTool_loadByPathInTaskTree(TaskNamedTool** pNamedTool, char* wPath)
    {
        ECXDataTreeNode node = TemplateExtensionManager.TaskDataTree.FindNodeByPath(new string(wPath), null);

        if (null != node)
        {
            TaskNamedTool* pTaskNamedTool = NewTaskNamedTool(node);

            *pNamedTool = pTaskNamedTool;

            return SUCCESS;
        }
        else
            return ERROR;
    }


    /// <summary>
    /// bufChars is cast to int without a check, so a value above int.MaxValue wraps to a negative
    /// count before it reaches taskGetName. The same cast applies in mdlNamedTool_getPath.
    /// </summary>
    internal static unsafe int mdlNamedTool_getName(TaskNamedTool* namedTool, char* nameBuf, uint bufChars)
    {
        if (IntPtr.Zero == (IntPtr)namedTool)
            return StatusBadArgument;

        return taskGetName(namedTool, nameBuf, (int)bufChars);
    }

    internal static unsafe int mdlNamedTool_getPath(TaskNamedTool* namedTool, char* pathBuf, uint bufChars)
    {
        if (IntPtr.Zero == (IntPtr)namedTool)
            return StatusBadArgument;

        return taskGetPath(namedTool, pathBuf, (int)bufChars);
    }

    /// <summary>
    /// The null check here is the only guard. taskActivate reads the node from the handle and
    /// passes it straight to the manager.
    /// </summary>
    internal static unsafe int mdlNamedTool_activate(TaskNamedTool* namedTool)
    {
        if (IntPtr.Zero == (IntPtr)namedTool)
            return StatusBadArgument;

        return taskActivate(namedTool);
    }

    internal static unsafe int mdlNamedTool_getToolSetting(TaskNamedTool* namedTool, valuedescr* valDesc, ToolSettingsType setting)
    {
        if (IntPtr.Zero == (IntPtr)namedTool)
            return StatusBadArgument;

        return taskgetToolSetting(namedTool, valDesc, setting);
    }

    internal static unsafe int mdlNamedTool_getLockValue(TaskNamedTool* namedTool, int* pIsSet, LockType @lock)
    {
        if (IntPtr.Zero == (IntPtr)namedTool)
            return StatusBadArgument;

        return taskgetLockValue(namedTool, pIsSet, @lock);
    }
#endregion --------------- TOOL TASKS ---------------

}
