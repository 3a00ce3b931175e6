/*
 * Connects an EC repository connection to a root DGN model and tracks which persistence strategy
 * handles each ECSchema. The constructor reads only the connection's ExtendedData. Initialize must
 * run next: it creates the strategy collections, loads the extensions, gets or creates the
 * DgnECRepository shared through the root file's non-model cache, and asks every extension for
 * strategies. Registration fills the schema-to-strategy map that the lookup methods read.
 * UpdatePersistenceStrategiesAndSchemas and RefreshAllSchemas replace both collections and
 * register again, and any change to the registered schemas clears the indexer. Dispose notifies
 * the strategies, leaves the shared repository, closes the root model and releases cached
 * resources.
 */
using static Module1;
using System;
using System.Collections.Generic;
using System.Globalization;
using Bentley.ECObjects;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;
using Bentley.ECSystem.Repository;
using USTN = Bentley.Ustn;


namespace Bentley.DGNECPlugin
{
    public partial class DgnRepositoryConnection : IDisposable
    {
        
        /// <summary>
        /// Static logger, so every connection writes to the same category; the registration and
        /// schema-conflict messages in this class go here.
        /// </summary>
        static private Logging.ILogger s_log = ECSystem.Logging.LoggerManager.CreateLogger("DgnECPlugin.DgnRepositoryConnection");

        /// <summary>
        /// Shared by every connection opened on the same root file, because it hangs off that
        /// file's non-model cache info; assigned in Initialize.
        /// </summary>
        DgnECRepository m_dgnECRepository;

        /// <summary>
        /// Wrapper around the root model; it is closed during disposal and replaced by
        /// RefreshActiveModelRefWrapper.
        /// </summary>
        DgnModelRefWrapper m_rootModel;

        /// <summary>
        /// True when the options disallow editing; IsRootModelReadOnly combines it with the model's
        /// own read-only state.
        /// </summary>
        bool m_isReadOnly = false;
        /// <summary>
        /// Set to true as the last step of DisposeConnection.
        /// </summary>
        bool m_disposed;

        /// <summary>
        /// Copied from the ChangeNotifications option during Initialize.
        /// </summary>
        bool m_isInterestedByChangeEvents;

        /// <summary>
        /// In publishing mode AddSchema ignores a schema that is already registered instead of
        /// throwing.
        /// </summary>
        bool m_isPublishingMode = false;

        /// <summary>
        /// Parsed from the options in Initialize; ModelIterationDepth and ModelIterationMask switch
        /// on it.
        /// </summary>
        ReferenceModelScopeOptions m_connectionModelScope;

        /// <summary>
        /// Holds each strategy at most once, and only strategies that registered at least one
        /// schema; every entry is told when the connection closes.
        /// </summary>
        List<PersistenceStrategy> m_persistenceStrategies;
        /// <summary>
        /// Maps each registered schema to the one strategy that handles it; its keys are what
        /// Schemas exposes.
        /// </summary>
        Dictionary<IECSchema, PersistenceStrategy> m_schemaToStrategies;

        /// <summary>
        /// Stays null until InitializeExtensions runs, and both registration methods skip their
        /// work while it is null.
        /// </summary>
        List<DgnECPluginExtension> m_extensions;
        
        InstanceChangeEventTrigger m_eventTrigger;
        /// <summary>
        /// Created lazily by RepositoryIndexer, cleared whenever a schema is added or removed, and
        /// disposed with the connection.
        /// </summary>
        DgnECRepositoryIndexer m_dgnECRepositoryIndexer;

        /// <summary>
        /// The wrapped connection; its ExtendedData supplies the publishing flag, the traversal
        /// flag and the extension filter.
        /// </summary>
        RepositoryConnection m_connection;

        /// <summary>
        /// Fetched once from the persistence service on first access and then reused.
        /// </summary>
        object m_locateSchemaContext;
        
        /// <summary>
        /// An explicit ExtendedData entry takes precedence over the config variable.
        /// </summary>
        bool m_doNotTraverseOneDirectionalBackwardRelationships;

        // Archived models require us to track the ModelReference objects that were used to traverse into
        //  an archived model, because they have state that could be used to restore the archived model.

        IDictionary<IntPtr, Bentley.Internal.MicroStation.ModelReference> m_reusableModelReferenceCache;

