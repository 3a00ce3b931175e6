using static Module1;
#pragma warning disable
namespace Bentley.DGNECPlugin
{
    //__PUBLISH_SECTION_START__
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;

    using Bentley.Collections;
    using Bentley.EC.Persistence;
    using Bentley.EC.Persistence.Query;
    using Bentley.ECObjects.Schema;
    using Bentley.ECObjects.Instance;
    using Bentley.ECObjects.Transformation;
    using Bentley.ECObjects.Standards;
    using Bentley.ECObjects.XML;
    using Bentley.ECSystem.Operations;
    using Bentley.EC.Persistence.Operations;
    using Bentley.Exceptions;
    using Bentley.Logging;
    using Bentley.Ustn;

    /// <summary>
    /// The Default persistence strategy actually persists the ECInstances onto the DGN file.
    /// </summary>
    public partial class DefaultPersistenceStrategy : PersistenceStrategy, IECXRelationshipLocalReferenceChecker
    {
        /// <summary>
        /// Reset at the start of every query. It becomes true once any handled schema has a
        /// relationship class whose pointers are stored on one side only.
        /// </summary>
        private bool m_traverseOneDirectionalBackwardRelationships;

        /// <summary>
        /// DefaultPersistenceStrategy Constructor
        /// </summary>
        /// <param name="schemasBeingHandled">ECschema that needs to be handled.</param>
        public DefaultPersistenceStrategy(IEnumerable<IECSchema> schemasBeingHandled)
            : base(null)
        {
            // The base receives no schemas. Each one is registered through AddSchema so it also
            // gets the local reference checker and forward dependency handler. A null sequence
            // throws on enumeration.
            foreach (IECSchema schema in schemasBeingHandled)
                {
                    AddSchema (schema);
                }
        }

