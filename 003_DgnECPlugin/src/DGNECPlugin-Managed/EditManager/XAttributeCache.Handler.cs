using System;
using System.Collections.Generic;
using Bentley.Ustn.Element;

namespace Bentley.DGNECPlugin
	{
	// The member of RelationBlockCache the XAttribute handler's callbacks read a changed block with.
	internal partial class RelationBlockCache
		{
		/// <summary>
		/// The element paths the block's XAttribute holds now (after a change); with reassignAccessors the set's
		/// accessors of the paths it already knows take their new offsets in the block.
		/// </summary>
		public unsafe List<PepDescriptor> GetAllPepStrings (XAttributeHandle* xAttr, bool reassignAccessors)
			{
			List<PepDescriptor> descriptors = new List<PepDescriptor> ();
			uint blockSetId, pepStartOffset, pepCount;
			int flags;
			if (0 != global::Module1.ECRelationshipBlock_readHeader (xAttr, &blockSetId, &pepStartOffset, &pepCount, &flags))
				return descriptors;

			ECRelationshipBlockXAttributeInstance* block = (ECRelationshipBlockXAttributeInstance*)global::Module1.XAttributeHandle_getData (xAttr);
			char* pepString = stackalloc char[1024];
			char* name = stackalloc char[512];
			List<string> known = new List<string> (m_blockSetCache.GetRelatedInstanceIds ());
			for (uint index = 0; index < pepCount; ++index)
				{
				uint offset, size, orderId;
				int modelId;
				pepString[0] = '\0';
				name[0] = '\0';
				if (0 != global::Module1.ECRelationshipBlock_readPep (block, index, &offset, &size, &orderId, &modelId, pepString, 1024, name, 512))
					break;
				PepDescriptor descriptor = new PepDescriptor (new string (pepString), modelId, offset, size, (ECXRelationshipOrderId)orderId, (IsNamed () && '\0' != name[0]) ? new string (name) : null, this);
				descriptors.Add (descriptor);
				if (reassignAccessors && known.Contains (descriptor.m_pepString))
					m_blockSetCache.SetPepOffset (descriptor.m_pepString, offset);
				}
			return descriptors;
			}
		}

	// The registries of the elements' relationship sets that the element app data (RelationshipData) keeps.
	internal partial class RelationBlockSetCacheRegistry
		{
		static readonly Dictionary<IntPtr, RelationBlockSetCacheRegistry> s_registered = new Dictionary<IntPtr, RelationBlockSetCacheRegistry> ();

		/// <summary>
		/// The registry registered for the element; a new one (read from the element's blocks) is registered when none is.
		/// </summary>
		internal static unsafe RelationBlockSetCacheRegistry GetRegistered (Bentley.IElementRef* elRef)
			{
			RelationBlockSetCacheRegistry registry;
			if (!s_registered.TryGetValue ((IntPtr)elRef, out registry))
				s_registered[(IntPtr)elRef] = registry = new RelationBlockSetCacheRegistry (elRef);
			return registry;
			}

		/// <summary>
		/// Registers the registry for the element (null drops the element's registry).
		/// </summary>
		internal static unsafe void Register (Bentley.IElementRef* elRef, RelationBlockSetCacheRegistry registry)
			{
			if (null == registry)
				s_registered.Remove ((IntPtr)elRef);
			else
				s_registered[(IntPtr)elRef] = registry;
			}
		}
	}