        /// <summary>
        /// Compares major first and uses minor only on a tie. For example, 1.2 against 1.3 gives
        /// true, 2.0 against 1.9 gives false, and equal versions give false, so the earlier schema
        /// is kept.
        /// </summary>
        static bool SecondSchemaHasHigherVersion (IECSchema schemaFirst, IECSchema schemaSecond)
        {
            return (schemaSecond.VersionMajor > schemaFirst.VersionMajor || (schemaSecond.VersionMajor == schemaFirst.VersionMajor && schemaSecond.VersionMinor > schemaFirst.VersionMinor));
        }
        /// <summary>
        /// Only reads settings from ExtendedData; the collections stay null until Initialize runs.
        /// </summary>
        internal DgnRepositoryConnection(RepositoryConnection connection)
        {
            m_connection = connection;
            // Only the presence of the key matters; its value is never read.
            if( true == connection.ExtendedData.ContainsKey ("PublishingBackDoor") )
                {
                m_isPublishingMode = true;
                }
            
            if (connection.ExtendedData.ContainsKey (DgnECPersistence.DoNotTraverseOneDirectionalBackwardRelationships))
                {
                // The value is unboxed to bool, so a stored value of any other type throws
                // InvalidCastException here.
                m_doNotTraverseOneDirectionalBackwardRelationships = (bool)(connection.ExtendedData[DgnECPersistence.DoNotTraverseOneDirectionalBackwardRelationships]);
                }
            else
                {
                // Any non-empty value of the config variable turns the flag on, whatever its text;
                // an unset or empty variable leaves it off.
                m_doNotTraverseOneDirectionalBackwardRelationships = String.IsNullOrEmpty (Utils.GetConfigVariableValue ("DGNECPLUGIN_DO_NOT_TRAVERSE_ONE_DIRECTIONAL_BACKWARD_RELATIONSHIPS", 10)) ? false : true;
                }
        }

        /// <summary>
        /// The steps run in a fixed order: the collections are created first, then the extensions
        /// are loaded, because registration adds to those collections and needs m_extensions.
        /// </summary>
        internal unsafe void Initialize (DgnModelRefWrapper modelWrapper, DgnECConnectionOptions options)
        {
            m_persistenceStrategies = new List<PersistenceStrategy>();
            m_schemaToStrategies = new Dictionary<ECObjects.Schema.IECSchema, PersistenceStrategy>();

            // Get extensions for this connection...
            InitializeExtensions ();

            m_isInterestedByChangeEvents = options.ChangeNotifications;
            m_isReadOnly = !options.AllowEditing;

            // Converts between the two enum types by member name, so Enum.Parse throws if the
            // options' value has no member of the same name in ReferenceModelScopeOptions.
            m_connectionModelScope = (ReferenceModelScopeOptions)Enum.Parse (typeof (ReferenceModelScopeOptions), options.ReferenceModelScope.ToString());
                {
                m_rootModel = modelWrapper;

                // For lack of a better place to put it, we use the non-model DgnCache of the root file.
                Bentley.DgnCache* nonModelCache = dgnFileObj_getNonModelCache (dgnCache_getDgnFile (mdlModelRef_getCache (m_rootModel.RootModel)));
                // GetOrCreate means the first connection on a file creates the cache info and its
                // repository, and later connections on that file reuse both.
                DgnCacheInfo cacheInfo = DgnCacheInfo.GetOrCreate (nonModelCache);

                Utils.Assert (null != cacheInfo);

                if (null == cacheInfo.OwningDgnECRepository)
                    cacheInfo.OwningDgnECRepository = new DgnECRepository (nonModelCache);

                m_dgnECRepository = cacheInfo.OwningDgnECRepository;
                // The connection is mapped and added to the repository before any strategy is
                // registered, so extensions already see a connection the repository knows.
                Utils.SetDgnRepositoryConnection (m_connection, this);
                m_dgnECRepository.AddOpenConnection (this);

                s_log.info (ToString() + " Registering PersistenceStrategies for ECSchemas...");
                // The extensions receive this connection and register their strategies back into
                // it through RegisterStrategies.
                RegisterSchemasAndStrategiesOfExtensions (this);
                s_log.info (ToString() + " Done registering PersistenceStrategies for ECSchemas...");

                // The display label comes from the root model once registration has finished.
                m_connection.DisplayLabel = Utils.GetModelDisplayLabel (m_rootModel.RootModel);
                }
        }


