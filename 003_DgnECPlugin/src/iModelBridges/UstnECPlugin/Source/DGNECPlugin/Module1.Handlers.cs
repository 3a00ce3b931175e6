using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Bentley.DGNECPlugin;
using Bentley.Ustn.Element;

using IElementRef = Bentley.IElementRef;

// The managed helpers of the relationship-block XAttribute handler's callbacks (Module1.cs beside): the gcroots the
// native handler keeps (CacheRoot, PepListRoot, RegistryRoot), the registry of an element's relationship sets, and the
// bookkeeping of the block's paths when an XAttribute is added, deleted or undone.
internal static unsafe partial class Module1
{
    static void AssignHandle (int* handle, object target)
    {
        if (0 == *handle)
        {
            if (null != target)
                *handle = GCHandle.ToIntPtr (GCHandle.Alloc (target)).ToInt32 ();
            return;
        }
        GCHandle gcHandle = GCHandle.FromIntPtr (new IntPtr (*handle));
        gcHandle.Target = target;
    }

    static object HandleTarget (int handle)
    {
        return 0 == handle ? null : GCHandle.FromIntPtr (new IntPtr (handle)).Target;
    }

    /// <summary>Points the handler's block-cache root at the cache (null clears it).</summary>
    internal static void AssignRoot (CacheRoot* root, RelationBlockCache cache) { AssignHandle (&root->m_handle, cache); }

    /// <summary>Points the handler's path-list root at the paths (null clears it).</summary>
    internal static void AssignRoot (PepListRoot* root, List<PepDescriptor> peps) { AssignHandle (&root->m_handle, peps); }

    /// <summary>Points the element data's registry root at the registry (null clears it).</summary>
    internal static void AssignRoot (RegistryRoot* root, RelationBlockSetCacheRegistry registry) { AssignHandle (&root->m_handle, registry); }

    /// <summary>The block cache the handler's root holds; null when none.</summary>
    internal static RelationBlockCache GetRootTarget (CacheRoot* root) { return (RelationBlockCache)HandleTarget (root->m_handle); }

    /// <summary>The registry of the element's relationship sets (read from the element when none is registered yet).</summary>
    internal static RelationBlockSetCacheRegistry GetRegisteredRegistryFromIElementRef (IElementRef* elRef)
    {
        return RelationBlockSetCacheRegistry.GetRegistered (elRef);
    }

    /// <summary>The id of the set (the id of its header block) the relationship block XAttribute belongs to.</summary>
    internal static uint GetBlockSetId (XAttributeHandle* xAttr)
    {
        uint blockSetId, pepStartOffset, pepCount;
        int flags;
        if (0 != ECRelationshipBlock_readHeader (xAttr, &blockSetId, &pepStartOffset, &pepCount, &flags))
            return XAttributeHandle_getId (xAttr);
        return blockSetId;
    }

    /// <summary>An added path was committed: the set knows it, in the block.</summary>
    internal static void AddSingleAdd (ECRelationshipBlockXAttributeHandler* handler, XAttributeHandle* xAttr, RelationBlockCache cache, PepDescriptor pep)
    {
        if (null == cache || null == pep.m_pepString)
            return;
        pep.m_ownerBlock = cache;
        cache.RelationBlockSet.LoadBlocksIfNotLoaded ();
        cache.RelationBlockSet.AddPep (pep);
    }

    /// <summary>The add of a path was undone: the set forgets it.</summary>
    internal static void RemoveSingleAdd (ECRelationshipBlockXAttributeHandler* handler, XAttributeHandle* xAttr, RelationBlockCache cache, PepDescriptor pep)
    {
        if (null == cache || null == pep.m_pepString)
            return;
        pep.m_ownerBlock = cache;
        cache.RelationBlockSet.LoadBlocksIfNotLoaded ();
        cache.RelationBlockSet.RemovePep (pep);
    }

    /// <summary>The delete of a path was committed: the set forgets it.</summary>
    internal static void AddSingleDelete (ECRelationshipBlockXAttributeHandler* handler, XAttributeHandle* xAttr, RelationBlockCache cache, PepDescriptor pep)
    {
        RemoveSingleAdd (handler, xAttr, cache, pep);
    }

    /// <summary>The removal of a block was undone: the set knows its path again.</summary>
    internal static void UnRemoveBlockCache (ECRelationshipBlockXAttributeHandler* handler, IElementRef* elRef, RelationBlockCache cache, PepDescriptor pep)
    {
        if (null == cache || null == pep.m_pepString)
            return;
        cache.RefreshesElementRef (elRef);
        if (!cache.RelationBlockSet.ListOfAllBlocks.Contains (cache))
            cache.RelationBlockSet.AddBlock (cache, null);
        AddSingleAdd (handler, null, cache, pep);
    }
}
