/*
 * Sets up a DgnECQueryEvaluator for one query on a connection. It stores the repository,
 * connection, query, load modifiers, extended parameters and scanner criteria, and gives each
 * lookup table an empty dictionary. It takes an optional model filter from the query's extended
 * data. It then analyzes the search classes and clauses into AnalyzedCriteria, whose
 * instance-count flag marks the query as special.
 */
using System;
using System.Collections.Generic;
using Bentley.Collections;
using Bentley.EC.Persistence;
using Bentley.EC.Persistence.Query;
using Bentley.DGNECPlugin.MdlHelpers;
using Bentley.Ustn;

namespace Bentley.DGNECPlugin
    {
    // The constructor of DgnECQueryEvaluator.
    internal partial class DgnECQueryEvaluator
        {
        /// <summary>
        /// An evaluator of the query on the connection: analyzes its search classes (a special query is one for
        /// instance counts) and takes the model filter from the query's extended data.
        /// </summary>
        public unsafe DgnECQueryEvaluator (DgnECRepository dgnECRepository, DgnRepositoryConnection dgnConnection, ECQuery query, int pageSize,
                                           LoadModifiers loadModifiers, IExtendedParameters extendedParameters, ModelScannerCriteria modelScannerCriteria)
            {
            m_dgnECRepository = dgnECRepository;
            m_dgnConnection = dgnConnection;
            m_query = query;
            m_loadModifiers = loadModifiers;
            m_extendedParameters = extendedParameters;
            m_modelScannerCriteria = modelScannerCriteria;
            // These dictionaries start empty for each evaluator, keyed by instance-id expression,
            // related criterion, related select criteria and persistence strategy.
            m_isPartial = new Dictionary<ECInstanceIdExpression, bool> ();
            m_filtersByRelatedCriterion = new Dictionary<RelatedCriterion, QueryTraversalFilter> ();
            m_filtersByRelatedSelectCriteria = new Dictionary<RelatedInstanceSelectCriteria, QueryTraversalFilter> ();
            m_gathererCacheByStrategy = new Dictionary<PersistenceStrategy, Dictionary<SelectCriteria, RelatedInstanceKeysGatherer>> ();

            object modelFilter;
            // A filter is kept only when the extended data holds a boxed IntPtr under the
            // model-filter key. A missing key, or a value of another type such as a boxed long,
            // leaves m_queryModelFilter null.
            m_queryModelFilter = (query.ExtendedData.TryGetValue (DgnECPersistence.ECQueryExtendedDataKey_ModelFilter_AsIntPtr, out modelFilter) && modelFilter is IntPtr)
                ? (DgnModelRef*)((IntPtr)modelFilter).ToPointer () : null;

            List<SearchClass> searchClasses = new List<SearchClass> ();
            // A search class is flagged polymorphic only when the query also lists it among its
            // polymorphic search classes.
            foreach (Bentley.ECObjects.Schema.IECClass searchClass in query.SearchClasses)
                searchClasses.Add (new SearchClass (searchClass, query.PolymorphicSearchClasses.Contains (searchClass)));

            m_analyzedCriteria = new AnalyzedCriteria (dgnConnection, searchClasses, query.SelectClause, query.WhereClause, query.OrderBy, SelectInstanceLabel, loadModifiers);
            // A query that asks for instance counts is the special query.
            m_isSpecialQuery = m_analyzedCriteria.IsInstanceCountQuery;
            }
        }
    }