        /// <summary>
        /// With an "ExtensionsFilter" list in ExtendedData the filtered path runs and returns
        /// early. Otherwise every registered extension is loaded, followed by the ECXAttributes
        /// extension and the property-enabler extension.
        /// </summary>
        internal void InitializeExtensions ()
        {
            // Check if we need to load just a subset of extensions
            System.Collections.Generic.IList<string>  extensionsFilter = null;
            // TryGetValueAs fills extensionsFilter only when the entry exists, and it is then
            // passed on as an IList of type names.
            if (m_connection.ExtendedData.TryGetValueAs ("ExtensionsFilter", out extensionsFilter))
                {
                InitializeFilteredExtensions (extensionsFilter);
                return;
                }

            m_extensions = new List<DgnECPluginExtension>();
            foreach (DgnECPluginExtension ext in Utils.GetRegisteredExtensions (true))
                m_extensions.Add (ext);

            m_extensions.Add (new ECXAttributesExtension ());
            m_extensions.Add (new ExtensionForPropertyEnablers ());
            // Only the unfiltered path calls this Register; the filtered path adds the extension
            // without it.
            ECXAttributesPropertyEnabler.Register ();
        }

        /// <summary>
        /// Keeps only the extensions whose type full name appears in the filter, and throws
        /// ArgumentNullException when the filter is null. An empty filter loads no extensions at
        /// all.
        /// </summary>
        internal void InitializeFilteredExtensions (System.Collections.Generic.IList<string> extensionsFilter)
        {
            if (null == extensionsFilter)
                throw Exceptions.ThrowingPolicy.Apply (new ArgumentNullException ("extensionsFilter"));

            m_extensions = new List<DgnECPluginExtension> ();
            foreach (DgnECPluginExtension ext in Utils.GetRegisteredExtensions (true))
                {
                // Matching is exact on the namespace-qualified type name, so a short class name in
                // the filter matches nothing.
                if (extensionsFilter.Contains (ext.GetType().FullName))
                    {
                    m_extensions.Add (ext);
                    }
                }

            // We need to filter these manually for Buildings scenario
            if (extensionsFilter.Contains (typeof (ECXAttributesExtension).FullName))
                {
                m_extensions.Add (new ECXAttributesExtension ());
                }
            if (extensionsFilter.Contains (typeof (ExtensionForPropertyEnablers).FullName))
                {
                m_extensions.Add (new ExtensionForPropertyEnablers ());
                }
        }

        void FinalizeConnection()
        {
        }

        /// <summary>
        /// Runs the teardown in order: file info notification, each strategy's closing call,
        /// removal from the shared repository, closing the root model, disposing the indexer, then
        /// the model reference cache.
        /// </summary>
        void DisposeConnection()
        {
            MSDgnFileInfo.OnConnectionDisposed (this);

            // The strategies are told while the connection is still attached to the repository and
            // the root model is still open.
            foreach (PersistenceStrategy strategy in m_persistenceStrategies)
                strategy.DgnRepositoryConnectionClosing (this);
                    
            m_dgnECRepository.RemoveConnection (this);

            // Works on a local copy of the field, so the null check and the Close call apply to
            // the same object.
            DgnModelRefWrapper dgnModelRef = m_rootModel;
            if (null != dgnModelRef)
                dgnModelRef.Close();
            
            DgnECRepositoryIndexer indexer = m_dgnECRepositoryIndexer;
            if (null != indexer)
                {
                indexer.Dispose();

                m_dgnECRepositoryIndexer = null;
                }

            ClearReusableModelReferenceCache();
            m_disposed = true;
        }

        /// <summary>
        /// Scans the registered schemas by full name and returns the first match in the
        /// dictionary's key order, or null when none matches.
        /// </summary>
        internal IECSchema FindRegisteredSchemaByFullName (string schemaFullName)
        {
            foreach (IECSchema registeredSchema in m_schemaToStrategies.Keys)
                {
                if (registeredSchema.FullName == schemaFullName)
                    return registeredSchema;
                }
            return null;
        }


