using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;

using System.Security.Permissions;

using Bentley.ECObjects;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.XML;
using Bentley.EC.Persistence;
using Bentley.EC.Persistence.Query;
using Bentley.ECObjects.Standards;
using Bentley.Exceptions;

namespace Bentley.DGNECPlugin
{
    //
    // AnalyzedCriteria
    //
    internal class AnalyzedCriteria
    {
        private DgnRepositoryConnection m_dgnConnection;
        private static List<string> s_emptyPropertyList = new List<string>(0);
        private IList<string> m_properties;
        private IList<PersistenceStrategy> m_relevantStrategies;
        private bool m_isInstanceCountQuery;
        IDictionary<PersistenceStrategy, IDictionary<IECSchema, bool>> m_acceptableSchemasByStrategy;
        IDictionary<PersistenceStrategy, IDictionary<QualifiedECClassName, IECClass>> m_acceptableClassesByStrategy;
        IDictionary<PersistenceStrategy, QueryTraversalFilter> m_filtersByStrategy;

        

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="dgnConnection">dgnConnection</param>
        /// <param name="searchClasses">search classes</param>
        /// <param name="selectCriteria">select criteria, null if select all properties</param>
        /// <param name="whereCriteria">where criteria, null if there is no where criteria</param>
        /// <param name="orderByCriterion">order by criterion, null if there is no order clause</param>
        public AnalyzedCriteria(DgnRepositoryConnection dgnConnection, IEnumerable<SearchClass> searchClasses, SelectCriteria selectCriteria, WhereCriteria whereCriteria, 
            OrderByCriterion orderByCriterion, bool loadInstanceLabelProperty, LoadModifiers loadModifiers)
        {
            m_dgnConnection = dgnConnection;
            m_properties = null;

            IList<string> whereNames = GetPropertyNamesForWhereClause(whereCriteria);
            IList<string>labelNames = null;

            // A null selectCriteria counts as select-all. In that case m_properties stays null
            // unless order-by or where names are added below.
            bool selectAll = (null == selectCriteria) || selectCriteria.SelectAllProperties;
            if (!selectAll)
                {
                if (loadInstanceLabelProperty)
                    {
                    labelNames = GetPropertyNamesForInstanceLabel(searchClasses);
                    }

                // GetPropertyNamesForWhereClause and GetPropertyNamesForInstanceLabel return null
                // rather than an empty list, so these null tests also cover the case where they
                // found nothing. The shared empty list then means "load no properties".
                if (null == whereNames && null == labelNames
                    && (null == selectCriteria.SelectedProperties || 0 == selectCriteria.SelectedProperties.Count))
                    {
                    m_properties = s_emptyPropertyList;
                    }
                else
                    {
                        {
                        m_properties = new List<string>();

                        if (null != selectCriteria.SelectedProperties)
                            {
                            foreach (IECProperty ecProperty in selectCriteria.SelectedProperties)
                                {
                                m_properties.Add(ecProperty.Name);
                                AddPropertiesOfDeeperStructures(ecProperty, m_properties);
                                }
                            }
                        AppendNames(labelNames);
                        }
                    }
                }

            if (null != orderByCriterion 
                && orderByCriterion.Count > 0)
                {
                // The shared static empty list must never be added to, so it is swapped for a
                // fresh list before order-by names are appended. A null list is also replaced
                // here, which turns "load everything" into a list of just the order-by properties;
                // SelectAllProperties on the filter still carries the select-all choice.
                if (null == m_properties || s_emptyPropertyList == m_properties)
                    {
                    m_properties = new List<string>(0);
                    }
                orderByCriterion.Reset();
                while (orderByCriterion.MoveNext())
                    {
                    // properties to load must inlude the order by properties even if it is not on the select list.
                    if (false == m_properties.Contains(orderByCriterion.Current.PropertyAccessor))
                        {
                        m_properties.Add(orderByCriterion.Current.PropertyAccessor);
                        }
                    }
                }

            // No null or shared-list check is needed before AppendNames. When whereNames is not
            // null, the empty-list branch at the select step was not taken, so m_properties is
            // either null (replaced here) or a list owned by this instance.
            if (null != whereNames )
                {
                if ( null == m_properties )
                    {
                    m_properties = new List<string>(0);
                    }
                AppendNames(whereNames);
                }


            // if any search class is any class, include all strategies.
            foreach (SearchClass searchClass in searchClasses)
                {
                // AnyClass anywhere in the search classes outweighs every other class. Every
                // registered strategy gets a filter built from the property list only. The
                // acceptable class and schema dictionaries are never created, and
                // IsInstanceCountQuery stays false.
                if (StandardClassesHelper.AnyClass == searchClass.Class)
                    {
                    m_relevantStrategies = new List<PersistenceStrategy>();
                    m_filtersByStrategy = new Dictionary<PersistenceStrategy, QueryTraversalFilter>(); ;
                    foreach (PersistenceStrategy strategy in m_dgnConnection.RegisteredStrategies)
                        {
                        m_relevantStrategies.Add(strategy);

                        QueryTraversalFilter filter = new QueryTraversalFilter(m_properties, loadModifiers);
                        filter.SelectAllProperties = selectAll;
                        m_filtersByStrategy.Add(strategy, filter);
                        }
                    return;  // no optimization
                    }
                }

            // analyze search class into dictionaries that are each indexed by persistence strategy type.
            bool isInstanceCountQuery = AnalyzeSearchClasses(searchClasses);

            if (false == isInstanceCountQuery)
                {
                m_filtersByStrategy = new Dictionary<PersistenceStrategy, QueryTraversalFilter>();
                // This list is empty when ProcessClass skipped every search class because no
                // strategy was found for its schema. It is also empty when there were no search
                // classes. The filters then accept every schema of every registered strategy.
                if (m_relevantStrategies.Count == 0 )
                    {
                    // create a filter for ecinstance case
                    foreach (PersistenceStrategy strategy in m_dgnConnection.RegisteredStrategies)
                        {
                        m_relevantStrategies.Add(strategy);

                        IDictionary<IECSchema, bool> classes = new Dictionary<IECSchema,bool>();
                        foreach (IECSchema schema in m_dgnConnection.GetSchemas(strategy))
                            {
                            classes.Add(schema, true);
                            }
                        // Add cannot collide here. ProcessClass always adds a strategy to both
                        // acceptable dictionaries together, and the relevant strategies come from
                        // the keys of the class dictionary. So an empty strategy list means both
                        // dictionaries are empty.
                        m_acceptableSchemasByStrategy.Add(strategy, classes);

                        QueryTraversalFilter filter = new QueryTraversalFilter(classes, m_properties, loadModifiers);
                        filter.SelectAllProperties = selectAll;
                        m_filtersByStrategy.Add(strategy, filter);
                        }
                    return;  // no optimization
                    }

                // otherwise create classid filter 
                foreach (PersistenceStrategy strategy in RelevantStrategies)
                    {
                    // Both lookups succeed because every relevant strategy was taken from
                    // m_acceptableClassesByStrategy.Keys, and ProcessClass added the same key to
                    // m_acceptableSchemasByStrategy.
                    QueryTraversalFilter filter = new QueryTraversalFilter(m_acceptableSchemasByStrategy[strategy], m_acceptableClassesByStrategy[strategy], m_properties, loadModifiers);
                    filter.SelectAllProperties = selectAll;
                    m_filtersByStrategy.Add(strategy, filter);
                    }
                }

            }//AnalyzedCriteria

