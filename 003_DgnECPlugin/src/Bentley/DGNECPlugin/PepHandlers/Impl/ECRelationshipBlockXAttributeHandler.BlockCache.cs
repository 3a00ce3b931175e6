using System;
using System.Collections.Generic;
using Bentley.Ustn.Element;

namespace Bentley.DGNECPlugin
    {
    // The members of PluginModule that its XAttribute-handler callbacks use: the block cache of an XAttribute, the paths
    // it holds, what a change added and removed, and the set's bookkeeping of undone and redone paths.
    internal static unsafe partial class PluginModule
        {
        //---------------------------------------------------------------------------------------
        // The block cache of the XAttribute, in the registry of its element's relationship sets (the set and the block
        // are read from the element when the registry does not know them yet).
        //---------------------------------------------------------------------------------------
        internal static RelationBlockCache GetRelationBlockCache (XAttributeHandle* xAttr)
            {
            // The registry is taken from the XAttribute's element; the set and the block are then
            // looked up in it by the ids the XAttribute carries.
            RelationBlockSetCacheRegistry registry = RelationBlockSetCacheRegistry.GetRegistered (global::Module1.XAttributeHandle_getElementRef (xAttr));
            uint blockSetId, pepStartOffset, pepCount;
            int flags;
            // A non-zero status from the header read means the block id cannot be known, so null
            // is returned before the registry is changed.
            if (0 != global::Module1.ECRelationshipBlock_readHeader (xAttr, &blockSetId, &pepStartOffset, &pepCount, &flags))
                return null;

            // A set the registry does not know yet is added from the XAttribute itself; when that
            // add also gives null, there is no cache to return.
            RelationBlockSetCache blockSetCache = registry.GetRelationBlockSetCacheById (blockSetId);
            if (null == blockSetCache)
                blockSetCache = registry.AddBlockSetCache (xAttr);
            if (null == blockSetCache)
                return null;
            // The set's blocks are loaded before the lookup by id, so a block the set already
            // holds is found rather than added a second time.
            blockSetCache.LoadBlocksIfNotLoaded ();

            // The block is found by the XAttribute's own id, not by the set id read from the
            // header.
            RelationBlockCache blockCache = blockSetCache.GetRelationBlockCacheById (global::Module1.XAttributeHandle_getId (xAttr));
            if (null == blockCache)
                blockCache = blockSetCache.AddBlockCache (xAttr);
            return blockCache;
            }

        //---------------------------------------------------------------------------------------
        // The element paths the XAttribute holds, read by the handler's block cache.
        //---------------------------------------------------------------------------------------
        internal static List<PepDescriptor> GetAllPepDescriptors (ECRelationshipBlockXAttributeHandler* context, XAttributeHandle* xAttr, bool reassignAccessors)
            {
            // A handler whose cache handle has no target gives an empty list, never null, so
            // callers can enumerate the result without a check.
            RelationBlockCache relationBlockCache = (RelationBlockCache) GetHandleTarget (context->m_relationBlockCache);
            if (null == relationBlockCache)
                return new List<PepDescriptor> ();
            return relationBlockCache.GetAllPepStrings (xAttr, reassignAccessors);
            }

        //---------------------------------------------------------------------------------------
        // The paths a change added (in the new list, not in the old) and removed (in the old list, not in the new).
        //---------------------------------------------------------------------------------------
        internal static void MapDescriptorChanges (ECRelationshipBlockXAttributeHandler* context, List<PepDescriptor> newDescriptors, List<PepDescriptor> oldDescriptors, List<PepDescriptor> addedDescriptors, List<PepDescriptor> removedDescriptors)
            {
            // A null old list counts as empty: every new path is then added and none is removed.
            if (null == oldDescriptors)
                oldDescriptors = new List<PepDescriptor> ();
            // Paths are matched with Equals, so each pass costs new times old comparisons.
            // Example: new {A, B} and old {B, C} add A and remove C. A path listed twice in the
            // new list and absent from the old one is added twice.
            foreach (PepDescriptor newDescriptor in newDescriptors)
                {
                if (!oldDescriptors.Exists (delegate (PepDescriptor old) { return old.Equals (newDescriptor); }))
                    addedDescriptors.Add (newDescriptor);
                }
            foreach (PepDescriptor oldDescriptor in oldDescriptors)
                {
                if (!newDescriptors.Exists (delegate (PepDescriptor added) { return added.Equals (oldDescriptor); }))
                    removedDescriptors.Add (oldDescriptor);
                }
            }

        //---------------------------------------------------------------------------------------
        // An undo took the path out of the block: the set forgets it (as the global Module1's handler helpers do).
        //---------------------------------------------------------------------------------------
        internal static void RegisterExplicitRemovedDescriptor (ECRelationshipBlockXAttributeHandler* context, XAttributeHandle* xAttr, RelationBlockCache relationBlockCache, PepDescriptor descriptor)
            {
            // The bookkeeping is handed to Module1's RemoveSingleAdd with the same arguments.
            global::Module1.RemoveSingleAdd (context, xAttr, relationBlockCache, descriptor);
            }

        //---------------------------------------------------------------------------------------
        // An undo put the path back into the block: the set knows it again.
        //---------------------------------------------------------------------------------------
        internal static void RegisterExplicitAddedDescriptor (ECRelationshipBlockXAttributeHandler* context, XAttributeHandle* xAttr, RelationBlockCache relationBlockCache, PepDescriptor descriptor)
            {
            // An explicit add is booked in the same way as an ordinary add.
            RegisterAddedDescriptor (context, xAttr, relationBlockCache, descriptor);
            }

        //---------------------------------------------------------------------------------------
        // A redo added the path to the block: the set knows it, in the block.
        //---------------------------------------------------------------------------------------
        internal static void RegisterAddedDescriptor (ECRelationshipBlockXAttributeHandler* context, XAttributeHandle* xAttr, RelationBlockCache relationBlockCache, PepDescriptor descriptor)
            {
            global::Module1.AddSingleAdd (context, xAttr, relationBlockCache, descriptor);
            }
        }
    }