        /// <summary>
        /// Replaces both collections with empty ones, clears the supplemented-schema cache and asks
        /// the extensions for updated strategies. The time taken is measured only when trace
        /// logging is on.
        /// </summary>
        internal void UpdatePersistenceStrategiesAndSchemas (EventType eventType, EventArgs eventArgs)
        {
            System.Diagnostics.Stopwatch stopwatch = null;
            bool isTraceEnabled = s_log.isSeverityEnabled (Logging.SEVERITY.TRACE); // trace/profile
            if (isTraceEnabled)
                {
                stopwatch = new System.Diagnostics.Stopwatch ();
                stopwatch.Start ();
                }

            m_persistenceStrategies = new List<PersistenceStrategy> ();
            m_schemaToStrategies = new Dictionary<ECObjects.Schema.IECSchema, PersistenceStrategy> ();
            // The supplemented-schema cache is cleared so that no supplemented copy of an old
            // schema survives the re-registration.
            SupplementedSchemasManager.GetInstance (this).Clear ();

            s_log.info (ToString() + " Registering PersistenceStrategies for ECSchemas...");
            RegisterUpdatedSchemasAndStrategiesOfExtensions (this, eventType, eventArgs);
            s_log.info (ToString() + " Done registering PersistenceStrategies for ECSchemas...");

            if (isTraceEnabled)
                {
                stopwatch.Stop ();
                // Converts milliseconds to seconds; for example 1530 ms is logged as 1.5300
                // seconds.
                s_log.trace (string.Format (CultureInfo.InvariantCulture, "Schemas discovery and registration executed in {0:0.0000} seconds.", stopwatch.ElapsedMilliseconds * 0.001));
                }
        }



        /// <summary>
        /// Passes the detach event to each loaded extension, in the order the extensions were
        /// loaded.
        /// </summary>
        internal void OnRefrenceDetaching (Bentley.MicroStation.AddIn.ReferenceDetachedEventArgs eventArgs)
        {
            foreach (DgnECPluginExtension extension in m_extensions)
                {
                extension.OnReferenceDetaching (this, eventArgs);
                }
        }

        /// <summary>
        /// Replaces the root wrapper with a newly constructed default wrapper, which RootModel and
        /// the read-only checks then read.
        /// </summary>
        internal void RefreshActiveModelRefWrapper()
        {
            m_rootModel = new DgnModelRefWrapper ();
        }
        
        /// <summary>
        /// Keeps one schema per short name, choosing the highest major.minor version, and returns
        /// the full names of the kept schemas. For example, with Foo 1.2 and Foo 1.5 registered
        /// only Foo 1.5 is listed. With equal versions the one met first is kept.
        /// </summary>
        internal virtual IEnumerable<string> GetLocalSchemaNames()
        {
            IDictionary<string, IECSchema> localSchemaMap = new Dictionary<string, IECSchema>();
        
            // first pass - build a map so that removing schemas is easier
            foreach (IECSchema iSchema in Schemas)
                {
                if (localSchemaMap.Keys.Contains (iSchema.Name))
                    {
                    IECSchema existingSchema = localSchemaMap[iSchema.Name];
                    //if the new schema version is higher, replace it.
                    if (SecondSchemaHasHigherVersion (existingSchema, iSchema))
                        {
                        // The older schema's entry is removed first, so the Add below does not
                        // throw on a duplicate key.
                        localSchemaMap.Remove (existingSchema.Name);
                        }
                    else
                        continue;
                    }
            
                localSchemaMap.Add (iSchema.Name, iSchema);
                }
        
                // second pass - assemble the list of schema names
                IList<string> localSchemas = new List<string>(localSchemaMap.Count);
                foreach (IECSchema iSchema in localSchemaMap.Values)
                    {
                    localSchemas.Add (iSchema.FullName);
                    }
        
                return localSchemas;
                
        }

        /// <summary>
        /// First looks for an exact full-name match among the registered schemas. If none matches,
        /// it asks LocateReferencedSchema on each registered schema. Either result is returned in
        /// its supplemented form, and null means nothing was found.
        /// </summary>
        internal virtual IECSchema GetSchema (string schemaFullName)
        {
            foreach (IECSchema iSchema in Schemas)
                {
                if (iSchema.FullName.Equals (schemaFullName))
                    return SupplementedSchemasManager.GetSupplementedSchema (iSchema, this);
                }
            // If the string just didn't match a schemaname (which would be the case when it's a GUID), check LocateSchema
            IECSchema localSchema;
            foreach (IECSchema iSchema in Schemas )
                {
                localSchema = LocateReferencedSchema (iSchema, schemaFullName);
                if (null != localSchema)
                    return SupplementedSchemasManager.GetSupplementedSchema (localSchema, this);
                }
            return null;
        }

        /// <summary>
        /// Returns the analyzer of the first strategy, in registration order, that supports the
        /// schema's name and version, or null when none does.
        /// </summary>
        internal ECObjects.Schema.ECSchemaAnalyzer GetSchemaAnalyzer (ECObjects.Schema.IECSchema schema)
        {
            foreach (PersistenceStrategy persistenceStrategy in m_persistenceStrategies)
                {
                if (persistenceStrategy.SupportsSchemaByNameAndVersion (schema.Name, schema.VersionMajor, schema.VersionMinor))
                    return persistenceStrategy.SchemaAnalyzer;
                }
            return null;
        }

