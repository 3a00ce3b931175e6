using System;
using System.Collections.Generic;
using Bentley.Ustn;
using Bentley.Ustn.Element;
using static Module1;

namespace Bentley.DGNECPlugin
{
    /// <summary>
    /// The formats of a persistent element path as a string (mdlPersistentElementPath_toString).
    /// </summary>
    internal enum PepStringFormat
    {
        HUMAN_READABLE_CHAR = 0,
        COMPACT_CHAR = 1,
    }

    // The Utils members on XAttributes, element paths and relationship blocks that the plugin's callers use and the
    // other fragments lack.
    public sealed partial class Utils
    {
        static IntPtr s_activeDrawing = IntPtr.Zero;
        static bool s_orderedRelationshipsEnabled = true;

        /// <summary>
        /// The model ref (DgnModelRef*) of the drawing that is active, IntPtr.Zero when none is.
        /// </summary>
        internal static IntPtr ActiveDrawing
        {
            get { return s_activeDrawing; }
            set { s_activeDrawing = value; }
        }

        /// <summary>
        /// Whether relationship blocks marked as ordered keep their order ids.
        /// </summary>
        internal static bool OrderedRelationshipsEnabled
        {
            get { return s_orderedRelationshipsEnabled; }
            set { s_orderedRelationshipsEnabled = value; }
        }

        /// <summary>
        /// The id of the XAttribute an iterator stands on.
        /// </summary>
        internal static unsafe uint XAttributeIterGetId (ElemHandle.XAttributeIter* iter)
        {
            return XAttributeIter_getId (iter);
        }

        /// <summary>
        /// Frees an XAttribute handle that the plugin created.
        /// </summary>
        internal static unsafe void DeleteXAttributeHandle (XAttributeHandle* xAttr)
        {
            XAttributeHandle_free (xAttr);
        }

        /// <summary>
        /// Marks the relationship block XAttribute of the element as changed (so dependents are notified); 0 on success.
        /// </summary>
        internal static unsafe int TouchXAttribute (IElementRef* elementRef, uint xAttrId)
        {
            return mdlElement_touchXAttribute (elementRef, ECRelationshipBlockHandlerId, xAttrId);
        }

        /// <summary>
        /// The element path as a human readable string, read with its home model id.
        /// </summary>
        internal static unsafe string StringFromPEP (int homeModelID, PersistentElementPath* path)
        {
            if (null == path)
                return string.Empty;
            char* buffer = stackalloc char[1024];
            if (0 != mdlPersistentElementPath_toString (path, (int)PepStringFormat.HUMAN_READABLE_CHAR, homeModelID, buffer, 1024))
                return string.Empty;
            return new string (buffer);
        }

        /// <summary>
        /// The ECInstanceId of the instance the XAttribute holds; null when the XAttribute holds no ECInstance.
        /// </summary>
        internal static unsafe string GetInstanceIdForECXAttribute (DgnRepositoryConnection dgnConnection, XAttributeHandle* xAttr)
        {
            if (null == xAttr || ECInstanceHandlerId != XAttributeHandle_getHandlerId (xAttr))
                return null;
            IElementRef* elementRef = XAttributeHandle_getElementRef (xAttr);
            if (null == elementRef)
                return null;
            DgnModelRef* elementModel = GetReferenceModelForQPEPResolution (dgnConnection.RootDgnCache, elementRef_getCache (elementRef), 0);
            return CreateInstanceIdFromECXAttrId (dgnConnection, elementRef, elementModel, XAttributeHandle_getId (xAttr));
        }

        /// <summary>
        /// The model through which the connection's root reaches an element of the target cache: the root model when the
        /// element is in the root's cache, else the reference (at any depth) whose cache it is; null when none is.
        /// </summary>
        internal static unsafe DgnModelRef* GetReferenceModelForQPEPResolution (Bentley.DgnCache* rootCache, Bentley.DgnCache* targetCache, DgnModelRef* candidateModel)
        {
            if (null != candidateModel && mdlModelRef_getCache (candidateModel) == targetCache)
                return candidateModel;

            DgnModelRef* rootModel = mdlModelRef_findFromCacheInFile (rootCache, dgnCache_getDgnFile (rootCache));
            if (rootCache == targetCache)
                return rootModel;

            for (int index = 0; ; ++index)
            {
                DgnModelRef* modelRef = mdlDependency_getRootModelRef (targetCache, index);
                if (null == modelRef)
                    break;
                for (DgnModelRef* parent = modelRef; null != parent; parent = mdlModelRef_getParent (parent))
                {
                    if (mdlModelRef_getCache (parent) == rootCache)
                        return modelRef;
                }
            }
            return null;
        }

        internal static unsafe DgnModelRef* GetReferenceModelForQPEPResolution (Bentley.DgnCache* rootCache, Bentley.DgnCache* targetCache, int unused)
        {
            return GetReferenceModelForQPEPResolution (rootCache, targetCache, (DgnModelRef*)null);
        }

        /// <summary>
        /// Reads a relationship block XAttribute into a RelationBlockCache, adding it to the relationship set it belongs to
        /// (found in, or added to, blockSets by set id).
        /// </summary>
        internal static unsafe RelationBlockCache LoadRelationAttribute (XAttributeHandle* xAttr, Dictionary<uint, RelationBlockSetCache> blockSets)
        {
            if (null == xAttr || ECRelationshipBlockHandlerId != XAttributeHandle_getHandlerId (xAttr))
                return null;
            return RelationBlockSetCache.LoadBlock (xAttr, blockSets);
        }

        /// <summary>
        /// The DependencyChangeStatus a native dependency change maps to.
        /// </summary>
        internal static DependencyChangeStatus ConvertTo (IDependencyHandler.ChangeStatus changeStatus)
        {
            return DgnECNativeHelpers.ConvertChangeStatus (changeStatus);
        }
    }

    /// <summary>
    /// Native memory the mixed-mode code allocates for native objects (ElemHandle...), through the module's operator new.
    /// </summary>
    internal static unsafe class HeapWrapper
    {
        internal static void* New (uint size)
        {
            // the native objects allocated here (ElemHandle) may be larger than the sizes the callers give
            return global::Module1.@new (Math.Max (size, (uint)sizeof (ElemHandle)));
        }

        internal static void Delete (void* memory)
        {
            if (null != memory)
                global::Module1.delete (memory);
        }
    }
}