        /// <summary>
        /// Based on the operation type being an Update or Insert, will call the appropriate!
        /// </summary>
        /// <param name="operationsContext">The DGN ec Repository</param>
        /// <param name="instances">the DGN ECInstances that need to be added,updated,deleted or replaced.</param>
        public override unsafe void PreProcessOperations(DgnECOperationsContext operationsContext, IEnumerable<IECInstance> instances)
        {                   
            // Only the first operation is consulted, and every instance is processed under that
            // single operation kind.
            var connection = operationsContext.DgnConnection;
            IList<ECOperation> operations = operationsContext.Operations;
            ECOperation firstOp = operations.FirstOrDefault();
            BatchExecutionController<IECInstance> batchController = operationsContext.BatchController;
            // With an empty operations list firstOp is null and no instance is touched.
            if (null != firstOp)
                {
                foreach(var instance in instances)
                    {
                    try
                        {
                        IECRelationshipInstance relInstance = instance as IECRelationshipInstance;

                        if (firstOp == PersistenceOperation.Insert) // Insert
                            {
                            // Instances whose schema this strategy does not handle are skipped
                            // without error.
                            if (!SupportsSchema (instance.ClassDefinition.Schema))
                                {
                                continue;
                                }

                            // Relationship instances never become elements on insert; only entity
                            // instances reach element creation.
                            if (null != relInstance)
                                {
                                continue;
                                }

                            // This duplicate check must run before the id is replaced below. Once
                            // a GUID is assigned, the instance could no longer be matched against
                            // the one already in the file.
                            if (Utils.IsFullyQualifiedInstanceId (instance.InstanceId) && DgnECRepository.IsECInstanceCommitted(connection, instance))
                                {
                                throw ThrowingPolicy.Apply (new DuplicateInstanceException ("ECInstance " + instance.ToString () +
                                    " is being inserted, but it already exists in the file. Was an Update operation intended?"));
                                }

                            // Reaching this point with a fully-qualified id means no committed
                            // instance was found for it. The old id survives only in the log
                            // message.
                            if (Utils.IsFullyQualifiedInstanceId(instance.InstanceId))
                                {
                                string newIdStr = Guid.NewGuid().ToString();
                                DgnECRepository.Log.error("ECInstance " + instance.ToString() + "'s InstanceId is being replaced with the guid " + newIdStr + 
                                    ".\nIt is being inserted, but had a fully-qualified InstanceId (as if it already existed in the file, " + 
                                    "although no corresponding ECInstance was found in the file.");
                                instance.InstanceId = newIdStr;
                                }

                            // When standard preprocessing reports true, no new element is created
                            // for this instance.
                            if (true == StandardExistingElementProcessing (connection, instance, firstOp))
                                {
                                continue;
                                }

                            // New elements always go into the connection's root model.
                            CreateElement (connection, connection.RootModel, instance);
                            }
                        else if ((firstOp == PersistenceOperation.Update) || // Replace
                                    (firstOp == PersistenceOperation.Replace))
                            {
                            // Update and Replace share one path. The preprocessing result is
                            // ignored, so no element is ever created for them.
                            if (!SupportsSchema(instance.ClassDefinition.Schema) || (null != relInstance))
                                {
                                continue;
                                }

                            StandardExistingElementProcessing(connection, instance, firstOp);
                            }
                        else if (firstOp == PersistenceOperation.InsertOrUpdate)
                            {
                            // Same as Insert but without the duplicate check or the id
                            // replacement, so an existing fully-qualified id is kept.
                            if (!SupportsSchema(instance.ClassDefinition.Schema) || (null != relInstance))
                                {
                                continue;
                                }

                            if (true == StandardExistingElementProcessing(connection, instance, firstOp))
                                {
                                continue;
                                }

                            CreateElement(connection, connection.RootModel, instance);
                            }
                        else if (firstOp == PersistenceOperation.Delete) 
                            {
                            if (!SupportsSchema(instance.ClassDefinition.Schema) || (null != relInstance))
                                {
                                continue;
                                }

                            DgnModelRef* dContext;
                            IElementRef* elRef;

                            // Element info is recorded only when preprocessing succeeds and the
                            // element is not already deleted. Otherwise the instance carries no
                            // ElementRefInfo.
                            if (DoStandardPreProcessing(connection, instance, firstOp, out dContext, out elRef) && 
                                elementRef_isElementDeleted (elRef) == 0)
                                {
                                // State Existing means IsElementOwned later reports this instance
                                // as not owning its element, since only New counts as owned.
                                instance.ExtendedData[ElementRefInfoAccessor.Key] = new ElementRefInfo(dContext, elRef, ElementRefInfo.ElementState.Existing);
                                }
                            }
                        else
                            {
                            // Any other operation kind leaves the instance untouched.
                            continue;
                            }
                        }
                    catch (BatchExecutionTerminatedException)
                        {
                        throw;
                        }
                    catch (Exception ex)
                        {
                        // firstOp came from FirstOrDefault, so this index is 0.
                        var error = new ExecutionError (operations.IndexOf(firstOp), ex);
                        batchController.RaiseExecutionResultAvailable (new ExecutionResult<IECInstance>(operations, instance, error, "Bentley.DGNECPlugin"));
                        // The error is reported, then rethrown, so one failing instance stops
                        // processing of the remaining instances.
                        throw;
                        }
                    catch
                        {
                        throw;
                        }                    
                    }
                }
        }

        /// <summary>
        /// Only the success flag is kept; the element ref and model context outputs are discarded.
        /// </summary>
        private static unsafe bool StandardExistingElementProcessing(DgnRepositoryConnection dgnConnection, IECInstance instance, ECOperation operation)
            {
            IElementRef* elRef;
            DgnModelRef* dContext;
            return DoStandardPreProcessing(dgnConnection, instance, operation, out dContext, out elRef);
            }

        /// <summary>
        /// Appends ECInstance to the elementRef
        /// </summary>
        /// <param name="instanceArgs">The IECInstance and associated arguments</param>
        public override unsafe string AppendECInstance(InstanceArgs instanceArgs)
            {
            var connection = instanceArgs.DGNConnection;
            var elRef = instanceArgs.ElementRef;
            var instance = instanceArgs.ECInstance;
            var extData = instanceArgs.ExtendedParameters;

            // Ownership is decided before appending. An explicit ECInstanceOwnsElement parameter
            // wins over the element state recorded on the instance.
            bool elementIsOwned = IsElementOwned(instance, extData);
            return this.AppendECInstance (connection, elRef, instance, elementIsOwned, extData);
            }

