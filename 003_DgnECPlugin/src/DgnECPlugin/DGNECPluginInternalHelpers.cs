/*
 * Static helpers that connect managed EC query code to the native DGN host. Element and model
 * scans pass each element to the AddInstances methods, which index, count or collect its
 * ECInstances depending on the evaluator and the indexer given. AddRelatedInstance and
 * IsRecursionOccurring then shape the related results. A native RepositoryRoot slot holds a
 * GCHandle to a DgnECRepository through the Alloc, Set, Get and Free methods, and each Alloc needs
 * one Free. The rest are native memory and buffer helpers that read fixed byte offsets, schema
 * conflict reporting, and callbacks that return constants.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.DGNECPlugin;
using Bentley.EC.Persistence.Query;

namespace DGNECPlugin.DGNECPluginInternalHelpers
{
	internal static partial class Module1
	{
		/// <summary>
		/// Adds the instance count for the given instance to the collection of known counts for this connection.
		/// </summary>
		/// <param name="evaluator">The ECQuery evaluator in which the extended parameters were stored.</param>
		/// <param name="elementKey">Key to the element being counted.</param>
		/// <param name="instanceCounts">The list of counts to which the containing instance is to be added.</param>
		internal static unsafe void AddInstancesOnElementKey (Bentley.DGNECPlugin.DgnECQueryEvaluator evaluator, Bentley.DGNECPlugin.ElementKey elementKey, System.Collections.Generic.IDictionary<Bentley.ECObjects.Schema.IECClass,Int32> instanceCounts)
			{
			// The null check runs first, so a null dictionary throws even when the element carries
			// no ECInstance.
			if (instanceCounts == null)
				{
				throw Bentley.Exceptions.ThrowingPolicy.Apply(new ArgumentNullException ("instanceCounts"));
				}
			
			if (IsElementAnInstance (elementKey.ElementRef))
				{					
				// Only the strategies the analyzed query marked as relevant are asked to gather,
				// and every call receives the same dictionary.
				foreach (PersistenceStrategy persistenceStrategy in evaluator.MainAnalyzedCriteria.RelevantStrategies)
					{			
					ECInstancePersistenceManager manager = ECInstancePersistenceManager.Instance;
					ECInstancePersistenceManager.GatherInstanceInfo(instanceCounts, evaluator, persistenceStrategy, elementKey);
					}
				}
			}
		
		/// <summary>
		/// Adds the instances stored on the given element to the results list, or indexes them into the given dgnModelIndexer.
		/// </summary>
		/// <param name="evaluator">The ECQuery evaluator that has the target ECQuery whose results are to be added to the instances list.</param>
		/// <param name="elemRef">Element handle to the element whose ECInstances are to be read.</param>
		/// <param name="modelRef">Model reference that contains the element.</param>
		/// <param name="results">The list of instances to which any instances on the element should be added.</param>
		/// <param name="instanceCounts">The list of counts to which the containing instance should be added for special queries.</param>
		/// <param name="dgnModelIndexer">If non-null, the instances on the element are indexed into it instead of being added to the results.</param>
		internal static unsafe void AddInstancesOnElement (Bentley.DGNECPlugin.DgnECQueryEvaluator evaluator, Bentley.IElementRef* elemRef, Bentley.Ustn.DgnModelRef* modelRef, System.Collections.Generic.List<Bentley.ECObjects.Instance.IECInstance> results, System.Collections.Generic.IDictionary<Bentley.ECObjects.Schema.IECClass,Int32> instanceCounts, Bentley.DGNECPlugin.DgnModelIndexer dgnModelIndexer)
			{
			// The key is built with a null local key, unlike the scan path, which takes the local
			// key from each index entry.
			ElementKey elementKey = new ElementKey(evaluator.DgnConnection.RootDgnCache, elemRef, modelRef, null);

			// The order of precedence is fixed: indexing first, then special queries that only
			// count, then normal gathering into results. Each earlier branch returns, so at most
			// one of the three runs.
			if (dgnModelIndexer != null)
				{			
				if (IsElementAnInstance (elementKey.ElementRef))
					{
					// Indexing walks every strategy registered on the connection, not only the
					// query's relevant strategies as the counting path does.
					foreach (PersistenceStrategy persistenceStrategy in evaluator.DgnConnection.RegisteredStrategies)
						{
						ECInstancePersistenceManager manager = ECInstancePersistenceManager.Instance;
						ECInstancePersistenceManager.IndexInstancesOnElement(evaluator.DgnConnection, persistenceStrategy, elementKey, dgnModelIndexer, evaluator.ExtendedParameters);
						}
					}
				
				return;
				}

			if (evaluator.IsSpecialQuery)
				{
				// The results list is not used here, and instanceCounts must be non-null or
				// AddInstancesOnElementKey throws.
				AddInstancesOnElementKey (evaluator, elementKey, instanceCounts);
				return;
				}

			AddOrMergeInstancesOnElement (evaluator, elementKey, true, results);
			}


		/// <summary>
		/// Adds matching ECInstances found when scanning a model to the supplied results list. 
		/// </summary>
		/// <param name="modelRef">Model to be scanned.</param>
		/// <param name="evaluator">The ECQuery evaluator that has the target ECQuery whose results are to be added to the instances list.</param>
		/// <param name="results">The list of instances to which any instances in the model should be added.</param>
		internal static unsafe void ScanModelForMatchingECInstances (Bentley.Ustn.DgnModelRef* modelRef, Bentley.DGNECPlugin.DgnECQueryEvaluator evaluator, Bentley.DGNECPlugin.MdlHelpers.ModelScannerCriteria modelScanCriteria, Bentley.DGNECPlugin.DgnModelIndexer dgnModelIndexer, System.Collections.Generic.List<Bentley.ECObjects.Instance.IECInstance> results)
			{
			// Get matching criteria based off of baseline criteria passed into this routine.
			scanCriteria *  pCriteria = ((null == modelScanCriteria) ? null : (scanCriteria*)modelScanCriteria.MdlScanCriteria.ToPointer());			
			// dgnModelIndexer is used without a null check, so a caller must supply one. A null
			// modelScanCriteria passes a null criteria pointer to the filter.
			IEnumerable<IndexECInstanceInfo> indexedInstanceInfoEnumerable = dgnModelIndexer.GetFilteredIndex (evaluator.MainAnalyzedCriteria, pCriteria);
			
			foreach (IndexECInstanceInfo indexECInstance in indexedInstanceInfoEnumerable)
				{
				// Each index entry supplies its element and local key, so elements are not
				// rescanned, and modelRef is the same for every entry.
				ElementKey elementKey = new ElementKey(evaluator.DgnConnection.RootDgnCache, indexECInstance.Element, modelRef, indexECInstance.LocalKey);

				AddOrMergeInstancesOnElement (evaluator, elementKey, true, results);
				}
			}


		/// <summary>
		/// Builds a ModelScannerCriteria that wraps native scan criteria whose element-type test is
		/// set with both arguments zero. ScanModelForMatchingECInstances casts MdlScanCriteria back
		/// to a scanCriteria pointer.
		/// </summary>
		internal static unsafe Bentley.DGNECPlugin.MdlHelpers.ModelScannerCriteria GetModelScanCriteria ()
			{
            Bentley.DGNECPlugin.MdlHelpers.ModelScannerCriteria modelScanCriteria = new Bentley.DGNECPlugin.MdlHelpers.ModelScannerCriteria();
			scanCriteria* criteria = mdlScanCriteria_create();					
			mdlScanCriteria_setElementTypeTest(criteria, 0, 0);
			modelScanCriteria.MdlScanCriteria = new System.IntPtr(criteria);
			mdlScanCriteria_free(criteria);

			return modelScanCriteria;
			}


		/// <summary>
		/// Returns the constant 10001 on every call and reads none of its arguments.
		/// </summary>
		internal static unsafe int ProxyScanner (DisplayPath* path, NamedGroup* groupP, Int32 index, void* args)
			{
			return 10001;
			}


		/// <summary>
		/// Adds one relationship between instance and relatedInstance. It takes one of three paths:
		/// an ordered relationship, a named one, or the collection's own Add overload when neither
		/// an order id nor a name is set. The instance id is computed once from both ids, the class
		/// and the direction, so every path gives the same id for the same pair.
		/// </summary>
		internal static void AddRelatedInstance (IECInstance instance, IECRelationshipInstanceCollection relationshipsCollection, IECInstance relatedInstance, RelatedElementKey relatedElementKey, IECRelationshipClass relationshipClass, RelatedInstanceDirection direction)
			{
			string instanceId = Utils.GetInstanceIdForRelationshipInstance(instance.InstanceId, relatedInstance.InstanceId, relationshipClass, direction);

			if (relatedElementKey.OrderId != null)
				{
			    // The relationship is built by hand so that the order id and the name can be set
			    // on it before it is added.
			    IECRelationshipInstance relationshipInstance = (IECRelationshipInstance)relationshipClass.CreateInstance();

				// Forward makes instance the Source and relatedInstance the Target. The order id
				// always goes on the related side, which is the Target end here and the Source end
				// in the else branch.
				if (direction == RelatedInstanceDirection.Forward)
					{
					relationshipInstance.Source = instance;
					relationshipInstance.Target = relatedInstance;
					// The order id is written through two helpers, one from the plugin common
					// library and one from the schema library, with the same end both times.
					Bentley.ECPlugin.Common.OrderedRelationshipHelper.SetRelationshipOrderId(relationshipInstance, relatedElementKey.OrderId, Bentley.ECPlugin.Common.OrderedRelationshipHelper.OrderEnd.Target);
					Bentley.ECObjects.Schema.OrderedECRelationshipHelper.SetRelationshipOrderId(relationshipInstance, relatedElementKey.OrderId, OrderedECRelationshipHelper.OrderEnd.Target);
					}
				else
					{
					relationshipInstance.Source = relatedInstance;
					relationshipInstance.Target = instance;
					Bentley.ECPlugin.Common.OrderedRelationshipHelper.SetRelationshipOrderId(relationshipInstance, relatedElementKey.OrderId, Bentley.ECPlugin.Common.OrderedRelationshipHelper.OrderEnd.Source);
					Bentley.ECObjects.Schema.OrderedECRelationshipHelper.SetRelationshipOrderId(relationshipInstance, relatedElementKey.OrderId, OrderedECRelationshipHelper.OrderEnd.Source);
					}

				// In this branch the id is set after Source and Target. In the named-only branch
				// below it is set after the extended data.
				relationshipInstance.InstanceId = instanceId;
				// An ordered relationship can also carry a name, which is stored as extended data
				// under NamedRelationshipKey.
				if (relatedElementKey.NamedRelation != null)
					{
					((Bentley.Collections.IExtendable)relationshipInstance).ExtendedDataValueSetter.Add(DgnECPersistence.NamedRelationshipKey, relatedElementKey.NamedRelation);
					}

				relationshipsCollection.Add(relationshipInstance);
				}
			else if (relatedElementKey.NamedRelation != null)
				{
				IECRelationshipInstance relationshipInstance = (IECRelationshipInstance)relationshipClass.CreateInstance();

				if (direction == RelatedInstanceDirection.Forward)
					{
					relationshipInstance.Source = instance;
					relationshipInstance.Target = relatedInstance;
					}
				else
					{
					relationshipInstance.Source = relatedInstance;
					relationshipInstance.Target = instance;
					}

				((Bentley.Collections.IExtendable)relationshipInstance).ExtendedDataValueSetter.Add(DgnECPersistence.NamedRelationshipKey, relatedElementKey.NamedRelation);
				relationshipInstance.InstanceId = instanceId;

				relationshipsCollection.Add(relationshipInstance);
				}
			else			
				{
				// With neither an order id nor a name, the collection builds the relationship
				// itself from the class, direction, related instance and id.
				relationshipsCollection.Add(relationshipClass, direction, relatedInstance, instanceId);
				}
				
			}


		// if the recursion checker already has an entry for the ecInstance, one of its ancestors also has the same instance id, 
		[return: MarshalAs (UnmanagedType.U1)]
		internal static bool IsRecursionOccurring (IECInstance instance, IECInstance relatedInstance, Dictionary<string,bool> recursionChecker, int recursionDepth)
			{
			// There are two modes. Without a checker only a direct self-reference is detected.
			// With a checker, any instance id already recorded as a key counts as recursion, and
			// the dictionary's bool values are never read.
			if (null == recursionChecker)					
				{
				// if the recursion checker is null, it is the at top level of an element instance, meaning it should point back at itself
				bool isElementInstance = (recursionDepth == 0);
				Utils.Assert(isElementInstance);

				// if the instance id of the root  and the retrieved instance are the same, recursion is occurring 
				if (relatedInstance.InstanceId == instance.InstanceId)
					{
					DgnECRepository.Log.warning("Recursion detected at ECInstance " + relatedInstance + " in the selected related results of the ECQuery. The recursive instance will not be returned.");					
					return true;
					}

				// if record checker is null, and the instance ids are not the same, there is no recursion
				return false;
				}

			// Example: if the checker holds ids A and B from the chain above and relatedInstance
			// has id B, a warning is logged and true is returned.
			if (recursionChecker.ContainsKey (relatedInstance.InstanceId))
				{
				DgnECRepository.Log.warning("Recursion detected at ECInstance " + relatedInstance + " in the selected related results of the ECQuery. The recursive instance will not be returned.");					
				return true;
				}

			return false;
			}

		/// <summary>
		/// Stores in the native slot the IntPtr of a new GCHandle with no target; Set can give it a
		/// target later. Every Alloc must be paired with one Free, or the GCHandle is never
		/// released.
		/// </summary>
		[System.Diagnostics.DebuggerStepThrough]
		internal static unsafe RepositoryRoot* Alloc (RepositoryRoot* handle)
			{
			IntPtr intPtr = GCHandle.ToIntPtr (GCHandle.Alloc (null));
			*(void**)handle = intPtr.ToPointer();
			return handle;
			}

		/// <summary>
		/// Works like the overload above, but the GCHandle targets repository, which keeps the
		/// repository reachable until the slot is freed.
		/// </summary>
		internal static unsafe RepositoryRoot* Alloc (RepositoryRoot* handle, Bentley.DGNECPlugin.DgnECRepository repository)
			{
			IntPtr intPtr = GCHandle.ToIntPtr (GCHandle.Alloc (repository));
			*(void**)handle = intPtr.ToPointer(); 
			return handle;
			}

		/// <summary>
		/// Copies another slot by allocating a fresh GCHandle to the same target rather than
		/// sharing the handle. The two slots are then freed independently, and freeing one leaves
		/// the other valid.
		/// </summary>
		internal static unsafe RepositoryRoot* Alloc (RepositoryRoot* handle, RepositoryRoot* other)
			{
			IntPtr otherIntPtr = new System.IntPtr (*(void**)other);
			GCHandle otherHandle = (GCHandle) otherIntPtr;			
			IntPtr intPtr = GCHandle.ToIntPtr (GCHandle.Alloc (otherHandle.Target));				
			*(void**)handle = intPtr.ToPointer(); 
			return handle;
			}
 
		/// <summary>
		/// Releases the GCHandle in the slot and writes null back. The slot must be allocated again
		/// before Get or Set is used on it.
		/// </summary>
		[System.Diagnostics.DebuggerStepThrough]
		internal static unsafe void Free (RepositoryRoot* handle)
			{
			IntPtr intPtr = new System.IntPtr (*(void**)handle);
			GCHandle gcHandle = (GCHandle) intPtr;
			gcHandle.Free();
			*(void**)handle = null;
			}

		/// <summary>
		/// Retargets this slot's existing GCHandle at the repository held by repositoryHandle. No
		/// handle is allocated or freed, so both slots keep their own handles.
		/// </summary>
		internal static unsafe RepositoryRoot* Set (RepositoryRoot* handle, RepositoryRoot* repositoryHandle)
			{
			DgnECRepository repository = GetRepository (repositoryHandle);
			IntPtr intPtr = new System.IntPtr (*(void**)handle);
			GCHandle gcHandle = (GCHandle) intPtr;
			gcHandle.Target = repository;				
			return handle;
			}

		/// <summary>
		/// Reads the GCHandle out of the slot and casts its target, which is null for a slot
		/// allocated without a repository. It behaves the same as GetRepository.
		/// </summary>
		internal static unsafe Bentley.DGNECPlugin.DgnECRepository Get (RepositoryRoot* handle)
			{
			IntPtr handleIntPtr = new System.IntPtr (*(void**)handle);
			GCHandle gcHandle = (GCHandle) handleIntPtr;
			return (Bentley.DGNECPlugin.DgnECRepository) gcHandle.Target;
			}
 
		internal static unsafe Bentley.DGNECPlugin.DgnECRepository GetRepository (RepositoryRoot* repositoryHandle)
			{
			IntPtr repositoryIntPtr = new System.IntPtr (*(void**)repositoryHandle);
			GCHandle repositoryGCHandle = (GCHandle) repositoryIntPtr;
			return (DgnECRepository) repositoryGCHandle.Target;
			}

		/// <summary>
		/// Allocates from a heap zone by size class. Sizes are rounded up to 8-byte units, and up
		/// to 6 units (48 bytes) come from six small pools placed 24 bytes apart at the start of
		/// the zone. Larger sizes go to one of two large allocators, and a size of zero returns
		/// null.
		/// </summary>
		internal static unsafe void* BufferAlloc (Bentley.HeapZone* heapZoneP, UInt32 size)
			{            
			if (size <= 0)
				{
				return (void*)0;
				}

			UInt32 HPLIMIT = 6;
			// Example: size 20 gives (20 + 7) / 8 = 3 units, which selects the pool at offset 3 *
			// 24 - 24 = 48. Size 49 gives 7 units and takes the large path.
			UInt32 sizeInUnits = (size + (sizeof (Int64) - 1)) / sizeof (Int64);
			if (sizeInUnits <= HPLIMIT)
				{
				return SmallSize_alloc ((boost.h*) ((Byte*)heapZoneP + (Int32)(sizeInUnits * 24) - 24));
				}

			void * pMem;
			// The Int32 at offset 156 of the zone picks the large allocator: zero uses
			// memutil_malloc, otherwise the block allocator at offset 144 is used. That allocator
			// counts in 32-byte units, so 100 bytes become (100 + 31) / 32 = 4 units.
			if (0 == *(Int32*) ((Byte*)heapZoneP + 156))
				    {
				    pMem = memutil_malloc (size, 0x46784D6C);
				    }
			else
			    {
			    pMem = boost_allocate ((boost.h*) ((Byte*)heapZoneP + 144), (size + 31) / 32);
			    }
			
			return pMem;		
			}                  


		/// <summary>
		/// Mirrors BufferAlloc by recomputing the same size class from size. The size must equal
		/// the one the block was allocated with, or the block goes back to a different pool or
		/// allocator.
		/// </summary>
		internal static unsafe void BufferFree (Bentley.HeapZone* heapZoneP, void* ptr, UInt32 size)
			{
			UInt32 HPLIMIT = 6;
			UInt32 sizeInUnits = (size + (sizeof (Int64) - 1)) / sizeof (Int64);
			if (sizeInUnits <= HPLIMIT)
				{
				// Small blocks are pushed onto the head of the pool's free list: the block's first
				// word takes the old head, and the pool head becomes the block.
				Bentley.FixedSizePool1 * pool = (Bentley.FixedSizePool1*) ((Byte*)heapZoneP + (Int32)(sizeInUnits * 24) - 24);
		        *(void**) ptr = *(void**) pool;
		        *(void**) pool = ptr;
				}
			else if (0 == *(Int32*) ((Byte*)heapZoneP + 156))
				{
				memutil_free (ptr);
				}
			else
				{
				// The same (size + 31) / 32 unit count as in BufferAlloc is handed back to the
				// block allocator.
				boost_free ((boost.h*) ((Byte*)heapZoneP + 144), ptr, (size + 31) / 32);
				}
			}		

		/// <summary>
		/// The DgnCacheAppData callbacks from here on act on nothing: each returns at once or
		/// returns a constant, true for preload and false for every other boolean callback.
		/// </summary>
		internal static unsafe void DgnCacheAppData_OnEstablishHost_Impl (Bentley.DgnCacheAppData* self, Bentley.DgnCache* host)
			{
			}

		[return: MarshalAs (UnmanagedType.U1)]
		internal static unsafe bool DgnCacheAppData_OnPreloadHost_Impl (Bentley.DgnCacheAppData* self, Bentley.DgnCache* host)
			{
			return true;
			}

		[return: MarshalAs (UnmanagedType.U1)]
		internal static unsafe bool DgnCacheAppData_OnAllowPagingOut_Impl (Bentley.DgnCacheAppData* self, Bentley.DgnCache* host)
			{
			return false;
			}

		internal static unsafe void DgnCacheAppData_OnWarningPageOut_Impl (Bentley.DgnCacheAppData* self, Bentley.DgnCache* host)
			{
			}

		internal static unsafe void DgnCacheAppData_OnPageFileOut_Impl (Bentley.DgnCacheAppData* self, Bentley.DgnCache* host)
			{
			}

		internal static unsafe void DgnCacheAppData_OnElementSelect_Impl (Bentley.DgnCacheAppData* self, Bentley.DgnCache* host, Bentley.CacheElem* elem, [MarshalAs (UnmanagedType.U1)] bool isGraphicsList)
			{
			}

		[return: MarshalAs (UnmanagedType.U1)]
		internal static unsafe bool DgnCacheAppData_OnRCSReadCheck_Impl (Bentley.DgnCacheAppData* self)
			{
			return false;
			}

		[return: MarshalAs (UnmanagedType.U1)]
		internal static unsafe bool DgnCacheAppData_OnRCSWriteCheck_Impl (Bentley.DgnCacheAppData* self)
			{
			return false;
			}

		[return: MarshalAs (UnmanagedType.U1)]
		internal static unsafe bool DgnCacheAppData_OnWriteExpressRequest_Impl (Bentley.DgnCacheAppData* self)
			{
			return false;
			}

		[return: MarshalAs (UnmanagedType.U1)]
		internal static unsafe bool DgnCacheAppData_OnMemoryReleaseRequest_Impl (Bentley.DgnCacheAppData* self)
			{
			return false;
			}

		/// <summary>
		/// The cache's index is reset before the tracker's own memory is released, so the tracker
		/// is not touched after BufferFree. A size of 4 rounds to 1 unit, which sends the block to
		/// the first small pool of the heap zone 28 bytes into the host.
		/// </summary>
		internal static unsafe void IndexerDgnCacheTracker_Free_Impl (Bentley.DGNECPlugin.IndexerDgnCacheTracker* self, Bentley.DgnCache* host)
			{
			DgnECRepositoryIndexer.ResetIndexForDgnCache (host);
			BufferFree ((Bentley.HeapZone*) ((Byte*)host + 28), self, 4);
			}             


		/// <summary>
		/// Splits block into partition-sized chunks and splices them into the address-ordered free
		/// list rooted at root. i_bpart_prev finds the node the chunks follow, and the last chunk
		/// is linked to whatever that node, or the root, pointed to before.
		/// </summary>
		internal static unsafe void i_bpart_publish (boost.j* root, void* block, UInt32 nsz, UInt32 npartition_sz)
			{
		    void * prev = i_bpart_prev (root, block);

		    if (prev == null)
		        *(void**) root = i_bpart_split (block, nsz, npartition_sz, *(void**) root);
		    else
		        *(void**) prev = i_bpart_split (block, nsz, npartition_sz, *(void**) prev);
			}


		/// <summary>
		/// Walks the free list, which is kept sorted by address, and returns the last node whose
		/// address is not above ptr. It returns null when the list is empty or its first node lies
		/// above ptr, which means the insert goes at the front.
		/// </summary>
		internal static unsafe void* i_bpart_prev (boost.j* root, void* ptr)
			{
			void * start = *(void**) root;
			
			if (start == null || (start > ptr))
				return null;    /* inserting at front */

			void * cur = start;	/* search for insertion pos */

			while (*(void**) cur != null && *(void**) cur <= ptr)
				{
				cur = *(void**) cur;
			    }
		    
		    return cur;
			}


		/// <summary>
		/// Threads the block into a singly linked chain of npartition_sz-byte chunks, with each
		/// chunk's first word pointing to the next. The last chunk is linked to end, and block is
		/// returned as the head of the chain.
		/// </summary>
		internal static unsafe void* i_bpart_split (void* block, UInt32 nsz, UInt32 npartition_sz, void* end)
			{
		    // The last chunk starts at the largest multiple of npartition_sz not beyond nsz -
		    // npartition_sz. Example: nsz 100 and npartition_sz 32 give 68 / 32 * 32 = 64, so
		    // chunks sit at offsets 0, 32 and 64, the chain runs block, +32, +64, end, and the
		    // last 4 bytes stay out.
		    Byte * ptr = (Byte*) block + ((nsz - npartition_sz) / npartition_sz * npartition_sz);
			*(void**) ptr = end;
			
			// A block that holds a single chunk is only linked to end.
			if (ptr == block)
				return block;

			Byte * mid = ptr - npartition_sz;

			// The loop walks backwards from the last chunk, pointing each earlier chunk at the one
			// after it, and stops at block, which is linked after the loop.
			if (mid != block)
				{
		        do
		            {
		            *(void**) mid  = ptr;
		            ptr = mid;
		            mid -= npartition_sz;
		            }
		        while (mid != block);
			    }

		    *((void**) block) = ptr;

		    return block;
			}


		/// <summary>
		/// Returns the least common multiple through gcd. For 12 and 18 the gcd is 6, so the result
		/// is 12 / 6 * 18 = 36, with the division done before the multiplication.
		/// </summary>
		internal static unsafe UInt32 i_bpart_nxtsz (UInt32* a, UInt32* b)		
			{
		    UInt32 aload = *a;
		    UInt32 bload = *b;
		    UInt32 divisor = gcd (aload, bload);

		    return (aload / divisor) * bload;
			}


        /// <summary>
        /// Euclid's algorithm. For gcd(12, 18) the steps are C=18, B=12, A=18; then C=12, B=6,
        /// A=12; then C=6, B=0, so 6 is returned. B must not start at zero, because the first step
        /// computes A % B.
        /// </summary>
        internal static unsafe UInt32 gcd (UInt32 A, UInt32 B)
			{
		    UInt32 C;

		    do
		        {
		        C = B;
		        B = A % B;
		        A = C;
		        }
		    while (B != 0);

		    return C;
			}		

		/// <summary>
		/// Tries to locate a schemaFullName in a top-level schema. It searches the ReferencedSchemas in the topLevelSchema.
		/// </summary>
		/// <param name="topLevelSchema"></param>
		/// <param name="schemaFullName"></param>
		/// <returns>An IECSchema (if found), or null (if not found).</returns>
		internal static IECSchema FindSchemaRecursive(IECSchema topLevelSchema, string schemaFullName)
			{
			// Only the schemas GetReferencedSchemas returns directly are compared, by ordinal
			// equality of the full name. Their own references are not searched, and the first
			// match wins.
			IECSchema[] referencedSchemas = topLevelSchema.GetReferencedSchemas();

			for (int i = 0; i < referencedSchemas.Length; ++i)
			{
				IECSchema currSchema = referencedSchemas[i];

				if (currSchema.FullName.Equals(schemaFullName))
				{
					return currSchema;
				}
			}
			return null;

			}

		/// <summary>
		/// Returns false without reading any of its arguments. The overload at the end of the class
		/// does the same for a different callback signature.
		/// </summary>
		[return: MarshalAs (UnmanagedType.U1)]
		internal static bool IncludeAllInstances (Bentley.DGNECPlugin.InstanceArgs elementArgs, Bentley.EC.Persistence.LoadModifiers loadModifiers, object userObj)
			{
			return false;
			}

		/// <summary>
		/// Callback that adds the ECInstance found on an element to the ECInstanceGatherer passed as the user object.
		/// </summary>
		[return: MarshalAs (UnmanagedType.U1)]
		internal static bool GatherECInstanceFromElement (Bentley.DGNECPlugin.InstanceArgs elementArgs, Bentley.EC.Persistence.LoadModifiers loadModifiers, object userObj)
			{
			// The as cast turns a user object of any other type into null, so a missing argument
			// and a wrong-typed one both throw.
			ECInstanceGatherer instanceGatherer = userObj as ECInstanceGatherer;
			if (null == instanceGatherer)
				{
				throw Bentley.Exceptions.ThrowingPolicy.Apply (new Bentley.Exceptions.ProgrammerException ("ECInstanceGatheringCallback expects to always be passed an ECInstanceGatherer as the user arg"));
				}
			
			IECInstance instanceToAnalyze = elementArgs.ECInstance;
			instanceGatherer.Add (instanceToAnalyze);
			
			return false;
			}

		/// <summary>
		/// Callback that adds the key of the ECInstance found on an element to the InstanceKeyGatheringCallbackArgument passed as the user object.
		/// </summary>
		[return: MarshalAs (UnmanagedType.U1)]
		internal static bool GatherECInstanceIdFromElement (Bentley.DGNECPlugin.InstanceArgs elementArgs, Bentley.EC.Persistence.LoadModifiers loadModifiers, object userObj)
			{
			InstanceKeyGatheringCallbackArgument instanceKeyGatheringArgument = userObj as InstanceKeyGatheringCallbackArgument;
			// Here a wrong user object is only checked through Utils.Assert, where the two sibling
			// callbacks throw.
			Utils.Assert (null != instanceKeyGatheringArgument);
						
			IECInstance instanceToAnalyze = elementArgs.ECInstance;
			IECClass ecClass = ((Bentley.ECObjects.Instance.IECNamedValueContainer)instanceToAnalyze).ClassDefinition;
			// Only the class and the instance id are kept, not the instance itself.
			instanceKeyGatheringArgument.m_instanceKeyList.Add (new Bentley.DGNECPlugin.ECInstanceKey (ecClass, instanceToAnalyze.InstanceId));
			
			return false;
			}


		/// <summary>
		/// Callback that indexes the ECInstance found on an element into the DgnModelIndexer passed as the user object.
		/// </summary>
		[return: MarshalAs (UnmanagedType.U1)]
		internal static unsafe bool IndexECInstanceFromElement (Bentley.DGNECPlugin.InstanceArgs elementArgs, Bentley.EC.Persistence.LoadModifiers loadModifiers, object userObj)
			{
			DgnModelIndexer dgnModelIndexer = userObj as DgnModelIndexer;

			if (null == dgnModelIndexer)
				{
				throw Bentley.Exceptions.ThrowingPolicy.Apply (new ArgumentNullException ("dgnModelIndexer"));
				}
			
			// The indexer records the instance's class with its element and local key.
			// ScanModelForMatchingECInstances later rebuilds an ElementKey from that local key.
			dgnModelIndexer.IndexItem (((Bentley.ECObjects.Instance.IECNamedValueContainer)elementArgs.ECInstance).ClassDefinition, elementArgs.ElementRef, elementArgs.LocalKey);
			
			return false;
			}

		/// <summary>
		/// Determines whether or not microstation has been initialized.
		/// </summary>
		[return: MarshalAs (UnmanagedType.U1)]
		internal static bool IsGraphicsInitialized ()
			{
			bool isGraphicsInitialized;

			// Any nonzero result from the native call counts as initialized.
			if (mdlSystem_isGraphicsInitialized() != 0)
				{
				isGraphicsInitialized = true;
				}
			else
				{
				isGraphicsInitialized = false;
				}

			return isGraphicsInitialized;
			}

		/// <summary>
		/// Gets the file paths that were loaded into the Schema
		/// </summary>
		/// <returns>File list</returns>
		internal static string GetSchemaLocationLogString(IECSchema schema)
			{
			// The default is one line with the localized Unknown text. Each stored location gets
			// its own line indented four spaces, so locations a and b give newline, four spaces,
			// a, newline, four spaces, b. A stored but empty list gives an empty string.
			string schemaLocationStr = "\n    " + Bentley.DGNECPlugin.Resources.GetLocalizedString(Bentley.DGNECPlugin.LocalizedStrings.Unknown);
			IList<string> schemaLocations = null;
			if (((Bentley.Collections.IReadAndRemoveNamedValues<object>)((Bentley.Collections.IExtendable)schema).ExtendedData).TryGetValueAs<IList<string>>(Bentley.ECXAttributes.ECXAttributes.SchemaLocationKey, out schemaLocations))
				{
				if (null != schemaLocations)
					{
					schemaLocationStr = "";
					foreach (string schemaLocation in schemaLocations)
						{
						schemaLocationStr = schemaLocationStr + "\n    " + schemaLocation;
						}
					}
				}

			return schemaLocationStr;
			}

		/// <summary>
		/// Gets the schemas that are supplementing the schema
		/// </summary>
		/// <returns></returns>
		internal static string GetSupplementalSchemasLogString(IECSchema schema)
			{
			// Uses the same layout as the location string: the localized None text when the schema
			// is not supplemented, otherwise one indented line per supplemental schema name.
			string supplementalSchemasStr = "\n    " + Bentley.DGNECPlugin.Resources.GetLocalizedString(Bentley.DGNECPlugin.LocalizedStrings.None);

			if (schema.IsSupplemented)
				{
				supplementalSchemasStr = ""; 
				foreach (string supplementalSchemaName in schema.SupplementalInformation.SupplementalSchemaNames)
					{
					supplementalSchemasStr = supplementalSchemasStr + "\n    " + supplementalSchemaName;
					}
				}
			return supplementalSchemasStr;
			}

		/// <summary>
		/// Linear search by exact full name that returns the first match, or null when none
		/// matches.
		/// </summary>
		internal static IECSchema GetSchema (string schemaFullName, List<IECSchema> schemas)
			{
			foreach (IECSchema schema in schemas)
				{
				if (schema.FullName == schemaFullName)
					{
					return schema;
					}
				}

			return null;
			}

		/// <summary>
		/// Tells whether supplementalSchemaName is among the schemas supplementing schema. A schema
		/// that is not supplemented returns false without reading SupplementalInformation.
		/// </summary>
		[return: MarshalAs (UnmanagedType.U1)]
		internal static bool IsSupplementingSchema (IECSchema schema, string supplementalSchemaName)
			{
			if (!schema.IsSupplemented)
				return false;

			foreach (string schemaName in schema.SupplementalInformation.SupplementalSchemaNames)
				{
				if (supplementalSchemaName == schemaName)
					{
					return true;
					}
				}
			return false;
			}

		// newly discovered schemas for us to go after are all schemas that the previously 
		// discovered schemaWeAreLeaving  supplements (and presumeably it is not supplemented by
		// the other duplicate item type library)
		internal static void GetNewDiscoveries (IECSchema schemaWeAreLeaving, List<IECSchema> duplicateSupplementedSchemas, List<IECSchema> discoveredSchemas, List<IECSchema> schemasToRemove)
			{
			// For each duplicate, every schema that supplements it but does not also supplement
			// schemaWeAreLeaving is looked up in discoveredSchemas and queued for removal. Names
			// not found there are ignored, and the Contains check stops this method from queuing a
			// schema twice.
			foreach (IECSchema duplicateSupplementedSchema in duplicateSupplementedSchemas)
				{
				if (duplicateSupplementedSchema.IsSupplemented)
					{
					string[] supplementalNames = duplicateSupplementedSchema.SupplementalInformation.SupplementalSchemaNames;
					foreach (string supplementalName in supplementalNames)
						{
						if (!IsSupplementingSchema (schemaWeAreLeaving, supplementalName))
							{
							IECSchema supplementalSchema = GetSchema (supplementalName, discoveredSchemas);
							if ((null != supplementalSchema) && (!schemasToRemove.Contains (supplementalSchema)))
								schemasToRemove.Add (supplementalSchema);
							}
						}
					}
				}
			}

		/// <summary>
		/// Builds the log message for groups of incompatible schemas and removes the losing schemas
		/// from discoveredSchemas in place. In each group the first schema is kept, and every other
		/// one, plus the schemas GetNewDiscoveries finds, is queued for removal.
		/// </summary>
		internal static string WriteIncompatibleSchemasErrorMessage (List<IECSchema> discoveredSchemas, Dictionary<string, List<IECSchema>> incompatibleSchemas)
			{
			List<IECSchema> schemasDiscoveredFromDuplicateTypeLibraries = new List<IECSchema>();
			string message = "";
			foreach (string name in incompatibleSchemas.Keys)
				{
				List<IECSchema> dups = incompatibleSchemas[name];
				if (dups.Count > 0)
					{
					IECSchema currentSchema = dups[0];
					// This removes the kept schema from the list stored in incompatibleSchemas
					// itself, so the caller's lists are changed by the call.
					dups.Remove (currentSchema);
					// AddRange does not skip repeats, so a schema can be queued twice. The
					// Contains test in the removal loop still removes and reports it only once.
					schemasDiscoveredFromDuplicateTypeLibraries.AddRange (dups);
					GetNewDiscoveries (currentSchema, dups, discoveredSchemas, schemasDiscoveredFromDuplicateTypeLibraries);

					message = message + "\n" + string.Format (Bentley.DGNECPlugin.Resources.GetLocalizedString (Bentley.DGNECPlugin.LocalizedStrings.IncompatibleItemTypeLibrariesFoundCompatibleDetails), 
														   currentSchema.FullName, GetSchemaLocationLogString (currentSchema), 
														   GetSupplementalSchemasLogString (currentSchema));
					}
				}

			foreach (IECSchema schemaToRemove in schemasDiscoveredFromDuplicateTypeLibraries)
				{
				// Only schemas still present in discoveredSchemas are removed and reported, so
				// queued schemas that are already gone add nothing to the message.
				if (discoveredSchemas.Contains (schemaToRemove))
					{
					discoveredSchemas.Remove (schemaToRemove);
					message = message + "\n" + string.Format (Bentley.DGNECPlugin.Resources.GetLocalizedString (Bentley.DGNECPlugin.LocalizedStrings.IncompatibleItemTypeLibrariesFoundIncompatibleDetails), 
														   schemaToRemove.FullName, GetSchemaLocationLogString (schemaToRemove), 
														   GetSupplementalSchemasLogString (schemaToRemove));
					}
				}

			return message;
			}

		/// <summary>
		/// Packs the two 16-bit ids into one Int32 with major in the upper half: major 2 and minor
		/// 5 give 0x00020005.
		/// </summary>
		internal static unsafe Bentley.Ustn.Element.XAttributeHandlerId* InitXAttributeHandlerId (Bentley.Ustn.Element.XAttributeHandlerId* handlerId, UInt16 major, UInt16 minor)
			{
			*(Int32*) handlerId = major << 16 | minor;
			return handlerId;
			}

		internal static unsafe void XAttributeHandle_Destroy (Bentley.Ustn.Element.XAttributeHandle* handle)
			{
			// The handle's node lies 4 bytes into the structure, and this method only destroys
			// that node.
			DestroyXAttributeHandleNode ((Bentley.Ustn.Element.XAttributeHandle.Node*) ((Byte*)handle + 4));
			}

		/// <summary>
		/// Sets both pointer fields, at offsets 4 and 8, to p and the limit at offset 0 to nMax.
		/// </summary>
		internal static unsafe AbstractDataInternalizer* AbstractDataInternalizer_Init (AbstractDataInternalizer* internalizer, Byte* p, UInt32 nMax)
			{
			*(Byte**) ((Byte*)internalizer + 4) = p;
			*(Byte**) ((Byte*)internalizer + 8) = p;
			*(UInt32*) internalizer = nMax;
			return internalizer;
			}

		internal static unsafe void DataLoader_Destroy (DataLoader* loader)
			{
			DataLoader_Reset (loader);
			}

		/// <summary>
		/// The buffer at offset 4 is freed only when the Int32 at offset 12 is nonzero, and that
		/// flag is cleared with it so a second Reset frees nothing. The pointers at 4 and 8 and the
		/// Int32 at 0 are then zeroed in every case; Destroy does exactly this Reset.
		/// </summary>
		internal static unsafe void DataLoader_Reset (DataLoader* loader)
			{
			Byte* bytes = (Byte*) loader;

			if (*(Int32*) (bytes + 12) != 0)
				{
				free (*(void**) (bytes + 4));
				*(Int32*) (bytes + 12) = 0;
				}

			*(void**) (bytes + 4) = null;
			*(void**) (bytes + 8) = null;
			*(Int32*) bytes = 0;
			}

		/// <summary>
		/// Starts out on the 256-byte inline buffer at offset 12. Offset 0 holds the data start and
		/// offset 4 the write position, both at the buffer, offset 8 holds its end at buffer + 256,
		/// and the Int32 at 268 is set to zero.
		/// </summary>
		internal static unsafe ExpandingDataExternalizer* ExpandingDataExternalizer_Init (ExpandingDataExternalizer* externalizer)
			{
			Byte* bytes = (Byte*) externalizer;
			*(Int32*) (bytes + 268) = 0;

			Byte* buffer = bytes + 12;
			*(Byte**) bytes = buffer;
			*(Byte**) (bytes + 4) = buffer;
			*(Byte**) (bytes + 8) = buffer + 256;
			return externalizer;
			}

		internal static unsafe void ExpandingDataExternalizer_Destroy (ExpandingDataExternalizer* externalizer)
			{
			Byte* buffer = *(Byte**) externalizer;

			// The data start is freed only when it no longer points at the inline buffer and the
			// Int32 at offset 268 is zero, so a freshly initialized externalizer frees nothing.
			if (buffer != (Byte*) externalizer + 12 && *(Int32*) ((Byte*) externalizer + 268) == 0)
				{
				free (buffer);
				}
			}

		internal static unsafe Byte* ExpandingDataExternalizer_GetData (ExpandingDataExternalizer* externalizer)
			{
			return *(Byte**) externalizer;
			}

		internal static unsafe UInt32 ExpandingDataExternalizer_GetSize (ExpandingDataExternalizer* externalizer)
			{
			// The size is the write position minus the data start, so a freshly initialized
			// externalizer reports 0.
			return (UInt32) (*(Byte**) ((Byte*) externalizer + 4) - *(Byte**) externalizer);
			}

		/// <summary>
		/// The XAttributeHandler callbacks from here on either do nothing or return a null handler,
		/// and the copy preprocess callback returns 0 for every input.
		/// </summary>
		internal static unsafe void XAttributeHandler_OnMerge (Bentley.Ustn.Element.XAttributeHandler* self, Bentley.Ustn.Element.XAttributeHandlerId xaHandler, int xaId, Bentley.Ustn.Element.ElemHandle* wfVersion, Bentley.Ustn.Element.ElemHandle* sfVersion, Bentley.Ustn.Element.ElemHandle* baseVersion, int mid, Bentley.DgnHistory.WorkfileUpdater* wfup)
			{
			}

		internal static unsafe void XAttributeHandler_OnWorkfileUpdate (Bentley.Ustn.Element.XAttributeHandler* self, Bentley.Ustn.Element.XAttributeHandlerId xaHandler, int xaId, Bentley.Ustn.Element.ElemHandle* wfElement, Bentley.Ustn.Element.ElemHandle* sfElement, Bentley.DgnHistory.ElementChangeType elementChange, int mid, Bentley.DgnHistory.WorkfileUpdater* wfup)
			{
			}

		internal static unsafe void XAttributeHandler_OnHistoryChange (Bentley.Ustn.Element.XAttributeHandler* self, Bentley.Ustn.Element.XAttributeHandlerId xaHandler, int xaId, Bentley.Ustn.Element.ElemHandle* eh, Bentley.DgnHistory.ElementChangeType elementChange, Bentley.DgnHistory.WorkfileUpdater* wfup, [MarshalAs (UnmanagedType.U1)] bool isLocalChange)
			{
			}

		internal static unsafe Bentley.Ustn.Element.IXAttributeTransactionHandler* XAttributeHandler_GetTransactionHandler (Bentley.Ustn.Element.XAttributeHandler* self)
			{
			return null;
			}

		internal static unsafe Bentley.Ustn.Element.IXAttributeHostTransactionHandler* XAttributeHandler_GetHostTransactionHandler (Bentley.Ustn.Element.XAttributeHandler* self)
			{
			return null;
			}

		internal static unsafe int ECInstanceIsOwnerXAttributeHandler_OnPreprocessCopy (Bentley.DGNECPlugin.ECInstanceIsOwnerXAttributeHandler* self, Bentley.Ustn.Element.IReplaceXAttribute* replacer, Bentley.Ustn.Element.XAttributeHandle* xa, Bentley.Ustn.Element.ElemHandle* eh, copyContext* cc)
			{
			return 0;
			}

		[return: MarshalAs (UnmanagedType.U1)]
		internal static bool IncludeAllInstances (IECInstance inst, IntPtr xAttrPtr, object arg)
			{
			return false;
			}
		}
	}