        /// <summary>
        /// Uses the same first-match rule as GetSchemaAnalyzer but returns that strategy's analyzer
        /// cache.
        /// </summary>
        internal Dictionary<Bentley.ECObjects.Schema.IECClass, IList<Bentley.ECObjects.Schema.IECClass>> GetSchemaAnalyzerCache (ECObjects.Schema.IECSchema schema)
        {
            foreach (PersistenceStrategy persistenceStrategy in m_persistenceStrategies)
                {
                if (persistenceStrategy.SupportsSchemaByNameAndVersion (schema.Name, schema.VersionMajor, schema.VersionMinor))
                    return persistenceStrategy.SchemaAnalyzerCache;
                }
            return null;
        }

        /// <summary>
        /// Matches by name and version only, so a schema object that is not itself registered can
        /// still count as supported.
        /// </summary>
        public bool SupportsSchema (IECSchema schema)
        {
            foreach (PersistenceStrategy persistenceStrategy in m_persistenceStrategies)
                {
                if (SupportsSchema (persistenceStrategy, schema.Name, schema.VersionMajor, schema.VersionMinor))
                    return true;
                }
            return false;
        }

        internal static bool SupportsSchema (PersistenceStrategy strategy, string schemaName, int major, int minor)
        {
            return strategy.SupportsSchemaByNameAndVersion (schemaName, major, minor);
        }

        /// <summary>
        /// Throws when this exact schema is already a key in the map, except in publishing mode,
        /// where it returns without a change. A different schema object with the same full name is
        /// added after a warning.
        /// </summary>
        internal void AddSchema (PersistenceStrategy strategy, ECObjects.Schema.IECSchema schema)
        {
            PersistenceStrategy dummyValue = null;
            if (m_schemaToStrategies.TryGetValue (schema, out dummyValue))
                {
                if (m_isPublishingMode)
                    return;

                // The exception message names both the new strategy and the strategy that already
                // handles the schema.
                throw Exceptions.ThrowingPolicy.Apply (new Exceptions.ProgrammerException ("A DgnECPluginExtension attempted to register PersistenceStrategy " + strategy.ToString() + " for ECSchema '" + schema.FullName + "', but that ECSchema is already handled by " + ((dummyValue != null) ? dummyValue.ToString() : "<unknown>.")));
                }

            IECSchema existingSchema = FindRegisteredSchemaByFullName (schema.FullName);
            if (null != existingSchema)
                {
                s_log.warning ("More than one ECSchema named \"" + schema.FullName + "\" has been registered in this connection. This could lead to multiple copies of ECClasses showing up in the Search form, etc.");
                }

            s_log.info ("PersistenceStrategy " + strategy.ToString() + " registered to handle ECSchema '" + schema.FullName);
            m_schemaToStrategies.Add (schema, strategy);

            // Any existing indexer is cleared because the set of schemas has changed; a null
            // indexer is skipped, and an indexer created later starts empty.
            DgnECRepositoryIndexer dgnECRepositoryIndexer = m_dgnECRepositoryIndexer;
            if (null != dgnECRepositoryIndexer)
                dgnECRepositoryIndexer.ClearAll ();
            }

        /// <summary>
        /// Removes the first registered schema whose full name matches and then clears the indexer.
        /// An unknown name only logs a warning. The strategy stays in m_persistenceStrategies.
        /// </summary>
        internal void RemoveSchema (string schemaFullName)
        {
            IECSchema iSchema = FindRegisteredSchemaByFullName (schemaFullName);

            if (null == iSchema)
                {
                s_log.warning ("DgnRepositoryConnection::RemoveSchema : Schema does not exists \"" + schemaFullName + "\"");
                return;
                }

            s_log.info ("DgnRepositoryConnection::RemoveSchema: " + schemaFullName);
            m_schemaToStrategies.Remove (iSchema);

            DgnECRepositoryIndexer dgnECRepositoryIndexer = m_dgnECRepositoryIndexer;
            if (null != dgnECRepositoryIndexer)
                dgnECRepositoryIndexer.ClearAll ();
        }

