/*
 * Connects native callers to the managed element-template machinery. Most methods take raw
 * pointers (ElementTemplate, IElementRef, DgnModelRef, DgnFile, ScopedString, GCHndl) and return
 * BentleyStatus values cast to int. They pass the work on to TemplateExtensionManager, its data
 * trees and TemplateReferenceAttributes. The ScopedString helpers copy the managed string held by
 * a GCHndl into unmanaged ANSI or UTF-16 memory and cache those pointers in the struct, so the
 * GCHndl_ll helpers must have created the handle and set its string first. The mdlElementTemplate_
 * loaders find or create a tree node, allocate a native ElementTemplate and bind it to that node.
 * The ECOM_ helpers then read the node or its EC instance back from the same fixed offset inside
 * that object.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using System.Drawing;

using Bentley.Ustn;
using Bentley.Ustn.Element;
using Bentley.Interop;                // for passing strings
using Bentley.Interop.MicroStationDGN; // for point structures
using Bentley.Internal.MicroStation.Elements;
using Bentley.ECSystem;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.XML;
using Bentley.ECObjects.Instance;
using Bentley.Internal.MicroStation;
using Bentley.MicroStation.Templates.Support;
using Bentley.MicroStation.WinForms.ECPropertyPane;
using Font = Bentley.Ustn.Font;   // the native font, not System.Drawing's

namespace Bentley.MicroStation.Templates.Support
{
    partial class Module1
    {
        //============================
        //{	_displayWindowInfoP-like API  

        internal static int Stat_SetNonEyeAxisCompensationValue(double maxVectorPct, double filterWidth, double filterHeight)
        {
            // Starts at ERROR, so SUCCESS is returned only after both filter sizes and the max
            // vector percentage have been applied.
            int status = (int)BentleyStatus.ERROR;
            unsafe
            {
                _displayWindowInfo* winP;

                winP = render_getSettingsP();
                // With no settings structure nothing is written, and the max vector percentage is
                // not set either.
                if (IntPtr.Zero == (IntPtr)winP)
                    return (int)BentleyStatus.ERROR;
                ((_displayWindowInfo*)winP)->filteredViewWidth = filterWidth;
                ((_displayWindowInfo*)winP)->filteredViewHeight = filterHeight;
                // Runs only after the filtered view width and height are stored directly in the
                // native settings structure.
                render_setMaxVectorPercentage(maxVectorPct);
                status = (int)BentleyStatus.SUCCESS;
            }    // *** end unsafe
            return status;
        }
        //}


        //============================
        //{ ScopedString-like API

        internal static unsafe IntPtr SStr_AnsiString(ScopedString* pArg)
        {
            // A ScopedString whose construction failed yields a null pointer and no unmanaged copy
            // is made.
            if (0 != pArg->constructionFailed)
                return (IntPtr)0;

            // The ANSI copy is made only on the first request and its address is cached in
            // ansiStrPtr. Later calls return that same buffer, so the string behind the GC handle
            // must already be final when this is first called.
            if (0 == pArg->ansiStrPtr)
            {
                IntPtr result;
                unsafe
                {
                    // StringToHGlobalAnsi allocates a null-terminated copy in unmanaged global
                    // memory. This method never frees it; the cached pointer in the ScopedString
                    // is its only record.
                    result = Marshal.StringToHGlobalAnsi(GCHndl_llGet(&pArg->gchnd));
                    pArg->ansiStrPtr = (int)result;
                }
            }
            return new IntPtr(pArg->ansiStrPtr);
        }

        /// <summary>
        /// Typed-pointer form of SStr_AnsiString: it shares the same cached buffer and returns null
        /// when construction failed.
        /// </summary>
        internal static unsafe sbyte* SStr_AnsiStringPtr(ScopedString* pArg)
        {
            if (0 != pArg->constructionFailed)
                return (sbyte*)0;

            // May trigger the first ANSI conversion, which caches the buffer inside the
            // ScopedString as a side effect.
            IntPtr result = SStr_AnsiString(pArg);
            void* pv = result.ToPointer();
            sbyte* ansiPtr = (sbyte*)pv;
            return ansiPtr;
        }

        /// <summary>
        /// Wide-character counterpart of SStr_AnsiString, cached separately in wStrPtr. One
        /// ScopedString can therefore hold both an ANSI and a UTF-16 copy of the same managed
        /// string at once.
        /// </summary>
        internal static unsafe char* SStr_Wstring(ScopedString* pArg)
        {
            if (0 != pArg->constructionFailed)
                return (char*)0;

            if (0 == pArg->wStrPtr)
            {
                // StringToHGlobalUni allocates a null-terminated UTF-16 copy in unmanaged memory.
                // Its address is kept in the struct and returned unchanged by every later call.
                IntPtr result = Marshal.StringToHGlobalUni(GCHndl_llGet(&pArg->gchnd));
                pArg->wStrPtr = (int)result.ToPointer();
            }
            return (char*)pArg->wStrPtr;
        }

        //} end ScopedString APIs.

        internal static unsafe FontNumMap* GetFontNumMapForModelRef(DgnModelRef* modelRef)
        {
            // The model ref goes through ActualAttachment before the lookup, so the map comes from
            // whatever attachment that call returns rather than from the ref as passed.
            return GetFontNumMap(ActualAttachment(modelRef));
        }

        /// <summary>
        /// Same resolution as GetFontNumMapForModelRef, then the font is looked up by number on
        /// that resolved attachment.
        /// </summary>
        internal static unsafe Font* GetFontForModelRef(ushort fontNum, DgnModelRef* modelRef)
        {
            return GetFont(fontNum, ActualAttachment(modelRef));
        }


        // called to enable or disable TemplateExtensionManager.ECXDataTreeEditDialogs processing when the property value in the
        // current ECInstance changes
        internal static void EnableOKC_ByPropChange(bool enable, IECPropertyValue changedProperty)
        {
            // Every registered edit dialog gets the same flag and changed property, always for the
            // ToolBoxDataTree, whatever tree the property belongs to.
            foreach (IECXDataTreeEditDialogs ecxDialog in TemplateExtensionManager.ECXDataTreeEditDialogs)
                     ecxDialog.EnablePropertyGridInstanceChangeProcessing(
                            TemplateExtensionManager.ToolBoxDataTree, enable, changedProperty);
        }


        internal static unsafe string GetTemplateStablePathFromElementRef(IElementRef* elementRef)
        {
            // A null element ref gives an empty string here, while GetPathToAssociatedECXData
            // gives null for the same input.
            if (IntPtr.Zero == (IntPtr)elementRef)
                return string.Empty;

            // Always uses the element-template tree's separator and handler ids, so only paths in
            // that tree can be resolved here.
            return TemplateExtensionManager.GetPathUsingElementRef((IntPtr)elementRef,
                                    TemplateExtensionManager.ElementTemplateDataTree.PathSeparator,
                                    TemplateExtensionManager.ElementTemplateDataTree.HandlerIdMajor,
                                    TemplateExtensionManager.ElementTemplateDataTree.HandlerIdMinor);
        }

        internal static unsafe ulong GetAssociatedTemplateID (IElementRef* elementRef)
        {
            return TemplateReferenceAttributes.GetReferencedTemplateID (elementRef);
        }


        /// <summary>
        /// Deletes the template-reference attribute from the element; nothing here queues a display
        /// refresh, unlike mdlElementTemplate_removeTemplateReferenceFromElement.
        /// </summary>
        internal static unsafe void DeleteTemplateReferenceAttr (IElementRef* elementRef)
        {
            TemplateReferenceAttributes.Remove ((IntPtr) elementRef);
        }


        internal static unsafe string GetPathToAssociatedECXData (IElementRef* elementRef, ECXDataTree dataTree)
        {
            // Null element ref gives null. Otherwise the path is built with the separator and
            // handler ids of the tree the caller chose, so any data tree can be used.
            return (IntPtr.Zero == (IntPtr) elementRef)
                    ? null
                    : TemplateExtensionManager.GetPathUsingElementRef ((IntPtr) elementRef,
                            dataTree.PathSeparator, dataTree.HandlerIdMajor, dataTree.HandlerIdMinor);
        }


        /// <summary>
        /// Copies template XAttribute data for the data node into the destination model. It returns
        /// ERROR for an unknown handler or a missing path, and SUCCESS when the node has no element
        /// in the source model.
        /// </summary>
        internal static unsafe int AddTemplateXAttrsToElementsInModel (DataNodeAccessor* dna, 
            XAttributeHandlerId handlerId, DgnModelRef* sourceModelRef, DgnModelRef* destinationModelRef)
        {
            // The handler id selects the data tree; a handler with no associated tree fails
            // immediately.
            ECXDataTree dataTree = TemplateExtensionManager.GetAssociatedDataTree (handlerId);
            if (null == dataTree)
                return (int) BentleyStatus.ERROR;

            // The element is looked up in the source model's cache. A node without an element
            // there has nothing to copy, which counts as success, not failure.
            IElementRef* eRef = DataNodeAccessor_getElementRef (dna, mdlModelRef_getCache (sourceModelRef));
            if (IntPtr.Zero == (IntPtr) eRef)
                return (int) BentleyStatus.SUCCESS;
            
            string stablePath = GetPathToAssociatedECXData (eRef, dataTree);
            // Both a null path (null element ref) and an empty path are treated as failure before
            // anything is written to the destination.
            if ((null == stablePath) || (0 == stablePath.Length))
                return (int)BentleyStatus.ERROR;

            // An active destination model takes the update path for related XAttributes. Any other
            // destination gets an XAttribute plus header on a single element, and any non-zero
            // result from that call counts as failure.
            if (mdlModelRef_isActive (destinationModelRef))
            {
                if (AddTemplateRefRelatedXAttrsToUpdateElements (dna, sourceModelRef, destinationModelRef,
                        dataTree, stablePath) != (int) BentleyStatus.SUCCESS)
                    return (int)BentleyStatus.ERROR;
            }
            else if (0 != AddTemplateXAttrAndHeaderToSingleElement (dna, sourceModelRef, destinationModelRef,
                    dataTree, stablePath))
                return (int)BentleyStatus.ERROR;

            return (int)BentleyStatus.SUCCESS;
        }


        internal static void UpdateTemplateRefPropertiesInECInstance (int attributeMinorId)
        {
            // A single-entry map naming just this minor id is handed to the reload call.
            Dictionary<int, bool> handlerIds = new Dictionary<int, bool>();
            handlerIds.Add (attributeMinorId, true);

         // force immediate reload because there are associated element references
            if (null != TemplateExtensionManager.Instance)
                TemplateExtensionManager.Instance.ReLoadActiveFileCaches (handlerIds);
        }


        internal static void ProcessDgnECReloadEvent ()
        {
            // Without a manager instance the reload event is ignored; with one, the static
            // ReLoadActiveFileCaches overload with no arguments is called.
            if (null != TemplateExtensionManager.Instance)
            {
                TemplateExtensionManager tmanager = TemplateExtensionManager.Instance;
                TemplateExtensionManager.ReLoadActiveFileCaches ();
            }
        }

        internal static unsafe void HandleTemplateNodeIDChange (EditElemHandle* eh, ulong oldId, ulong newId, ushort minorId)
        {
            // The minor id selects the data tree. The node is searched by its old element id only
            // within the tree's current file, and a missing tree or node is ignored without any
            // status.
            ECXDataTree dataTree = TemplateExtensionManager.GetAssociatedDataTree (minorId);
            if (null != dataTree)
            {
                ECXDataTreeNode node = dataTree.FindNodeByElementID (oldId, dataTree.CurrentFile);
                if (null != node)
                    node.ElementID = newId;
            }
            return;
        }


        internal static void CheckElementTemplateFiles ()
        {
            // Tell template manager to reload all active file caches because user might have changed
            //    a cfg setting in a way that affects which files are open as templates.
            // This will add new template nodes from any newly opened templates and purge
            //    any nodes from templates no longer opened

            TemplateExtensionManager.ReLoadActiveFileTemplateCaches ();
        }






        // 
        // lightweight GCHandle wrapper functions
        //

        [System.Diagnostics.DebuggerStepThrough]
        internal static unsafe GCHndl* GCHndl_llInit (GCHndl* gchnd)
        {
            // Allocates a normal GC handle with a null target and writes its value through an int
            // pointer into the GCHndl. The handle stays allocated until GCHndl_llDeInit frees it.
            IntPtr res = (IntPtr) System.Runtime.InteropServices.GCHandle.Alloc(null);
            *((int*)gchnd) = (int)res.ToPointer();
            return gchnd;
        }

        [System.Diagnostics.DebuggerStepThrough]
        internal static unsafe void GCHndl_llDeInit (GCHndl* gchnd)
        {
            // Rebuilds the GCHandle from the stored int, frees it, then zeroes the slot so the
            // struct no longer holds the freed handle's value.
            IntPtr h = new IntPtr (*((int*)gchnd));
            System.Runtime.InteropServices.GCHandle backref = (System.Runtime.InteropServices.GCHandle)h;
            backref.Free ();
            *((int*)gchnd) = 0;
        }

        [System.Diagnostics.DebuggerStepThrough]
        internal static unsafe GCHndl* GCHndl_llSet (GCHndl* gchnd, string target)
        {
            // Replaces the target but keeps the same handle. ANSI or wide copies already cached in
            // a ScopedString are not touched, so they keep the earlier text.
            IntPtr h = new IntPtr (*((int*)gchnd));
            System.Runtime.InteropServices.GCHandle backref = (System.Runtime.InteropServices.GCHandle)h;
            backref.Target = target;
            return gchnd;
        }

        internal static unsafe string GCHndl_llGet (GCHndl* gchnd)
        {
            // Target is cast to string; after GCHndl_llInit and before any GCHndl_llSet it is
            // null.
            IntPtr h = new IntPtr (*((int*)gchnd));
            System.Runtime.InteropServices.GCHandle backref = (System.Runtime.InteropServices.GCHandle)h;
            string tgt = (string)backref.Target;
            return tgt;
        }

        internal static unsafe void FlushTemplateRoot (Managed.dn* dnp)
        {
            FlushTemplateRootAttachment(dnp);
        }

        //{ ElementTemplate support

        internal static unsafe ECXDataTreeNode ECOM_nodeP(ElementTemplate* thisPtr)
        {
            // Every ECOM_ helper reads the template's data from this same fixed offset into the
            // native ElementTemplate. This one returns the tree node that the mdlElementTemplate_
            // methods work with.
            return Extract_ECXDataTreeNode((el*)((byte*)thisPtr + 4));
        }

        internal static unsafe int ECOM_mActivateBits(ElementTemplate* thisPtr)
        {
            // Activation passes false as the second argument, like the activate-by-path entry
            // point; a null result from the manager is reported as ERROR.
            if (null == TemplateExtensionManager.ActivateElementTemplateInstance(Extract_ECXDataTreeNode((el*)((byte*)thisPtr + 4)), false))
                return (int) BentleyStatus.ERROR;
            
            return (int) BentleyStatus.SUCCESS;
        }

        internal static unsafe int ECOM_mGetSingleArrayPropValue(ElementTemplate* thisPtr, valuedescr* valDesc, ElementParameterType param, int index)
        {
            // Element parameters live in array properties of the base-params EC instance found by
            // class name. A missing instance, unmapped parameter type or missing array each return
            // ERROR.
            IECInstance baseParams = Extract_IECInstanceXT((el*)((byte*)thisPtr + 4)).GetECInstanceByClassName (BaseElementParamsExtender.BaseClassName);
            if (null == baseParams)
                return (int)BentleyStatus.ERROR;

            string arrayName = TemplateApiSupport.GetArrayNameFromElementParameterType (param);
            if (null == arrayName)
                return (int)BentleyStatus.ERROR;

            IECArrayValue arrayElem = baseParams.GetPropertyValue (arrayName) as IECArrayValue;
            if (null == arrayElem)
                return (int)BentleyStatus.ERROR;

            // Indices at or beyond Count fail. For example, with three entries, index 3 is
            // rejected and indices 0 to 2 are read.
            if (index >= arrayElem.Count)
                return (int)BentleyStatus.ERROR;

            // StructArray containing param struct at index
            IECStructValue arrayEntry = (IECStructValue) arrayElem[index];

            // set the managed struct directly
            TemplateApiSupport.SetValueDescr (valDesc, param, arrayEntry);
            return (int) BentleyStatus.SUCCESS;
        }

        internal static unsafe int ECOM_mAddSingleArrayPropValue(ElementTemplate* thisPtr, int * arrayIndexCreated, valuedescr* valDesc, ElementParameterType param, DgnModelRef* modelRef)
        {
            // If the template has no base-params instance yet, one is created from the schema
            // class and appended to the template's instance list. The first add therefore also
            // creates the container that later get, set and count calls read.
            IECInstance baseParams = Extract_IECInstanceXT((el*)((byte*)thisPtr + 4)).GetECInstanceByClassName (BaseElementParamsExtender.BaseClassName);
            if (null == baseParams)
            {
                // The schema returned for the class name is used without a null check before
                // GetClass and CreateInstance.
                baseParams = TemplateExtensionManager.GetSchemaByClassName (
                        BaseElementParamsExtender.BaseClassName).GetClass (
                        BaseElementParamsExtender.BaseClassName).CreateInstance ();
                if (null == baseParams)
                    return (int) BentleyStatus.ERROR;

                ((List<IECInstance>)Extract_IECInstanceXT((el*)((byte*)thisPtr + 4)).ECInstanceList).Add (baseParams);
            }

            string arrayName = TemplateApiSupport.GetArrayNameFromElementParameterType (param);
            if (null == arrayName)
                return (int)BentleyStatus.ERROR;

            IECArrayValue arrayElem = baseParams.GetPropertyValue (arrayName) as IECArrayValue;
            if (null == arrayElem)
            {
                // When GetPropertyValue yields no array, the instance indexer is tried with the
                // same property name before giving up.
                arrayElem = baseParams[arrayName] as IECArrayValue;
                if (null == arrayElem)
                    return (int)BentleyStatus.ERROR;
            }

            // The new entry's index is the count before the add. For example, an array holding two
            // entries gives index 2, and that is what arrayIndexCreated receives.
            int newArrayEntryIndex = arrayElem.Count;
            IECStructValue comStruct = (IECStructValue) arrayElem[newArrayEntryIndex];
            // The value is converted into the struct using the model ref chosen by the caller,
            // which mdlElementTemplate_addElementParam picks.
            TemplateApiSupport.SetParameterFromValueDescr (comStruct, param, valDesc, modelRef);
            // The created-index out-pointer is optional; a null pointer just skips reporting it.
            if (IntPtr.Zero != (IntPtr)arrayIndexCreated)
                *arrayIndexCreated = newArrayEntryIndex;
            return (int) BentleyStatus.SUCCESS;
        }

        internal static unsafe int ECOM_mSetSingleArrayPropValue(ElementTemplate* thisPtr, int arrayIndexToModify, valuedescr* valDesc, ElementParameterType param, DgnModelRef* modelRef)
        {
            IECInstance baseParams = Extract_IECInstanceXT((el*)((byte*)thisPtr + 4)).GetECInstanceByClassName (BaseElementParamsExtender.BaseClassName);
            if (null == baseParams)
                return (int)BentleyStatus.ERROR;

            string arrayName = TemplateApiSupport.GetArrayNameFromElementParameterType (param);
            if (null == arrayName)
                return (int)BentleyStatus.ERROR;

            IECArrayValue arrayElem = baseParams.GetPropertyValue (arrayName) as IECArrayValue;
            if (null == arrayElem)
                return (int)BentleyStatus.ERROR;

            // Both bounds are checked. For example, with Count 2, indices 0 and 1 are updated,
            // while 2 or -1 return ERROR and leave the array unchanged.
            if ((arrayIndexToModify < arrayElem.Count) && (arrayIndexToModify >= 0))
            {
                IECStructValue node = (IECStructValue) arrayElem[arrayIndexToModify];
                TemplateApiSupport.SetParameterFromValueDescr (node, param, valDesc, modelRef);
                return (int) BentleyStatus.SUCCESS;
            }
            else
                return (int)BentleyStatus.ERROR;
        }

        /// <summary>
        /// Any missing piece gives 0, so callers cannot tell "no parameters" from "no instance or
        /// array".
        /// </summary>
        internal static unsafe int ECOM_mGetNumArrayPropValues(ElementTemplate* thisPtr, ElementParameterType param)
        {
            IECInstance baseParams = Extract_IECInstanceXT((el*)((byte*)thisPtr + 4)).GetECInstanceByClassName (BaseElementParamsExtender.BaseClassName);
            if (null == baseParams)
                return 0;

            string arrayName = TemplateApiSupport.GetArrayNameFromElementParameterType (param);
            if (null == arrayName)
                return 0;

            IECArrayValue arrayElem = baseParams.GetPropertyValue (arrayName) as IECArrayValue;
            if (null == arrayElem)
                return 0;

            return arrayElem.Count;
        }





        //}


        //{ ElementTemplateServer support

        internal static void mdlElementTemplate_initializeLibrary ()
        {
            TemplateExtensionManager.Instance.Initialize (); 
        }

        internal static unsafe int mdlElementTemplate_designFileContainsElementTemplates (DgnFile* dgnFileP)
        {
            // Returns 1 only when the file is known to the element-template tree and
            // GetNodeCount(false) is non-zero; unknown files and empty files both give 0.
            DgnFileEntry fileEntry = TemplateExtensionManager.ElementTemplateDataTree.FileList.GetEntryByDgnFileP (new IntPtr(dgnFileP));
            if (null == fileEntry)
                return 0;

            if (0 != fileEntry.GetNodeCount (false))
                return 1;

            return 0;
        }

        /// <summary>
        /// Tries the node already present in the given file first. Otherwise it finds the path
        /// anywhere in the tree, adds that node to the file's tree and refreshes the edit dialogs
        /// before handing back a native ElementTemplate.
        /// </summary>
        internal static unsafe int mdlElementTemplate_getExistingTemplateInFile (ElementTemplate ** pElementTemplate, char* wPath, DgnFile *libFileObj)
        {
            DgnFileEntry fileEntry = TemplateExtensionManager.ElementTemplateDataTree.FileList.GetEntryByDgnFileP (new IntPtr (libFileObj));
            if (null == fileEntry)
                return (int) BentleyStatus.ERROR;

            ECXDataTreeNode tNode = TemplateExtensionManager.ElementTemplateDataTree.FindNodeByPath (new string (wPath), fileEntry);
            // Already present in this file: SUCCESS is returned whether or not the caller asked
            // for an ElementTemplate object.
            if (null != tNode)
            {
                // template was already loaded or was active

                if (IntPtr.Zero != (IntPtr)pElementTemplate)
                {
                    // if object not yet exists, then create it
                    ElementTemplate * pNewElementTemplate = (ElementTemplate *) @new (8u);
                    // If binding the node throws, the freshly allocated native object is deleted
                    // before rethrowing, so the caller never receives a half-built object. A null
                    // allocation instead stores null and still returns SUCCESS.
                    try {
                            *pElementTemplate = (pNewElementTemplate != null ? 
                                    ElementTemplate_initUsingPtr (pNewElementTemplate, tNode): null);
                        } catch  {
                        delete (pNewElementTemplate);
                        throw;
                        }

                }
                return (int)BentleyStatus.SUCCESS;
            }

            // wasn't currently loaded, not active, not available as root in DATA style tree
            tNode = TemplateExtensionManager.ElementTemplateDataTree.FindNodeByPath (new string (wPath), null);
            // The path exists nowhere in the tree, so there is nothing to add to the file.
            if (null == tNode)
                return (int)BentleyStatus.ERROR;

            // add the Data style node to the file's Root style tree
            ECXDataTreeNode rootNodeForFile = tNode.AddToFile (fileEntry);
            // AddToFile returns the file's own node. That node, not the one found in the whole
            // tree, is what the returned ElementTemplate is bound to.
            if (null == rootNodeForFile)
                return (int)BentleyStatus.ERROR;

            // force active templateinfo node for the file to refresh
            foreach (IECXDataTreeEditDialogs ecxDialog in TemplateExtensionManager.ECXDataTreeEditDialogs)
            {
                // Pending property-change processing is cleared before the tree data is refreshed,
                // so each dialog rebuilds its view with the newly added node.
                ecxDialog.ClearPropertyGridInstanceChangeProcessing (TemplateExtensionManager.ElementTemplateDataTree);
                ecxDialog.RefreshTreeData (TemplateExtensionManager.ElementTemplateDataTree);
            }

            // The out-pointer is optional here too; without it the node is still added to the file
            // and SUCCESS is returned.
            if (IntPtr.Zero != (IntPtr)pElementTemplate)
            {
                // if object not yet exists, then create it
                ElementTemplate * pNewElementTemplate = (ElementTemplate *) @new (8u);
                try {
                        *pElementTemplate = (pNewElementTemplate != null ? 
                                ElementTemplate_initUsingPtr (pNewElementTemplate, rootNodeForFile): null);
                    } catch  {
                    delete (pNewElementTemplate);
                    throw;
                    }

            }
            return (int)BentleyStatus.SUCCESS;
        }


        /// <summary>
        /// Creates the path inside the given library file's entry. Unlike the loaders, it writes
        /// the result without checking the out-pointer, so the caller must pass a valid one.
        /// </summary>
        internal static unsafe int mdlElementTemplate_createInDgnlib (ElementTemplate ** pElementTemplate, char* wPath, DgnFile *libFileObj)
        {
            DgnFileEntry fileEntry = TemplateExtensionManager.ElementTemplateDataTree.FileList.GetEntryByDgnFileP (new IntPtr(libFileObj));
            if (null == fileEntry)
                return (int)BentleyStatus.ERROR;

            // A null node from CreateByPath is reported as ERROR with no object allocated.
            ECXDataTreeNode tNode = TemplateExtensionManager.ElementTemplateDataTree.CreateByPath (
                                        new string (wPath), fileEntry);
            if (null != tNode)
            {
                // object did not already exist, so return one now
                ElementTemplate * pNewElementTemplate = (ElementTemplate *) @new (8u);
                try {
                        *pElementTemplate = (pNewElementTemplate != null ? 
                                ElementTemplate_initUsingPtr (pNewElementTemplate, tNode): null);
                    } catch  {
                    delete (pNewElementTemplate);
                    throw;
                    }

                return (int)BentleyStatus.SUCCESS;
            }

            return (int)BentleyStatus.ERROR;
        }


        internal static unsafe int mdlElementTemplate_create (ElementTemplate ** pElementTemplate, char* wPath)
        {
            // A null file entry means the path is created without tying it to a particular file;
            // the out-pointer is again written unconditionally.
            ECXDataTreeNode tNode = TemplateExtensionManager.ElementTemplateDataTree.CreateByPath (new string (wPath), null);
            if (null == tNode)
                return (int)BentleyStatus.ERROR;

            // object did not already exist, so return one now
            ElementTemplate * pNewElementTemplate = (ElementTemplate *) @new (8u);
            try {
                    *pElementTemplate = (pNewElementTemplate != null ? 
                            ElementTemplate_initUsingPtr (pNewElementTemplate, tNode): null);
                } catch  {
                delete (pNewElementTemplate);
                throw;
                }

            return (int)BentleyStatus.SUCCESS;
        }




        /// <summary>
        /// Files from MS_DGNLIBLIST are searched before those from _USTN_SYSTEM_DGNLIBLIST. The
        /// first file that the tree knows, that is shown in the customize dialog and that holds the
        /// path supplies the node.
        /// </summary>
        internal static unsafe int mdlElementTemplate_loadDgnlibTemplateByPath (ElementTemplate ** pElementTemplate, char* wPath)
        {
            FileNameList fileNameList = new FileNameList();
            fileNameList.LoadUsingCfgVariable ("MS_DGNLIBLIST", false);
            fileNameList.LoadUsingCfgVariable ("_USTN_SYSTEM_DGNLIBLIST", false);

            foreach (FileName fileName in fileNameList)
            {
                DgnFileEntry fileEntry = TemplateExtensionManager.ElementTemplateDataTree.FileList.GetEntryByName (fileName.StoredName);
                // Files not loaded into the tree, or hidden from the customize dialog, are skipped
                // rather than failing the search.
                if ((null == fileEntry) || (!fileEntry.DisplayInCustomizeDialog))
                    continue;
                
                ECXDataTreeNode tNode = TemplateExtensionManager.ElementTemplateDataTree.FindNodeByPath (new string (wPath), fileEntry);
                if (null != tNode)
                {
                    if (IntPtr.Zero != (IntPtr)pElementTemplate)
                    {
                        // object did not already exist, so return one now
                        ElementTemplate * pNewElementTemplate = (ElementTemplate *) @new (8u);
                        try {
                                *pElementTemplate = (pNewElementTemplate != null ? 
                                        ElementTemplate_initUsingPtr (pNewElementTemplate, tNode): null);
                            } catch  {
                            delete (pNewElementTemplate);
                            throw;
                            }

                    }
                    return (int)BentleyStatus.SUCCESS;
                }
            }

            return (int)BentleyStatus.ERROR;
        }


        internal static unsafe int mdlElementTemplate_loadByPath (ElementTemplate ** pElementTemplate, char* wPath)
        {
            // A null file entry searches the whole element-template tree, not one file.
            ECXDataTreeNode tNode = TemplateExtensionManager.ElementTemplateDataTree.FindNodeByPath (new string (wPath), null);
            if (null == tNode)
                return (int)BentleyStatus.ERROR;

            if (IntPtr.Zero != (IntPtr)pElementTemplate)
            {
                // if object not yet exists, then create it
                ElementTemplate * pNewElementTemplate = (ElementTemplate *) @new (8u);
                try {
                        *pElementTemplate = (pNewElementTemplate != null ? 
                                ElementTemplate_initUsingPtr (pNewElementTemplate, tNode): null);
                    } catch  {
                    delete (pNewElementTemplate);
                    throw;
                    }

            }
            return (int)BentleyStatus.SUCCESS;
        }


        internal static unsafe int mdlElementTemplate_loadByPathAndFile (ElementTemplate ** pElementTemplate, char* wPath, DgnFile *libFileObj)
        {
            DgnFileEntry fileEntry=null;

            // The library file is optional: null searches the whole tree, while a non-null file
            // unknown to the tree returns ERROR without searching.
            if (IntPtr.Zero != (IntPtr)libFileObj)
            {
                fileEntry = TemplateExtensionManager.ElementTemplateDataTree.FileList.GetEntryByDgnFileP (new IntPtr(libFileObj));
                if (null == fileEntry)
                    return (int) BentleyStatus.ERROR;
            }

            ECXDataTreeNode tNode = TemplateExtensionManager.ElementTemplateDataTree.FindNodeByPath (new string (wPath), fileEntry);
            if (null != tNode)
            {
                if (IntPtr.Zero != (IntPtr)pElementTemplate)
                {
                    // if object not yet exists, then create it
                    ElementTemplate * pNewElementTemplate = (ElementTemplate *) @new (8u);
                    try {
                            *pElementTemplate = (pNewElementTemplate != null ? 
                                    ElementTemplate_initUsingPtr (pNewElementTemplate, tNode): null);
                        } catch  {
                        delete (pNewElementTemplate);
                        throw;
                        }

                }
                return (int)BentleyStatus.SUCCESS;
            }

            return (int)BentleyStatus.ERROR;
        }


        internal static unsafe int mdlElementTemplate_loadActive (ElementTemplate ** pElementTemplate)
        {
            // With no active element template, ERROR is returned and the out-pointer is left
            // unwritten.
            ECXDataTreeNode treeNode = TemplateExtensionManager.ActiveElementTemplate;
            if (null != treeNode)
            {
                // object did not already exist, so return one now
                ElementTemplate * pNewElementTemplate = (ElementTemplate *) @new (8u);
                try {
                        *pElementTemplate = (pNewElementTemplate != null ? 
                                ElementTemplate_initUsingPtr (pNewElementTemplate, treeNode): null);
                    } catch  {
                    delete (pNewElementTemplate);
                    throw;
                    }

                return (int) BentleyStatus.SUCCESS;
            }

            return (int)BentleyStatus.ERROR;
        }

        internal static unsafe int mdlElementTemplate_loadFromElement (ElementTemplate** pElementTemplate, IElementRef* elemRef, DgnModelRef* modelRef)
        {
            // Both the out-pointer and the element ref are required; either being null gives
            // BAD_ARGUMENT before any lookup.
            if (0 == (int)pElementTemplate)
                return (int) BentleyStatus.BAD_ARGUMENT;
            if (0 == (int)elemRef)
                return (int) BentleyStatus.BAD_ARGUMENT;
            
            // The template node is resolved from the element's stored template reference within
            // the given model.
            ECXDataTreeNode tNode = TemplateExtensionManager.GetAssociatedTemplateTreeNode ((IntPtr)elemRef, new IntPtr (modelRef));
            if (null != tNode)
            {
                // object did not already exist, so return one now
                ElementTemplate * pNewElementTemplate = (ElementTemplate *) @new (8u);
                try {
                        *pElementTemplate = (pNewElementTemplate != null ? 
                                ElementTemplate_initUsingPtr (pNewElementTemplate, tNode): null);
                    } catch  {
                    delete (pNewElementTemplate);
                    throw;
                    }

                return (int)BentleyStatus.SUCCESS;
            }

            return (int)BentleyStatus.ERROR;
        }


        internal static unsafe ulong mdlElementTemplate_getLocalTemplateID (ElementTemplate * elementTemplate)
        {
            // Returns 0 when there is no node or when the template is not in the active file, so 0
            // also means "no editable local ID".
            ECXDataTreeNode node = ECOM_nodeP (elementTemplate);
            if(null == node)
                return 0;

            // only bother to get the ID if the template is defined in the *active* file (i.e, is editable)
            if (node.IsInActiveFile)
                return node.ElementID;

            return 0;
        }

        internal static unsafe int mdlElementTemplate_addMaterialLinkages (ElementTemplate * elementTemplate, EditElemHandle* graphicElemHandle)
        {
            if (IntPtr.Zero == (IntPtr) elementTemplate)
                return (int) BentleyStatus.BAD_ARGUMENT;

            ECXDataTreeNode node = ECOM_nodeP (elementTemplate);
            if(null == node)
                return (int)BentleyStatus.ERROR;

            // Material linkages are attached to the graphic element from the template's node. A
            // false result is reported as ERROR.
            if (BaseElementParamsExtender.AttachMaterialLinkages (graphicElemHandle, node))
            {
                msElementDescr * msElemDescr = EditElemHandle_getMSElementDescrCP ((ElemHandle*) graphicElemHandle, 0);
                // A new displayable descriptor is created only when the element descriptor's word
                // length is non-zero.
                if (0 != msElemDescr->entity.hdr.dhdr.wrdLength)
                    EditElemHandle_newDisplayableDescr (graphicElemHandle);

                return (int) BentleyStatus.SUCCESS;
            }

            return (int)BentleyStatus.ERROR;
        }



        internal static unsafe int mdlElementTemplate_removeTemplateReferenceFromElement (IElementRef * elemRef, DgnModelRef *modelRef)
        {
            if ((IntPtr)elemRef == IntPtr.Zero)
                return (int) BentleyStatus.BAD_ARGUMENT;

            // References are only removed in the active model; any other model ref returns ERROR
            // without touching the element.
            if (!mdlModelRef_isActive (modelRef))
                return (int)BentleyStatus.ERROR;

            // cannot unmatch/set reference if there isn't one
            if (0 == TemplateReferenceAttributes.GetTemplateReference ((IntPtr)elemRef))
                return (int) BentleyStatus.ERROR;
            
            // Runs only after GetTemplateReference has confirmed that a non-zero reference exists.
            TemplateReferenceAttributes.Remove ((IntPtr)elemRef);
             
            // The element is queued for refresh only after its reference attribute has been
            // removed.
            TemplateExtensionManager.AddElementRefToQVRefreshList (elemRef, modelRef);
            
            return (int)BentleyStatus.SUCCESS;
        }



        internal static unsafe int mdlElementTemplate_getName (ElementTemplate * elementTemplate, char* nameBuf, uint bufChars)
        {
            if ((IntPtr)elementTemplate == IntPtr.Zero)
                return (int) BentleyStatus.BAD_ARGUMENT;

            // The unsigned buffer size is converted to int for ECOM_mGetName, which fills the
            // caller's buffer.
            return ECOM_mGetName (elementTemplate, nameBuf, (int)bufChars);
        }



        internal static unsafe int mdlElementTemplate_getPath (ElementTemplate * elementTemplate, char* pathBuf, uint bufChars)
        {
            if ((IntPtr)elementTemplate == IntPtr.Zero)
                return (int) BentleyStatus.BAD_ARGUMENT;

            // Same size conversion as getName; ECOM_mGetPath writes the template's path into
            // pathBuf.
            return ECOM_mGetPath (elementTemplate, pathBuf, (int)bufChars);
        }


        internal static unsafe int mdlElementTemplate_activateElementTemplateByPath (char* wPath)
        {
            // can't allow null pointers
            if (IntPtr.Zero == (IntPtr)wPath)
                return (int)BentleyStatus.BAD_ARGUMENT;

            // for 0 length or empty string passed, deactivate the active template
            if (0 == *wPath)
            {
                // Null node with false deactivates whatever template is active; this counts as
                // SUCCESS.
                TemplateExtensionManager.ActivateElementTemplateInstance (null, false);
                return (int)BentleyStatus.SUCCESS;
            }

            // Non-empty paths are searched across the whole tree; a path that is not found returns
            // ERROR and leaves the active template unchanged.
            ECXDataTreeNode tNode = TemplateExtensionManager.ElementTemplateDataTree.FindNodeByPath (new string (wPath), null);
            if (null != tNode)
            {
                TemplateExtensionManager.ActivateElementTemplateInstance (tNode, false);
                return (int)BentleyStatus.SUCCESS;
            }
            else
                return (int)BentleyStatus.ERROR;
        }


        internal static unsafe int mdlElementTemplate_activate (ElementTemplate * elementTemplate)
        {
            if ((IntPtr)elementTemplate == IntPtr.Zero)
                return (int) BentleyStatus.BAD_ARGUMENT;

            return ECOM_mActivateBits (elementTemplate);
        }

        internal static unsafe int mdlElementTemplate_applyElementParams (ElementTemplate * elementTemplate, IElementRef * elemRef, DgnModelRef *modelRef, int mustReferenceMatchingTemplate)
        {
            if ((IntPtr)elementTemplate == IntPtr.Zero)
                return (int) BentleyStatus.BAD_ARGUMENT;

            if ((IntPtr) elemRef == IntPtr.Zero)
                return (int) BentleyStatus.BAD_ARGUMENT;

            // Parameters can only be applied in the active model. Passing any other model ref
            // gives ERROR, not BAD_ARGUMENT.
            if ((IntPtr) modelRef != (IntPtr) mdlModelRef_getActive())
                return (int)BentleyStatus.ERROR;

            // Any non-zero value of the native int flag requests reference matching.
            bool dotheLinkMatching = (0 == mustReferenceMatchingTemplate) ? false : true;
            return mApplyParams (elementTemplate, elemRef, modelRef, dotheLinkMatching);
        }




        internal static unsafe int mdlElementTemplate_getNumElementParams (ElementTemplate * elementTemplate, int *numEntries, ElementParameterType param)
        {
            // The count is zeroed before returning BAD_ARGUMENT, so the caller sees 0 entries for
            // a null template.
            if ((IntPtr)elementTemplate == IntPtr.Zero)
            {   
                *numEntries = 0;
                return (int) BentleyStatus.BAD_ARGUMENT;
            }

            *numEntries = ECOM_mGetNumArrayPropValues (elementTemplate, param);
            return (int) BentleyStatus.SUCCESS;
        }

        internal static unsafe int mdlElementTemplate_getElementParam (ElementTemplate * elementTemplate, valuedescr* valDesc, ElementParameterType param, int entryIndex)
        {
            if ((IntPtr)elementTemplate == IntPtr.Zero)
                return (int) BentleyStatus.BAD_ARGUMENT;
            
            // The entry index is passed through unchanged; range handling happens in
            // ECOM_mGetSingleArrayPropValue.
            return ECOM_mGetSingleArrayPropValue (elementTemplate, valDesc, param, entryIndex);
        }

        internal static unsafe int mdlElementTemplate_addElementParam (ElementTemplate * elementTemplate, int *pAddedIndex, ElementParameterType param, valuedescr* valDesc)
        {
            DgnModelRef * modelRef = null;

            if ((IntPtr)elementTemplate == IntPtr.Zero)
                return (int) BentleyStatus.BAD_ARGUMENT;

            ECXDataTreeNode node = ECOM_nodeP (elementTemplate);
            if (null == node)
                return (int) BentleyStatus.BAD_ARGUMENT;

            // The model ref is the first model of the file that defines the template. When the
            // node has no file, or that file yields no model, the active model is used.
            if (IntPtr.Zero != ((IntPtr) node.DgnFileP))
                modelRef = msDgnFile_getFirstModelRef (node.DgnFileP);

            if (IntPtr.Zero == ((IntPtr) modelRef))
                modelRef = mdlModelRef_getActive();

            return ECOM_mAddSingleArrayPropValue (elementTemplate, pAddedIndex, valDesc, param, modelRef);
        }

        internal static unsafe int mdlElementTemplate_setElementParam (ElementTemplate * elementTemplate, int index, ElementParameterType param, valuedescr* valDesc)
        {
            DgnModelRef * modelRef = null;

            if ((IntPtr)elementTemplate == IntPtr.Zero)
                return (int) BentleyStatus.BAD_ARGUMENT;

            ECXDataTreeNode node = ECOM_nodeP (elementTemplate);
            if (null == node)
                return (int) BentleyStatus.BAD_ARGUMENT;

            // Same model-ref choice as addElementParam; the index range is then checked in
            // ECOM_mSetSingleArrayPropValue.
            if (IntPtr.Zero != ((IntPtr) node.DgnFileP))
                modelRef = msDgnFile_getFirstModelRef (node.DgnFileP);

            if (IntPtr.Zero == ((IntPtr) modelRef))
                modelRef = mdlModelRef_getActive();

            return ECOM_mSetSingleArrayPropValue (elementTemplate, index, valDesc, param, modelRef);
        }

        internal static unsafe int mdlElementTemplate_getAssociatedTemplateID (ulong* pTemplateID, IElementRef *elemRef, DgnModelRef *modelRef)
        {
            *pTemplateID = 0L;

            // The output is zeroed before this check, so a null element ref still leaves 0 in
            // pTemplateID along with BAD_ARGUMENT.
            if ((IntPtr) elemRef == IntPtr.Zero)
                return (int) BentleyStatus.BAD_ARGUMENT;

            *pTemplateID = TemplateReferenceAttributes.GetTemplateReference ((IntPtr)elemRef);
            return (int)BentleyStatus.SUCCESS;
        }
    }
        //}



}
