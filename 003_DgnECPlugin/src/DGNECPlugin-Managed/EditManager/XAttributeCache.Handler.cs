using System;
using System.Collections.Generic;
using Bentley.Ustn.Element;

namespace Bentley.DGNECPlugin
	{
	// The members of RelationBlockCache that read the paths of a block (the XAttribute handler's callbacks a changed one).
	internal partial class RelationBlockCache
		{
		/// <summary>
		/// The element paths the block's XAttribute holds now (after a change); with reassignAccessors the set's
		/// accessors of the paths it already knows take their new offsets in the block.
		/// </summary>
		public unsafe List<PepDescriptor> GetAllPepStrings (XAttributeHandle* xAttr, bool reassignAccessors)
			{
			uint blockSetId, pepStartOffset, pepCount;
			int flags;
			if (0 != global::Module1.ECRelationshipBlock_readHeader (xAttr, &blockSetId, &pepStartOffset, &pepCount, &flags))
				return new List<PepDescriptor> ();

			List<string> known = new List<string> (m_blockSetCache.GetRelatedInstanceIds ());
			List<PepDescriptor> descriptors = ReadPeps ((ECRelationshipBlockXAttributeInstance*)global::Module1.XAttributeHandle_getData (xAttr), pepCount);
			foreach (PepDescriptor descriptor in descriptors)
				{
				if (reassignAccessors && known.Contains (descriptor.m_pepString))
					m_blockSetCache.SetPepOffset (descriptor.m_pepString, descriptor.m_pepOffset);
				}
			return descriptors;
			}

		/// <summary>
		/// The element paths (at most pepCount) the block's data holds, owned by this block.
		/// </summary>
		internal unsafe List<PepDescriptor> ReadPeps (ECRelationshipBlockXAttributeInstance* block, uint pepCount)
			{
			List<PepDescriptor> descriptors = new List<PepDescriptor> ();
			char* pepString = stackalloc char[1024];
			char* name = stackalloc char[512];
			for (uint index = 0; index < pepCount; ++index)
				{
				uint offset, size, orderId;
				int modelId;
				pepString[0] = '\0';
				name[0] = '\0';
				if (0 != global::Module1.ECRelationshipBlock_readPep (block, index, &offset, &size, &orderId, &modelId, pepString, 1024, name, 512))
					break;
				descriptors.Add (new PepDescriptor (new string (pepString), modelId, offset, size, (ECXRelationshipOrderId)orderId, (IsNamed () && '\0' != name[0]) ? new string (name) : null, this));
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
