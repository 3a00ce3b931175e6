using System;
using System.Collections.Generic;

using Bentley.ECObjects.Schema;
using Bentley.ECObjects;
using Bentley.ECObjects.Instance;
using Bentley.EC.Persistence;
using Bentley.EC.Persistence.Query;
using Bentley.ECObjects.XML;
using Bentley.Exceptions;
using Bentley.Collections;
using Bentley.DGNECPlugin.MdlHelpers;
using Bentley.Logging;
using Bentley.Ustn;

namespace Bentley.DGNECPlugin
    {
    /////////////////////////////////////////////////////////////////////////////////////////////////////
    // DgnECQueryEvaluator     9/2009
    /////////////////////////////////////////////////////////////////////////////////////////////////////
    internal partial class DgnECQueryEvaluator : EvaluationHelper
        {
        private Dictionary <ECInstanceIdExpression, bool> m_isPartial;  // maps an ECInstanceId expression to a bool indicating whether it is a partial expression (i.e. is not constrained to a single ElementKey)
        //input parameters
        private ECQuery               m_query;
        private DgnRepositoryConnection m_dgnConnection;
        private LoadModifiers         m_loadModifiers;            // Specified in the call to ECManager::GetInstances
        private IExtendedParameters    m_extendedParameters;       // Specified in the call to ECManager::GetInstances
        private DgnECRepository        m_dgnECRepository;          // Cache the DgnECRepository for faster access.
        private ModelScannerCriteria   m_modelScannerCriteria;     // These criteria specify the values to be queried from the MDL API. All EC names are converted into MDL values. 
        private AnalyzedCriteria       m_analyzedCriteria;         // These criteria specify the EC classes, PersistenceStrategies, etc. relevant to the query. All values are in terms of ECClasses. Any MDL values from the query are converted either directly to ECValues or to instance ids.
        private bool                   m_isSpecialQuery;           // A SpecialQuery isn't a search for an ECClass instance, but some other aspect of the DgnECPersistence. See <DgnECSubAPI/QueryModels.h>
        private unsafe DgnModelRef*    m_queryModelFilter;         // A filter identifying the model to query for elements as opposed to selecting all elements from the DGN file. If set to nullptr all elements will be scanned.
        private Dictionary <RelatedCriterion, QueryTraversalFilter> m_filtersByRelatedCriterion;
        private Dictionary <RelatedInstanceSelectCriteria, QueryTraversalFilter> m_filtersByRelatedSelectCriteria;
        private Dictionary <PersistenceStrategy, Dictionary <SelectCriteria, RelatedInstanceKeysGatherer>> m_gathererCacheByStrategy;

        /// <summary>  A filter identifying the model to query for elements as opposed to selecting all elements from the DGN file. </summary>
        public unsafe DgnModelRef* QueryModelFilter
            {
            get {return m_queryModelFilter;}
            }
        /// <summary>  A filter identifying the model to query for elements was specified. </summary>
        public unsafe bool IsModelFilterDefined
            {
            get
            {
            return null != m_queryModelFilter;
            }
            }
        /// <summary>  A SpecialQuery isn't a search for an ECClass instance, but some other aspect of the DgnECPersistence. See <DgnECSubAPI/QueryModels.h> </summary>
        public bool IsSpecialQuery
            {
            get
                {
                return m_isSpecialQuery;
                }
            }

        public bool SelectInstanceLabel 
            {
            get
                {
                return m_query.ExtendedData.ContainsKey ("SelectInstanceLabel");
                }        
            }
        /// <summary>Sets the LoadProperties property for the MainAnalyzedCriteria. </summary>
        public bool LoadProperties
            {
            set
                {
                m_analyzedCriteria.LoadProperties (value);
                }
            }

        public ECQuery Query { get { return m_query; } }
        public ModelScannerCriteria ModelScanCriteria { get { return m_modelScannerCriteria; } }
        public DgnRepositoryConnection DgnConnection { get { return m_dgnConnection; } }
        public LoadModifiers InstanceLoadModifiers { get { return m_loadModifiers; } }
        public IExtendedParameters ExtendedParameters 
            {
            get 
                { 
                if (null == m_extendedParameters)
                    m_extendedParameters = Bentley.Collections.ExtendedParameters.Create();

                return m_extendedParameters; 
                }
            }
        public AnalyzedCriteria MainAnalyzedCriteria { get { return m_analyzedCriteria; } }

        /// <summary>Evaluates whether the given instance has an instance id matching the given instanceIdExpression. Note that unlike other evaluation functions, a partial 
        /// instance id expression can be matched against multiple criteria in the WHERE clause (The expression must be evaluated against all).</summary>
        public override bool EvaluateECInstanceIdExpression (IECInstance instance, ECInstanceIdExpression instanceIdExpression)
            {
            // First call to base to handle ANY operator, if present
            if (true == base.EvaluateECInstanceIdExpression (instance, instanceIdExpression))
                return true;

            // If we already had a *complete* match by ElementKey, then we should always discard instances which aren't exactly equal.
            // This check is being performed here rather than in the AnalyzedCriteria::EvaluateWhereCriteria since the instance id expression objects are needed for the check.
            bool isPartialMatch;
            if (!m_isPartial.TryGetValue (instanceIdExpression, out isPartialMatch))
                {
                bool result = IsPartialMatch (instance.InstanceId, instanceIdExpression, out isPartialMatch);
                m_isPartial[instanceIdExpression] = isPartialMatch;
                return result;
                }
            else
                {
                if (!isPartialMatch)
                    return false;
                else
                    return IsPartialMatch (instance.InstanceId, instanceIdExpression, out isPartialMatch);
                }
            }
        
        private static bool IsPartialMatch (string candidateInstanceId, ECInstanceIdExpression instanceIdExpression, out bool isPartial)
            {
            isPartial = false;
            string[] instanceIdSet = instanceIdExpression.InstanceIdSet;
            for (int i = 0; i < instanceIdSet.Length; i++)
                {
                string expressionInstanceId = instanceIdSet [i];
                if (-1 == expressionInstanceId.IndexOf (DgnECPersistence.LocalKeySeparator, DgnECPersistence.InstanceIdPrefix.Length, StringComparison.OrdinalIgnoreCase))
                    {
                    isPartial = true;
                    if (candidateInstanceId.StartsWith (expressionInstanceId, StringComparison.OrdinalIgnoreCase))
                        return true;                
                    }
                }
            return false;
            }

        /// <summary>Evaluates whether the given instance satisfies the given RelatedCriterion</summary>
        public override bool EvaluateRelationalExpression (IECInstance instance, IECModel model, RelatedCriterion relatedCriterion)
            {
            return LoadAndEvaluateRelatedInstancesForWhereCriteria (instance, model, relatedCriterion);
            }
        /// <summary>Gets a cached filter constructed from the relevant PersistenceStrategies for the given RelatedCriterion, or null if there are no relevant PersistenceStrategies. </summary>
        public QueryTraversalFilter GetFilterForRelatedWhereCriterion (RelatedCriterion relatedCriterion)
            {
            QueryTraversalFilter queryFilter = null;
            if (null == m_filtersByRelatedCriterion)
                m_filtersByRelatedCriterion = new Dictionary<RelatedCriterion, QueryTraversalFilter>();

            if (m_filtersByRelatedCriterion.TryGetValue (relatedCriterion, out queryFilter))
                return queryFilter;

            List<SearchClass> searchClasses = new List<SearchClass>();
            QueryRelatedClassSpecifier queryRelatedClassSpecifier = relatedCriterion.RelatedClassSpecifier;
            searchClasses.Add (new SearchClass (queryRelatedClassSpecifier.RelatedClass, queryRelatedClassSpecifier.IsRelatedPolyMorphic));
            AnalyzedCriteria analyzedCriteria = new AnalyzedCriteria (m_dgnConnection, searchClasses, new SelectCriteria (false), relatedCriterion.RelatedWhereCriteria, null, false, 0);
            if (1 != analyzedCriteria.RelevantStrategies.Count)
                throw new ProgrammerException ("For a single ECClass, there should only be one PersistenceStrategy. " +
                    "Derived ECClasses must also be handled by the same PersistenceStrategy. " +
                    "SearchClass = " + searchClasses[0].Class + ", IsPolymorphic=" + searchClasses[0].IsPolymorphic);

            queryFilter = analyzedCriteria.GetFilter (analyzedCriteria.RelevantStrategies[0]);
            m_filtersByRelatedCriterion.Add (relatedCriterion, queryFilter); // Cache it for future use
            return queryFilter;
            }
        /// <summary>Gets a cached filter constructed from the relevant PersistenceStrategies for the related class specified by the given criteria.</summary>
        public IECDeserializationFilter GetFilter (RelatedInstanceSelectCriteria relatedSelectCriteria)
            {
            QueryTraversalFilter filter = null;
            if (null == m_filtersByRelatedSelectCriteria)
                m_filtersByRelatedSelectCriteria = new Dictionary<RelatedInstanceSelectCriteria, QueryTraversalFilter>();

            filter = null;
            if (m_filtersByRelatedSelectCriteria.TryGetValue (relatedSelectCriteria, out filter))
                {
                return filter;
                }

            IECClass relatedClass = relatedSelectCriteria.RelatedClassSpecifier.RelatedClass;
            bool isPolymorphic = relatedSelectCriteria.RelatedClassSpecifier.IsRelatedPolyMorphic;
            List<SearchClass> searchClasses = new List<SearchClass>(1);
            searchClasses.Add (new SearchClass (relatedClass, isPolymorphic));

            AnalyzedCriteria analyzedCriteria = new AnalyzedCriteria (m_dgnConnection, searchClasses, relatedSelectCriteria, null, null, SelectInstanceLabel, m_loadModifiers);

            string errorMsg;
            if ((1 < analyzedCriteria.RelevantStrategies.Count) && (searchClasses.Count == 1) && (searchClasses[0].Class == StandardClassesHelper.AnyClass))
                {
                PersistenceStrategy strategyWithData = null;
                errorMsg = "DgnECQueryEvaluator::GetFilter: Multiple strategies were found for 'AnyClass': ";
                foreach (var relevantStrategy in analyzedCriteria.RelevantStrategies)
                    {
                    // PropertyEnabler strategy processes the same elements as other custom strategy, so we avoid getting filter of the PropertyEnabler strategy.
                    if ((null == filter) && (typeof (PropertyEnablerPersistenceStrategies) != relevantStrategy.GetType ()))
                        {
                        filter = analyzedCriteria.GetFilter (relevantStrategy);
                        m_filtersByRelatedSelectCriteria.Add (relatedSelectCriteria, filter);
                        strategyWithData = relevantStrategy;
                        }

                    errorMsg += (relevantStrategy.GetType().Name + "; ");
                    }

                errorMsg += " We can return filter only of one strategy. Chosen strategy: " + strategyWithData.GetType().Name;

                DgnECRepository.Log.warning(errorMsg);
                DgnECRepository.Log.warning("Usually it happens if we have PropertyEnabler schemas enabled. We need to find a better way to deal with this case.");
                }
            else if (1 != analyzedCriteria.RelevantStrategies.Count)
                {
                errorMsg = "For a single ECClass, there should only be one PersistenceStrategy. " +
                    "Derived ECClasses must also be handled by the same PersistenceStrategy. " +
                    "SearchClass = " + searchClasses[0].Class.Name +
                    ", IsPolymorphic=" + searchClasses[0].IsPolymorphic;
                throw new ProgrammerException (errorMsg);
                }
            else
                {
                filter = analyzedCriteria.GetFilter (analyzedCriteria.RelevantStrategies [0]);
                // Cache it for future use
                m_filtersByRelatedSelectCriteria.Add (relatedSelectCriteria, filter);
                }

            return filter;
            }

        /// <summary>Gets a cached RelatedInstanceKeysGatherer </summary>
        public RelatedInstanceKeysGatherer GetRelatedInstanceGatherer (PersistenceStrategy strategy, SelectCriteria selectCriteria)
            {
            RelatedInstanceKeysGatherer gatherer = null;
            Dictionary <SelectCriteria, RelatedInstanceKeysGatherer> gathererCacheByStrategy = null;
            if (!m_gathererCacheByStrategy.TryGetValue (strategy, out gathererCacheByStrategy))
                {
                gathererCacheByStrategy = new Dictionary<SelectCriteria, RelatedInstanceKeysGatherer>();
                m_gathererCacheByStrategy.Add (strategy, gathererCacheByStrategy);
                }

            if (gathererCacheByStrategy.TryGetValue (selectCriteria, out gatherer))
                return gatherer;

            // Construct a new gatherer and add it to the cache
            gatherer = new RelatedInstanceKeysGatherer (m_dgnConnection);
            gathererCacheByStrategy.Add (selectCriteria, gatherer);

            foreach (RelatedInstanceSelectCriteria relatedSelectCriteria in selectCriteria.SelectedRelatedInstances)
                {
                IECRelationshipClass relationshipClass = relatedSelectCriteria.RelatedClassSpecifier.RelationshipClass;
                // Only add this relationship to the gatherer if it is relevant to the strategy being searched. For example: Suppose the related
                // criterion specifies relationship 'X', and there are 2 subclasses: 'A' and 'B' which override the strategyId. Only relationship
                // instances of 'A' should be selected when searching 'A', and none when 'B'.
                if (strategy == m_dgnConnection.GetStrategy (relationshipClass.Schema))
                    gatherer.AddRelationshipFilter (relatedSelectCriteria);
                }

            return gatherer;
            }

        /// <summary>Tests whether a predefined set of related instances satisfies the RelatedCriionsWhereCriteria, loading those instances from the DgnFile if not defined. </summary>
        public unsafe bool LoadAndEvaluateRelatedInstancesForWhereCriteria (IECInstance instance, IECModel model, RelatedCriterion relatedCriterion)
            {
            if (null == instance || null == instance.InstanceId)
                throw new ProgrammerException ("instance and its InstanceId must be non-null.");

            RelatedClassSpecifier relationship = relatedCriterion.RelatedClassSpecifier;
            Boolean isRelationshipPolyMorphic  = relatedCriterion.RelatedClassSpecifier.IsRelationshipPolyMorphic;

            // Get the relationship instances between 'this' element and the related instances. Instances derived from the relationship are not included.
            ElementKey elementKey;
            if (instance.TryGetNamedValue<ElementKey> (ElementKeyAccessor.Name, out elementKey))
                {
                if (!elementKey.LocalKeyDefined)
                    elementKey.LocalKey = Utils.GetLocalKey (instance.InstanceId);
                }
            else
                elementKey    = Utils.GetElementKey (m_dgnConnection, instance.InstanceId);
            IList<RelatedElementKey> relationshipInstanceKeys = m_dgnECRepository.GetRelatedElementKeys (m_dgnConnection, elementKey, relationship, isRelationshipPolyMorphic, m_extendedParameters);
            Utils.Assert (null != relationshipInstanceKeys);

            // Check the related instances to see if their information matches
            QueryTraversalFilter queryFilter = null;
            foreach (RelatedElementKey relatedElementKey in relationshipInstanceKeys)
                {
                IECInstance         relatedInstance;  // The related instance which matches the query criteria

                // Don't load the related element if a partial instance id is defined which references the related element.
                ECInstanceIdExpression instanceIdExpression = null;
                if (relatedElementKey.ElementKey.LocalKeyDefined && EvaluationHelper.IsConstrainedByInstanceId (relatedCriterion.RelatedWhereCriteria, out instanceIdExpression))
                    {
                    // Note that ECInstancesAreIdentical was updated to accurately represent equality of compound ECInstanceIds
                    if (!EvaluateECInstanceIdExpression (Utils.CreateInstanceId (m_dgnConnection, relatedElementKey.ElementKey.ElementModel, relatedElementKey.ElementKey.ElementRef, relatedElementKey.ElementKey.LocalKey), instanceIdExpression))
                        continue;
                    else
                        return true;
                    }

                // Load the related instance with WhereCriteria applied
                if (null == queryFilter)
                    queryFilter = GetFilterForRelatedWhereCriterion (relatedCriterion);
                IList<string> propertiesToSelect = queryFilter.SelectedPropertyNames;
                relatedInstance = m_dgnECRepository.LoadECInstanceForElementKey (m_dgnConnection, relatedElementKey.ElementKey, LoadModifiers.None, propertiesToSelect, m_extendedParameters);
                if (null == relatedInstance)
                    continue;

                // A filter operates in 2 ways: 1) Pre-processing which may suppress loading properties or classes. 2) Discarding 'deserialized' instances if they don't satisfy a condition.
                // Note that ConstraintsCheckerFilter is used to enforce cardinalities not traversal filtering.

                // First apply pre-processing requirement from the filter (which avoids property validation and conversion)
                if (false == queryFilter.AcceptableClass (relatedInstance.ClassDefinition.Schema, relatedInstance.ClassDefinition.Name))
                    continue;

                // Now apply the predicate part of the filter. This is purely a user defined condition.
                if (EvaluateWhereCriteria (model, relatedInstance, relatedCriterion.RelatedWhereCriteria))
                    return true;
                }

            return false;
            }
        }
    }