        private unsafe string AppendECInstance(DgnRepositoryConnection connection, IElementRef* elRef, IECInstance instance, bool elementIsOwned, IExtendedParameters extendedParameters)
            {
            return ECXAttributesManager.AppendInstance (elRef, instance, elementIsOwned);
            }

        private static IECXRelationshipLocalReferenceChecker RegisterLocalReferenceChecker(IECSchema schema, IECXRelationshipLocalReferenceChecker relationshipLocalReferenceChecker)
            {
            return ECXRelationshipsManager.RegisterLocalReferenceChecker(schema, relationshipLocalReferenceChecker);
            }

        /// <summary>
        /// Determines if the element has Instaces that have the same Local Keys as it's ownership ECInstance
        /// </summary>
        /// <param name="elementRef">The IElementRef being examined</param>
        /// <param name="instance">The IECInstance that represents the Ownership</param>
        /// <returns>True if the element has the same local ID</returns>
        public virtual unsafe bool IsElementOwnedByECInstance(IElementRef* elementRef, IECInstance instance)
            {
            // Only the element ref and the local key taken from the instance id are filled in,
            // since the InstanceArgs overload reads only those two.
            var instanceArgs = new InstanceArgs (null, null, elementRef, Utils.GetLocalKey (instance.InstanceId), instance, null);
            return IsElementOwnedByECInstance (instanceArgs);
            }

        /// <summary>
        /// Determines if the element an Instance that has the same Local Key as it's ownership ECInstance
        /// </summary>
        /// <param name="instanceArgs">The IECInstance and associated arguments</param>
        /// <returns>True if the element has the same local ID</returns>
        public virtual unsafe bool IsElementOwnedByECInstance(InstanceArgs instanceArgs)
            {
            string localKey = instanceArgs.LocalKey;

            // Ownership is judged purely by the local key, not by the rest of the instance.
            return ECXAttributesManager.IsElementOwnedByECInstance (instanceArgs.ElementRef, localKey);
            }

        private static unsafe bool IsElementOwnedByECInstance(IElementRef* elRef, string localKey)
            {
            return ECXAttributesManager.IsElementOwnedByECInstance(elRef, localKey);
            }

        /// <summary>
        /// Both arguments are required and a null one throws. A label property name that is absent
        /// from the class is only logged, never thrown.
        /// </summary>
        private static void EnsureCalculatedInstanceLabelPropertyValueIsCreated(IECInstance instance, IECDeserializationFilter filter)
            {
            if (null == instance)
                {
                throw ThrowingPolicy.Apply (new ArgumentNullException ("instance"));
                }

            if (null == filter)
                {
                throw ThrowingPolicy.Apply (new ArgumentNullException ("filter"));
                }

            string instanceLabelPropertyName;
            IECClass instanceClass = instance.ClassDefinition;

            instanceLabelPropertyName = InstanceLabel.GetPropertyName (instanceClass);
            if (false == string.IsNullOrEmpty (instanceLabelPropertyName))
                {
                IECProperty instanceLabelProperty = instanceClass[instanceLabelPropertyName];
                if (null == instanceLabelProperty)
                    {
                    // The message is built only when error logging is enabled, so no string work
                    // is done otherwise.
                    if (DgnECRepository.Log.isSeverityEnabled(SEVERITY.error))
                        {
                        string errorMessage = "InstanceLabelProperty \"" + instanceLabelPropertyName + "\" does not exist on ECInstance " + instance.ToString();
                        DgnECRepository.Log.error(errorMessage);
                        }
                    }
                else
                    {
                    // Only calculated label properties that the filter accepts are touched. Other
                    // label properties are left as they are.
                    if (true == CalculatedECPropertyEvaluator.ExistsOn (instanceLabelProperty) &&
                        filter.AcceptableProperty(instance, instanceLabelPropertyName))
                        {
                        // The returned value is not used; only the call's effect on the instance
                        // matters here.
                        instance.FindPropertyValue(instanceLabelPropertyName, true, true, true);
                        }
                    }
                }
            }