        /// <summary>
        /// Rebuilds the same state as UpdatePersistenceStrategiesAndSchemas but uses the initial
        /// registration path, with no event arguments and no timing.
        /// </summary>
        internal void RefreshAllSchemas ()
        {
            m_persistenceStrategies = new List<PersistenceStrategy> ();
            m_schemaToStrategies = new Dictionary<ECObjects.Schema.IECSchema, PersistenceStrategy> ();

            // clear internal cache of SS schemas
            SupplementedSchemasManager.GetInstance (this).Clear ();

            // repropose...
            RegisterSchemasAndStrategiesOfExtensions (this);
        }

        internal DgnECRepository DgnECRepository
        {
            get { return m_dgnECRepository; }
        }

        /// <summary>
        /// Created on first read from the persistence service for this connection, then cached.
        /// </summary>
        internal object LocateSchemaContext
        {
            get
                {
                if (null == m_locateSchemaContext)
                    m_locateSchemaContext = Bentley.EC.Persistence.PersistenceServiceFactory.GetService().GetSchemaContext (ECConnection);

                return m_locateSchemaContext;
                }
        }

        /// <summary>
        /// Returns the live key collection of the map; changing the map while a caller enumerates
        /// it makes that enumeration throw.
        /// </summary>
        internal IEnumerable<ECObjects.Schema.IECSchema> Schemas
        {
            get { return m_schemaToStrategies.Keys; }
        }

        /// <summary>
        /// Returns a new list holding the supplemented form of each schema the strategy handles.
        /// </summary>
        internal IEnumerable<ECObjects.Schema.IECSchema> GetSchemas (PersistenceStrategy strategy)
        {
            List<ECObjects.Schema.IECSchema> schemas = new List<ECObjects.Schema.IECSchema> ();

            foreach(IECSchema schema in strategy.SchemasBeingHandled)
                schemas.Add (SupplementedSchemasManager.GetSupplementedSchema (schema, this));

            return schemas;
        }

        internal bool IsInterestedByChangeEvents
        {
            get { return m_isInterestedByChangeEvents; }
        }

        internal ReferenceModelScopeOptions ConnectionModelScope
        {
            get { return m_connectionModelScope; }
        }

        /// <summary>
        /// Each schema goes through ProcessSchema and then AddSchema. A strategy joins the list
        /// only once, and only if it handles at least one schema. An AddSchema exception stops the
        /// remaining registrations.
        /// </summary>
        internal void RegisterStrategies (IEnumerable<PersistenceStrategy> strategies)
        {
            foreach (PersistenceStrategy strategy in strategies)
                {
                int schemaCount = 0;
                foreach (IECSchema iSchema in strategy.SchemasBeingHandled)
                    {
                    // So strategy and the SupplementedSchemas all have the same ECSchema instances, which avoids problems like threads trying to get the readlock
                    //  at different times for enums, etc...
                    SupplementedSchemasManager.ProcessSchema (iSchema, this);
                    AddSchema (strategy, iSchema);
                    ++schemaCount;
                    }
                if (!m_persistenceStrategies.Contains (strategy))  // avoid duplicate registration of strategy; eg., if both EC Xwalks and any schemas are registered
                    if (schemaCount > 0)                           // PersistenceStrategies may chose to register no schemas
                        m_persistenceStrategies.Add (strategy);
                }
            }

        /// <summary>
        /// Strategies that an extension returns as null are skipped here, while the update path
        /// throws for them.
        /// </summary>
        internal void RegisterSchemasAndStrategiesOfExtensions (DgnRepositoryConnection dgnConnection)
        {
            // For reference attach/detach, model materialize, perhaps others...
            if (null == m_extensions)
                return;
            foreach (DgnECPluginExtension extension in m_extensions)
                {
                // Give extension a chance to hook into the DgnECStrategy
                IEnumerable<PersistenceStrategy> persistenceStrategies = extension.GetPersistenceStrategies (dgnConnection);
                if (null != persistenceStrategies)
                    dgnConnection.RegisterStrategies (persistenceStrategies);
                }
        }