        /// <summary>
        /// Add property names for all nested properties of ecProperty's struct type, recursively.
        /// </summary>
        /// <param name="ecProperty">the property to examine</param>
        /// <param name="propertiesList">the list to add the properties to</param>
        private static void AddPropertiesOfDeeperStructures(IECProperty ecProperty, IList<string> propertiesList)
            {
            if (null == ecProperty || null == propertiesList)
                {
                return;
                }

            // if the property is primitive, there is no deeper class.
            IECClass ecClass = ecProperty.Type as IECClass;
            // A property can name a struct class directly, be an array of struct classes, or be
            // primitive or an array of primitives. Only the first two lead to nested names.
            if (null == ecClass)  // not a class?
                {
                // could be either:
                // 1. array of ECClass
                // 2. primitive or array of primitive.
                IECArrayType ecArrayType = ecProperty.Type as IECArrayType;
                if (null == ecArrayType)   // not an array? must be primitive. don't go any deeper.
                    {
                    return;
                    }

                // but maybe an array of structs?
                ecClass = ecArrayType.ElementType as IECClass;
                if (null == ecClass)   // no, it's an array of primitive. don't go any deeper.
                    {
                    return;
                    }
                }

            // Nested names are added unqualified and without a duplicate check. Two structs
            // sharing a member name put that name in the list twice.
            foreach (IECProperty classProperty in ecClass)
                {
                propertiesList.Add(classProperty.Name);
                AddPropertiesOfDeeperStructures(classProperty, propertiesList);
                }
            }

