namespace Bentley.DGNECPlugin
	{
	using System;
	using System.Collections.Generic;
    using System.Diagnostics;
	using System.Runtime.InteropServices;

	using Bentley.EC.Persistence.Query;
	using Bentley.ECObjects.Transformation;
	using Bentley.ECObjects.XML;
	using Bentley.ECSystem;
	using Bentley.ECSystem.Repository;
	using Bentley.Exceptions;
	using Bentley.Logging;
	using Bentley.Collections;

	using Bentley.DGNECPlugin;
	using Bentley.ECObjects;
	using Bentley.ECObjects.Instance;
	using Bentley.ECObjects.Schema;
	using Bentley.EC.Persistence;
	using Bentley.Ustn;
	using Bentley.Ustn.Element;
    
    ///--------------------------------------------------------------------------------------
	/// <summary>
	///     Abstract base class for persistence strategies.  Derived classes are expected to
	///     implement the persistence strategy for a DGN file using a methodology supported
	///     by the target ECSchema (or set of ECSchemas).  A persistence strategy can support 
    ///     other actions needed by a DGN file as well (present a PropertyPane, provide a 
    ///     DependencyHandler for an ECRelationship that requires it, etc.
	/// </summary>
	///--------------------------------------------------------------------------------------
	public abstract partial class PersistenceStrategy
		{
		/// <summary>
		/// One logger is shared by all strategies. AddHandledSchema uses it to report schema
		/// conflicts.
		/// </summary>
		private static Bentley.Logging.ILogger s_log = LoggerManager.CreateLogger ("DgnECPlugin.PersistenceStrategy");

		/// <summary>
		/// Handled schemas in the order added. SupportsSchema and the analyzer work from this list,
		/// while version lookups go through m_schemasBeingHandledByName. Add, remove and clear each
		/// touch both collections.
		/// </summary>
		private List<IECSchema> m_schemasBeingHandled;
		/// <summary>
		/// Keyed by name, major and minor version joined with "-". For example, schema "Plant"
		/// version 1.2 is stored as "Plant-1-2". SupportsSchemaByNameAndVersion and
		/// RemoveHandledSchema must build the key the same way.
		/// </summary>
		private Dictionary<string, IECSchema> m_schemasBeingHandledByName;
		/// <summary>
		/// Built lazily by SchemaAnalyzer over the current schema list, and reset to null whenever
		/// that list changes.
		/// </summary>
		private ECSchemaAnalyzer m_schemaAnalyzer;
		/// <summary>
		/// Cache from a class to a list of classes. It is dropped together with the analyzer so
		/// that no entries from an older schema set survive a change.
		/// </summary>
		private Dictionary<IECClass, IList<IECClass>> m_schameAnalyzerCache;

        ///--------------------------------------------------------------------------------------
        /// <summary>
        ///     Abstract base class constructor.  All subclasses should call this constructor 
        ///     from their constructor to set up instance variables and initial values.
        /// </summary>
        /// <param name="schemasBeingHandled">Enumeration of the ECSchema that this persistence
        ///     strategy can handle.</param>
        ///--------------------------------------------------------------------------------------
		protected PersistenceStrategy (IEnumerable<IECSchema> schemasBeingHandled)
			{
			// Both collections exist before any schema is added. A null or empty
			// schemasBeingHandled therefore leaves a strategy that handles nothing but can still
			// be queried and extended.
			m_schemasBeingHandled = new List<IECSchema> ();
			m_schemasBeingHandledByName = new Dictionary<string, IECSchema> ();

			// Each schema goes through AddHandledSchema, so conflicts within the input are logged
			// or raised exactly as they would be for later additions.
			if (null != schemasBeingHandled)
				{
				foreach (IECSchema schema in schemasBeingHandled)
					AddHandledSchema (schema);
				}
			}

        ///--------------------------------------------------------------------------------------
        /// <summary>
        ///     Add the specified ECSchema to the the collection of schemas that this persistence 
        ///     strategy can handle.
        /// </summary>
        ///--------------------------------------------------------------------------------------
		protected void AddHandledSchema (IECSchema schema)
			{
			// When schema.Name is already present as a key, both schemas are written to the log as
			// a conflict, the new one is not added, and no exception is raised.
			if (m_schemasBeingHandledByName.ContainsKey (schema.Name))
				{
				s_log.error ("Conflicting ECSchemas detected:");
				s_log.error (schema.ToString ());
				s_log.error (m_schemasBeingHandledByName[schema.Name].ToString ());
				}
			else
				{
				m_schemasBeingHandled.Add (schema);
				// Same name-major-minor key format as SupportsSchemaByNameAndVersion builds.
				string sv = schema.Name + "-" + schema.VersionMajor + "-" + schema.VersionMinor;

				// Handling the same name and version twice is an error raised through
				// ThrowingPolicy.
				if (m_schemasBeingHandledByName.ContainsKey (sv))
					throw ThrowingPolicy.Apply (new EnvironmentalException ("This instance of " + ToString () + " is already handling " + schema.ToString ()));

				m_schemasBeingHandledByName.Add (sv, schema);
	
				// The analyzer and its cache were built over the previous schema set. Clearing
				// both makes the next SchemaAnalyzer access rebuild them over the new one.
				m_schemaAnalyzer = null;
				m_schameAnalyzerCache = null;
				}
			}

        ///--------------------------------------------------------------------------------------
        /// <summary>
        ///     Remove the specified ECSchema from the the collection of schemas that this 
        ///     persistence strategy can handle.
        /// </summary>
        ///--------------------------------------------------------------------------------------
		protected void RemoveHandledSchema (IECSchema schema)
			{
			// Removal goes by name and version. A schema that is not handled is an error, not a
			// silent no-op.
			string sv = schema.Name + "-" + schema.VersionMajor + "-" + schema.VersionMinor;

			if (!m_schemasBeingHandledByName.ContainsKey (sv))
				throw ThrowingPolicy.Apply (new EnvironmentalException ("This instance of " + ToString () + " is not handling " + schema.ToString ()));

			// List.Remove matches with the schema's Equals, while the dictionary matches by the
			// name-version key.
			m_schemasBeingHandled.Remove (schema);
			m_schemasBeingHandledByName.Remove (sv);

			// The schema set changed, so the analyzer and its cache must be rebuilt on next use.
			m_schemaAnalyzer = null;
			m_schameAnalyzerCache = null;
			}

        ///--------------------------------------------------------------------------------------
        /// <summary>
        ///     Remove all schemas from the the collection of schemas that this persistence 
        ///     strategy can handle.
        /// </summary>
        ///--------------------------------------------------------------------------------------
		protected void RemoveAllHandledSchemas ()
			{
			// Clearing an already empty strategy is allowed and still resets the analyzer.
			m_schemasBeingHandled.Clear ();
			m_schemasBeingHandledByName.Clear ();

			m_schemaAnalyzer = null;
			m_schameAnalyzerCache = null;
			}

        ///--------------------------------------------------------------------------------------
        /// <summary>
        ///     Overridable method that performs the standard method for applying QueryProviderElements() 
        ///     for resolving ECRelationships between elements.  This method will be called
        ///     by GetTargetReferenceModelProcessing() after any persistence strategy specific
        ///     code is executed.  You may, of course, choose not to call this method.
        /// </summary>
        /// <param name="dgnConnection">The DgnConnection to use.</param>
        /// <param name="targetModel">Target DgnModelRef.</param>
        /// <param name="extendedParameters">Extended parameters.</param>
        ///--------------------------------------------------------------------------------------
		protected unsafe virtual DgnModelRef* StandardGetTargetReferenceModelProcessing (DgnRepositoryConnection dgnConnection,
																						 DgnModelRef* targetModel,
																						 IExtendedParameters extendedParameters)
			{
			// targetModel is dereferenced, so it must not be null. The connection's root cache and
			// the target's own cache are both passed so that Utils can choose the model used for
			// QueryProviderElement resolution.
			return Utils.GetReferenceModelForQPEPResolution (dgnConnection.RootDgnCache, targetModel->GetCache (), targetModel);
			}

        ///--------------------------------------------------------------------------------------
        /// <summary>
        ///     Static method used to call a DependencyHandler to notify it of a change.  Uses 
        ///     EventTrigger.OnDependencyChange().
        /// </summary>
        /// <param name="dgnConnection">The DgnConnection to use.</param>
        /// <param name="changeStatus">The changeStatus of the change being reported.</param>
        /// <param name="thisModelRef">Reference to the model to process.</param>
        /// <param name="thisElementRef">The target element.</param>
        /// <param name="thisLocalKey">The local key for the target element.</param>
        /// <param name="rootElementRef">The root element.</param>
        /// <param name="rootLocalKey">The local key for the root element.</param>
        /// <param name="relation">The relation used for the connection.</param>
        ///--------------------------------------------------------------------------------------
		protected static unsafe void OnDependencyChange (DgnRepositoryConnection dgnConnection,
																  IDependencyHandler.ChangeStatus changeStatus,
																  DgnModelRef* thisModelRef,
																  IElementRef* thisElementRef,
																  string thisLocalKey,
																  IElementRef* rootElementRef,
																  string rootLocalKey,
																  DirectedRelationship relation)
			{
			// Derived strategies raise dependency changes through the connection's EventTrigger,
			// so handlers attached to that connection see them.
			dgnConnection.EventTrigger.OnDependencyChange (changeStatus, thisModelRef, thisElementRef, thisLocalKey, rootElementRef, rootLocalKey, relation);
			}

        ///--------------------------------------------------------------------------------------
        /// <summary>
        ///     Static method used to call a DependencyHandler to notify it of a change.  Uses 
        ///     EventTrigger.OnDependencyChange().
        /// </summary>
        /// <param name="dgnConnection">The DgnConnection to use.</param>
        /// <param name="changeStatus">The changeStatus of the change being reported.</param>
        /// <param name="thisModelRef">Reference to the model to process.</param>
        /// <param name="thisElementRef">The target element.</param>
        /// <param name="thisLocalKey">The local key for the target element.</param>
        /// <param name="rootElementRef">The root element.</param>
        /// <param name="rootLocalKey">The local key for the root element.</param>
        /// <param name="relation">The relation used for the connection.</param>
        /// <param name="name">A named value for an OrderedRelationship.</param>
        ///--------------------------------------------------------------------------------------
		protected static unsafe void OnDependencyChange (DgnRepositoryConnection dgnConnection,
																  IDependencyHandler.ChangeStatus changeStatus,
																  DgnModelRef* thisModelRef,
																  IElementRef* thisElementRef,
																  string thisLocalKey,
																  IElementRef* rootElementRef,
																  string rootLocalKey,
																  DirectedRelationship relation,
																  string name)
			{
			// Same as the overload above, but also passes the name used by named relationships.
			dgnConnection.EventTrigger.OnDependencyChange (changeStatus, thisModelRef, thisElementRef, thisLocalKey, rootElementRef, rootLocalKey, relation, name);
			}

        ///--------------------------------------------------------------------------------------
        /// <summary>
        ///     Static method used to call a DependencyHandler to notify it of an undo or redo 
        ///     of a change.
        /// </summary>
        /// <param name="dgnConnection">The DgnConnection to use.</param>
        /// <param name="relationshipChangeRecord">The ChangeRecord for the relationship.</param>
        /// <param name="isUndo">True if this is an undo, False if it is a redo.</param>
        ///--------------------------------------------------------------------------------------
		protected static void OnECRelationshipInstanceUndoRedo (DgnRepositoryConnection dgnConnection,
																			RelationshipChangeRecord relationshipChangeRecord,
																			bool isUndo)
			{
			dgnConnection.EventTrigger.OnECRelationshipInstanceUndoRedo (relationshipChangeRecord, isUndo);
			}

        ///--------------------------------------------------------------------------------------
        /// <summary>
        ///     Static method used to call a DependencyHandler to notify it of an undo or redo 
        ///     of a change.
        /// </summary>
        /// <param name="dgnConnection">The DgnConnection to use.</param>
        /// <param name="instanceChangeRecord">The ChangeRecord for the instance.</param>
        /// <param name="isUndo">True if this is an undo, False if it is a redo.</param>
        ///--------------------------------------------------------------------------------------
		protected static void OnECInstanceUndoRedo  (DgnRepositoryConnection dgnConnection,
																InstanceChangeRecord instanceChangeRecord,
																bool isUndo)
			{
			dgnConnection.EventTrigger.OnECInstanceUndoRedo (instanceChangeRecord, isUndo);
			}

        ///--------------------------------------------------------------------------------------
        /// <summary>
        ///     Static method used to call a DependencyHandler to notify it of a change in an
        ///     ECRelationship.
        /// </summary>
        /// <param name="dgnConnection">The DgnConnection to use.</param>
        /// <param name="relationshipChangeRecord">The ChangeRecord for the relationship.</param>
        ///--------------------------------------------------------------------------------------
		protected static void OnECRelationshipInstanceChange (DgnRepositoryConnection dgnConnection,
																		RelationshipChangeRecord relationshipChangeRecord)
			{
			dgnConnection.EventTrigger.OnECRelationshipInstanceChange (relationshipChangeRecord);
			}

        ///--------------------------------------------------------------------------------------
        /// <summary>
        ///     Static method used to call a DependencyHandler to notify it of a change in the
        ///     relationship instance.
        /// </summary>
        /// <param name="dgnConnection">The DgnConnection to use.</param>
        /// <param name="instanceChangeRecord">The ChangeRecord for the instance.</param>
        ///--------------------------------------------------------------------------------------
		protected static void OnECInstanceChange (DgnRepositoryConnection dgnConnection,
														InstanceChangeRecord instanceChangeRecord)
			{
			dgnConnection.EventTrigger.OnECInstanceChange (instanceChangeRecord);
			}

        ///--------------------------------------------------------------------------------------
        /// <summary>
        ///     Static method used to call a DependencyHandler to notify that a batch DependencyHandler 
        ///     periodic set of notifications have been completed for a set of elements.  Uses 
        ///     EventTrigger.TriggerInstanceChangeEvent().
        /// </summary>
        /// <param name="dgnConnection">The DgnConnection to use.</param>
        ///--------------------------------------------------------------------------------------
		protected static void OnEndOfWaveOfDependencyChanges (DgnRepositoryConnection dgnConnection)
			{
            // Marks the end of a batch by raising an instance change event classified as End.
            dgnConnection.EventTrigger.TriggerInstanceChangeEvent(ChangeClassification.End);
			}

        ///--------------------------------------------------------------------------------------
        /// <summary>
        ///     Determines if the specified ECSchema is supported by this persistence strategy.
        /// </summary>
        /// <param name="schema">The ECSchema in question.</param>
        ///--------------------------------------------------------------------------------------
		public bool SupportsSchema (IECSchema schema)
			{
			// Matches against the list using the schema's Equals. Use
			// SupportsSchemaByNameAndVersion to test by name and version alone.
			return m_schemasBeingHandled.Contains (schema);
			}

        ///--------------------------------------------------------------------------------------
        /// <summary>
        ///     Determines if the specified ECSchema designation is supported by this persistence 
        ///     strategy.
        /// </summary>
        /// <param name="schemaName">The name of the ECSchema in question.</param>
        /// <param name="major">The major version number of the ECSchema in question.</param>
        /// <param name="minor">The minor version number of the ECSchema in question.</param>
        ///--------------------------------------------------------------------------------------
		public bool SupportsSchemaByNameAndVersion (string schemaName, int major, int minor)
			{
			// Must match the key format used in AddHandledSchema. For example, ("Plant", 1, 2)
			// gives "Plant-1-2".
			string sv = schemaName + "-" + major + "-" + minor;
			return m_schemasBeingHandledByName.ContainsKey (sv);
			}

        ///--------------------------------------------------------------------------------------
        /// <summary>
        ///     Returns an enumeration to the ECSchema instances handled my this persistence
        ///     strategy.
        /// </summary>
        ///--------------------------------------------------------------------------------------
		public IEnumerable<IECSchema> SchemasBeingHandled
			{
			get
				{
				// Returns the live list, not a copy. Adding or removing schemas while a caller
				// enumerates it makes that enumeration throw.
				return m_schemasBeingHandled;
				}
			}

        ///--------------------------------------------------------------------------------------
        /// <summary>
        ///     Returns the ECSchemaAnalyzer object for the set of schemas handled by this 
        ///     persistence strategy.
        /// </summary>
        ///--------------------------------------------------------------------------------------
		public ECSchemaAnalyzer SchemaAnalyzer
			{
			get
				{
				if (null == m_schemaAnalyzer)
					{
					// The analyzer receives a snapshot array of the schemas, so a schema change
					// rebuilds it rather than updating it. A fresh cache is created alongside, so
					// cached entries always belong to this analyzer.
					m_schemaAnalyzer = new ECSchemaAnalyzer (m_schemasBeingHandled.ToArray ());
					m_schameAnalyzerCache = new Dictionary<IECClass, IList<IECClass>> ();
					}

				return m_schemaAnalyzer;
				}
			}

        ///--------------------------------------------------------------------------------------
        /// <summary>
        ///     Returns the ECSchemaAnalyzer cache for the set of schemas handled by this 
        ///     persistence strategy.
        /// </summary>
        ///--------------------------------------------------------------------------------------
		public Dictionary<IECClass, IList<IECClass>> SchemaAnalyzerCache
			{
			get
				{
				// The cache can be created without the analyzer. When SchemaAnalyzer next builds
				// the analyzer, it replaces this cache with a new, empty one.
				if (null == m_schameAnalyzerCache)
                    m_schameAnalyzerCache = new Dictionary<IECClass, IList<IECClass>>();

				return m_schameAnalyzerCache;
				}
			}

        ///--------------------------------------------------------------------------------------
        /// <summary>
        ///     This property allows a caller to find out if this persistence strategy supports
        ///     the management of ECRelationships, or if these are to be stored by some other
        ///     mechanism.  This defaults to returning true.  Derived classes that do not support
        ///     ECRelationships should override this property and return false.
        /// </summary>
        ///--------------------------------------------------------------------------------------
		public virtual bool SupportsECRelationshipsPersistence
			{
			// Strategies that leave relationships to another store override this to return false.
			get {return true;}
			}

        ///--------------------------------------------------------------------------------------
        /// <summary>
        ///     Walks the ECInstances stored on the element.  Derived classes are expected to 
        ///     implement this method using their defined method for storing an ECInstance.
        /// </summary>
        /// <param name="elementArgs">An ElementArgs object for the element to walk.</param>
        /// <param name="traverseElementInstances">Callback method to be called on each 
        ///     ECInstance found.</param>
        /// <param name="filter">Deserialization filter to apply.</param>
        /// <param name="loadModifiers">The loadModifiers to use.</param>
        /// <param name="instanceList">User argument object to pass back to the callback.</param>
        ///--------------------------------------------------------------------------------------
		public abstract bool TraverseECInstances (ElementArgs elementArgs,
												  TraverseECInstancesDelegate traverseElementInstances,
												  IECDeserializationFilter filter,
												  Bentley.EC.Persistence.LoadModifiers loadModifiers,
												  object instanceList);

        ///--------------------------------------------------------------------------------------
        /// <summary>
        ///     Appends and ECInstance to the element.  Derived classes are expected to implement
        ///     this method using their defined method for storing an ECInstance.
        /// </summary>
        /// <param name="instanceArgs">An InstanceArgs object with the information required 
        ///     to append the ECInstance.</param>
        ///--------------------------------------------------------------------------------------
		public abstract string AppendECInstance (InstanceArgs instanceArgs);

        ///--------------------------------------------------------------------------------------
        /// <summary>
        ///     Update the ECInstance sotred on the element.  This method is the same as the 
        ///     ReplaceECInstance() method by default.
        /// </summary>
        /// <param name="instanceArgs">An InstanceArgs object with the information required 
        ///     to update the ECInstance.</param>
        ///--------------------------------------------------------------------------------------
        public virtual void UpdateECInstance (InstanceArgs instanceArgs)
            {
            // By default an update is handled as a replace, so a subclass that implements only
            // ReplaceECInstance still supports updates.
            ReplaceECInstance (instanceArgs);
            }

        ///--------------------------------------------------------------------------------------
        /// <summary>
        ///     Replaces the ECInstance sotred on the element.  Derived classes are expected to 
        ///     implement this method using their defined method for storing an ECInstance.
        /// </summary>
        /// <param name="instanceArgs">An InstanceArgs object with the information required 
        ///     to replace the ECInstance.</param>
        ///--------------------------------------------------------------------------------------
		public abstract void ReplaceECInstance (InstanceArgs instanceArgs);

        ///--------------------------------------------------------------------------------------
        /// <summary>
        ///     Removes the ECInstance sotred on the element.  Derived classes are expected to 
        ///     implement this method using their defined method for storing an ECInstance.
        /// </summary>
        /// <param name="instanceArgs">An InstanceArgs object with the information required 
        ///     to remove the ECInstance.</param>
        ///--------------------------------------------------------------------------------------
		public abstract void RemoveECInstance (InstanceArgs instanceArgs);

        ///--------------------------------------------------------------------------------------
        /// <summary>
        ///     Called before a set of ECInstances is processed.
        /// </summary>
        /// <param name="operationsContext">The DgnECOperationsContext object in use.</param>
        /// <param name="instances">The ECInstances about to be processed.</param>
        ///--------------------------------------------------------------------------------------
		public abstract void PreProcessOperations (DgnECOperationsContext operationsContext, IEnumerable<IECInstance> instances);

        ///--------------------------------------------------------------------------------------
        /// <summary>
        ///     Called after a set of ECInstances has been processed.
        /// </summary>
        /// <param name="operationsContext">The DgnECOperationsContext object in use.</param>
        /// <param name="instances">The ECInstances that were processed.</param>
        ///--------------------------------------------------------------------------------------
		public abstract void PostProcessOperations (DgnECOperationsContext operationsContext, IEnumerable<IECInstance> instances);

        ///--------------------------------------------------------------------------------------
        /// <summary>
        ///     This method adds an ECRelationship to the DGN file.  This method should be 
        ///     overridden by sub-classes that can accept these requests.  This method is provided 
        ///     with an "order handle" for use with OrderedRelationships.  This should provide the 
        ///     persistence service with an efficient means to determine the order in which this 
        ///     ECRelationship should be placed with respect to the other similar ECRelationships.  
        ///     The assumption is that a lower value for the nextOrderId will guide the persistence 
        ///     service to place this ECRelationship BEFORE the previous ECRelationship.  While 
        ///     "nextOrderId" may be any generated key, here are examples of other ways 
        ///     in which the runtime might choose to generate an ordering handle:
        ///     1. as an increasing number.  In this case a larger number indicates that the 
        ///     ECRelationship should be placed after the last ECRelationship 
        ///     created with a smaller order handle.
        ///     2. as a decreasing number.  In this case a smaller number indicates that the 
        ///     ECRelationship should be placed after the last ECRelationship 
        ///     created with a larger order handle.
        /// </summary>
        /// <param name="relationArgs">RelationArgs object with the information about the ECRelationship.</param>
        /// <param name="nextOrderId">A "handle" generated by the runtime that can be used by a 
        ///     persistence service to efficiently provide appropriate ordering for the ECRelationship.</param>
        ///--------------------------------------------------------------------------------------
        public unsafe virtual void AddECRelation (RelationArgs relationArgs,
															object nextOrderId,
															object* orderId)
			{
			}

        ///--------------------------------------------------------------------------------------
        /// <summary>
        ///     This method adds a named ECRelationship to the DGN file.  This method should be 
        ///     overridden by sub-classes that can accept these requests.
        /// </summary>
        /// <param name="relationArgs">RelationshipArgs object with the information about the ECRelationship.</param>
        /// <param name="name">The name to assume for this ECRelationship.</param>
        ///--------------------------------------------------------------------------------------
        public virtual void AddECRelation (RelationArgs relationArgs, object name)
			{
			}

        ///--------------------------------------------------------------------------------------
        /// <summary>
        ///     This method adds an ECRelationship to the DGN file.  This method should be 
        ///     overridden by sub-classes that can accept these requests.
        /// </summary>
        /// <param name="relationArgs">RelationshipArgs object with the information about the ECRelationship.</param>
        ///--------------------------------------------------------------------------------------
        public virtual void AddECRelation (RelationArgs relationArgs)
			{
			}


        ///--------------------------------------------------------------------------------------
        /// <summary>
        ///     This method adds one or more ECRelationships of the same class from the supplied 
        ///     from the supplied ElementArgs.  It relies on the presence of an AddECRelation() 
        ///     override on the subclass to do most of the work.
        /// </summary>
        /// <param name="source">The source ElementArgs for the relationships.</param>
        /// <param name="directRelation">The DirectedRelationship to specify.</param>
        /// <param name="relationTargets">A list of ElementArgs for the relatedTargets.</param>
        /// <param name="relationNames">A list of RelationshipNames to use (needed only if isNamed).</param>
        /// <param name="isNamed">True if using the relationshipNames list.</param>
        ///--------------------------------------------------------------------------------------
        public virtual unsafe void AddECRelations(ElementArgs source,
                                                  DirectedRelationship directRelation,
                                                  IList<ElementArgs> relationTargets,
                                                  IList<string> relationNames,
                                                  bool isNamed)
            {
            // All argument checks run before any relation is added, so a rejected call adds
            // nothing. relationNames is required only when isNamed is true.
            if (source == null)
                throw ThrowingPolicy.Apply(new ArgumentNullException("source"));
            if (directRelation == null)
                throw ThrowingPolicy.Apply(new ArgumentNullException("directRelation"));
            if (isNamed && relationNames == null)
                throw ThrowingPolicy.Apply(new ArgumentNullException("relationNames"));
            if (relationTargets == null)
                throw ThrowingPolicy.Apply(new ArgumentNullException("relationTargets"));

            int cnt = relationTargets.Count;

            // An empty target list is an error. With names, there must be exactly one name per
            // target, matched by index.
            if (cnt < 1)
                throw ThrowingPolicy.Apply(new ArgumentException(Resources.GetLocalizedString(LocalizedStrings.InvalidArgument), "relationTargets"));
            if (isNamed && relationNames.Count != cnt)
                throw ThrowingPolicy.Apply(new ArgumentException(Resources.GetLocalizedString(LocalizedStrings.InvalidArgument), "relationNames"));

            // This is checked only in debug builds. In release builds, a non-null relationNames
            // with isNamed false is simply ignored.
            Debug.Assert(isNamed || relationNames == null, "relationNames are not needed if relationship is not named");

            // Each target is added separately. If a later target throws, relations already added
            // are not undone here.
            for (int ndx = 0; ndx < cnt; ndx += 1)
                {
                // relationTarget.ElementModel is only an input to GetRelatedModelForRelation. The
                // model actually stored is whatever that virtual call returns, so an override
                // changes where every target resolves.
                ElementArgs relationTarget = relationTargets[ndx];

                // Get the "related" model, relatedModelRef, and relatedElement
                DgnModelRef* relatedModelRef =
                  this.GetRelatedModelForRelation (source.DGNConnection,
                                                         source.ElementRef,
                                                         directRelation,
                                                         relationTarget.ElementModel,
                                                         relationTarget.ElementRef,
                                                         source.ExtendedParameters);

                // Build RelationArgs for this related target ElementArgs
                RelationArgs localRelArgs = new RelationArgs (source,
                                                                   directRelation,
                                                                   relatedModelRef,
                                                                   relationTarget.ElementRef,
                                                                   relationTarget.LocalKey);

                // Only named calls set RelationshipName; otherwise it stays null, as the
                // RelationArgs constructor left it.
                if (isNamed)
                    localRelArgs.RelationshipName = relationNames[ndx];

                // The one-argument AddECRelation is always the one called. Its default does
                // nothing, so a subclass must override that overload for anything to be stored.
                this.AddECRelation (localRelArgs);
                }
            }

        ///--------------------------------------------------------------------------------------
        /// <summary>
        ///     This method deletes an ECRelationship from the DGN file.  This method should be 
        ///     overridden by sub-classes that can accept these requests.
        /// </summary>
        /// <param name="relationArgs">RelationshipArgs object with the information about the ECRelationship.</param>
        ///--------------------------------------------------------------------------------------
		public virtual void DeleteECRelation (RelationArgs relationArgs)
			{
			}

        ///--------------------------------------------------------------------------------------
        /// <summary>
        ///     This method allows a sub-class to use an alternate pathway to locate all of the
        ///     Strategy to be used for walking the relationship ECInstances and  within the DGN 
        ///     file.
        /// </summary>
        /// <param name="elementArgs">An ElementArgs object.</param>
        /// <param name="directedRelationship">DirectedRelationship object.</param>
        /// <param name="isRelationshipPolymorphic">True if the relationship walking is to be 
        ///     done polymorphically.</param>
        /// <param name="traverseElementInstances">Callback method to be called on each 
        ///     relationship instance found.</param>
        /// <param name="userArgs">Optional user argument object to pass back to the callback
        ///     method, or null.</param>
        ///--------------------------------------------------------------------------------------
        public virtual void TraverseECRelationships (ElementArgs elementArgs,
									DirectedRelationship directedRelationship,
									bool isRelationshipPolymorphic,
									TraverseRelatedInstancesDelegate traverseElementInstances,
									object userArgs)
			{
			}

        ///--------------------------------------------------------------------------------------
        /// <summary>
        ///     This method allows a sub-class to specify an alternate DgnModelRef to be used 
        ///     when walking an ECRelationship.
        /// </summary>
        /// <param name="dgnConnection">The DgnConnection to use.</param>
        /// <param name="thisElement">Reference to the target element.</param>
        /// <param name="directedRelationship">The directed relationship the target element
        ///     has to the targetModel.</param>
        /// <param name="relatedElementModel">The associated related ISupportSecuredModel object 
        ///     if this is known, null otherwise.</param>
        /// <param name="relatedElement">Reference to the related target element.</param>
        /// <param name="extendedParameters">Extended parameters.</param>
        ///--------------------------------------------------------------------------------------
        public virtual unsafe DgnModelRef* GetRelatedModelForRelation (DgnRepositoryConnection dgnConnection,
																			IElementRef* thisElement,
																			DirectedRelationship directedRelationship,
																			DgnModelRef* relatedElementModel,
																			IElementRef* relatedElement,
																			IExtendedParameters extendedParameters)
			{
            // By default this delegates to the standard processing. An override can still call
            // StandardGetRelatedModelForRelationProcessing after its own logic.
            return this.StandardGetRelatedModelForRelationProcessing (dgnConnection, thisElement, directedRelationship, relatedElementModel, relatedElement, extendedParameters);
			}

        ///--------------------------------------------------------------------------------------
        /// <summary>
        ///     This method allows a sub-class to specify an alternate DgnModelRef to be used 
        ///     when resolving a QueryProviderElement ECRelationship.
        /// </summary>
        /// <param name="dgnConnection">The DgnConnection to use.</param>
        /// <param name="targetModel">Target DgnModelRef.</param>
        /// <param name="extendedParameters">Extended parameters.</param>
        ///--------------------------------------------------------------------------------------
        public virtual unsafe DgnModelRef* GetTargetReferenceModel (DgnRepositoryConnection dgnConnection,
																		 DgnModelRef* targetModel,
																		 IExtendedParameters extendedParameters)
			{
			// Same pattern for QueryProviderElement resolution: an override may do its own work
			// and then call the standard processing.
			return this.StandardGetTargetReferenceModelProcessing (dgnConnection, targetModel, extendedParameters);
			}

        ///--------------------------------------------------------------------------------------
        /// <summary>
        ///     This method allows a sub-class to override whether the specified
        ///     ECRelationship is source-ordered.  The default implementation returns
        ///     true if the relationship is ManyToOne and has the word "Ordered" in its
        ///     name.  See ECRelationshipIndexTypes for the suggested indexing mechanism
        ///     for all *Ordered ECRelationships.  Note that OrderedRelationships require
        ///     all relationships to be named in order to participate.
        /// </summary>
        /// <param name="relationshipClass">ECRelationshipClass involved.</param>
        ///--------------------------------------------------------------------------------------
		public virtual bool IsECRelationshipSourceOrdered (IECRelationshipClass relationshipClass)
			{
			// IndexOf with OrdinalIgnoreCase matches "Ordered" anywhere in the name. A ManyToOne
			// class named "UnorderedItems" therefore also counts as source-ordered.
			return relationshipClass.IsManyToOne () && (relationshipClass.Name.IndexOf ("Ordered", StringComparison.OrdinalIgnoreCase) != -1);
			}

        ///--------------------------------------------------------------------------------------
        /// <summary>
        ///     This method allows a sub-class to override whether the specified
        ///     ECRelationship requires bulk persistence.  The default implementation
        ///     returns false.
        /// </summary>
        /// <param name="relationshipClass">ECRelationshipClass involved.</param>
        ///--------------------------------------------------------------------------------------
		public virtual bool IsECRelationshipNeedBulkPersistence (IECRelationshipClass relationshipClass)
			{
			// Bulk persistence is opt-in: a strategy must override this to request it.
			return false;
			}

        ///--------------------------------------------------------------------------------------
        /// <summary>
        ///     This method allows a sub-class to override whether the specified
        ///     ECRelationship is target-ordered.  The default implementation returns
        ///     true if the relationship is OneToMany and has the word "Ordered" in its
        ///     name.  See ECRelationshipIndexTypes for the suggested indexing mechanism
        ///     for all *Ordered ECRelationships.  Note that OrderedRelationships require
        ///     all relationships to be named in order to participate.
        /// </summary>
        /// <param name="relationshipClass">ECRelationshipClass involved.</param>
        ///--------------------------------------------------------------------------------------
		public virtual bool IsECRelationshipTargetOrdered (IECRelationshipClass relationshipClass)
			{
			// OneToMany mirror of IsECRelationshipSourceOrdered, with the same case-insensitive
			// substring match on the name.
			return relationshipClass.IsOneToMany () && (relationshipClass.Name.IndexOf ("Ordered", StringComparison.OrdinalIgnoreCase) != -1);
			}

        ///--------------------------------------------------------------------------------------
        /// <summary>
        ///     This method allows a sub-class to inspect the current changeset before a call to 
        ///     CommitDgnECChanges takes place.
        /// </summary>
        /// <param name="operationsContext">The DgnECOperationsContext object used for the commit.</param>
        /// <param name="changeSet">The ChangeSet object used for the commit.</param>
        ///--------------------------------------------------------------------------------------
		public virtual void OnStartCommitChangeSet (DgnECOperationsContext operationsContext, ChangeSet changeSet)
			{
			}

        ///--------------------------------------------------------------------------------------
        /// <summary>
        ///     This method allows a sub-class to inspect the current changeset after a call to 
        ///     CommitDgnECChanges takes place.
        /// </summary>
        /// <param name="operationsContext">The DgnECOperationsContext object used for the commit.</param>
        /// <param name="changeSet">The ChangeSet object used for the commit.</param>
        ///--------------------------------------------------------------------------------------
		public virtual void OnEndCommitChangeSet (DgnECOperationsContext operationsContext, ChangeSet changeSet)
			{
			}

        ///--------------------------------------------------------------------------------------
        /// <summary>
        ///     Takes an element and returns true if it is an element that may have ECRelationships 
        ///     stored with it (e.g., if the element is a not suppressed and is not a continuation 
        ///     or a root of a complex shared cell).
        /// </summary>
        /// <param name="dgnConnection">The DgnConnection to use.</param>
        /// <param name="elementModel">Reference to a DgnModelRef.</param>
        /// <param name="elementRef">Reference an element that exists in the source file.</param>
        /// <param name="extendedParameters">Extended parameters.</param>
        ///--------------------------------------------------------------------------------------
        public virtual unsafe bool IsAcceptableElement (DgnRepositoryConnection dgnConnection,
															  DgnModelRef* elementModel,
															  IElementRef* elementRef,
															  IExtendedParameters extendedParameters)
			{
			// A null element reference is rejected before it would be dereferenced below.
			if (null == elementRef)
				return false;

			// May not be sufficient to exclude all complex components
			if (0 != elementRef->IsComplexComponent ())
				return false;

			return true;
			}

        ///--------------------------------------------------------------------------------------
        /// <summary>
        ///     This method can be overridden by a sub-class to return the 
        ///     PersistenceServicePolicy that this PersistenceStrategy should apply while 
        ///     using the specified repositoryConnection.  The default implementation permits 
        ///     inserting, updating, deleting, and selecting ECInstances.  The default strategy 
        ///     does not permit selecting ECRelationship objects using the ECSQL query language.
        /// </summary>
        /// <param name="connection">The RepositoryConnection being accessed.</param>
        /// <param name="ecClass">IECClass controlling the object in question.</param>
        /// <param name="policyAssertions">Any combination of assertions made regarding the environment 
        ///     that affects the execution of the connection.</param>
        /// <param name="extendedParameters">Extended parameters.</param>
        ///--------------------------------------------------------------------------------------
        public virtual PersistenceServicePolicy GetClassPolicy (RepositoryConnection connection,
																			 IECClass ecClass,
																			 ICollection<string> policyAssertions,
																			 IExtendedParameters extendedParameters)
			{
			// The generic connection must map to a DGN connection, because the default policy is
			// built from it.
			DgnRepositoryConnection dgnConnection = connection.GetDgnRepositoryConnection();
			PersistenceServicePolicy policy = DgnECPersistenceProvider.BuildDefaultRepositoryConnectionPolicy (dgnConnection);

			// For relationship classes only Selectable is changed. Every other assertion keeps
			// what the default policy grants.
			if (null != ecClass as IECRelationshipClass)
				policy.Selectable = new PolicyAssertion (false);

			return policy;
			}

        ///--------------------------------------------------------------------------------------
        /// <summary>
        ///     This method can be overridden by a sub-class to return the 
        ///     PersistenceServicePolicy that this PersistenceStrategy should apply while 
        ///     using the specified repositoryConnection.  The default implementation permits 
        ///     inserting, updating, deleting, and selecting ECInstances.  The default strategy 
        ///     does not permit selecting ECRelationship objects using the ECSQL query language.
        /// </summary>
        /// <param name="connection">The RepositoryConnection being accessed.</param>
        /// <param name="key">Handle for the ECClass controlling the object in question.</param>
        /// <param name="policyAssertions">Any combination of assertions made regarding the environment 
        ///     that affects the execution of the connection.</param>
        /// <param name="contextData">Extended parameters.</param>
        ///--------------------------------------------------------------------------------------
        public virtual PersistenceServicePolicy GetInstancePolicy (RepositoryConnection connection,
																			ECTypedKey key,
																			ICollection<string> policyAssertions,
																			IExtendedParameters contextData)
			{
			// The first handled schema whose FullName equals key.SchemaName decides the policy.
			// The comparison is a case-sensitive string Equals.
			foreach (IECSchema schema in m_schemasBeingHandled)
				{
				if (schema.FullName.Equals (key.SchemaName))
					{
					IECClass ecClass = schema.GetClass (key.ClassName);
					if (null != ecClass)
						return this.GetClassPolicy (connection, ecClass, policyAssertions, contextData);
					else
						ThrowingPolicy.Apply (new Bentley.ECObjects.ECObjectsException.ClassNotFound ("Class does not exist in the schema."));
					}
				}

			// Mark this as "not handled".  Persistence will indicate "no operations" -- which results in returning 
			// a copy of the input instance.
			return new PersistenceServicePolicy (ECPolicyEnforcement.NotHandled);
			}

        ///--------------------------------------------------------------------------------------
        /// <summary>
        ///     This method can be overridden by a sub-class to return the 
        ///     PersistenceServicePolicy that this PersistenceStrategy should apply while 
        ///     using the specified repositoryConnection.  The default implementation permits 
        ///     inserting, updating, deleting, and selecting ECInstances.  The default strategy 
        ///     does not permit selecting ECRelationship objects using the ECSQL query language.
        /// </summary>
        /// <param name="connection">The RepositoryConnection being accessed.</param>
        /// <param name="ecInstance">IECInstance controlling the object in question.</param>
        /// <param name="policyAssertions">Any combination of assertions made regarding the environment 
        ///     that affects the execution of the connection.</param>
        /// <param name="contextData">Extended parameters.</param>
        ///--------------------------------------------------------------------------------------
        public virtual PersistenceServicePolicy GetInstancePolicy(RepositoryConnection connection,
																			IECInstance ecInstance,
																			ICollection<string> policyAssertions,
																			IExtendedParameters contextData)
			{
            // Starts from the class policy, which an override of GetClassPolicy may already have
            // changed, and can only tighten it.
            PersistenceServicePolicy policy = this.GetClassPolicy(connection, ecInstance.ClassDefinition, policyAssertions, contextData);

			// A read-only instance loses insert, update and delete, but keeps whatever Selectable
			// the class policy gave it.
			if (ecInstance.IsReadOnly)
				{
				policy.Insertable = new PolicyAssertion (false);
				policy.Updateable = new PolicyAssertion (false);
				policy.Deleteable = new PolicyAssertion (false);
				}

			return policy;
			}

        ///--------------------------------------------------------------------------------------
        /// <summary>
        ///     This method gives the PersistenceStrategy a chance to store state for a file
        ///     that is about to be closed.
        /// </summary>
        /// <param name="dgnConnection">The DgnConnection in use.</param>
        ///--------------------------------------------------------------------------------------
        public virtual void DgnRepositoryConnectionClosing(DgnRepositoryConnection dgnConnection)
			{
			}

        ///--------------------------------------------------------------------------------------
        /// <summary>
        ///     Returns true if this PersistenceStrategy is able to return relationship instances
        ///     while traversing the graph.
        /// </summary>
        ///--------------------------------------------------------------------------------------
		public virtual bool ReturnedInstancesWithRelationships
			{
			// Strategies that can return relationship instances during traversal override this to
			// return true.
			get {return false;}
			}

        ///--------------------------------------------------------------------------------------
        /// <summary>
        ///     Method called before an ECQuery is executed.
        /// </summary>
        /// <param name="dgnConnection">The DgnConnection to use.</param>
        /// <param name="query">The ECQuery about to be run.</param>
        /// <param name="pageSize">The page size to use.</param>
        /// <param name="loadModifiers">The loadModifiers to use.</param>
        /// <param name="extendedParameters">Extended parameters.</param>
        ///--------------------------------------------------------------------------------------
        public virtual void OnStartExecuteQuery (DgnRepositoryConnection dgnConnection,
															  ECQuery query,
															  int pageSize,
															  Bentley.EC.Persistence.LoadModifiers loadModifiers,
															  IExtendedParameters extendedParameters)
			{

			}

        ///--------------------------------------------------------------------------------------
        /// <summary>
        /// Method called after processing a schema update.
        /// </summary>
        /// <param name="dgnConnection">The DgnConnection to use.</param>
        /// <param name="currentModelRef">The model reference of the current model (if known) or null.</param>
        /// <param name="schemaMaps">Collection of schema maps for the transformation.</param>
        /// <param name="extendedParameters">Extended parameters.</param>
        ///--------------------------------------------------------------------------------------
        public virtual unsafe void SchemaUpdatePostProcess (DgnRepositoryConnection dgnConnection,
																 DgnModelRef* currentModelRef,
																 ICollection<SchemaMap> schemaMaps,
																 IExtendedParameters extendedParameters)
			{

			}

        ///--------------------------------------------------------------------------------------
        /// <summary>
        /// Method called to check if a relationshipClass should be upgraded to a new relationship class.
        /// </summary>
        /// <param name="connection">The RepositoryConnection to use.</param>
        /// <param name="schemaMaps">Collection of schema maps for the transformation.</param>
        /// <param name="relationshipClass">The IECRelationshipClass to check.</param>
        /// <param name="thisTargetInstance">(in and out) ECInstance that owns this relationship instance.</param>
        /// <param name="relatedTargetInstance">(in and out) ECInstance at target end of this relationship instance.</param>
        /// <param name="sourceRelationship">ECRelationshipInstance for this relationship.</param>
        /// <param name="contextData">Extended parameters.</param>
        ///--------------------------------------------------------------------------------------
        public virtual void SchemaUpdateCheckRelationshipUpgrade (RepositoryConnection connection,
																	   SchemaMapCollection schemaMaps,
																	   ref IECRelationshipClass relationshipClass,
																	   ref IECInstance thisTargetInstance,
																	   ref IECInstance relatedTargetInstance,
																	   IECRelationshipInstance sourceRelationship,
																	   IExtendedParameters contextData)
			{
			// No-op by default
			}

		} // PersistenceStrategy
	}