        /// <summary>
        /// For ReferencesChanged the attach method is called with the arguments cast by "as", which
        /// gives null for any other argument type. Every other event type calls the detach method
        /// with null arguments. A null result from an extension throws.
        /// </summary>
        internal void RegisterUpdatedSchemasAndStrategiesOfExtensions (DgnRepositoryConnection dgnConnection, EventType eventType, EventArgs eventArgs)
        {
            Bentley.MicroStation.AddIn.ReferenceAttachedEventArgs args = null;

            if (EventType.ReferencesChanged == eventType)
                args = eventArgs as Bentley.MicroStation.AddIn.ReferenceAttachedEventArgs;

            if (null != m_extensions)
                {
                foreach (DgnECPluginExtension extension in m_extensions)
                    {
                    // Give extension a chance to hook into the DgnECStrategy
                    IEnumerable<PersistenceStrategy> persistenceStrategies;

                    if (EventType.ReferencesChanged == eventType)
                        persistenceStrategies = extension.GetUpdatedPersistenceStrategiesAfterReferenceAttachedEvent (dgnConnection, args);
                    else
                        persistenceStrategies = extension.GetUpdatedPersistenceStrategiesAfterReferenceDetachedEvent (dgnConnection, null);

                    if (null == persistenceStrategies)
                        throw Exceptions.ThrowingPolicy.Apply (new Exceptions.ProgrammerException ("If your DgnECPluginExtension returns an ECSchema, it must be able" + "to provide an PersistenceStrategy for it."));

                    dgnConnection.RegisterStrategies (persistenceStrategies);
                }
            }
        }

        /// <summary>
        /// Looks the strategy up by map key. On a miss it logs warnings for registered schemas that
        /// share the requested full name and then returns null.
        /// </summary>
        internal PersistenceStrategy GetStrategy (ECObjects.Schema.IECSchema ecSchema)
        {
            PersistenceStrategy strategy = null;
            m_schemaToStrategies.TryGetValue (ecSchema, out strategy);

            if (null == strategy)
                {
                // No strategy was used ??? Print some warnings
                CheckForSchemasWithTheSameName (m_schemaToStrategies.Keys, ecSchema);
                }

            return strategy;
        }

        /// <summary>
        /// Resolves the strategy through the instance's class schema. It throws when the class has
        /// no schema or when no strategy handles that schema, so the result is never null.
        /// </summary>
        internal unsafe PersistenceStrategy GetMandatoryStrategyForInstance (ECObjects.Instance.IECInstance instance)
        {
            IECClass ecClass = instance.ClassDefinition;

            IECSchema ecSchema = ecClass.Schema;
            if (null == ecSchema)
                throw Exceptions.ThrowingPolicy.Apply (new Bentley.ECObjects.ECObjectsException.ClassHasNoSchema ("An ECClass has no ECSchema while looking up PersistenceStrategy by ECSchema"));

            PersistenceStrategy strategy = GetStrategy (ecSchema);

            if (null == strategy)
                {
                    throw Exceptions.ThrowingPolicy.Apply (new Bentley.EC.Persistence.Operations.SchemaNotSupportedException (
                        "ECInstance " + instance + " belongs to the ECSchema " + instance.ClassDefinition.Schema + " which is not supported in this connection: " + Utils.GetModelDisplayLabel (RootModel)));
                }
            return strategy;
        }

        /// <summary>
        /// Logs one warning for each registered schema whose full name equals the given one. Each
        /// warning includes the "ConstructorCallstack" text from either schema's ExtendedData when
        /// that entry is present.
        /// </summary>
        internal static void CheckForSchemasWithTheSameName (IEnumerable<IECSchema> schemas, IECSchema ecSchema)
        {
            string message, constructorCallstackRegistered, constructorCallstackCaller = null;

            constructorCallstackRegistered = null;
            constructorCallstackCaller = null;

            foreach (IECSchema schemaToCheck in schemas)
                {
                if (schemaToCheck.FullName == ecSchema.FullName)
                    {
                    message = "The caller is attempting to use an ECSchema with the same name (" + schemaToCheck.FullName + ") as one registered with the current connection, but it is not the same instance of the ECSchema as the one registered.\n";
                    message += "Use ECObjects.LocateSchema, passing in the context from PersistenceService.GetSchemaContext, to find the appropriate instance of the ECSchema.\n";

                    if (schemaToCheck.ExtendedData.TryGetValueAs ("ConstructorCallstack", out constructorCallstackRegistered))
                        message += "\nCallstack of registered ECSchema's constructor:\n" + constructorCallstackRegistered + "\n";

                    if (ecSchema.ExtendedData.TryGetValueAs ("ConstructorCallstack", out constructorCallstackCaller))
                        message += "\nCallstack of caller's ECSchema's constructor:\n" + constructorCallstackCaller + "\n";

                    s_log.warning (message);
                    }
                }
        }

        internal InstanceChangeEventTrigger EventTrigger
        {
            get { return m_eventTrigger; }
            set { m_eventTrigger = value; }
        }