        /// <summary>
        /// Handling a schema always pairs with registering this strategy as its local reference
        /// checker and a forward-direction dependency handler.
        /// </summary>
        internal void AddSchema (IECSchema schema)
            {
            AddHandledSchema (schema);
            ECXRelationshipsManager.RegisterLocalReferenceChecker (schema, this);
            ECXRelationshipDependencyHandlerManager.RegisterHandler (schema.Name, null, RelatedInstanceDirection.Forward, DefaultRelationshipDependencyHandler.GetInstance ());
            }

        internal void ReplaceSchema (IECSchema schema)
            {
            // Matching is by name only, and just the first handled schema with that name is
            // removed.
            foreach (IECSchema existingSchema in SchemasBeingHandled)
                {
                if (schema.Name == existingSchema.Name)
                    {
                    RemoveHandledSchema (existingSchema);
                    break;
                    }
                }
            // The new schema is added even when no schema of that name was handled before, so
            // replacing also works as adding. Both registrations are redone against the new schema
            // object.
            AddHandledSchema (schema);
            ECXRelationshipsManager.RegisterLocalReferenceChecker (schema, this);
            ECXRelationshipDependencyHandlerManager.RegisterHandler (schema.Name, null, RelatedInstanceDirection.Forward, DefaultRelationshipDependencyHandler.GetInstance ());
            }

        /// <summary>
        /// Gets the linkage application id.
        /// </summary>
        /// <returns>The linkage application id</returns>
        public virtual short GetLinkageAppID ()
            {
            return 22294;
            }

        /// <summary>
        /// True, as ECRelationships are persisted by this strategy.
        /// </summary>
        public override bool SupportsECRelationshipsPersistence
            {
            get
                {
                return true;
                }
            }

        //__PUBLISH_SECTION_END__ 
        /// <summary>
        /// True if the ECInstance is attached to an element
        /// </summary>
        /// <param name="ecInstance"></param>
        /// <param name="extendedParameters"></param>
        /// <returns>Whether instance is owned</returns>
        public static bool IsElementOwned (IECInstance ecInstance, IExtendedParameters extendedParameters)
            {
            bool elementIsOwned = false;
            // An explicit flag in the extended parameters overrides anything recorded on the
            // instance.
            if (extendedParameters.TryGetValueAs<bool>(ECInstanceOwnsElementAccessor.Key, out elementIsOwned))
                {
                return elementIsOwned;
                }

            ElementRefInfo elRefInfo = null;
            elementIsOwned = false;
            // Without ElementRefInfo the instance is treated as not owning its element. Only
            // ElementState.New counts as owned.
            if (ecInstance.ExtendedData.TryGetValueAs <ElementRefInfo> (ElementRefInfoAccessor.Key, out elRefInfo))
                {
                elementIsOwned = (ElementRefInfo.ElementState.New == elRefInfo.State);
                }

            return elementIsOwned;
            }

        /// <summary>
        /// Replaces the ECInstance on the element
        /// </summary>
        /// <param name="instanceArgs">The IECInstance and associated arguments</param>
        public override unsafe void ReplaceECInstance (InstanceArgs instanceArgs)
            {
            ECXAttributesManager.ReplaceInstance (instanceArgs.ElementRef, instanceArgs.LocalKey, instanceArgs.ECInstance);
            }

        /// <summary>
        /// Updates the ECInstance on the element
        /// </summary>
        /// <param name="instanceArgs">The IECInstance and associated arguments</param>
        public override unsafe void UpdateECInstance (InstanceArgs instanceArgs)
            {
            ECXAttributesManager.UpdateInstance (instanceArgs.ElementRef, instanceArgs.LocalKey, instanceArgs.ECInstance);
            }

