/*
 * Implements the template manager's native entry points in managed code. Some wrappers forward to
 * Mdl functions or the host session. Others keep state in static fields: the type-66 handler, the
 * template-association flag and the active template path. Several are empty or return a fixed null
 * or 0. Memory from wrapper_new and from wrapper_mdlDialog_getActiveElementTemplate is HGlobal
 * memory, which the caller releases with wrapper_delete.
 */
using System;
using System.Runtime.InteropServices;

namespace Bentley.MicroStation.Templates.Support
{
    // The manager's native wrappers (the mixed-mode half of the class), here over the host's element, model and
    // file handles.
    public partial class TemplateExtensionManager
    {
        /// <summary>
        /// Set by wrapper_mdlSystem_setECXDataTreeNodeType66Handler.
        /// </summary>
        private static unsafe Bentley.Ustn.IECXDataTreeNodeType66Handler* s_type66Handler;
        /// <summary>
        /// Returned and replaced by the two template-association wrappers; 0 until set.
        /// </summary>
        private static int s_templateAssociation;
        /// <summary>
        /// A null value is returned as an empty string by
        /// wrapper_mdlDialog_getActiveElementTemplate.
        /// </summary>
        private static string s_activeTemplatePath;

        private static void wrapper_initializeNativeSupport () { }

        /// <summary>
        /// AllocHGlobal does not zero the block. It must be released with wrapper_delete, which
        /// calls FreeHGlobal.
        /// </summary>
        private static unsafe void* wrapper_new (int size) { return (void*)Marshal.AllocHGlobal (size); }

        private static unsafe void wrapper_delete (void* memory) { Marshal.FreeHGlobal ((IntPtr)memory); }

        private static unsafe void wrapper_mdlSystem_setECXDataTreeNodeType66Handler (Bentley.Ustn.IECXDataTreeNodeType66Handler* handler) { s_type66Handler = handler; }

        private static int wrapper_mdlDialog_isTemplateAssociation () { return s_templateAssociation; }

        private static void wrapper_mdlDialog_setTemplateAssociation (int value) { s_templateAssociation = value; }

        private static void wrapper_mdlDialog_synonymsSynch (int dialogId, int synonymId, int itemIndex) { }

        private static void wrapper_mdlDialog_synonymReloadData (int synonymId, int itemIndex) { }

        private static void wrapper_mdlDialog_reloadTaskNavigation () { }

        private static void wrapper_mdlDialog_refreshNamedToolBoxes () { }

        private static unsafe void* wrapper_mdlDialog_commandWindowGet () { return null; }

        /// <summary>
        /// Each call allocates a new unmanaged UTF-16 copy. The caller owns it and frees it with
        /// wrapper_delete.
        /// </summary>
        private static unsafe char* wrapper_mdlDialog_getActiveElementTemplate () { return (char*)Marshal.StringToHGlobalUni (s_activeTemplatePath ?? string.Empty); }

        private static void wrapper_mdlNamedExpression_edit () { Mdl.mdlInput_sendKeyin ("NAMEDEXPRESSION EDIT", 0, 0, null); }

        private static int wrapper_mdlWindow_microStationHasFocus () { return 0; }

        private static unsafe global::mswindow* wrapper_mdlWindow_getInputFocus () { return null; }

        private static unsafe void wrapper_mdlWindow_queueSetFocus (global::mswindow* window) { }

        private static void wrapper_mdlState_startDefaultCommand () { }

        /// <summary>
        /// Example: message number 42 shows as "error 42".
        /// </summary>
        private static void wrapper_mdlOutput_errorNum (int messageNumber) { Mdl.mdlOutput_messageCenter (0, "error " + messageNumber, null, 0); }

        /// <summary>
        /// The session's boolean answer becomes 1 or 0.
        /// </summary>
        private static int wrapper_mdlCapability_isEnabled (int capability) { return Bentley.Internal.MicroStation.Session.Instance.IsCapabilityEnabled (capability) ? 1 : 0; }

        private static unsafe void wrapper_tmr_addElementRefToQVRefreshList (Bentley.IElementRef* elemRef, Bentley.Ustn.DgnModelRef* modelRef) { }

        private static void wrapper_tmr_cancelQVRefresh () { }

        private static unsafe int wrapper_dgnFileObj_isWriteable (Bentley.DgnFile* dgnFile)
            {
            // A null file is reported as not writeable.
            if (null == dgnFile)
                return 0;
            string path = new string (Mdl.dgnFileObj_wGetName (dgnFile));
            // Returns 0 only when the file exists on disk and is read-only. A name with no file
            // behind it counts as writeable (1).
            return !(System.IO.File.Exists (path) && new System.IO.FileInfo (path).IsReadOnly) ? 1 : 0;
            }

