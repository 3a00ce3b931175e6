using System;
using System.Runtime.InteropServices;
using Bentley.Ustn;
using Bentley.Ustn.Element;
using Bentley.ECObjects.Instance;

namespace Bentley.MicroStation.Templates.Support
{
    // The native half of the namespace-level Module1 (the C++/CLI glue of the element-template server): a native
    // ElementTemplate holds, after its vtable word, the GC handle of the data-tree node it was made from; the model
    // and file functions are the host's (global Module1); the renderer, font and data-node functions are the host's Mdl ones.
    partial class Module1
    {
        internal static unsafe void* @new (uint size)
        {
            return global::Module1.@new (size);
        }

        internal static unsafe void delete (void* memory)
        {
            global::Module1.delete (memory);
        }

        internal static unsafe ElementTemplate* ElementTemplate_initUsingPtr (ElementTemplate* thisPtr, ECXDataTreeNode node)
        {
            return global::Module1.InitializeElementTemplate (thisPtr, node);
        }

        internal static unsafe ECXDataTreeNode Extract_ECXDataTreeNode (el* root)
        {
            if (null == root || 0 == root->handle)
                return null;
            return GCHandle.FromIntPtr (new IntPtr (root->handle)).Target as ECXDataTreeNode;
        }

        // The node as the holder of the template's EC instances.
        internal static unsafe ECXDataTreeNode Extract_IECInstanceXT (el* root)
        {
            return Extract_ECXDataTreeNode (root);
        }

        internal static unsafe int ECOM_mGetName (ElementTemplate* thisPtr, char* nameBuf, int bufChars)
        {
            ECXDataTreeNode node = ECOM_nodeP (thisPtr);
            if (null == node)
                return (int)BentleyStatus.ERROR;
            return global::Module1.CopyToBuffer (node.Name, nameBuf, bufChars);
        }

        internal static unsafe int ECOM_mGetPath (ElementTemplate* thisPtr, char* pathBuf, int bufChars)
        {
            ECXDataTreeNode node = ECOM_nodeP (thisPtr);
            if (null == node)
                return (int)BentleyStatus.ERROR;
            return global::Module1.CopyToBuffer (node.FullPath, pathBuf, bufChars);
        }

        // Applies the template's parameters to the element (and its components); with link matching only to an element
        // that refers to the template.
        internal static unsafe int mApplyParams (ElementTemplate* thisPtr, IElementRef* elemRef, DgnModelRef* modelRef, bool doLinkMatching)
        {
            ECXDataTreeNode node = ECOM_nodeP (thisPtr);
            if (null == node)
                return (int)BentleyStatus.ERROR;

            if (doLinkMatching && TemplateReferenceAttributes.GetTemplateReference ((IntPtr)elemRef) != node.ElementID)
                return (int)BentleyStatus.ERROR;

            EditElemHandle graphicElemHandle = new EditElemHandle (elemRef, modelRef);
            if (null == graphicElemHandle.descr)
                return (int)BentleyStatus.ERROR;

            // all the template's values (no original list), the element's components too
            TemplateExtensionManager.ProcessApplyElementParamsToHandle (&graphicElemHandle, node, null, doLinkMatching);
            return (int)BentleyStatus.SUCCESS;
        }

        internal static unsafe DgnModelRef* mdlModelRef_getActive ()
        {
            return global::Module1.mdlModelRef_getActive ();
        }

        internal static unsafe DgnModelRef* msDgnFile_getFirstModelRef (DgnFile* dgnFile)
        {
            return global::Module1.msDgnFile_getFirstModelRef (dgnFile);
        }

        internal static unsafe DgnCache* mdlModelRef_getCache (DgnModelRef* modelRef)
        {
            return global::Module1.mdlModelRef_getCache (modelRef);
        }

        internal static unsafe bool mdlModelRef_isActive (DgnModelRef* modelRef)
        {
            return global::Module1.mdlModelRef_isActive (modelRef);
        }

        // A model's own attachment: the host has no reference attachments, so every model ref is its own.
        internal static unsafe DgnModelRef* ActualAttachment (DgnModelRef* modelRef)
        {
            return modelRef;
        }

        internal static unsafe msElementDescr* EditElemHandle_getMSElementDescrCP (ElemHandle* elemHandle, int allowNull)
        {
            return null == elemHandle ? null : elemHandle->descr;
        }

        // The handle's descriptor becomes displayable again: the host draws nothing, the element is read as it is.
        internal static unsafe void EditElemHandle_newDisplayableDescr (EditElemHandle* elemHandle)
        {
        }

        // Renderer, fonts and data-node accessors of native MicroStation: the host's.
        internal static unsafe _displayWindowInfo* render_getSettingsP () { return Mdl.render_getSettingsP (); }

        internal static void render_setMaxVectorPercentage (double maxVectorPct) { Mdl.render_setMaxVectorPercentage (maxVectorPct); }

        internal static unsafe FontNumMap* GetFontNumMap (DgnModelRef* modelRef) { return Mdl.GetFontNumMap (modelRef); }

        internal static unsafe Bentley.Ustn.Font* GetFont (ushort fontNum, DgnModelRef* modelRef) { return Mdl.GetFont (fontNum, modelRef); }

        internal static unsafe void FlushTemplateRootAttachment (Managed.dn* dnp) { Mdl.FlushTemplateRootAttachment (dnp); }

        internal static unsafe IElementRef* DataNodeAccessor_getElementRef (DataNodeAccessor* dna, DgnCache* cache) { return Mdl.DataNodeAccessor_getElementRef (dna, cache); }

        // The template references of the elements copied with a data node (native copy context): the node is copied
        // into the destination, found there by its path.
        internal static unsafe int AddTemplateRefRelatedXAttrsToUpdateElements (DataNodeAccessor* dna, DgnModelRef* sourceModelRef, DgnModelRef* destinationModelRef,
            ECXDataTree dataTree, string stablePath)
        {
            return Mdl.AddTemplateRefRelatedXAttrsToUpdateElements (dna, sourceModelRef, destinationModelRef);
        }

        internal static unsafe int AddTemplateXAttrAndHeaderToSingleElement (DataNodeAccessor* dna, DgnModelRef* sourceModelRef, DgnModelRef* destinationModelRef,
            ECXDataTree dataTree, string stablePath)
        {
            return Mdl.AddTemplateXAttrAndHeaderToSingleElement (dna, sourceModelRef, destinationModelRef);
        }
    }
}
