using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Collections;

using Bentley.ECObjects;
using Bentley.ECObjects.Schema;
using Bentley.Exceptions;

using Bentley.Ustn;
using Bentley.Ustn.Element;

namespace Bentley.DGNECPlugin
	{
	/// <summary>
	/// Describes one persistent element path (pep) inside a relation block: where it sits, its
	/// order id and the block that owns it.
	/// </summary>
	internal class PepDescriptor
		{
		public string m_pepString;
		public uint	m_pepOffset;
		public uint	m_pepSize;
		public ECXRelationshipOrderId m_orderIdObject;
		public RelationBlockCache m_ownerBlock;
		public int m_modelID;
		public string m_name;
	
		public PepDescriptor (string pepString, int modelID, uint pepOffset, uint pepSize, ECXRelationshipOrderId orderIdObject, string name, RelationBlockCache block)
			{
			m_pepString = pepString;
			m_pepOffset = pepOffset;
			m_pepSize = pepSize;
			m_orderIdObject = orderIdObject;
			m_ownerBlock = block;
			m_modelID = modelID;
			m_name = name;
			}

		/// <summary>
		/// Only the pep string is compared. This overload does not override object.Equals, so
		/// dictionaries and default equality ignore it.
		/// </summary>
		[return: MarshalAs (UnmanagedType.I1)]
		public bool	Equals (PepDescriptor other)
			{
			return m_pepString == other.m_pepString;
			}
		}
	
	/// <summary>
	/// Cache the XAttribute and to prevent a rescan of the elements from the DGN attribute stream
	/// this is key to obtain reasonable performance when traversing trees with a relationship on each.
	/// </summary>
	internal partial class RelationBlockCache
		{
		/// <summary>
		/// Both pointers start null and are cleared again when the last pin is released.
		/// </summary>
		unsafe Bentley.Ustn.Element.XAttributeHandle* m_handle;
		unsafe byte* m_startAddress;
		unsafe IElementRef* m_elementRef;

		UInt32 m_xattrId;
		UInt32	m_pepStartOffset;
		UInt32	m_sizeInBytes;
		UInt32	m_numberOfPin;
		UInt32	m_pepCount;
		bool		m_isOrdered;
		RelationBlockSetCache m_blockSetCache;

		bool m_isNamed;
		bool m_isSized;

		public unsafe RelationBlockCache
			(
			uint blockXAttrId,
			IElementRef* elRef,
			uint pepStartOffset,
			uint pepCount,
			uint size,
			bool isOrdered,
			RelationBlockSetCache cache,
			bool isNamed,
			bool isSized
			)
			{
			m_elementRef = elRef;
			m_xattrId = blockXAttrId;
			m_pepStartOffset = pepStartOffset;
			m_pepCount = pepCount;
			m_blockSetCache = cache;
			m_sizeInBytes = size;
			m_isOrdered = isOrdered;
			m_startAddress = null;
			m_handle = null;
			m_isNamed = isNamed;
			m_isSized = isSized;
			}

		/// <summary>
		/// This overload leaves the pep count at zero; AddPep or UpdateFromXAttribute sets it.
		/// </summary>
		public unsafe RelationBlockCache (
			uint blockXAttrId,
			IElementRef* elRef,
			uint pepStartOffset,
			uint size,
			bool isOrdered,
			RelationBlockSetCache cache,
			bool isNamed,
			bool isSized
			)
			{
			m_elementRef = elRef;
			m_xattrId = blockXAttrId;
			m_pepStartOffset = pepStartOffset;
			m_blockSetCache = cache;
			m_sizeInBytes = size;
			m_isOrdered = isOrdered;
			m_startAddress = null;
			m_handle = null;
			m_isNamed = isNamed;
			m_isSized = isSized;
			}

		/// <summary>
		/// Gets the start offset of the pep.
		/// </summary>
		public uint PepStartOffset
			{
			get
				{
				return m_pepStartOffset;
				}
			}

		public unsafe IElementRef* ElRef
			{
			get
				{
				return m_elementRef;
				}
			}

		public unsafe void UnpinXAttribute ()
			{
			// The handle is freed only when the pin count drops to zero, so every unpin must match
			// an earlier pin.
			if (0 == --m_numberOfPin)
				{
				XAttributeHandle* xAttr = m_handle;

				if (null != xAttr)
					Utils.DeleteXAttributeHandle( xAttr );

				m_handle = null;
				m_startAddress = null;
				}
			}
		
		/// <summary>
		/// Gets the XAttributeId.
		/// </summary>
		public uint	XAttributeId
			{
			get
				{
				return m_xattrId;
				}
			}

		/// <summary>
		/// Gets the size in bytes.
		/// </summary>
		public uint SizeInBytes
			{
			get
				{
				return m_sizeInBytes;
				}
			}

		/// <summary>
		/// Gets the RelationBlockSet.
		/// </summary>
		public RelationBlockSetCache RelationBlockSet
			{
			get
				{
				return m_blockSetCache;
				}
			}

		/// <summary>
		/// Gets the relation associated with the pep.
		/// </summary>
		public DirectedRelationship Relation
			{
			get
				{
				return m_blockSetCache.Relation;
				}
			}

		/// <summary>
		/// Gets the pep count.
		/// </summary>
		public UInt32 PepCount
			{
			get
				{
				return m_pepCount;
				}
			}

		/// <summary>
		/// Keeps the tallies in step after a pep is appended. For example, a block of 2 peps and
		/// 100 bytes that gains a 40 byte pep becomes 3 peps and 140 bytes.
		/// </summary>
		public void AddPep (UInt32 size)
			{
			++m_pepCount;
			m_sizeInBytes += size;
			}

		public unsafe void UpdateFromXAttribute (XAttributeHandle* xAttr)
			{
			// Both tallies are replaced by the values stored in the XAttribute, discarding any
			// increments made by AddPep.
			m_sizeInBytes = Bentley.Ustn.Element.XAttributes.XAttributesInterop.SizeOf (xAttr);
			m_pepCount = Bentley.Ustn.Element.XAttributes.XAttributesInterop.GetRelationshipsPerPartition (xAttr);
			}

		public unsafe int Touch (IElementRef* thisElementRef)
			{
			int		stat;
			uint	xAttrID;

			xAttrID = m_xattrId;

			stat = Utils.TouchXAttribute (thisElementRef, xAttrID);

			return stat;
			}

		/// <summary>
		/// Gets IsOrdered.
		/// </summary>
		/// <returns></returns>
		[return: MarshalAs (UnmanagedType.I1)]
		public bool	IsOrdered ()
			{
			// An ordered block acts as unordered whenever ordered relationships are disabled
			// globally. That includes how the block set builds its order index.
			return m_isOrdered && Utils.OrderedRelationshipsEnabled;
			}

		/// <summary>
		/// Gets IsNamed.
		/// </summary>
		/// <returns></returns>
		[return: MarshalAs (UnmanagedType.I1)]
		public bool	IsNamed ()
			{
			return m_isNamed;
			}

		/// <summary>
		/// Gets IsSized.
		/// </summary>
		/// <returns></returns>
		[return: MarshalAs (UnmanagedType.I1)]
		public bool	IsSized ()
			{
			return m_isSized;
			}

		/// <summary>
		/// Only the element ref is replaced; offsets and counts are kept.
		/// </summary>
		public unsafe void RefreshesElementRef (IElementRef* elRef)
			{
			m_elementRef = elRef;
			}
		}

	/// <summary>
	/// Represent the information of the map of a list of elements that are related together.
	/// </summary>
	internal partial class RelationBlockSetCache
		{
		string m_localKey;
		DirectedRelationship m_relation;

		// Used to obtain the XAttributeHandle of a relation block.
		Dictionary<string, RelationAccessor> m_pepByKeyStrings;
		/// <summary>
		/// Created only when the header block is ordered, otherwise null. Every use is guarded by
		/// IsOrdered on the owner block.
		/// </summary>
		SortedList<ECXRelationshipOrderId, RelationAccessor> m_pepByOrderId;

		// The list of XAttribute that holds the pep of all the relation accessors.
		List<RelationBlockCache> m_listOfAllBlocks;
		/// <summary>
		/// The header is the block whose XAttribute id equals the set id.
		/// </summary>
		RelationBlockCache m_headerBlock;
		RelationBlockCache m_lastBlock;

		uint m_blockSetId;

		/// <summary>
		/// Remove the block and the pep from the repository.
		/// </summary>
		/// <param name="block"></param>
		/// <param name="pepDescriptor"></param>
		/// <returns></returns>
		[return: MarshalAs (UnmanagedType.I1)]
		public bool	RemoveBlock (RelationBlockCache block, PepDescriptor pepDescriptor)
			{
			// The pep is removed from both indexes before its block is dropped. The order id is
			// removed only for ordered owners, since otherwise the order index is null.
			if (pepDescriptor != null && pepDescriptor.m_pepString != null)
				{
				m_pepByKeyStrings.Remove (pepDescriptor.m_pepString);
				if (pepDescriptor.m_ownerBlock.IsOrdered () )
					{
					ECXRelationshipOrderId orderId = pepDescriptor.m_orderIdObject;
					if (null != (object)orderId)
						m_pepByOrderId.Remove (orderId);
					}
				}

			return RemoveBlock (block);
			}
		
		/// <param name="block"></param>
		/// <returns>The relationship block modified is empty</returns>
		[return: MarshalAs (UnmanagedType.I1)]
		bool	RemoveBlock (RelationBlockCache block)
			{
			// Returns true only when the set has no blocks left; the header and last block are
			// then null.
			bool isEmptyFinish = false;
		
			m_listOfAllBlocks.Remove (block);
			if (m_listOfAllBlocks.Count == 0)
				{
				isEmptyFinish = true;
				m_lastBlock = null;
				m_headerBlock = null;
				}
			
			// Recompute the last block.
			m_lastBlock = m_headerBlock;
			// The last block becomes the first non-header block that still has room. If none has
			// room, it is the final non-header block, or the header when it is alone. For example,
			// with H, B1 full, B2 with room and B3, the last block is B2.
			foreach (RelationBlockCache blockCache in m_listOfAllBlocks)
				{
				if (blockCache != m_headerBlock)
					{
					m_lastBlock =  blockCache;
					// If there is more space in this block.
					if (blockCache.PepCount < ECXRelationshipsManager.MaxPepByRelationBlock)
						break;
					}
				}

			return isEmptyFinish;
			}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="blockSetId">The id of the header block of the set.</param>
		public RelationBlockSetCache (uint blockSetId)
			{
			m_blockSetId = blockSetId;
			m_listOfAllBlocks = new List<RelationBlockCache>();
			}

		public void Set (DirectedRelationship relation, string localKey)
			{
			m_relation = relation;
			m_localKey = localKey;
			}

		/// <summary>
		/// Register a block into the relation set. The block in the set is cache in memory to avoid
		/// rescan of the elements to reduce the disk IO of the process.
		/// </summary>
		/// <param name="blockCache">The RelationBlockCache object containing information about the block.</param>
		/// <param name="block">The wrapper class of the XAttribute.</param>
		public unsafe void AddBlock (RelationBlockCache blockCache, ECRelationshipBlockXAttributeInstance* block)
			{
			// A block whose XAttribute id equals the set id becomes the header.
			m_listOfAllBlocks.Add (blockCache);

			if (blockCache.XAttributeId == m_blockSetId)
				m_headerBlock = blockCache;
		
			// The first block added becomes the last block. A later block with room replaces it. A
			// full block replaces it only if the current last block is the header.
			if (null == m_lastBlock)
				{
				m_lastBlock = blockCache;
				}
			else
				{
				// If there is room in the block cache.
				if (blockCache.PepCount < ECXRelationshipsManager.MaxPepByRelationBlock)
					{
					m_lastBlock = blockCache;
					}
				else
					{
					// Don't allow the header block to be the last block.
					RelationBlockCache headerCache = m_lastBlock;
					if (headerCache == m_headerBlock && blockCache != headerCache)
						m_lastBlock = blockCache;
					}
				}

			// Create the dictionnary once.
			if (null == m_pepByKeyStrings)
				{
				// The indexes are built on the first AddBlock and read the header's ordering. So
				// the header must already be in the set by then, or m_headerBlock is null here.
				m_pepByKeyStrings = new Dictionary<string, RelationAccessor>();

				// Ordered relationship needs a special SortedList.
				if (m_headerBlock.IsOrdered( ))
					m_pepByOrderId = new SortedList<ECXRelationshipOrderId, RelationAccessor>();
				else
					m_pepByOrderId = null;
				}

			// Precompute the persistent element path from this block in the relation set. This is to avoid
			// rescanning for all element in this relation set which could be a very expensive operation
			// if there is more than 100 of element in the set.
			this.CheckBlockAndInitialize( blockCache, block );
			}
	
	  /// <summary>
		/// Remove the relation connected to this relation set if it exists.
		/// </summary>
		/// <param name="relatedPepString"></param>
		public void RemoveRelation (string relatedPepString)
			{
			RelationAccessor pep = null;

			CheckAndInitialize();

			// Peps are loaded first. An unknown pep string throws rather than being ignored.
			if (!m_pepByKeyStrings.TryGetValue (relatedPepString, out pep))
				throw ThrowingPolicy.Apply (new Exception ("Cannot find relationship with PEP of " + relatedPepString + "."));
			
			RemoveRelation (pep);
			}

		/// <summary>
		/// Remove the relation connected to this relation set if it exists.
		/// </summary>
		/// <param name="relatedElementModel">DgnModelRef of the related element.</param>
		/// <param name="relatedElRef">ElementRef of the related element.</param>
		/// <param name="relatedLocalkey">Multi-instance support</param>
		public unsafe void	RemoveRelation (DgnModelRef* relatedElementModel, IElementRef* relatedElRef, string relatedLocalkey)
			{
			// The key is built in the same form used by m_pepByKeyStrings.
			string relatedPepString = ECXRelationshipsManager.CreateRelationAccessorStringForElement (relatedElementModel, relatedElRef, relatedLocalkey);
			RemoveRelation (relatedPepString);
			}

		public RelationAccessorEnumeratorOnElemHandle GetRelationAccessorEnumerator()
			{
			CheckAndInitialize();

			RelationBlockCache headerCache = m_headerBlock;
			
			// A set with no header block gets an enumerator without an accessor sequence. Ordered
			// sets enumerate by order id; unordered sets use dictionary order, which is
			// unspecified.
			if (headerCache == null)
				{
				return new RelationAccessorEnumeratorOnElemHandle (m_relation, m_localKey);
				}
			else if (headerCache.IsOrdered())
				{
				return new RelationAccessorEnumeratorOnElemHandle (m_relation, m_localKey, m_pepByOrderId.Values.GetEnumerator());
				}
			else
				{
				return new RelationAccessorEnumeratorOnElemHandle (m_relation, m_localKey, m_pepByKeyStrings.Values.GetEnumerator ());
				}
			}

		public IEnumerable<string> GetRelatedInstanceIds()
			{
			CheckAndInitialize();

			// This is the live key view. Adding or removing peps while enumerating it makes
			// Dictionary throw.
			return m_pepByKeyStrings.Keys;
			}

		public RelationAccessor GetRelatedPersistentPathAccessor (string relatedInstanceId)
			{
			CheckAndInitialize();

			// The dictionary indexer throws KeyNotFoundException for an unknown id.
			return m_pepByKeyStrings[relatedInstanceId];
			}

		public void	SetPepOffset (string pepKey, uint offset)
			{
			RelationAccessor pep = null;
			// Peps are not loaded here, so the key must already be indexed. An unknown key only
			// raises an assertion.
			if (m_pepByKeyStrings.TryGetValue (pepKey, out pep))
				{
				pep.OffsetAddress = offset;
				}
			else
				{
				Utils.Assert (false, "Key not found");
				}
			}

		/// <summary>
		/// Gets the list of all block associated with the same XAttributeId.
		/// </summary>
		public List<RelationBlockCache> ListOfAllBlocks
			{
			get
				{
				return m_listOfAllBlocks;
				}
			}
	
		/// <summary>
		/// Gets the local key.
		/// </summary>
		public string LocalKey
			{
			get
				{
				return m_localKey;
				}
			}

		/// <summary>
		/// Gets m_blockSetId.
		/// </summary>
		public UInt32 Id
			{
			get 
				{
				return m_blockSetId; 
				}
			}

		/// <summary>
		/// Gets the relation associated with the relation set.
		/// </summary>
		public DirectedRelationship Relation
			{
			get
				{
				return m_relation;
				}
			}

		/// <summary>
		/// Gets a RelationBlockCache based on its XAttributeId.
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public RelationBlockCache GetRelationBlockCacheById (uint id)
			{
			foreach(RelationBlockCache blockCache in m_listOfAllBlocks)
				{
				if (blockCache.XAttributeId == id)
					return blockCache;
				}

			return null;
			}

		public void LoadBlocksIfNotLoaded ()
			{
			CheckAndInitialize();
			}

		public unsafe RelationBlockCache AddBlockCache (XAttributeHandle* xAttr)
			{
			Dictionary<uint, RelationBlockSetCache> emptyDictionary = new Dictionary <uint, RelationBlockSetCache>();
			// LoadRelationAttribute is given only this set, keyed by its id.
			emptyDictionary.Add (this.m_blockSetId, this);

			return Utils.LoadRelationAttribute (xAttr, emptyDictionary);
			}

		/// <summary>
		/// Add a pep to this relation set.
		/// </summary>
		/// <param name="pepDescriptor"></param>
		public RelationAccessor AddPep (PepDescriptor pepDescriptor)
			{
			RelationAccessor ppath = new RelationAccessor (pepDescriptor.m_pepOffset, (int)pepDescriptor.m_pepSize, pepDescriptor.m_ownerBlock, pepDescriptor.m_orderIdObject);

			// A pep string already present is replaced, so the last added accessor wins. The same
			// applies to the order id below.
			if (m_pepByKeyStrings.ContainsKey (pepDescriptor.m_pepString))
				m_pepByKeyStrings.Remove (pepDescriptor.m_pepString);
			m_pepByKeyStrings.Add (pepDescriptor.m_pepString, ppath);

			if (pepDescriptor.m_ownerBlock.IsOrdered())
				{
				// An ordered pep without an order id is indexed only by its string.
				if (null != (object)pepDescriptor.m_orderIdObject)
					{
					if (m_pepByOrderId.ContainsKey (pepDescriptor.m_orderIdObject))
						m_pepByOrderId.Remove (pepDescriptor.m_orderIdObject);
					m_pepByOrderId.Add (pepDescriptor.m_orderIdObject, ppath);
					}
				}

			return ppath;
			}

		/// <summary>
		/// Remove a pep from this relation set.
		/// </summary>
		/// <param name="pepDescriptor"></param>
		public void RemovePep (PepDescriptor pepDescriptor)
			{
			m_pepByKeyStrings.Remove( pepDescriptor.m_pepString );
			if (pepDescriptor.m_ownerBlock.IsOrdered())
				{
				ECXRelationshipOrderId orderId = pepDescriptor.m_orderIdObject;
				if (null != (object)orderId)
					m_pepByOrderId.Remove (orderId);
				}
			}

		public unsafe void RefreshesElementRef (IElementRef* elRef)
			{
			foreach (RelationBlockCache cache in m_listOfAllBlocks)
				{
				cache.RefreshesElementRef (elRef);
				}
			}

		public SortedList<ECXRelationshipOrderId, RelationAccessor> PepByOrderId
			{
			get { return m_pepByOrderId; }
			set { m_pepByOrderId = value; }
			}
		}

	/// <summary>
	/// Knows how to parse an element in order to insert all the known information about the relationship attributes in a cached data structure.
	/// </summary>
	internal partial class RelationBlockSetCacheRegistry
		{
		Dictionary<string,RelationBlockSetCache> m_relationInfoDictionary;


		internal unsafe RelationBlockSetCacheRegistry (IElementRef* elRef)
			{
			IEnumerator<RelationBlockSetCache> enumerator = ECXRelationshipsManager.InstanceOfGetRelationEnumerator( elRef);

			enumerator.Reset ();
			m_relationInfoDictionary = new Dictionary <string, RelationBlockSetCache>();

			while(enumerator.MoveNext())
				{
				// Sets with a null local key are not registered. A repeated relation and local key
				// pair makes Dictionary.Add throw.
				if (null != enumerator.Current.LocalKey)
					{
					string relKey = ECXRelationshipsManager.CreateRelationKey (enumerator.Current.Relation, enumerator.Current.LocalKey);
					m_relationInfoDictionary.Add (relKey, enumerator.Current);
					}
				}
			}
	
		/// <summary>
		/// Gets a reference to a relation set based on its local key <paramref name="localKey"/> and the relation <paramref name="relation"/>.
		/// </summary>
		/// <param name="elRef"></param>
		/// <param name="relation"></param>
		/// <param name="localKey"></param>
		/// <param name="createIfNotExist"></param>
		/// <param name="isPolymorphic"></param>
		/// <param name="isOrdered"></param>
		/// <returns></returns>
		internal unsafe RelationBlockSetCache Get
			(
			IElementRef* elRef,
			DirectedRelationship relation,
			string localKey,
			bool createIfNotExist,
			bool isPolymorphic,
			bool isOrdered
			)
			{
			// Passes false for the extra flag of the full overload.
			return Get (elRef, relation, localKey, createIfNotExist, isPolymorphic, isOrdered, false);
			}

		/// <summary>
		/// Traverses all relation entries in this registry.
		/// </summary>
		/// <param name="scannedModelRef"></param>
		/// <param name="thisElRef"></param>
		/// <param name="traversalDelegate">The traversal will stop when a traversal delegate returns true.</param>
		/// <param name="context"></param>
		/// <returns></returns>
		[return: MarshalAs (UnmanagedType.I1)]
		internal unsafe bool Traverse
			(
			DgnModelRef* scannedModelRef,
			IElementRef* thisElRef,
			ECRelationsTraversalDelegate traversalDelegate,
			object context
			)
			{
			// Stops at the first delegate that returns true and reports true. It returns false
			// when every set was visited or the registry is empty. The delegate must not add or
			// remove sets, or the enumeration throws.
			foreach (string relKey in m_relationInfoDictionary.Keys)
				{
				RelationBlockSetCache block = m_relationInfoDictionary[relKey];

				bool stop = traversalDelegate (scannedModelRef, thisElRef, block, context);
				if (stop)
					return stop;
				}
			
			return false;
			}

		/// <summary>
		/// Deletes a relation set.
		/// </summary>
		/// <param name="blockSet"></param>
		internal void RemoveBlockSet (RelationBlockSetCache blockSet)
			{
			RemoveBlockSet( blockSet.Relation, blockSet.LocalKey );
			}

		internal void RemoveBlockSet (DirectedRelationship relation, string localKey)
			{
			string relKey = ECXRelationshipsManager.CreateRelationKey (relation, localKey);
			// Removing a key that is not registered does nothing.
			if (m_relationInfoDictionary.ContainsKey (relKey))
				m_relationInfoDictionary.Remove (relKey);
			}

		internal IEnumerable<IEnumerator<RelationAccessor>>	GetAll ()
			{
			List<IEnumerator<RelationAccessor>> list = new List<IEnumerator<RelationAccessor>>();

			// Every set is loaded as its enumerator is created, so this touches all sets up front.
			foreach (RelationBlockSetCache relationBlockSetCache in m_relationInfoDictionary.Values)
				{
				RelationAccessorEnumeratorOnElemHandle rpathEnum = relationBlockSetCache.GetRelationAccessorEnumerator ();
				list.Add (rpathEnum);
				}

			return list;
			}

		/// <summary>
		/// Get all relationship accessor which match a local key, which is used for multi-instance support.
		/// </summary>
		/// <param name="thisLocakKey"></param>
		/// <returns></returns>
		internal IEnumerable<IEnumerator<RelationAccessor>> GetAllForLocalKey(string thisLocakKey )
			{
			List<IEnumerator<RelationAccessor>> list = new List<IEnumerator<RelationAccessor>>();

			foreach (RelationBlockSetCache relationBlockSetCache in m_relationInfoDictionary.Values)
				{
				// Keys are compared by string equality, so a null key matches only null.
				if (relationBlockSetCache.LocalKey == thisLocakKey)
					list.Add( relationBlockSetCache.GetRelationAccessorEnumerator() );
				}

			return list;
			}

		/// <summary>
		/// Seek a relation block set based on an id.
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		internal RelationBlockSetCache GetRelationBlockSetCacheById (uint id)
			{
			foreach (RelationBlockSetCache relationBlockSetCache in m_relationInfoDictionary.Values)
				{
				if (relationBlockSetCache.Id == id)
					return relationBlockSetCache;
				}

			return null;
			}


		internal unsafe void RefreshesElementRef (IElementRef* elRef)
			{
			foreach (RelationBlockSetCache relationBlockSetCache in m_relationInfoDictionary.Values)
				{
				relationBlockSetCache.RefreshesElementRef (elRef);
				}
			}

		internal unsafe RelationBlockSetCache AddBlockSetCache (XAttributeHandle* xAttr)
			{
			// The map starts empty, so the loaded block can belong to a new set. That set is
			// registered only when it has a local key, and Add throws if its key is already
			// present.
			Dictionary<uint, RelationBlockSetCache> blockSets = new Dictionary<uint, RelationBlockSetCache>();
			RelationBlockCache blockCache = Utils.LoadRelationAttribute (xAttr, blockSets);

			// If a relation set is created.
			if (blockCache != null && blockCache.RelationBlockSet != null && blockCache.RelationBlockSet.LocalKey != null)
				{
				string relKey = ECXRelationshipsManager.CreateRelationKey (blockCache.RelationBlockSet.Relation, blockCache.RelationBlockSet.LocalKey);
				m_relationInfoDictionary.Add (relKey, blockCache.RelationBlockSet);

				return blockCache.RelationBlockSet;
				}

			return null;
			}
		}
	}