        /// <summary>
        /// Get properties referred to by the given WhereCriteria if there is one.
        /// </summary>
        /// <param name="whereCriteria">the where criteria, or null if there is none (always TRUE)</param>
        /// <returns>A list of properties referenced by the where clause, or null if none, eg if there is no where clause.</returns>
        private static IList<string> GetPropertyNamesForWhereClause(WhereCriteria whereCriteria)
            {
            if (null == whereCriteria || whereCriteria.Count == 0)
                {
                return null; // equivalent to empty list.
                }

            IList<string> whereNames = new List<string>();
            for (int index = 0; index < whereCriteria.Count; index++)
                {
                // Only property expressions that have a left-side property add names. Other
                // entries in the where criteria add nothing.
                PropertyExpression propertyExpression = whereCriteria[index] as PropertyExpression;
                if (null != propertyExpression)
                    {
                    IECProperty leftSideProperty = propertyExpression.LeftSideProperty;
                    if (null != leftSideProperty)
                        {
                        whereNames.Add(leftSideProperty.Name);
                        AddPropertiesOfDeeperStructures(leftSideProperty, whereNames);
                        }
                    }
                }
            // Returning null for an empty list lets the constructor treat "no where clause" and
            // "no named properties" the same way.
            return (whereNames.Count > 0) ? whereNames : null;  // don't return empty list
            }

        /// <summary>
        /// Get properties referred to by the class objects (via callback) if any are defined.
        /// </summary>
        /// <param name="searchClasses">the classes to search for label properties.</param>
        /// <returns>a list of label properties or null if there are none.</returns>
        private static IList<string> GetPropertyNamesForInstanceLabel(IEnumerable<SearchClass> searchClasses)
            {
            IList<string> propertyNames = new List<string>();
            foreach (SearchClass searchClass in searchClasses)
                {
                string propertyName = InstanceLabel.GetPropertyName(searchClass.Class);
                if (null != propertyName)
                    {
                    propertyNames.Add(propertyName);
                    }
                }
            // Classes with no instance label property add nothing. Null is returned when no search
            // class defines one.
            return (propertyNames.Count > 0) ? propertyNames : null;  // don't return empty list
            }

        /// <summary>
        /// append the contents of one list to another
        /// </summary>
        /// <param name="propertyNames">list to append, not null</param>
        private void AppendNames(IList<string> propertyNames)
            {
            // Names already in m_properties are skipped. When propertyNames is not null,
            // m_properties must already be a list the caller may add to.
            if (null != propertyNames )
                {
                foreach (string name in propertyNames)
                    {
                    if (false == m_properties.Contains(name))
                        {
                        m_properties.Add(name);
                        }
                    }
                }
            }  // AppendNames

        /// <summary>
        /// Read-only accessor for relevant strategies that could handle the search criteria.
        /// </summary>
        public IList<PersistenceStrategy> RelevantStrategies
            {
            get { return m_relevantStrategies; }
            }

        /// <summary>
        /// Read-only accessor for whether this is an instance count query.
        /// </summary>
        public bool IsInstanceCountQuery
            {
            get { return m_isInstanceCountQuery; }
            }

