using System;
using System.Collections.Generic;
using Bentley.EC.Persistence.Query;
using Bentley.ECObjects.Schema;
using Bentley.Ustn;
using Bentley.Ustn.Element;

namespace Bentley.DGNECPlugin
	{
	// The members of RelationBlockSetCache that read and drop the element paths its blocks hold.
	internal partial class RelationBlockSetCache
		{
		internal const int BlockIsOrdered = 1;
		internal const int BlockIsNamed = 2;
		internal const int BlockIsSized = 4;

		/// <summary>
		/// The block new paths are appended to (the last one with room).
		/// </summary>
		internal RelationBlockCache LastBlock
			{
			get { return m_lastBlock; }
			}

		/// <summary>
		/// Makes sure the dictionaries of the set exist (a set created empty has no block to build them from).
		/// </summary>
		void CheckAndInitialize ()
			{
			if (null != m_pepByKeyStrings)
				return;
			m_pepByKeyStrings = new Dictionary<string, RelationAccessor> ();
			if (null != m_headerBlock && m_headerBlock.IsOrdered ())
				m_pepByOrderId = new SortedList<ECXRelationshipOrderId, RelationAccessor> ();
			}

		/// <summary>
		/// Reads the element paths a block holds into the set.
		/// </summary>
		unsafe void CheckBlockAndInitialize (RelationBlockCache blockCache, ECRelationshipBlockXAttributeInstance* block)
			{
			CheckAndInitialize ();
			if (null == block)
				return;

			foreach (PepDescriptor descriptor in blockCache.ReadPeps (block, blockCache.PepCount))
				AddPep (descriptor);
			}

		/// <summary>
		/// Removes a stored path from its block (and the block when it becomes empty).
		/// </summary>
		unsafe void RemoveRelation (RelationAccessor pep)
			{
			RelationBlockCache block = pep.OwnerBlock;
			if (0 != global::Module1.ECRelationshipBlock_removePep (block.ElRef, block.XAttributeId, pep.OffsetAddress, (uint)pep.Size))
				throw Bentley.Exceptions.ThrowingPolicy.Apply (new InvalidOperationException ("Cannot remove the relationship path from its block."));

			string pepKey = null;
			foreach (KeyValuePair<string, RelationAccessor> entry in m_pepByKeyStrings)
				{
				if (entry.Value == pep)
					{
					pepKey = entry.Key;
					break;
					}
				}
			PepDescriptor descriptor = new PepDescriptor (pepKey, 0, pep.OffsetAddress, (uint)pep.Size, pep.OrderId, null, block);
			if (null != pepKey)
				RemovePep (descriptor);

			bool isEmptyBlock = true;
			foreach (RelationAccessor remaining in m_pepByKeyStrings.Values)
				{
				if (remaining.OwnerBlock == block)
					{
					isEmptyBlock = false;
					break;
					}
				}
			if (isEmptyBlock && block != m_headerBlock)
				{
				global::Module1.ECRelationshipBlock_delete (block.ElRef, block.XAttributeId);
				RemoveBlock (block);
				}
			}

		/// <summary>
		/// Reads a relationship block XAttribute: finds (or adds to blockSets) the set it belongs to, reads the set's
		/// relationship from its header block, and adds the block with its element paths to the set.
		/// </summary>
		internal static unsafe RelationBlockCache LoadBlock (XAttributeHandle* xAttr, Dictionary<uint, RelationBlockSetCache> blockSets)
			{
			uint blockSetId, pepStartOffset, pepCount;
			int flags;
			if (0 != global::Module1.ECRelationshipBlock_readHeader (xAttr, &blockSetId, &pepStartOffset, &pepCount, &flags))
				return null;

			uint xAttrId = global::Module1.XAttributeHandle_getId (xAttr);
			IElementRef* elementRef = global::Module1.XAttributeHandle_getElementRef (xAttr);

			RelationBlockSetCache blockSet;
			if (!blockSets.TryGetValue (blockSetId, out blockSet))
				blockSets.Add (blockSetId, blockSet = new RelationBlockSetCache (blockSetId));

			if (xAttrId == blockSetId)
				{
				char* fullName = stackalloc char[512];
				char* localKey = stackalloc char[256];
				int direction;
				if (0 == global::Module1.ECRelationshipBlock_readRelation (xAttr, fullName, 512, &direction, localKey, 256))
					{
					IECRelationshipClass relationshipClass = ECXRelationshipsManager.FindRelationshipClass (new string (fullName));
					if (null != relationshipClass)
						blockSet.Set (new DirectedRelationship (relationshipClass, (RelatedInstanceDirection)direction), new string (localKey));
					}
				}

			uint size = Bentley.Ustn.Element.XAttributes.XAttributesInterop.SizeOf (xAttr);
			RelationBlockCache blockCache = new RelationBlockCache (xAttrId, elementRef, pepStartOffset, pepCount, size,
				0 != (flags & BlockIsOrdered), blockSet, 0 != (flags & BlockIsNamed), 0 != (flags & BlockIsSized));
			blockSet.AddBlock (blockCache, (ECRelationshipBlockXAttributeInstance*)global::Module1.XAttributeHandle_getData (xAttr));
			return blockCache;
			}
		}

	// The member of RelationBlockSetCacheRegistry that finds (or starts) the set of a relationship.
	internal partial class RelationBlockSetCacheRegistry
		{
		/// <summary>
		/// The set of the relationship for the instance of the local key; with isPolymorphic a set of a derived
		/// relationship in the same direction will do; with createIfNotExist a new empty set is written to the element.
		/// </summary>
		internal unsafe RelationBlockSetCache Get (IElementRef* elRef, DirectedRelationship relation, string localKey, bool createIfNotExist, bool isPolymorphic, bool isOrdered, bool isNamed)
			{
			RelationBlockSetCache blockSet;
			if (m_relationInfoDictionary.TryGetValue (ECXRelationshipsManager.CreateRelationKey (relation, localKey), out blockSet))
				return blockSet;

			if (isPolymorphic)
				{
				foreach (RelationBlockSetCache candidate in m_relationInfoDictionary.Values)
					{
					if (candidate.LocalKey == localKey && null != candidate.Relation && candidate.Relation.RelatedDirection == relation.RelatedDirection
						&& candidate.Relation.RelationshipClass.Is (relation.RelationshipClass))
						return candidate;
					}
				}

			if (!createIfNotExist)
				return null;

			int flags = (isOrdered ? RelationBlockSetCache.BlockIsOrdered : 0) | (isNamed ? RelationBlockSetCache.BlockIsNamed : 0);
			uint newId;
			if (0 != global::Module1.ECRelationshipBlock_create (elRef, 0, relation.RelationshipClass.Schema.FullName + ":" + relation.RelationshipClass.Name, (int)relation.RelatedDirection, localKey, flags, &newId))
				throw Bentley.Exceptions.ThrowingPolicy.Apply (new InvalidOperationException ("Cannot write a relationship block on the element."));

			blockSet = new RelationBlockSetCache (newId);
			blockSet.Set (relation, localKey);
			blockSet.AddBlock (new RelationBlockCache (newId, elRef, 0, 0, 0, isOrdered, blockSet, isNamed, false), null);
			m_relationInfoDictionary.Add (ECXRelationshipsManager.CreateRelationKey (relation, localKey), blockSet);
			return blockSet;
			}
		}
	}
