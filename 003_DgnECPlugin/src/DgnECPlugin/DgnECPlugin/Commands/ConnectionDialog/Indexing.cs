/*
 * Keeps in-memory indexes that map EC classes to the element references and local keys found in a
 * model, so later queries can filter and count instances from the index. DgnECRepositoryIndexer
 * reads a configuration variable to decide whether indexing is on, off or limited to read-only
 * models, and hands out one DgnModelIndexer per DgnCache pointer, creating it and attaching a
 * cache tracker on first request. Callers fill a DgnModelIndexer through IndexItem, then query it
 * with GetFilteredIndex or UpdateInstanceCounts, which apply per-strategy schema and class filters
 * and native scan criteria. Each repository indexer registers itself in a static list so the
 * static reset methods can clear one cache's index or every index at once. ProgressBar reports
 * percent complete to a native completion dialog in fixed steps.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using Bentley.Ustn;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;
using Bentley.EC;
using Bentley.ECSystem;
using Bentley.EC.Persistence;
using Bentley.ECObjects.XML;
using Bentley.Exceptions;

namespace Bentley.DGNECPlugin
{
	/// <summary>
	/// Tracks processed elements against a total and pushes the percentage to a completion dialog
	/// only when it reaches the next step threshold.
	/// </summary>
	public class ProgressBar
	{
		private UInt32				m_elementCount;
		private UInt32				m_elementsProcessed;
		private int					m_nextUpdatePercentage;
		private int					m_updateStep;
		private unsafe guidialog*	m_completionDialog;
		private unsafe DgnModelRef* m_rootModel;
		private int					m_modelIterationMask;
		private int					m_modelIterationDepth;

		/// <summary>
		/// Only stores the arguments; the counters and the next update threshold start at zero, so
		/// the first qualifying call updates the dialog.
		/// </summary>
		internal unsafe ProgressBar(DgnModelRef* rootModelRef, int modelRefIterationMask, int modelRefIterationDepth, int updateStep) {
			m_rootModel = rootModelRef; m_modelIterationMask = modelRefIterationMask; m_modelIterationDepth = modelRefIterationDepth; m_updateStep = updateStep;
		}

		/// <summary>
		/// Updates the progress bar by a specified number of elements. This method assumes that numProcessed is the total number for the leaf DgnModelRef
		/// </summary>
		internal unsafe int UpdateProgress(string displayMessage, int numProcessed)
		{
			// Without a dialog nothing is counted and 0 is returned.
			if (null == m_completionDialog) return 0;

			int percentage;
			unsafe 
			{
				sbyte* mtbstr = null;
				m_elementsProcessed += (uint)numProcessed;
				uint result = m_elementCount;
				// A zero total reports 100 percent rather than dividing by zero.
				if (result == 0u) {
					percentage = 100;
				} else {
					// The product is computed in double, truncated to uint, then divided in
					// integer math; with a total of 200 and 50 processed, 5000 / 200 gives 25.
					percentage = (int)((uint)((double)m_elementsProcessed * 100.0) / result);
				}
				if (percentage >= this.m_nextUpdatePercentage) {
					if (null != displayMessage) {
						// The message is copied to an unmanaged ANSI buffer for the native call
						// and freed right after it.
						IntPtr pMtbstr = Marshal.StringToHGlobalAnsi(displayMessage);
						mtbstr = (sbyte*)pMtbstr.ToPointer();
					}
					Module1.mdlDialog_completionBarUpdate(m_completionDialog, mtbstr, percentage);
					if (null != mtbstr) {
						IntPtr hGlobal = new IntPtr((void*)mtbstr);
						Marshal.FreeHGlobal(hGlobal);
					}
					// The next threshold is relative to the value just shown; with a step of 10
					// after reporting 25, the dialog next updates at 35 or above.
					this.m_nextUpdatePercentage = this.m_updateStep + percentage;
				}
			}
			return percentage;
		}
	}

	/// <summary>
	/// Pairs a native element reference with its local key; the reference must not be null.
	/// </summary>
	internal class IndexECInstanceInfo {
		private unsafe IElementRef*				m_elementRef;
		private string							m_localKey;

		public unsafe IndexECInstanceInfo(IElementRef* elementRef, string localKey) {
			if (null == elementRef) throw ThrowingPolicy.Apply(new ArgumentNullException("elementRef"));
			m_elementRef = elementRef;
			// Non-empty keys are interned so identical keys across many entries share one string
			// instance; null or empty keys are stored as given.
			if (string.IsNullOrEmpty(localKey)) m_localKey = localKey; else m_localKey = string.Intern(localKey);
		}

		public unsafe IElementRef* Element { get { return m_elementRef; } }

		public string LocalKey { get { return m_localKey; } }
	}

	internal partial class DgnModelIndexer {

		private unsafe DgnModelRef*							m_modelRef;
		/// <summary>
		/// One list of entries per EC class; entries are only appended until Clear empties the
		/// whole map.
		/// </summary>
		private IDictionary<IECClass, IList<IndexECInstanceInfo>>	m_indexByClass;

		/// <summary>
		///  Initializes a new instance of the DgnModelIndexer class which is used for indexing elements in the provided DgnModelRef.
		/// </summary>
		public unsafe DgnModelIndexer(DgnModelRef* modelRef) {
			if (null == modelRef) throw ThrowingPolicy.Apply(new ArgumentNullException("modelRef"));
			m_modelRef = modelRef;
			m_indexByClass = new Dictionary<IECClass, IList<IndexECInstanceInfo>>();
		}

		/// <summary>
		///  Gets this instances current DgnModelRef.
		/// </summary>
		public unsafe DgnModelRef* ModelRef { get { return m_modelRef; } }

		/// <summary>
		/// Appends the element under its class, creating the list on first use of that class;
		/// duplicates are not checked.
		/// </summary>
		public unsafe void IndexItem(IECClass ecClass, IElementRef* elementRef, string localKey) {
			IList<IndexECInstanceInfo> items = null;
			if (null == ecClass) throw ThrowingPolicy.Apply(new ArgumentNullException("ecClass"));
			if (null == elementRef) throw ThrowingPolicy.Apply(new ArgumentNullException("elementRef"));
			items = null;
			// An existing key whose list is null is treated like a missing key and gets a fresh
			// list.
			if (this.m_indexByClass.TryGetValue(ecClass, out items) && null != items) {
				items.Add(new IndexECInstanceInfo(elementRef, localKey));
			} else {
				items = new List<IndexECInstanceInfo>();
				items.Add(new IndexECInstanceInfo(elementRef, localKey));
				this.m_indexByClass[ecClass] = items;
			}
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public static unsafe bool IsAcceptableElement(IElementRef* elementRef, scanCriteria* scanCriteria) {
			if (null == elementRef) throw ThrowingPolicy.Apply(new ArgumentNullException("elementRef"));
			bool result;
			if (null != scanCriteria) {
				// The element counts as acceptable unless the native check returns 1.
				result = (1 != Module1.mdlScanCriteria_checkElement(scanCriteria, elementRef, 0, 0, 1));
			} else {
				// no scan criteria specified, all are acceptable
				result = true;
			}
			return result;
		}

		/// <summary>
		///  Gets a filtered version of the index that satisfies the specified analyzed criteria.
		/// </summary>
		public unsafe IEnumerable<IndexECInstanceInfo> GetFilteredIndex(AnalyzedCriteria analyzedCriteria, scanCriteria* scanCriteria) {
			IList<IndexECInstanceInfo> acceptedIndex = new List<IndexECInstanceInfo>();
			IList<PersistenceStrategy> allStrategies = analyzedCriteria.RelevantStrategies;
			foreach (IECClass currentClass in this.m_indexByClass.Keys) {
				// Check the schema filters
				bool ignore = false;

				foreach (PersistenceStrategy strategy in allStrategies) {
					// Get the filter for the current strategy
					IECDeserializationFilter filter = analyzedCriteria.GetFilter(strategy);
					// Check if the strategy will filter this schema and class
					if (!(filter.AcceptableSchema(currentClass.Schema) && filter.AcceptableClass(currentClass.Schema, currentClass.Name))) { 
						// if any filter decides not too accept it, it doesn't get accepted
						ignore = true;
						break;
					}
				}

				if (ignore) continue;

				foreach (IndexECInstanceInfo currentItem in this.m_indexByClass[currentClass]) {
					if (!IsAcceptableElement(currentItem.Element, scanCriteria)) continue;

					acceptedIndex.Add(currentItem);
				}
			}
			return acceptedIndex;
		}

		/// <summary>
		/// Adds one per accepted element to the class's existing count, or starts it at 1; classes
		/// with no accepted element get no entry. Null criteria fall through to the overload that
		/// adds whole list sizes.
		/// </summary>
		public unsafe void UpdateInstanceCounts(IDictionary<IECClass, int> instanceCounts, scanCriteria* scanCriteria) {
			if (null == instanceCounts) throw ThrowingPolicy.Apply(new ArgumentNullException("instanceCounts"));

			if (null == scanCriteria) { this.UpdateInstanceCounts(instanceCounts); return; }

			foreach (var currentClass in this.m_indexByClass.Keys) {
				foreach (var currentItem in this.m_indexByClass[currentClass]) {
					if (!IsAcceptableElement(currentItem.Element, scanCriteria)) continue;

					if (instanceCounts.ContainsKey(currentClass))
						instanceCounts[currentClass]++;
					else
						instanceCounts[currentClass] = 1;
				}
			}
		}

		/// <summary>
		/// Adds each class's list size to the running total; a class counted 3 with 5 indexed
		/// entries becomes 8.
		/// </summary>
		public void UpdateInstanceCounts(IDictionary<IECClass, int> instanceCounts) {
			if (null == instanceCounts) throw ThrowingPolicy.Apply(new ArgumentNullException("instanceCounts"));
			foreach (var currentClass in this.m_indexByClass.Keys) {
				if (instanceCounts.ContainsKey(currentClass))
					instanceCounts[currentClass] = this.m_indexByClass[currentClass].Count + instanceCounts[currentClass];
				else
					instanceCounts[currentClass] = this.m_indexByClass[currentClass].Count;
			}
		}

		public void Clear() {
			this.m_indexByClass.Clear();
		}
	}

	/// <summary>
	/// Owns the per-cache indexers; the mode chosen in the constructor decides which models may be
	/// indexed at all.
	/// </summary>
	internal class DgnECRepositoryIndexer : IDisposable {

		static string DGNECPLUGIN_INDEXING_OPTIONS = "DGNECPLUGIN_INDEXING_OPTIONS";
		static string DGNECPLUGIN_INDEXING_OPTIONS_ON = "ON";
		static string DGNECPLUGIN_INDEXING_OPTIONS_OFF = "OFF";
		static string DGNECPLUGIN_INDEXING_OPTIONS_READONLY = "READONLY";
		static IList<DgnECRepositoryIndexer>	s_indexers = new List<DgnECRepositoryIndexer>();
		IndexingOptions								m_options;
		IDictionary<IntPtr, DgnModelIndexer>	m_indexByDgnCache;

		private enum IndexingOptions {
			Off = 1,
			On = 0,
			ReadOnly = 2
		}


		public DgnECRepositoryIndexer() {
			this.m_indexByDgnCache = new Dictionary<IntPtr, DgnModelIndexer>();
			// The value is compared case-insensitively by uppercasing; anything other than ON, OFF
			// or READONLY falls back to ReadOnly.
			string configValue = Utils.GetConfigVariableValue(DgnECRepositoryIndexer.DGNECPLUGIN_INDEXING_OPTIONS, 10).ToUpperInvariant();
			if (DgnECRepositoryIndexer.DGNECPLUGIN_INDEXING_OPTIONS_ON == configValue) {
				this.m_options = IndexingOptions.On;
			} else if (DgnECRepositoryIndexer.DGNECPLUGIN_INDEXING_OPTIONS_OFF == configValue) {
				this.m_options = IndexingOptions.Off;
			} else if (DgnECRepositoryIndexer.DGNECPLUGIN_INDEXING_OPTIONS_READONLY == configValue) {
				this.m_options = IndexingOptions.ReadOnly;
			} else {
				this.m_options = IndexingOptions.ReadOnly;
			}
			// Registration in the static list is what lets ResetIndex and ResetIndexForDgnCache
			// reach this instance; Dispose removes it.
			s_indexers.Add(this);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool CanModelBeIndexed(DgnModelRef* modelRef) {
			if (null == modelRef) throw ThrowingPolicy.Apply(new ArgumentNullException("modelRef"));

			// In ReadOnly mode writable models are refused; any mode value outside the three named
			// ones allows indexing.
			switch (this.m_options) {
			case IndexingOptions.Off:
				return false;
			case IndexingOptions.ReadOnly:
				// Only index read-only models in read only mode
				return 1 == Module1.mdlModelRef_isReadOnly(modelRef);
			case IndexingOptions.On:
				return true;
			}
			return true;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool TryGetDgnModelIndexer(DgnModelRef* modelRef, out DgnModelIndexer dgnModelIndexer, out bool indexIsNotLoaded) {
			if (null == modelRef) throw ThrowingPolicy.Apply(new ArgumentNullException("modelRef"));

			dgnModelIndexer = null;
			indexIsNotLoaded = true;

			if (!CanModelBeIndexed(modelRef))
				return false;

			DgnCache* dgnCache = Module1.mdlModelRef_getCache(modelRef);
			if (null == dgnCache) return false;

			IntPtr cachePointer = new IntPtr((void*)dgnCache);
			if (this.m_indexByDgnCache.TryGetValue(cachePointer, out dgnModelIndexer)) {
				indexIsNotLoaded = false;
				return true;
			}

			DgnModelIndexer tempIndexer = new DgnModelIndexer(modelRef); dgnModelIndexer = tempIndexer;
			this.m_indexByDgnCache.Add(cachePointer, tempIndexer);
			// The tracker is attached only when the indexer is created, so each cache pointer gets
			// it once while its entry exists.
			Module1.AttachIndexerDgnCacheTracker(dgnCache);
			return true;
		}

		/// <summary>
		/// Empties and drops the indexer for that cache pointer; an unknown pointer is ignored.
		/// </summary>
		public unsafe void Clear(DgnCache* dgnCache) {
			IntPtr cachePointer;
			DgnModelIndexer dgnModelIndexer = null;
			unsafe {
				cachePointer = new IntPtr((void*)dgnCache);
				bool dgnModelIndexerFound;
				dgnModelIndexer = null;
				dgnModelIndexerFound = this.m_indexByDgnCache.TryGetValue(cachePointer, out dgnModelIndexer);
				if (dgnModelIndexerFound) {
					dgnModelIndexer.Clear();
					this.m_indexByDgnCache.Remove(cachePointer);
				}
			}
		}

		public void ClearAll() {
			foreach (DgnModelIndexer indexer in this.m_indexByDgnCache.Values)
				indexer.Clear();
			this.m_indexByDgnCache.Clear();
		}

		/// <summary>
		/// Applies the per-cache clear to every registered repository indexer.
		/// </summary>
		public static unsafe void ResetIndexForDgnCache(DgnCache* dgnCache) {
			foreach (DgnECRepositoryIndexer indexer in s_indexers)
				indexer.Clear(dgnCache);
		}

		public static void ResetIndex() {
			foreach (DgnECRepositoryIndexer indexer in s_indexers)
				indexer.ClearAll();
		}

		private void DestroyIndexer() {
			FinalizeIndexer();
		}
		private void FinalizeIndexer() {
			this.ClearAll();
			if (s_indexers.Contains(this))
				s_indexers.Remove(this);
		}

		/// <summary>
		/// Both branches end in FinalizeIndexer, which clears every index and unregisters this
		/// instance from the static list.
		/// </summary>
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool includeNonDeterministic) {
			if (includeNonDeterministic) DestroyIndexer(); else FinalizeIndexer();
		}

		/// <summary>
		/// Finalization is suppressed because the cleanup has already run.
		/// </summary>
		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