        /// <summary>
        /// Created on first access, so any later ClearAll call from a schema change reaches this
        /// instance.
        /// </summary>
        internal DgnECRepositoryIndexer RepositoryIndexer
        {
            get {
                if (null == m_dgnECRepositoryIndexer)
                    m_dgnECRepositoryIndexer = new DgnECRepositoryIndexer ();

                return m_dgnECRepositoryIndexer;
            }
        }

        /// <summary>
        /// Compares short names with String.Equals, which is ordinal and case-sensitive. It returns
        /// the first match in key order, or null.
        /// </summary>
        internal IECSchema GetRegisteredSchemaByName(string schemaName)
        {
            IECSchema schema = null;
            foreach (IECSchema schemaToCheck in Schemas)
            {
                if (String.Equals(schemaName, schemaToCheck.Name))
                {
                    schema = schemaToCheck;
                    break;
                }
            }
            return schema;
        }

        internal bool DoNotTraverseOneDirectionalBackwardRelationships
        {
            get { return m_doNotTraverseOneDirectionalBackwardRelationships; }
        }

        /// <summary>
        /// Disposes every non-null cached model reference and then empties the cache; when no cache
        /// exists it returns at once.
        /// </summary>
        internal void ClearReusableModelReferenceCache()
            {
            if (null == m_reusableModelReferenceCache)
                return;

            foreach (Bentley.Internal.MicroStation.ModelReference modelReference in m_reusableModelReferenceCache.Values)
                if (null != modelReference)
                    modelReference.Dispose ();

            m_reusableModelReferenceCache.Clear ();
            }

        /// <summary>
        /// Exposes the live list; a refresh replaces it, so a reference held from before the
        /// refresh no longer shows the current strategies.
        /// </summary>
        public IEnumerable<PersistenceStrategy> RegisteredStrategies
        {
            get    { return m_persistenceStrategies; }
        }

        /// <summary>
        /// Gives 0 for ActiveModelOnly and -1 for AllMembers and for any other value. The
        /// expression ~-1 evaluates to 0.
        /// </summary>
        public int ModelIterationDepth
        {
            get {
                switch (m_connectionModelScope)
                {
                case ReferenceModelScopeOptions.ActiveModelOnly:
                    return 0;

                case ReferenceModelScopeOptions.AllMembers:
                    return -1;

                case ReferenceModelScopeOptions.OnlyAttachmentsOfActiveModel:
                    return ~-1;

                default:
                    return -1;
                }
            }
        }

        /// <summary>
        /// Returns a fixed mask for each scope option; any unlisted option gets the same mask as
        /// AllMembers.
        /// </summary>
        public int ModelIterationMask
        {
            get
            {
                switch (m_connectionModelScope)
                {
                case ReferenceModelScopeOptions.ActiveModelOnly:
                    return 3;

                case ReferenceModelScopeOptions.AllMembers:
                    return 7;

                case ReferenceModelScopeOptions.OnlyAttachmentsOfActiveModel:
                    return 1;

                default:
                    return 7;
                }
            }
        }

        /// <summary>
        /// The root is read-only when the connection forbids editing or when the root model itself
        /// is read-only.
        /// </summary>
        public bool IsRootModelReadOnly
        {
            get { return (m_isReadOnly || m_rootModel.IsReadOnly); }
        }

        public RepositoryConnection ECConnection
        {
            get { return m_connection; }
        }

        /// <summary>
        /// The cache is looked up through the root model on each access rather than stored.
        /// </summary>
        unsafe public Bentley.DgnCache* RootDgnCache
        {
            get    { return mdlModelRef_getCache (m_rootModel.RootModel); }
        }

        unsafe public USTN::DgnModelRef* RootModel
        {
            get { return m_rootModel.RootModel; }
        }

        public bool IsWorkDGNConnection
        {
            get {return m_rootModel.IsWorkDgnFile;}
        }

        public bool IsPublishingMode
        {
            get { return m_isPublishingMode; }
        }

        /// <summary>
        /// Only the disposing path runs the teardown in DisposeConnection.
        /// </summary>
        protected virtual void Dispose (bool isDisposing)
        {
            if (isDisposing)
                DisposeConnection();
            else
                FinalizeConnection();
        }

        public void Dispose()
        {
            Dispose (true);
            // Called after the teardown, so the runtime does not also finalize the disposed
            // object.
            GC.SuppressFinalize (this);
        }
    }
}