        /// <summary>
        /// Accessor for the search filter to use.
        /// </summary>
        /// <param name="strategy">the persistence strategy to reference into the filter list.</param>
        /// <returns>the filter to use.</returns>
        public QueryTraversalFilter GetFilter(PersistenceStrategy strategy)
            {
            // The Dictionary indexer throws KeyNotFoundException for a strategy that has no
            // filter.
            return m_filtersByStrategy[strategy];
            }

        /// <summary>
        /// Insert an ECClass into the known acceptable classes by storage.
        /// </summary>
        /// <param name="ecClass">the ecClass</param>
        public void ProcessClass(IECClass ecClass)
            {
            PersistenceStrategy strategy;

            IDictionary<QualifiedECClassName, IECClass> classes = null;
            IDictionary<IECSchema, bool> classesBySchema = null;

            strategy = m_dgnConnection.GetStrategy(ecClass.Schema);

            // A class whose schema has no strategy in this connection is skipped with only a debug
            // log, and no filter is built for it.
            if (null == strategy)
                {
                DgnECRepository.Log.debug("Skipping ECClass \"" + ecClass + "\" because no PersistenceStrategy was found in this connection for its ECSchema: \"" + ecClass.Schema.FullName + "\".");
                return;
                }

            if (false == m_acceptableClassesByStrategy.TryGetValue(strategy, out classes))
                {
                classes = new Dictionary<QualifiedECClassName, IECClass>();
                m_acceptableClassesByStrategy.Add(strategy, classes);
                }

            if (false == m_acceptableSchemasByStrategy.TryGetValue(strategy, out classesBySchema))
                {
                classesBySchema = new Dictionary<IECSchema, bool>();
                m_acceptableSchemasByStrategy.Add(strategy, classesBySchema);
                }

            QualifiedECClassName fqcn = new QualifiedECClassName(ecClass.Schema, ecClass.Name);
            // A duplicate search class is reported and not added again. The first IECClass stored
            // for that name is kept.
            if (classes.ContainsKey(fqcn))
                {
                DgnECRepository.Log.warning("ECQuery contains at least one duplicated SearchClass: " + ecClass.Schema.Name + ":" + ecClass.Name);
                }
            else
                {
                classes.Add(fqcn, ecClass);
                }

            // don't add the same schema twice.
            if (false == classesBySchema.ContainsKey(ecClass.Schema))
                {
                #pragma warning disable 219
                // The local exists only to touch StrategyManager.Instance before the static
                // GetPersistenceStrategy call. Warning 219 (assigned but never used) is suppressed
                // for that reason.
                StrategyManager temp = StrategyManager.Instance; // ensure it's there.
                #pragma warning restore

                // we don't want to cache off the result (strategy in this case) of GetPersistenceStrategy
                // because we've already queried for the strategy.
                PersistenceStrategy persistenceStrategy = StrategyManager.GetPersistenceStrategy(m_dgnConnection, ecClass.Schema);
                if (null == persistenceStrategy)
                    {
                    throw ThrowingPolicy.Apply(new ProgrammerException("ECSchema \"" + ecClass.Schema + "\" is not supported in this connection, but StrategyManager::GetPersistenceStrategy should have throw an exception if the connection does not handle that ECSchema."));
                    }
                classesBySchema.Add(ecClass.Schema, true);
                }
            }// ProcessClass

        /// <summary>
        /// Process and insert any acceptable derived classes of an ECClass into the search.
        /// </summary>
        /// <param name="ecClass">the search class of the query</param>
        public void ProcessDerivedClasses(IECClass ecClass)
            {
            IList<IECClass> derivedClasses = null;

            // A null cache means precomputation is disabled. In that case derived classes are
            // worked out on every call and not stored.
            IDictionary<IECClass, IList<IECClass>> schemaAnalyzerCache = m_dgnConnection.GetSchemaAnalyzerCache(ecClass.Schema);

            if (null == schemaAnalyzerCache
                || false == schemaAnalyzerCache.TryGetValue(ecClass, out derivedClasses))
                {
                // we didn't have it precomputed, need to do the work now.
                ECSchemaAnalyzer analyzer = m_dgnConnection.GetSchemaAnalyzer(ecClass.Schema);
                if (null == analyzer)
                    {
                    throw ThrowingPolicy.Apply(new EnvironmentalException("Could not obtain an ECSchemaAnalyzer for ECSchema \"" + ecClass.Schema.Name + "\"."));
                    }
                derivedClasses = analyzer.GetClassDescriptor(ecClass.Schema.Name, ecClass.Name).GetDerivedClasses();
                // if precomputed was enabled, update the cache.
                if (null != schemaAnalyzerCache)
                    {
                    schemaAnalyzerCache.Add(ecClass, derivedClasses);
                    }
                }

            // Each derived class goes through ProcessClass only. ProcessDerivedClasses is not
            // called again for it, so the list returned by GetDerivedClasses sets how deep the
            // search goes.
            foreach (IECClass derivedClass in derivedClasses)
                {
                ProcessClass(derivedClass);
                }
            }// ProcessDervedClasses

