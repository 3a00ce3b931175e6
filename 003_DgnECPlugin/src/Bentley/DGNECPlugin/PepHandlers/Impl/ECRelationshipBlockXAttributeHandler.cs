/*
 * These routines back a native XAttribute handler for EC relationship blocks, taking a pointer to
 * a handler context whose IntPtr fields are GCHandles for a relation block cache, the attached pep
 * descriptor list, and undo and redo descriptor lists. On restore, the block cache is fetched and
 * the current descriptors are stored as a baseline. On undo or redo, freshly read descriptors are
 * diffed against that baseline, the baseline is cleared, and the changes are registered against
 * the block cache. A pending-undo flag carries state between reversal calls when one change both
 * added and removed relationships. Other routines decide whether an unresolved element is really
 * missing, expose the embedded dependency handler, and write a block set as XML.
 */
using static Module1;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml;
using Bentley.ECObjects.Schema;
using Bentley.Ustn;
using Bentley.Ustn.Element;

namespace Bentley.DGNECPlugin
    {
    internal static unsafe partial class PluginModule
        {
        //---------------------------------------------------------------------------------------
        // Routine related to the restore path of creating an element.
        //---------------------------------------------------------------------------------------
        internal static void g_OnRestore (ECRelationshipBlockXAttributeHandler* context, XAttributeHandle* xAttr, void* newData, uint newSize, TransactionType type)
            {
            // Action transactions return at once, so this routine only acts on the other
            // transaction types.
            if (type == TransactionType.TRANSACTIONTYPE_Action)
                return;

            // get the .net object for this xattribute
            SetHandleTarget (context->m_relationBlockCache, GetRelationBlockCache (xAttr));
            // If no cache is found for this xattribute, the descriptor baseline is left untouched.
            if (GetHandleTarget (context->m_relationBlockCache) != null)
                {
                // Passes false as the last argument, where g_OnTransform passes true.
                List<PepDescriptor> descriptors = GetAllPepDescriptors (context, xAttr, false);
                // This list is the pre-change baseline that g_OnTransform diffs against.
                SetHandleTarget (context->m_attachedPepCache, descriptors);
                }
            }

        //---------------------------------------------------------------------------------------
        // Routine related to the modification path of transaction handling for elements. It handles changes to the attribute that are undone or redone after changes
        // to a state in 1 or more transactions
        //---------------------------------------------------------------------------------------
        internal static void g_OnTransform (ECRelationshipBlockXAttributeHandler* context, XAttributeHandle* xAttr, TransactionType type)
            {
            // As in g_OnRestore, action transactions are ignored, so the baseline is only consumed
            // on reverse and reinstate.
            if (type == TransactionType.TRANSACTIONTYPE_Action)
                return;

            // These are the descriptors as they stand after the change being undone or redone.
            List<PepDescriptor> newDescriptors = GetAllPepDescriptors (context, xAttr, true);
            List<PepDescriptor> removedRelationshipInstances = new List<PepDescriptor> ();
            List<PepDescriptor> addedRelationshipInstances = new List<PepDescriptor> ();

            Utils.Assert (GetHandleTarget (context->m_attachedPepCache) != null);

            // Arguments are the new list, the cached baseline, then the added and removed lists,
            // which start empty and are filled by the call.
            MapDescriptorChanges (context, newDescriptors, (List<PepDescriptor>) GetHandleTarget (context->m_attachedPepCache), addedRelationshipInstances, removedRelationshipInstances);

            // clear the pre-change state to force a re-load upon query
            SetHandleTarget (context->m_attachedPepCache, null);

            // Undo path: each branch applies the inverse of what the diff found. For example, one
            // added descriptor and no removed ones reaches the add-only branch and is registered
            // as an explicit removal.
            if (type == TransactionType.TRANSACTIONTYPE_Reverse)
                {
                //  one can have both deleted/added in a modify
                if (removedRelationshipInstances.Count > 0 && addedRelationshipInstances.Count > 0)
                    {
                    // A mixed change is not undone here. The whole cache is refreshed from the
                    // xattribute and the added list is stashed, so the next add-only reversal
                    // removes the stashed descriptors instead of its own list.
                    context->m_undoPending = true;
                    ((RelationBlockCache) GetHandleTarget (context->m_relationBlockCache)).UpdateFromXAttribute (xAttr);
                    SetHandleTarget (context->m_undoPepCache, addedRelationshipInstances);
                    }
                else if (addedRelationshipInstances.Count > 0)
                    {
                    // With no stashed state, this is a plain add being undone.
                    if (!context->m_undoPending)
                        {
                        RelationBlockCache relationBlockCache = (RelationBlockCache) GetHandleTarget (context->m_relationBlockCache);
                        // for any added relationships, remove them from the block, i.e. undo the add
                        foreach (PepDescriptor addedRel in addedRelationshipInstances)
                            {
                            RegisterExplicitRemovedDescriptor (context, xAttr, relationBlockCache, addedRel);
                            }
                        }
                    else
                        {
                        Utils.Assert (GetHandleTarget (context->m_undoPepCache) != null);
                        List<PepDescriptor> pendingDescriptors = (List<PepDescriptor>) GetHandleTarget (context->m_undoPepCache);
                        RelationBlockCache relationBlockCache = (RelationBlockCache) GetHandleTarget (context->m_relationBlockCache);
                        foreach (PepDescriptor pendingRel in pendingDescriptors)
                            {
                            RegisterExplicitRemovedDescriptor (context, xAttr, relationBlockCache, pendingRel);
                            }
                        // The flag is reset, so later add-only reversals go back to the plain
                        // path.
                        context->m_undoPending = false;
                        }
                    }
                else if (removedRelationshipInstances.Count > 0)
                    {
                    // A removal is undone by registering each removed descriptor as an explicit
                    // add.
                    RelationBlockCache relationBlockCache = (RelationBlockCache) GetHandleTarget (context->m_relationBlockCache);
                    // for any removed relationships, add them to the block, i.e. undo the remove
                    foreach (PepDescriptor removedRel in removedRelationshipInstances)
                        {
                        RegisterExplicitAddedDescriptor (context, xAttr, relationBlockCache, removedRel);
                        }
                    }
                }
            else if (type == TransactionType.TRANSACTIONTYPE_Reinstate)
                {
                // Redo path: a mixed change refreshes the cache wholesale instead of registering
                // each descriptor.
                if (removedRelationshipInstances.Count > 0 && addedRelationshipInstances.Count > 0)
                    {
                    ((RelationBlockCache) GetHandleTarget (context->m_relationBlockCache)).UpdateFromXAttribute (xAttr);
                    // The removed descriptors go into the redo cache, not the undo cache.
                    SetHandleTarget (context->m_redoPepCache, removedRelationshipInstances);
                    }
                else if (addedRelationshipInstances.Count > 0)
                    {
                    // An add-only redo registers each descriptor through RegisterAddedDescriptor,
                    // the non-explicit variant the undo path does not use.
                    RelationBlockCache relationBlockCache = (RelationBlockCache) GetHandleTarget (context->m_relationBlockCache);
                    foreach (PepDescriptor addedRel in addedRelationshipInstances)
                        {
                        RegisterAddedDescriptor (context, xAttr, relationBlockCache, addedRel);
                        }
                    }
                else if (removedRelationshipInstances.Count > 0)
                    {
                    ((RelationBlockCache) GetHandleTarget (context->m_relationBlockCache)).UpdateFromXAttribute (xAttr);
                    // A remove-only redo is handled like the mixed case: the cache is refreshed
                    // and the removed list is stored.
                    SetHandleTarget (context->m_redoPepCache, removedRelationshipInstances);
                    }
                }
            }

        //---------------------------------------------------------------------------------------
        // Routine related to querying a real reason why removed peps for a given element are not resolved.
        //---------------------------------------------------------------------------------------
        internal static void g_unresolvedReasonCallbackOne
        (
            ECRelationshipBlockXAttributeHandler.UnresolvedReasonFinder* context,
            ulong id,                       /* <= looking for this element */
            IElementRef* elementRef,        /* <= if non-NULL, the element's DgnElementReference */
            DgnCache* cache                 /* <= the dgnCache of the DgnFile for the unresolved element */
        )
            {
            // A null elementRef marks the element missing only when a cache is given and both its
            // dictionary and graphic sections report filled. Otherwise the flag is left as it was.
            if (cache != null && dgnCache_isFilled (cache, DgnCacheSections.DGNCACHE_SECTION_DICTIONARY) != 0 && dgnCache_isFilled (cache, DgnCacheSections.DGNCACHE_SECTION_GRAPHIC_ELMS) != 0 && elementRef == null)
                context->m_elementMissing = true;
            }

        //---------------------------------------------------------------------------------------
        // Routine related to querying a real reason why removed peps for a given element are not resolved.
        //---------------------------------------------------------------------------------------
        internal static void g_unresolvedReasonCallbackTwo
        (
            ECRelationshipBlockXAttributeHandler.UnresolvedReasonFinder* context,
            ulong id,                       /* <= looking for this element */
            IElementRef* elementRef,        /* <= if non-NULL, the element's DgnElementReference */
            DgnModelRef* refmod,            /* <= if non-NULL, there is no element, but there is a model */
            DgnCache* cache                 /* <= the dgnCache of the DgnFile for the unresolved element */
        )
            {
            // Same test as g_unresolvedReasonCallbackOne, with one more condition: refmod must
            // also be null, since a model without an element is not treated as missing.
            if (cache != null && dgnCache_isFilled (cache, DgnCacheSections.DGNCACHE_SECTION_DICTIONARY) != 0 && dgnCache_isFilled (cache, DgnCacheSections.DGNCACHE_SECTION_GRAPHIC_ELMS) != 0 && elementRef == null && refmod == null)
                context->m_elementMissing = true;
            }

        //---------------------------------------------------------------------------------------
        // Routine related to querying a real reason why removed peps for a given element are not resolved.
        //---------------------------------------------------------------------------------------
        internal static void g_unresolvedReasonCallbackThree
        (
            ECRelationshipBlockXAttributeHandler.UnresolvedReasonFinder* context,
            int matchIndex,
            DgnCache* cache,
            DgnFile* file
        )
            {
            }

        //---------------------------------------------------------------------------------------
        // Routine related to the xattribute being unresolved because the element does no longer exist
        //---------------------------------------------------------------------------------------
        internal static void g_OnDependentUnresolved (ECRelationshipBlockXAttributeHandler* context, ElemHandle* dependent, RootsChangedBits* rootsChanged, XAttributeChanges* xAttrsAffected)
            {
            }

        //---------------------------------------------------------------------------------------
        internal static IDependencyHandler* GetDependencyHandler (ECRelationshipBlockXAttributeHandler* context)
            {
            // A null context yields null instead of the address of a field.
            if (context == null)
                return null;

            // The returned pointer addresses a field inside the context, so it is only valid while
            // that context's memory is.
            return &context->m_dependencyHandler;
            }

        //---------------------------------------------------------------------------------------
        // Writes the relationship block set and its related instances to the XML writer passed as context.
        //---------------------------------------------------------------------------------------
        [return: MarshalAs (UnmanagedType.U1)]
        internal static bool DumpBlockSetCache (DgnModelRef* scannedModelRef, IElementRef* elementRef, RelationBlockSetCache relationBlockSetCache, object context)
            {
            // The context must be an XmlTextWriter; any other object gives null here, and the
            // first write then throws.
            XmlTextWriter writer = context as XmlTextWriter;
            string localKey = relationBlockSetCache.LocalKey;
            DirectedRelationship relation = relationBlockSetCache.Relation;
            uint blockSetId = relationBlockSetCache.Id;

            // The output shape is ECRelationship with localKey, DirectedRelationship and
            // blockSetId attributes, wrapping a RelatedTo element.
            writer.WriteStartElement ("ECRelationship");
            writer.WriteAttributeString ("localKey", localKey);
            writer.WriteAttributeString ("DirectedRelationship", relation.ToString ());
            // The id is written in decimal, so 42 becomes "42".
            writer.WriteAttributeString ("blockSetId", string.Format ("{0}", blockSetId));
            writer.WriteStartElement ("RelatedTo");
            // Each related instance id is paired with its persistent path accessor before it is
            // dumped.
            foreach (string instanceId in relationBlockSetCache.GetRelatedInstanceIds ())
                {
                RelationAccessor accessor = relationBlockSetCache.GetRelatedPersistentPathAccessor (instanceId);
                // The manager writes this instance's details inside the open RelatedTo element.
                ECXRelationshipsManager.DumpRelatedECInstanceInfo (scannedModelRef, instanceId, accessor, writer);
                }
            // The two end calls close RelatedTo and then ECRelationship; reversing them would
            // break the nesting.
            writer.WriteEndElement ();
            writer.WriteEndElement ();
            // Always returns false, marshalled to native code as a one-byte bool.
            return false;
            }

        //---------------------------------------------------------------------------------------
        private static object GetHandleTarget (IntPtr handle)
            {
            return GCHandle.FromIntPtr (handle).Target;
            }

        //---------------------------------------------------------------------------------------
        private static void SetHandleTarget (IntPtr handle, object target)
            {
            GCHandle gcHandle = GCHandle.FromIntPtr (handle);
            // Setting Target updates the handle's slot rather than the local struct copy, so every
            // holder of the same IntPtr sees the new object.
            gcHandle.Target = target;
            }
        }
    }