        /// <summary>
        /// Removes the ECInstance on the element
        /// </summary>
        /// <param name="instanceArgs">The IECInstance and associated arguments</param>
        public override unsafe void RemoveECInstance (InstanceArgs instanceArgs)
            {
            ECXAttributesManager.RemoveInstance (instanceArgs.ElementRef, instanceArgs.LocalKey, instanceArgs.ECInstance);
            }

        /// <summary>
        /// Sets the order ID for an ECRelationship
        /// </summary>
        /// <param name="relationArgs">The RelationArgs that contain the ECRelationship Instance</param>
        /// <param name="nextOrderId">Obsolete parameter.</param>
        /// <param name="orderId">Out parameter for the Orderid.</param>
        public override unsafe void AddECRelation (RelationArgs relationArgs, object nextOrderId, object* orderId)
            {
            // Relationships that are not ECX relationships are ignored without error.
            if (DgnECPersistence.IsECXRelationship (relationArgs.Relationship))
                {
                string name = null;
                // The named overload is used only when a relationship instance exists and carries
                // a name under NamedRelationshipKey. A null relationship instance falls back to
                // the unnamed call.
                if (null != relationArgs.RelationshipInstance &&
                    relationArgs.RelationshipInstance.ExtendedData.TryGetValueAs<string>(DgnECPersistence.NamedRelationshipKey, out name))
                    ECXRelationshipsManager.AddECRelation (relationArgs, (ECXRelationshipOrderId)nextOrderId, (ECXRelationshipOrderId*)orderId, name);
                else
                    ECXRelationshipsManager.AddECRelation (relationArgs, (ECXRelationshipOrderId) nextOrderId, (ECXRelationshipOrderId*) orderId);
                }
            }

        /// <summary>
        /// Adds the Relationship to the element.
        /// </summary>
        /// <param name="relationArgs">the relationship arguments</param>
        public override void AddECRelation(RelationArgs relationArgs)
            {
            if (DgnECPersistence.IsECXRelationship(relationArgs.Relationship))
                {
                string name = null;
                if (null != relationArgs.RelationshipInstance &&
                    relationArgs.RelationshipInstance.ExtendedData.TryGetValueAs<string>(DgnECPersistence.NamedRelationshipKey, out name))
                    ECXRelationshipsManager.AddECRelation(relationArgs, name);
                else
                    ECXRelationshipsManager.AddECRelation(relationArgs);
                }
            }

        /// <summary>
        /// Add the specified relationship from the source entity to all of the targets
        /// </summary>
        public override void AddECRelations (ElementArgs source, DirectedRelationship directRelation, IList<ElementArgs> relationTargets, IList<string> relationNames, bool isNamed)
            {
            ECXRelationshipsManager.AddECRelations (source, directRelation, relationTargets, relationNames, isNamed);
            }

        /// <summary>
        /// Deletes an ECRelation off an element.
        /// </summary>
        /// <param name="relationArgs">The RelationArgs that contain the ECRelationship Instance</param>
        public override void DeleteECRelation(RelationArgs relationArgs)
            {
            ECXRelationshipsManager.DeleteECRelation (relationArgs);
            }

        /// <summary>
        /// Gets existing or missing ECInstance local Ids on an element.
        /// </summary>
        /// <param name="elRef">The element</param>
        /// <param name="targetLocalKeys">The enumerable local ids that represent the targets</param>
        public virtual unsafe IEnumerable<string> GetMissingLocalKeys(IElementRef* elRef, IEnumerable<string> targetLocalKeys)
            {
            // Keys are the target local ids and the values start as null. A duplicate id in
            // targetLocalKeys makes Dictionary.Add throw.
            var localIdsToTargetOrderIdsMap = new Dictionary<string, object> ();

            foreach (var localId in targetLocalKeys)
                {
                localIdsToTargetOrderIdsMap.Add (localId, null);
                }

            var elementArgs = new ElementArgs (null, null, elRef, null, null);
            // The traversal handler receives the map as its state.
            TraverseECInstances (elementArgs, HandleMissingLocalKeyTargetsWithStrategy, null, LoadModifiers.Default, localIdsToTargetOrderIdsMap);
            // Keys is a live view of the map, so the result is whatever the traversal left in it.
            return localIdsToTargetOrderIdsMap.Keys;
            }