        private static unsafe int wrapper_mdlDgnFileObj_checkRights (Bentley.DgnFile* dgnFile, int rights, MessageDestination destination) { return Bentley.DgnFile.CheckRights (dgnFile, rights, destination); }

        private static unsafe char* wrapper_dgnFileObj_wGetName (Bentley.DgnFile* dgnFile)
            {
            return Mdl.dgnFileObj_wGetName (dgnFile);
            }

        /// <summary>
        /// A handle is valid when it has either a descriptor or an element ref.
        /// </summary>
        private static unsafe bool wrapper_eh_isValid (Bentley.Ustn.Element.ElemHandle* eh) { return null != eh && (null != eh->descr || null != eh->elemRef); }

        private static unsafe Bentley.IElementRef* wrapper_eh_getElementRef (Bentley.Ustn.Element.ElemHandle* eh) { return null == eh ? null : eh->elemRef; }

        private static unsafe Bentley.Ustn.DgnModelRef* wrapper_eh_getModelRef (Bentley.Ustn.Element.ElemHandle* eh) { return null == eh ? null : eh->modelRef; }

        private static unsafe int wrapper_eeh_replaceElementInModelById (Bentley.Ustn.Element.EditElemHandle* eeh) { return 0; }

        private static unsafe Bentley.Ustn.DgnModelRef* wrapper_mdlModelRef_getActive () { return Mdl.mdlModelRef_getActive (); }

        /// <summary>
        /// The answer comes from the session's master file, not from modelRef.
        /// </summary>
        private static unsafe int wrapper_mdlModelRef_treatAs3D (Bentley.Ustn.DgnModelRef* modelRef) { return Bentley.Internal.MicroStation.Session.Instance.IsMasterFile3D () ? 1 : 0; }

        private static unsafe Bentley.DgnCache* wrapper_mdlModelRef_getCache (Bentley.Ustn.DgnModelRef* modelRef)
            {
            return Mdl.mdlModelRef_getCache (modelRef);
            }

        private static unsafe Bentley.DgnFile* wrapper_mdlModelRef_getDgnFile (Bentley.Ustn.DgnModelRef* modelRef)
            {
            return Mdl.mdlModelRef_getDgnFile (modelRef);
            }

        private static unsafe Bentley.IElementRef* wrapper_dgnCache_findElemByID (Bentley.DgnCache* cache, ulong elementId)
            {
            return Mdl.dgnCache_getElemByID (cache, elementId, null, false);
            }

        private static unsafe Bentley.DgnFile* wrapper_elementRef_getDgnFileObj (Bentley.IElementRef* elemRef)
            {
            return Mdl.elementRef_getDgnFileObj (elemRef);
            }

        private static unsafe int wrapper_elementRef_getElemType (Bentley.IElementRef* elemRef)
            {
            return Mdl.elementRef_getElemType (elemRef);
            }

        // A component's parent is kept in its "parent" property (the id of its header).
        private static unsafe Bentley.IElementRef* wrapper_elementRef_getParent (Bentley.IElementRef* elemRef)
            {
            return Mdl.elementRef_getParent (elemRef);
            }

        // A locked element says "locked=true"; checkChildren takes its components along.
        private static unsafe int wrapper_mdlElementRef_isLocked (Bentley.Ustn.DgnModelRef* modelRef, Bentley.IElementRef* elemRef, int checkChildren)
            {
            System.Collections.Generic.IDictionary<string, string> element = Mdl.elementRef_getProperties (elemRef);
            // Only a "locked" property whose value is exactly "true" counts; the match is
            // case-sensitive. Missing properties count as unlocked.
            return null != element && element.TryGetValue ("locked", out string locked) && "true" == locked ? 1 : 0;
            }

        private static unsafe int wrapper_mdlElementRef_isEffectivelyLocked (Bentley.Ustn.DgnModelRef* modelRef, Bentley.IElementRef* elemRef, int checkChildren)
            {
            // Walks from the element up through its parents and stops at the first locked one.
            // Example: an unlocked component under a locked header returns 1.
            for (Bentley.IElementRef* current = elemRef; null != current; current = wrapper_elementRef_getParent (current))
                if (0 != wrapper_mdlElementRef_isLocked (modelRef, current, checkChildren))
                    return 1;
            return 0;
            }

        private static unsafe ECXDataTreeNode wrapper_getDataTreeNodeFromElementTemplate (global::ElementTemplate* elementTemplateP)
            {
            // node.handle holds a GCHandle as an integer; 0 gives null. Otherwise the handle's
            // target is cast to ECXDataTreeNode.
            return null == elementTemplateP || 0 == elementTemplateP->node.handle ? null : (ECXDataTreeNode)GCHandle.FromIntPtr (new IntPtr (elementTemplateP->node.handle)).Target;
            }
    }
}