        /// <summary>
        /// Look for instance counts and select all. Do the work of getting the class counts. 
        /// </summary>
        /// <param name="searchClasses">the ecquery search classes</param>
        /// <returns>true if it is optimized for an instance count or select all</returns>
        public bool CheckForSpecialQuery(IEnumerable<SearchClass> searchClasses)
            {
            
            int soleClassCount = 0;
            foreach (SearchClass searchClass in searchClasses)
                {
                IECClass ecClass = searchClass.Class;

                if (StandardClassesHelper.InstanceCountClass == ecClass)
                    {
                    m_isInstanceCountQuery = true;
                    }
                soleClassCount++;
                }

            // for now, be strict in how we process an instance count query
            if (m_isInstanceCountQuery)
                {
                // The count covers every search class, not only InstanceCountClass. An instance
                // count query must therefore have exactly one search class.
                if (soleClassCount != 1)
                    {
                    throw ThrowingPolicy.Apply(new ProgrammerException("For InstanceCountQuery, InstanceCountClass must be the only SearchClass"));
                    }
                m_relevantStrategies = new List<PersistenceStrategy>();

                foreach (PersistenceStrategy strategy in m_dgnConnection.RegisteredStrategies)
                    {
                    m_relevantStrategies.Add(strategy);
                    }
                // Called before any filter exists, this has no effect, because LoadProperties does
                // nothing while m_filtersByStrategy is null.
                LoadProperties(true);
                return true;
                }
            return false;
            }

        /// <summary>
        /// Analyze the ECQuery search criteria and build an indexed set of acceptable SearchClasses by strategy.
        /// </summary>
        /// <param name="searchClasses">the ecquery search classes</param>
        /// <returns>true if the query is an instance count query</returns>
        public bool AnalyzeSearchClasses(IEnumerable<SearchClass> searchClasses)
            {
            // On the instance count path the acceptable class and schema dictionaries are never
            // created.
            if (CheckForSpecialQuery(searchClasses)) { return true;  }

            m_acceptableClassesByStrategy = new Dictionary<PersistenceStrategy, IDictionary<QualifiedECClassName, IECClass>>();

            m_acceptableSchemasByStrategy = new Dictionary<PersistenceStrategy, IDictionary<IECSchema, bool>>();

                {
                foreach (SearchClass searchClass in searchClasses)
                    {
                    IECClass ecClass = searchClass.Class;

                    ProcessClass(ecClass);
                    if (searchClass.IsPolymorphic)
                        {
                        ProcessDerivedClasses(ecClass);
                        }
                    }
                }

            // also set relevant strategies by acceptable classes.
            m_relevantStrategies = new List<PersistenceStrategy>();
            // The relevant strategies follow the enumeration order of the class dictionary. A
            // strategy appears only if at least one search class or derived class was accepted for
            // it.
            foreach ( PersistenceStrategy scheduledStrategy in m_acceptableClassesByStrategy.Keys)
                {
                m_relevantStrategies.Add(scheduledStrategy);
                }
            return false;
            }