        //__PUBLISH_SECTION_START__

        /// <summary>
        /// Called by the DGN ECRepository when an ECQuery is about to execute.
        /// </summary>
        /// <param name="dgnConnection">The DGN connection the query action is to be enacted against</param>
        /// <param name="query">The ECQuery about to be executed</param>
        /// <param name="pageSize">Maximum number of results to return</param>
        /// <param name="extendedParameters">Extended query parameters</param>
        /// <remarks>
        /// <para>
        /// Implemenations using queries will likely implement this method, and
        /// may possibly do initialization that needs to occur before executing
        /// a query.
        /// </para>
        /// </remarks>
        public override void OnStartExecuteQuery (DgnRepositoryConnection dgnConnection,
                                                  ECQuery query,
                                                  int pageSize,
                                                  LoadModifiers loadModifiers,
                                                  IExtendedParameters extendedParameters)
            {
            // Reset on every query so an earlier query's result does not carry over. It stays
            // false when the connection opts out of backward traversal.
            m_traverseOneDirectionalBackwardRelationships = false;
            if (false == dgnConnection.DoNotTraverseOneDirectionalBackwardRelationships)
                {
                foreach (IECSchema schema in SchemasBeingHandled)
                    {
                    foreach (var dClass in schema.GetDomainClasses ())
                        {
                        var relClass = dClass as IECRelationshipClass;
                        if (null == relClass)
                            {
                            continue;
                            }

                        var relOptions = relClass.GetCustomAttribute<DgnECRelationshipOptions> ();
                        if (null == relOptions)
                            {
                            continue;
                            }

                        var pp = relOptions.PointerPersistence;
                        // Only one-sided pointer storage enables backward traversal; other
                        // persistence modes leave the flag alone.
                        if ((PointerPersistence.SourceInstanceStoresTargetPointers == pp) ||
                            (PointerPersistence.TargetInstanceStoresSourcePointers == pp))
                            {                       
                            m_traverseOneDirectionalBackwardRelationships = true;
                            // This break leaves only the class loop; the check below ends the
                            // schema loop as well.
                            break;
                            }
                        }
                    if (false == m_traverseOneDirectionalBackwardRelationships)
                        {
                        // continue with the next schema
                        continue;
                        }

                    // done processing all schemas, as the option has been found   
                    break;                
                    }
                }
            }


        /// <summary>
        /// Called by the DGN ECRepository after schema sync occurs, but before the root element properties sync is performed.
        /// </summary>
        /// <param name="dgnConnection"></param>
        /// <param name="schemaMaps"></param>
        /// <param name="currentModelRef"></param>        
        /// <param name="extendedParameters"></param>
        public override unsafe void SchemaUpdatePostProcess (DgnRepositoryConnection dgnConnection, DgnModelRef* currentModelRef, ICollection<SchemaMap> schemaMaps, IExtendedParameters extendedParameters)
            {
            foreach (var map in schemaMaps)        
                {
                // New mappings and maps that need no transform are skipped; only remapped existing
                // schemas are processed.
                if(MappingType.New != map.MappingType && map.RequiresTransform)
                    {
                    var schema = dgnConnection.GetSchema (map.TargetSchemaFullName);
                    if (Utils.IsSupplementalSchema (schema))
                        {
                        continue; // not stored in either the DgnFileECSchemaCache nor the schema attributes manager
                        }
                    // Schemas for which this check reports true are skipped. Only the rest have
                    // their instances updated from the source schema to the target schema.
                    if (ECXAttributesManager.IsSchemaStoredInGiveDgnCache (mdlModelRef_getCache (currentModelRef), schema))
                        {
                        continue;
                        }

                    ECXAttributesManager.UpdateInstancesForSchemaInDgnFileCache(currentModelRef, map.SourceSchema, schema);
                    }
                }        
            }
        }
}
