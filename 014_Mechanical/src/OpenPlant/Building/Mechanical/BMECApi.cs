namespace Bentley.Building.Mechanical.Api
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Diagnostics;
    using System.Globalization;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using Bentley.Building.Mechanical.Components;
    using Bentley.Collections;
    using Bentley.DGNECPlugin;
    using Bentley.EC.Controls;
    using Bentley.EC.Persistence;
    using Bentley.EC.Persistence.Query;
    using Bentley.ECObjects;
    using Bentley.ECObjects.Instance;
    using Bentley.ECObjects.Schema;
    using Bentley.ECSystem;
    using Bentley.ECSystem.Repository;
    using Bentley.ECSystem.Session;
    using Bentley.ECUISupport;
    using Bentley.Geometry;
    using Bentley.ResourceManagement;
    using Bentley.Ustn;
    using Bentley.Ustn.Element;
    using OPMCommon;

    public partial class BMECApi : IDisposable
    {
        /// <summary>
        /// Static fields shared by every BMECApi instance; MarkFeature fills VERSION_NUMBER and
        /// m_usageGuid the first time it runs and reuses them on later calls.
        /// </summary>
        private static int PRODUCT_ID = 1830;
        private static string PRODUCT_NAME = "OpenPlant Modeler";
        private static string VERSION_NUMBER = null;
        private static string FEATURE_STRING = null;
        private static Guid m_usageGuid = System.Guid.Empty;
        public static System.Collections.Hashtable _fastenerCache = null;

        /// <summary>
        /// Clean-up code when this instance of BMECApi is destroyed.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // When disposing is true only the managed clean-up runs; the unmanaged clean-up runs
            // only when this is called with false.
            if (disposing)
            {
                // Clean-up managed resources.
                DisposeManagedResources();
            }
            else
            {
                // Clean-up un-managed resources.
                DisposeUnmanagedResources();
            }
        }

        public void Dispose()
        {
            // Cleanup has already run, so the finalizer is suppressed.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Called to post an event when an instance is persisted.
        /// </summary>
        public void InstancePersisted(IECInstance instance, InstancePersistedReason reason, bool preEvent, InstancePersistedType persistType)
        {
            // Pre-events only notify subscribers; the GUID cache is touched only on the post-event
            // path.
            if (preEvent)
            {
                // Send the pre-instance persisted event.
                if ((InstancePersistedType.Graphical == persistType))
                {
                    if (null != _eventManager.PreGraphicsInstancePersistedEvent)
                    {
                        _eventManager.PreGraphicsInstancePersistedEvent(this, instance, reason);
                    }
                }
                else
                {
                    if (null != _eventManager.PreNonGraphicsInstancePersistedEvent)
                    {
                        _eventManager.PreNonGraphicsInstancePersistedEvent(this, instance, reason);
                    }
                }
            }
            else
            {
                // Update the Guid cache.
                if (InstancePersistedReason.Created == reason)
                {
                    // Only instances with a non-null GUID property enter the cache.
                    IECPropertyValue lPropValue = instance.GetPropertyValue("GUID");

                    if ((null != lPropValue) && !lPropValue.IsNull)
                    {
                        string stringvalue = lPropValue.StringValue;

                        try
                        {
                            // A duplicate key surfaces as ArgumentException. A warning is posted
                            // only when the cached id differs from this instance's id, so
                            // re-adding the same mapping is silent.
                            BMECInstanceManager.Instance.GuidCache.Add(stringvalue, instance.InstanceId);
                        }
                        catch (System.ArgumentException)
                        {
                            if (BMECInstanceManager.Instance.GuidCache[stringvalue] != instance.InstanceId)
                            {
                                this.SendToMessageCenter(MessageCenterAction.Message_Warning, "Guid cache already contains - " + instance.ClassDefinition.Name + "[" + stringvalue + "]");
                            }
                        }
                    }
                }


                if (InstancePersistedReason.Deleted == reason)
                {
                    IECPropertyValue lPropValue = instance.GetPropertyValue("GUID");

                    if ((null != lPropValue) && !lPropValue.IsNull)
                    {
                        string stringvalue = lPropValue.StringValue;
                        // An empty GUID string is skipped, so it is never looked up or removed.
                        if ((null != stringvalue) && !string.IsNullOrEmpty(stringvalue))
                        {
                            try
                            {
                                bool action = BMECInstanceManager.Instance.GuidCache.Remove(stringvalue);
                            }
                            catch (System.Collections.Generic.KeyNotFoundException)
                            {
                                this.SendToMessageCenter(MessageCenterAction.Message_Warning, "Guid cache Key not found - " + instance.ClassDefinition.Name + "[" + stringvalue + "]");
                            }
                        }
                    }
                }


                // Updates only refresh entries that are already cached; an updated instance whose
                // GUID is not cached is not added here.
                if ((InstancePersistedReason.Updated == reason) && (null != instance.GetPropertyValue("GUID")))
                {
                    string stringvalue = instance.GetPropertyValue("GUID").StringValue;

                    if (BMECInstanceManager.Instance.GuidCache.ContainsKey(stringvalue))
                    {
                        BMECInstanceManager.Instance.GuidCache[stringvalue] = instance.InstanceId;
                    }
                }

                // Send the post-instance persisted event.
                if ((InstancePersistedType.Graphical == persistType))
                {
                    if (null != _eventManager.PostGraphicsInstancePersistedEvent)
                    {
                        _eventManager.PostGraphicsInstancePersistedEvent(this, instance, reason);
                    }
                }
                else
                {
                    if (null != _eventManager.PostNonGraphicsInstancePersistedEvent)
                    {
                        _eventManager.PostNonGraphicsInstancePersistedEvent(this, instance, reason);
                    }
                }
            }
        }

        public void SendToMessageCenter(MessageCenterAction action, string briefMessage)
        {
            SendToMessageCenter(action, briefMessage, string.Empty);
        }

        /// <summary>
        /// Sets the schema files to OPM schema file locator.
        /// </summary>
        public void SetUpSchemaLocator()
        {
            // Remove the old locator
            if (null != _schemaFileLocater)
            {
                // The previous locator is removed first so only one OPM locator stays registered.
                Bentley.ECObjects.ECObjects.RemoveSchemaLocater(_schemaFileLocater);
            }

            // Create a new OPM schema file locator
            // This variant will not warn if an OPM schema file is being lost, because
            // this would cause OPM userspaces to be considered corrupt.
            BMECSchemaLocater l_schemaFileLocater = new BMECSchemaLocater("OPM_DIR_SCHEMAS", false);
            // Keep the reference so the next call can unregister this locator.
            _schemaFileLocater = l_schemaFileLocater;

            // Insert the OPM schema locator
            Bentley.ECObjects.ECObjects.AddSchemaLocater(l_schemaFileLocater);
        }

        /// <summary>
        /// Displays an error message in the message center as well as on the task status bar.
        /// </summary>
        public void ShowErrorMessage(string message, string detailedMessage)
        {
            SendToMessageCenter(MessageCenterAction.Message_Error, message, detailedMessage);
        }

        /// <summary>
        /// Displays a warning message in the message center as well as on the task status bar.
        /// </summary>
        public void ShowWarningMessage(string message, string detailedMessage)
        {
            SendToMessageCenter(MessageCenterAction.Message_Warning, message, detailedMessage);
        }

        /// <summary>
        /// Starts the default command of the MicroStation application.
        /// </summary>
        public void StartDefaultCommand()
        {
            // The MicroStation state is cleared before the default command starts, so any running
            // command is ended first.
            Bentley.MicroStation.Mdlstate.mdlState_clear();
            Bentley.MicroStation.Mdlstate.mdlState_startDefaultCommand();
        }

        /// <summary>
        /// Upgrades element.
        /// </summary>
        /// <param name="elmHandle">Element.</param>
        public unsafe void UpgradeElement(EditElemHandle* elmHandle)
        {
            // Send the upgrade element event.
            if (null != _eventManager.UpgradeElementEvent)
            {
                // Raised only when a handler is subscribed; handlers receive the raw element
                // handle pointer.
                _eventManager.UpgradeElementEvent(this, new UpgradeElementEventArgs(elmHandle));
            }
        }

        /// <summary>
        /// Checks if the class has desired class name in inheritance hierarchy.
        /// </summary>
        public bool ClassDefinedInParentHierarchy(IECClass ecClass, string className, bool checkBaseClasses)
        {
            // The name match is exact and case-sensitive; the class itself counts as a match
            // before any base class is checked.
            if (ecClass.Name.Equals(className))
            {
                return true;
            }

            if (false == checkBaseClasses)
            {
                return false;
            }

            // Traverse base classes
            InstanceDefinedAsClassCallbackArgument callbackArgument = new InstanceDefinedAsClassCallbackArgument(className);

            // The callback records a match in callbackArgument; its flag is the result.
            ecClass.TraverseBaseClasses(InstanceDefinedAsClassCallback, true, callbackArgument);

            return callbackArgument.InstanceDefinedAsClass;
        }

        /// <summary>
        /// Finds the localized resource for the key and returns it as a multibyte character pointer.
        /// This function does NOT modify the contents of the key that is passed in.
        /// </summary>
        /// <param name="key">The value used in the resource file.</param>
        /// <returns>The character pointer</returns>
        /// <see cref="OPMCommon.Localized.GetString(string)"/>
        public unsafe sbyte* GetL10nString(string key)
        {
            // A null key gives a null pointer, not an empty string.
            if (null == key)
            {
                return null;
            }

            // An empty key skips the resource lookup and returns the shared static buffer holding
            // only a terminating zero.
            if (0 == key.Length)
            {
                *_mbStaticString = 0;
                return (_mbStaticString);
            }

            //
            // Now get the mapping from the resource file
            //

            string localizedKey = OPMCommon.Localized.GetString(key);

            return (StringToMb(localizedKey));
        }

        /// <summary>
        /// Finds the localized resource for the key and returns it as a wide character pointer.
        /// This function does NOT modify the contents of the key that is passed in.
        /// </summary>
        /// <param name="key">The value used in the resource file.</param>
        /// <returns>The character pointer</returns>
        /// <see cref="OPMCommon.Localized.GetString(string)"/>
        public unsafe char* GetL10nWString(string key)
        {
            // A null key gives a null pointer, not an empty string.
            if (null == key)
            {
                return null;
            }

            // An empty key skips the resource lookup and returns the shared static buffer holding
            // only a terminating null character.
            if (0 == key.Length)
            {
                *_wcStaticString = '\0';
                return _wcStaticString;
            }

            //
            // Now get the mapping from the resource file
            //
            string localizedKey = OPMCommon.Localized.GetString(key);

            return StringToWc(localizedKey);
        }

        /// <summary>
        /// Clears the current selection set.
        /// </summary>
        public void ClearSelectionSet()
        {
            Bentley.MicroStation.Mdlselect.mdlSelect_freeAll();
        }

        /// <summary>
        /// Clears the currently active placement tool.
        /// </summary>
        public void ClearActivePlacementTool()
        {
            // The field is read once into a local, and Exit is called before the field is cleared.
            IPlacementTool tool = _currentPlacementTool;

            if (null != tool)
            {
                tool.Exit();

                _currentPlacementTool = null;
            }
        }

        /// <summary>
        /// Gets the current DIM conversion factor.
        /// </summary>
        public double GetDimConversionFactor()
        {
            BMECInstanceManager inst = BMECInstanceManager.Instance;

            // Find the variable name
            string variableName;

            // The returned string is parsed as the factor itself. If it is empty or cannot be
            // parsed, the factor stays 1.0.
            variableName = BMECInstanceManager.FindConfigVariableName("OPM_SPECPLUGIN_OPM_DIM_CONVERSIONFACTOR");

            double conversion = 1.0;
            if ("" != variableName)
            {
                double result = 0;

                // Try using the english locale first
                if (Double.TryParse(variableName, NumberStyles.Any & ~NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out result))
                {
                    conversion = result;
                }
                else
                {
                    // Try using commas as decimal indicator
                    if (Double.TryParse(variableName.Replace(",", "."), NumberStyles.Any & ~NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out result))
                    {
                        conversion = result;
                    }
                }
            }

            return conversion;

        }

        /// <summary>
        /// Delete an object from the model.
        /// </summary>
        public unsafe int DeleteFromModel(BMECObject @object)
        {
            // A null object yields ERROR, with no exception.
            if (null == @object)
            {
                return (int)BUILDINGMECHANICAL.ERROR;
            }

            // Only persisted instances that live in the active model are deleted; anything else
            // returns ERROR unchanged.
            if ((DGNECPluginUtils.IsPersistentId(@object.Instance.InstanceId)) && (0 != Bentley.MicroStation.Mdlmodel.mdlModelRef_isActiveModel((Bentley.Ustn.DgnModelRef*)@object.ModelRef)))
            {
                // Joints are removed before the instance itself, except while an MCS operation is
                // running.
                if (!this.IsMcsOperationInProgress)
                    DeleteJoints(@object);

                // The deletion is committed immediately in its own change set, independent of the
                // deferred change set.
                using (ChangeSet cs = new ChangeSet())
                {
                    cs.Add(@object.Instance, ChangeSetElementState.Deleted);
                    BMPersistenceService.CommitChangeSet(Connection, cs);
                }

                return (int)BUILDINGMECHANICAL.SUCCESS;
            }

            return (int)BUILDINGMECHANICAL.ERROR;
        }

        /// <summary>
        /// Check if the active model is read-only.
        /// </summary>
        public unsafe bool IsActiveModelReadOnly()
        {
            // The native call returns an int; any non-zero value means read-only.
            return (0 != Bentley.MicroStation.Mdlmodel.mdlModelRef_isReadOnly(Bentley.MicroStation.Mdlmodel.mdlModelRef_getActive()));
        }

        /// <summary>
        /// Gets or sets the lifetime context to match.
        /// </summary>
        public IMatchLifetime MatchLifetime
        {
            get
            {
                return _matchLifetime;
            }
            set
            {
                _matchLifetime = value;
            }
        }

        /// <summary>
        /// Object Cache.
        /// </summary>
        public BMECObjectCache ObjectCache
        {
            get
            {
                return _objects;
            }
        }

        /// <summary>
        /// Gets the repository connection service.
        /// </summary>
        public RepositoryConnectionService BMRepositoryConnectionService
        {
            get
            {
                // Created on first access and reused afterwards.
                if (null == _repositoryConnectionService)
                {
                    _repositoryConnectionService = RepositoryConnectionServiceFactory.GetService();
                }

                return _repositoryConnectionService;
            }
        }

        /// <summary>
        /// Gets or sets the current session.
        /// </summary>
        public ECSession Session
        {
            get
            {
                if (null == _ecSession)
                {
                    // A new session is tagged with the OPM session identifier before it is handed
                    // out.
                    _ecSession = SessionManager.CreateSession();
                    _ecSession.Add("OPMsession", (int)SessionIdentifier.OPM);
                }

                return _ecSession;
            }
            set
            {
                // The previous session is closed before the new value is stored.
                ECSession session = _ecSession;

                if (null != session)
                {
                    SessionManager.CloseSession(session);
                }

                _ecSession = value;
            }
        }

        /// <summary>
        /// Gets the persistence service.
        /// </summary>
        public PersistenceService BMPersistenceService
        {
            get
            {
                if (null == _persistenceService)
                {
                    _persistenceService = PersistenceServiceFactory.GetService();
                }

                return _persistenceService;
            }
            set
            {
                _persistenceService = value;
            }
        }

        /// <summary>
        /// Gets the current connection.
        /// </summary>
        public RepositoryConnection Connection
        {
            get
            {
                if (_connection == null)
                {
                    // Created on first access when no connection has been assigned.
                    CreateConnection();
                }

                return _connection;
            }
            set
            {
                // An existing connection is closed through the connection service before being
                // replaced.
                RepositoryConnection connection = _connection;

                if (null != connection)
                {
                    _repositoryConnectionService.Close(connection, null);
                }

                _connection = value;
            }
        }

        /// <summary>
        /// Gets the current dgn connection.
        /// </summary>
        public RepositoryConnection CurrentDGNConnection
        {
            get
            {
                return Bentley.Plant.Utilities.DgnUtilities.GetInstance().GetDGNConnection();
            }
        }

        public RepositoryConnection OPMSConnection
        {
            get
            {
                return _opmsconnection;
            }
            set
            {
                _opmsconnection = value;
            }
        }

        public TreeDefinition DgnTree
        {
            get
            {
                // Uses the global EC UI session, not this object's Session.
                ECSession session = ECUISupportAddIn.GlobalECSession;

                foreach (RepositoryConnection connection in BMRepositoryConnectionService.GetOpenConnections(session, null))
                {
                    // Returns the first open DGN plugin connection that has a tree definition;
                    // null when there is none.
                    if (connection.RepositoryIdentifier.ECPluginID == "Bentley.DGNECPlugin")
                    {
                        TreeDefinition td = ECBController.GetTreeDefinitionForConnection(connection);

                        if (null != td)
                        {
                            return td;
                        }
                    }
                }
                return null;
            }
        }
        /// <summary>
        /// Flag indicating whether or not we are currently in a project Import or Export operation.
        /// </summary>
        public bool InAgendaOperation
        {
            // Marshalled as a one-byte bool for native callers.
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                _inAgendaOperation = value;
            }
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return _inAgendaOperation;
            }
        }

        /// <summary>
        /// Gets/Sets special table.
        /// </summary>
        public virtual Hashtable SpecTable
        {
            get
            {
                return _specTable;
            }
            set
            {
                _specTable = value;
            }
        }

        public string component { get { return m_component; } set { m_component = value; } }
        public string UnitName { get { return this.m_UnitName; } set { this.m_UnitName = value; } }

        /// <summary>
        /// Gets/Sets the extended parameters.
        /// </summary>
        public IExtendedParameters ExtendedParameters { get { return extendedParameters; } set { extendedParameters = value; } }

        /// <summary>
        /// Gets the single shared instance.
        /// </summary>
        public static BMECApi Instance
        {
            get
            {
                // Built on first access; after Release the next access builds a fresh instance.
                if (null == s_instance)
                {
                    s_instance = new BMECApi();
                }

                return s_instance;
            }
        }
        /// <summary>
        /// Releases all resources currently held by this BMECApi. After calling this method, 
        /// you must reacquire all references to BMECApi and any sub-object
        /// before re-attempting any actions.
        /// </summary>
        public void Release()
        {
            if (null != s_instance)
            {
                // The shared instance is disposed and cleared, so references held elsewhere point
                // to a disposed object.
                s_instance.Dispose();

                s_instance = null;
            }
        }




        /// <summary>
        /// Find all instance of given relationship
        /// </summary>
        /// <param name="instance">PipingComponent instance </param>
        /// <param name="relationshipName">e.g. BMECDisplayStyleOwnsPrimary</param>
        /// <param name="direction">Forward or backward</param>
        /// <returns></returns>
        public IECRelationshipInstanceCollection FindRelationshipInstancesFor(IECInstance instance, string relationshipName, RelatedInstanceDirection direction)
        {
            // A null instance yields null, not an empty collection.
            if (null == instance)
            {
                return null;
            }

            IECInstance echInstance = instance;                                                     // if nothing comes back from the query, send back the instance to allow up recursion

            // The instance is re-queried by its id, with related instances selected, so the
            // relationships returned come from the repository copy.
            ECQuery query = new ECQuery(instance.ClassDefinition);
            query.SelectClause.SelectAllProperties = true;

            String[] ids = { instance.InstanceId };
            var idExp = new ECInstanceIdExpression(ids);
            query.WhereClause.Add(idExp);

            IECRelationshipClass relationshipClass = instance.ClassDefinition.Schema[relationshipName] as IECRelationshipClass;

            //Find related classes based on direction
            IECRelationshipConstraintClass[] endNodes;

            if (RelatedInstanceDirection.Backward == direction)
            {
                endNodes = relationshipClass.Source.GetClasses();
            }
            else
            {
                endNodes = relationshipClass.Target.GetClasses();
            }

            // Only the first constraint class at the far end is used; polymorphic matching also
            // includes its subclasses.
            QueryRelatedClassSpecifier related1 = new QueryRelatedClassSpecifier(relationshipClass, direction, endNodes[0].Class);
            related1.IsRelatedPolyMorphic = true;

            RelatedInstanceSelectCriteria select = new RelatedInstanceSelectCriteria(related1, true);

            query.SelectClause.SelectedRelatedInstances.Add(select);

            // Create user context to restrict the query to DGN
            IExtendedParameters parms = Bentley.Collections.ExtendedParameters.Create();
            List<string> providerIdList = new List<string>();
            providerIdList.Add("Bentley.DGNECPlugin");
            // The provider filter limits the query to the DGN plugin.
            parms.Set<ProviderFilter>(new ProviderFilter(true, providerIdList));

            // A result limit of -1 applies no cap.
            QueryResults results = BMPersistenceService.ExecuteQuery(this.Connection, query, -1, parms);

            // When the query returns nothing, the relationships of the passed-in instance are
            // returned.
            if (0 < results.Count)
            {
                try
                {
                    // Should only be 1
                    echInstance = results[0];
                }
                catch (Exception exception)
                {
                    // The message and stack trace are posted before the exception is rethrown
                    // unchanged.
                    SendToMessageCenter(MessageCenterAction.Message_Info, exception.Message);
                    SendToMessageCenter(MessageCenterAction.Message_Info, exception.StackTrace);
                    throw;
                }
                finally
                {
                    // A null first result falls back to the passed-in instance; the results are
                    // disposed in every case.
                    if (null == echInstance)
                    {
                        echInstance = instance;
                    }

                    results.Dispose();
                }

            }

            return echInstance.GetRelationshipInstances();
        }


        /// <summary>
        /// Checks whether the element specified by address has been persisted.
        /// </summary>
        public bool IsInstancePersisted(IECInstance instance)
        {
            // A null instance counts as not persisted.
            bool instancePersisted = false;

            if (null != instance)
            {
                instancePersisted = DGNECPluginUtils.IsPersistentId(instance.InstanceId);
            }

            return instancePersisted;
        }

        /// <summary>
        /// Adds an element to the dgn defered list of updates
        /// </summary>
        public bool AddToDeferedChangeSet(IECInstance instance, ChangeSetElementState state)
        {
            // Returns false when commits are not deferred; the caller must then commit the change
            // itself.
            if (_deferCommits)
            {
                _deferedChangeSet.Add(instance, state);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Call after calling ShowMarker.
        /// </summary>
        public unsafe void HideMarker()
        {
            // The transient slot is read as an int, and it is freed only when it is non-zero.
            if (0 != *(int*)BMECSnappoint.msTransientElmPP)
            {
                Bentley.MicroStation.Mdltransient.mdlTransient_free(BMECSnappoint.msTransientElmPP, 1);
            }
        }


        /// <summary>
        /// Determines whether this instance has an associated
        /// project participant class.
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsAssociatedItem(Bentley.ECObjects.Schema.IECClass source)
        {
            // Only the class name is checked.
            return Bentley.Plant.Utilities.SchemaUtilities.IsProjectClass(source.Name);
        }

        /// <summary>
        /// This function determines whether the selected
        /// viewport is displaying a promoted view object.
        /// The function assumes structural settings have been stored.
        /// </summary>
        /// <returns></returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool IsPromotedView(DynamicViewSettings* dvs)
        {
            return Bentley.MicroStation.Mdlview.mdlView_isPromoted(dvs);
        }

        /// <summary>
        /// Set or reset whether centerlines are displayed by the current viewport.
        /// </summary>
        /// <param name="showCenterlines"></param>
        /// <returns></returns>
        public unsafe int SetShowCenterlines(DynamicViewSettings* dvs, [MarshalAs(UnmanagedType.U1)] bool showCenterlines)
        {
            return Bentley.MicroStation.Mdlview.mdlView_showLineStyleCenters(dvs, showCenterlines);
        }

        /// <summary>
        /// Set double property value.
        /// </summary>
        /// <param name="instance">Source instance to editor</param>
        /// <param name="propName">Name of property to set</param>
        /// <param name="value">Value to set to</param>
        /// <returns></returns>
        static public int SetDoubleProperty(IECInstance instance, string propName, double value)
        {
            // ERROR means the property is missing or read-only.
            IECPropertyValue pv = instance.GetPropertyValue(propName);

            if ((null != pv) && !pv.IsReadOnly)
            {
                pv.DoubleValue = value;

                return (int)BUILDINGMECHANICAL.SUCCESS;
            }

            return (int)BUILDINGMECHANICAL.ERROR;
        }

        /// <summary>
        /// Set string property value.
        /// </summary>
        /// <param name="instance">Source instance to editor</param>
        /// <param name="propName">Name of property to set</param>
        /// <param name="value">Value to set to</param>
        /// <returns></returns>
        static public int SetStringProperty(IECInstance instance, string propName, string value)
        {
            // A null value is rejected along with missing or read-only properties.
            IECPropertyValue pv = instance.FindPropertyValue(propName, true, false, false);

            if ((null != pv) && (!pv.IsReadOnly) && (null != value))
            {
                pv.StringValue = value;

                return (int)BUILDINGMECHANICAL.SUCCESS;
            }

            return (int)BUILDINGMECHANICAL.ERROR;
        }

        /// <summary>
        /// Gets the DoubleProperty.
        /// </summary>
        public static double GetDoubleProperty(Bentley.ECObjects.Instance.IECInstance instance, string propName)
        {
            Bentley.ECObjects.Instance.IECPropertyValue pv = instance.GetPropertyValue(propName);

            // A missing or null property reads as 0.0, the same as a stored zero.
            if ((null != pv) && (!pv.IsNull))
            {
                return pv.DoubleValue;
            }

            return 0.0;
        }

        /// <summary>
        /// Gets the StringProperty.
        /// </summary>
        public static string GetStringProperty(Bentley.ECObjects.Instance.IECInstance instance, string propName)
        {
            Bentley.ECObjects.Instance.IECPropertyValue pv = instance.GetPropertyValue(propName);

            // A missing or null property reads as an empty string.
            if ((null != pv) && (!pv.IsNull))
            {
                return pv.StringValue;
            }
            return "";
        }

        /// <summary>
        /// Allows the calling application to indicate a product feature has been used. For example, a specific command or plugin.
        /// (The main difference between this and the other form ofMarkFeature is that with this one you must track two GUIDs 
        /// (the m_usageGuid and your feature GUID). With the other form, we keep track of the m_usageGuid internally.)
        /// </summary>
        public void StartFeature(Guid m_usageGuid, Guid Feature_ID, int m_featureInstanceId)
        {
            DateTime eventTime = DateTime.Now;
            // The usage guid parameter hides the static field, so the caller's guid is used here.
            Bentley.SelectServer.Client.LicenseClient.StartFeature2(m_usageGuid, Feature_ID, ref m_featureInstanceId, null, eventTime);
        }

        public void StopFeature(int m_featureInstanceId)
        {
            Bentley.SelectServer.Client.LicenseClient.EndFeature(m_featureInstanceId);
        }

        public void MarkFeature(string Feature_ID, string featureUserDataKey, string featureUserDataValue)
        {
            StringDictionary featureUserData = new StringDictionary();
            // StringDictionary stores keys in lower case and throws on a null or duplicate key.
            featureUserData.Add(featureUserDataKey, featureUserDataValue);
            MarkFeature(Feature_ID, featureUserData);
        }

        /// <summary>
        /// Marks the use of a product feature, starting the desktop license usage first if needed.
        /// </summary>
        public void MarkFeature(string Feature_ID, StringDictionary featureUserData)
        {
            // The product version is read once from the executing assembly's file and cached in
            // the static field.
            if (String.IsNullOrEmpty(VERSION_NUMBER))
            {
                VERSION_NUMBER = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).ProductVersion;
            }

            // The desktop license is started only once; its usage guid is written into the static
            // field and reused by later calls.
            if (m_usageGuid == Guid.Empty)
            {
                Bentley.SelectServer.Client.LicenseClient.StartDesktopLicense4(PRODUCT_ID, VERSION_NUMBER, Bentley.SelectServer.Client.LicenseClient.LICCLIENT_DURATION_Desktop, FEATURE_STRING, System.IntPtr.Zero, ref m_usageGuid);
            }

            DateTime eventTime;
            // Feature_ID must be a GUID string; any other format throws when it is converted.
            Guid Feature_ID_Guid = new Guid(Feature_ID);
            eventTime = DateTime.Now;
            Bentley.SelectServer.Client.LicenseClient.MarkFeature2(m_usageGuid, Feature_ID_Guid, featureUserData, eventTime);
        }

        public void MarkFeature(String Feature_ID)
        {
            // No user data is attached.
            MarkFeature(Feature_ID, null);
        }

        public void MarkFeature(Guid m_usageGuid, Guid Feature_ID)
        {
            // The usage guid parameter hides the static field, so no license is started here.
            DateTime eventTime = DateTime.Now; ;
            Bentley.SelectServer.Client.LicenseClient.MarkFeature2(m_usageGuid, Feature_ID, null, eventTime);
        }

        /// <summary>
        /// Defered changes to be committed in a bulk operation.
        /// </summary>
        internal ChangeSet DeferedChangeSet
        {
            get { return _deferedChangeSet; }
        }

        internal unsafe void SnappingElement(EditElemHandle* elmHandle, DPoint3d snapPoint)
        {
            // Send the snapping element event.
            if (null != _eventManager.SnappingElementEvent)
            {
                // Raised only when a handler is subscribed; handlers receive the raw element
                // handle pointer and the snap point.
                _eventManager.SnappingElementEvent(this, new SnappingElementEventArgs(elmHandle, snapPoint));
            }
        }
    }
}