        /// <summary>
        /// Tell the filters whether we want to load properties at all. (Load for return).
        /// </summary>
        /// <param name="value">true, the query is not just to get paths to properties.</param>
        public void LoadProperties(bool value)
            {
            IDictionary<PersistenceStrategy, QueryTraversalFilter> filtersByStrategy = m_filtersByStrategy;
            // Before the filters are built, this call changes nothing.
            if (null != filtersByStrategy)
                {
                foreach (QueryTraversalFilter filter in filtersByStrategy.Values)
                    {
                    filter.SuppressPropertiesLoad = !value;
                    }
                }
            } // LoadProperties
        }//AnalyzedCriteria

    class RelatedInstanceKeysGatherer
        {
        DgnRepositoryConnection m_dgnConnection;
        Dictionary<string, IList<RelatedInstanceSelectCriteria>> m_relationshipFilter = null;
        IList<IList<RelatedInstanceSelectCriteria>> m_relatedInstanceSelectCriterias = null;
        List<RelatedElementKey> m_relatedElementKeys = null;
        Dictionary<string, RelatedElementKey> m_relatedElementKeysDictionary = null;


        /// <summary>
        /// initialize a new instance with a reference to a dgn connection for caching dll refs.
        /// </summary>
        /// <param name="dgnConnection"></param>
        public RelatedInstanceKeysGatherer(DgnRepositoryConnection dgnConnection)
            {
            m_dgnConnection = dgnConnection;

            m_relatedElementKeys = new List<RelatedElementKey>();
            m_relatedElementKeysDictionary = new Dictionary<string, RelatedElementKey>();
            } // constructor

        /// <summary>
        /// Re-initialize the instance, removing any results collected so far.
        /// </summary>
        public void ClearGatheredResults()
            {
            // The relationship filters are kept, so the gatherer can be reused with the same
            // criteria.
            m_relatedElementKeys.Clear();
            m_relatedElementKeysDictionary.Clear();
            if (null != m_relatedInstanceSelectCriterias)
                {
                m_relatedInstanceSelectCriterias.Clear();
                }
            } // ClearResults

        /// <summary>
        /// Read-only accessor to indicate whether there is a relationship filter used to gather possible matches.
        /// </summary>
        public bool HasRelationshipFilter
            {
            get { return (null != m_relationshipFilter); }
            }

        /// <summary>
        /// Read-only accessor to access the list of RelatedElementKeys that have been gathered. 
        /// </summary>
        public List<RelatedElementKey> RelatedElementKeys
            {
            get { return m_relatedElementKeys; }
            }

        /// <summary>
        /// Read-only collection of related instance select criterias.
        /// </summary>
        public IEnumerable<IList<RelatedInstanceSelectCriteria>> RelatedInstanceSelectCriterias
            {
            // This reads m_relationshipFilter directly, so it is valid only after
            // AddRelationshipFilter has been called.
            get { return m_relationshipFilter.Values; }
            }

        /// <summary>
        /// Get a specific match from the discovered results. retrieves relationship name and criteria that matched.
        /// </summary>
        /// <param name="index">zero-based index of the search results in the collection.</param>
        /// <param name="relatedElementKey">address of the out parameter for the relatedElementKey object.</param>
        /// <param name="relatedInstanceSelectCriteria">related instance select criteria (an iecinstance) that matched given for reference closure checking. Null if no result collection.</param>
        public void GetMatch(int index, out RelatedElementKey relatedElementKey, out IList<RelatedInstanceSelectCriteria> relatedInstanceSelectCriteria)
            {
            // Only the upper bound is tested here. The List indexer below rejects a negative index
            // on its own.
            if (index >= MatchCount)
                {
                throw ThrowingPolicy.Apply(new ProgrammerException("In GetMatch: Attempted to get match #" + index + ", but there are only " + MatchCount + " matches in the gatherer."));
                }
            relatedElementKey = m_relatedElementKeys[index];
            // Without relationship filters no criteria were recorded, and the out criteria is
            // null.
            relatedInstanceSelectCriteria = ((null == m_relatedInstanceSelectCriterias) ? (IList<RelatedInstanceSelectCriteria>) null : (m_relatedInstanceSelectCriterias[index]));
            } // GetMatch

        /// <summary>
        /// Read-only accessor for the number of discovered results.
        /// </summary>
        public int MatchCount
            {
            get { return m_relatedElementKeys.Count; }
            }

