using System.Collections.Generic;
using Bentley.DGNECPlugin.MdlHelpers;
using Bentley.ECObjects.Instance;
using Bentley.Ustn;

namespace Bentley.DGNECPlugin
	{
	// The member of DgnModelIndexer that answers a query from the index.
	internal partial class DgnModelIndexer
		{
		/// <summary>
		/// Loads the indexed instances that the query's classes and the scan criteria (null: all) accept and adds those
		/// meeting the where criteria to the results.
		/// </summary>
		public unsafe void ApplyWhereCriteria (DgnModelRef* modelRef, DgnECQueryEvaluator evaluator, ModelScannerCriteria modelScannerCriteria, List<IECInstance> results)
			{
			// A null scanner gives a null criteria pointer, which the index treats as accepting
			// every element.
			scanCriteria* criteria = (null == modelScannerCriteria) ? null : (scanCriteria*)modelScannerCriteria.MdlScanCriteria.ToPointer ();
			foreach (IndexECInstanceInfo item in GetFilteredIndex (evaluator.MainAnalyzedCriteria, criteria))
				{
				// The key uses the root cache with the caller's model.
				ElementKey elementKey = new ElementKey (evaluator.DgnConnection.RootDgnCache, item.Element, modelRef, item.LocalKey);
				IECInstance instance = ECInstancePersistenceManager.LoadECInstance (evaluator.DgnConnection, elementKey, evaluator.InstanceLoadModifiers, null, evaluator.ExtendedParameters);
				// Instances that fail to load come back null and are skipped. Hits are appended
				// without the duplicate check AddOrMergeInstancesOnElement makes.
				if (null != instance && evaluator.EvaluateWhereCriteria (null, instance, evaluator.Query.WhereClause))
					results.Add (instance);
				}
			}
		}
	}