        /// <summary>
        /// Attempt to get an internal reference from the dictionary containing all collection of related instance criteria by relationship class and direction.
        /// </summary>
        /// <param name="directedRelationship">the valid relationship class and direction to use as lookup key.</param>
        /// <param name="relatedCriteria">out parameter for the related instance criteria found.</param>
        /// <returns>true if there was a filter to tell whether an instance needed gathering.</returns>
        public bool TryGetMatchingCriteria(DirectedRelationship directedRelationship, out IList<RelatedInstanceSelectCriteria> relatedCriteria)
            {
            string key = directedRelationship.ToString();
            // This reads m_relationshipFilter directly. Callers must check HasRelationshipFilter
            // first.
            return m_relationshipFilter.TryGetValue(key, out relatedCriteria);
            } // TryGetMatchingCriteria

        /// <summary>
        /// Add a valid match. Duplicate results are discarded.
        /// </summary>
        /// <param name="relatedElementKey">element key for distinct element/eclocalkey combination.</param>
        /// <param name="relatedCriteria">input only: the related instance select criteria for filtering on the latest path segment.</param>
        /// <param name="relationship">the assumed class and direction.</param>
        public unsafe void AddMatch(RelatedElementKey relatedElementKey, IList<RelatedInstanceSelectCriteria> relatedCriteria, DirectedRelationship relationship)
            {
            // The unsafe pointer cast only turns the element ref into an IntPtr, so its address
            // can be part of the string key.
            IntPtr ptrToElementRef = (IntPtr)(void*)relatedElementKey.ElementKey.ElementRef;

            string key;

            // The dedup key joins the schema full name, the directed relationship text, the
            // element ref's address and the local key. The same element and local key reached
            // through a different relationship or direction is kept as a separate match.
            key = relationship.RelationshipClass.Schema.FullName + relationship.ToString() + ptrToElementRef.ToString() + relatedElementKey.ElementKey.LocalKey;

            // m_relatedElementKeys and m_relatedInstanceSelectCriterias grow together so that
            // GetMatch can read both at the same index. The criteria list exists only after
            // AddRelationshipFilter has been called.
            if (false == m_relatedElementKeysDictionary.ContainsKey(key))
                {
                m_relatedElementKeysDictionary.Add(key, relatedElementKey);
                m_relatedElementKeys.Add(relatedElementKey);
                if (null != m_relatedInstanceSelectCriterias)
                    {
                    m_relatedInstanceSelectCriterias.Add(relatedCriteria);
                    }
                }
            } // AddMatch

        /// <summary>
        /// get all the derived classes of a relationship class
        /// </summary>
        /// <param name="relationshipClass">the ECClass that has been confirmed to be an ECRelationshipClass</param>
        /// <returns>the list of the relationship class passed in and its subclasses.</returns>
        List<IECRelationshipClass> GetDerivedRelationshipClasses(IECRelationshipClass relationshipClass)
            {
            ECSchemaAnalyzer analyzer = m_dgnConnection.GetSchemaAnalyzer(relationshipClass.Schema);
            if (null == analyzer)
                {
                throw ThrowingPolicy.Apply(new EnvironmentalException("Could not obtain an ECSchemaAnalyzer for ECSchema \"" + relationshipClass.Schema.Name + "\"."));
                }
            IList<IECClass> ecClasses = analyzer.GetClassDescriptor(relationshipClass.Schema.Name, relationshipClass.Name).GetDerivedClasses();
            // The capacity is set to the derived-class count because each class is either added or
            // causes a throw.
            List<IECRelationshipClass> ecRelationshipClasses = new List<IECRelationshipClass>(ecClasses.Count);
            foreach (IECClass ecClass in ecClasses)
                {
                IECRelationshipClass ecRelationshipClass = ecClass as IECRelationshipClass;
                // Any subclass that is not a relationship class aborts the whole lookup, rather
                // than being skipped.
                if (null == ecRelationshipClass)
                    {
                    throw ThrowingPolicy.Apply(new EnvironmentalException("An ECRelationshipClass " + relationshipClass.Name + " appears to have a subclass " + ecClass.Name + "that is not an ECRelationshipClass, which is illegal."));
                    }
                ecRelationshipClasses.Add(ecRelationshipClass);
                }
            return ecRelationshipClasses;
            } // GetDerivedRelationshipClasses


        /// <summary>
        /// Add a relationship filter for a given key or relationship class and direction
        /// </summary>
        /// <param name="key">the relationship class/relatedinstancedirection pair: ie, relationshipclassfullname|forward</param>
        /// <param name="relatedInstanceSelectCriteria">the list to add the rel class criteria to.</param>
        void AddRelatedInstanceSelectCriteria(string key, RelatedInstanceSelectCriteria relatedInstanceSelectCriteria)
            {
            IList<RelatedInstanceSelectCriteria> relationshipClassCriteria = null;
            // Several criteria can share one relationship and direction key. They build up in the
            // same list in the order they were added.
            if (false == m_relationshipFilter.TryGetValue(key, out relationshipClassCriteria))
                {
                relationshipClassCriteria = new List<RelatedInstanceSelectCriteria>();
                m_relationshipFilter.Add(key, relationshipClassCriteria);
                }
            relationshipClassCriteria.Add(relatedInstanceSelectCriteria);
            } // AddRelatedInstanceSelectCriteria

        /// <summary>
        /// add relationship filters for any subclasses of a given relationship class for a given direction.
        /// </summary>
        /// <param name="relatedInstanceSelectCriteria">the stated related instance select criteria with polymorphic=RelationshipClass</param>
        void AddRelationshipFiltersForRelationshipSubclasses(
            RelatedInstanceSelectCriteria relatedInstanceSelectCriteria)
            {
            RelatedInstanceDirection relatedInstanceDirection = relatedInstanceSelectCriteria.RelatedClassSpecifier.RelatedDirection;
            IECRelationshipClass relationshipClass = relatedInstanceSelectCriteria.RelatedClassSpecifier.RelationshipClass;
            foreach (IECRelationshipClass derivedRelationshipClass in GetDerivedRelationshipClasses(relationshipClass))
                {
                string relatedCriteriaKey = new DirectedRelationship(derivedRelationshipClass, relatedInstanceDirection).ToString();

                AddRelatedInstanceSelectCriteria(relatedCriteriaKey, relatedInstanceSelectCriteria);
                }
            } // AddRelationshipFiltersForRelationshipSubclasses

        /// <summary>
        /// Record a single relationshipFilter used to determine whether there is a relationship-defined link between one 
        /// element or xml and another. For later attachment to a node instance as related instances.
        /// </summary>
        /// <param name="relatedInstanceSelectCriteria">related instance select criteria specifying how the related element of a node instance will be identified</param>
        public void AddRelationshipFilter(RelatedInstanceSelectCriteria relatedInstanceSelectCriteria)
            {
            // Both collections are created together. After this call HasRelationshipFilter is
            // true, and AddMatch starts recording the criteria for each match.
            if (null == m_relationshipFilter)
                {
                m_relationshipFilter = new Dictionary<string, IList<RelatedInstanceSelectCriteria>>();
                m_relatedInstanceSelectCriterias = new List<IList<RelatedInstanceSelectCriteria>>();
                } // lazy create dictionary of relationship filters

            QueryRelatedClassSpecifier queryRelatedClassSpecifier = relatedInstanceSelectCriteria.RelatedClassSpecifier;

            // TryGetMatchingCriteria and the subclass keys use DirectedRelationship.ToString().
            // This specifier's text must have the same form for direct matches to be found.
            string relatedCriteriaKey = queryRelatedClassSpecifier.ToString();

            AddRelatedInstanceSelectCriteria(relatedCriteriaKey, relatedInstanceSelectCriteria);

            // A polymorphic criteria object is also registered under the key of each derived
            // relationship class, so the same object can sit in several criteria lists.
            if (queryRelatedClassSpecifier.IsRelationshipPolyMorphic)
                {
                AddRelationshipFiltersForRelationshipSubclasses(relatedInstanceSelectCriteria);
                }
            } // AddRelationshipFilter
        } // RelatedInstanceKeysGatherer
}
