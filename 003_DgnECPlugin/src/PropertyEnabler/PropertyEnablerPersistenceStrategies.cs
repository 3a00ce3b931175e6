/*
 * Persistence strategy for the schemas served by element property enablers, which only allows
 * ECInstances to be read and updated. Before operations run, each update gets the element of every
 * handled instance resolved and attached to that instance, and any other kind of operation on a
 * handled instance is rejected. Reading walks the element property enablers of handled schemas and
 * hands each instance they produce to a traversal callback under a local key built from the class
 * name. Append and replace throw, remove only logs, and the class policy turns off insert and
 * delete.
 */
using System;
using System.Collections.Generic;

using Bentley.Collections;
using Bentley.EC.Persistence;
using Bentley.EC.Persistence.Operations;
using Bentley.ECSystem;
using Bentley.ECSystem.Repository;
using Bentley.ECSystem.Operations;
using Bentley.ECObjects;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;

using Bentley.Exceptions;
using Bentley.Ustn;
using Bentley.EC.Persistence.Query;

namespace Bentley.DGNECPlugin
{
    /// <summary>
    /// be an implementation to make persistence strategies to DGNECPropertyEnabler Operations
    /// </summary>
    public class PropertyEnablerPersistenceStrategies : PersistenceStrategy
    {
        #region Private consts

        /// <summary>
        /// The class name is appended to this prefix to form an instance's local key, so a class
        /// named Pipe gets "EPE::Pipe"; TraverseECInstances compares the element's requested local
        /// key against keys built this way.
        /// </summary>
        private static string PROPERTYENABLER_LOCALKEY = "EPE::";

        #endregion
        
        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public PropertyEnablerPersistenceStrategies(IEnumerable<IECSchema> schemasBeingHandled) : base (schemasBeingHandled)
        {
        }
        #endregion   
 
        #region Public methods & properties

        /// <inheritdoc />
        unsafe public void PreProcessOperations (DgnRepositoryConnection connection, IList<ECOperation> operationSequence, IEnumerable<IECInstance> instances, Enum loadModifiers, Enum writeModifiers, IExtendedParameters extendedParameters)
        {
            // These three out values are filled by Utils.TryGetElementInfo for each instance; the
            // pointer types are why the method is unsafe.
            string filePath; 
            DgnModelRef* overrideModelRef;
            IElementRef* overrideElementRef;

            // An index loop is used because the failing operation's position is passed to
            // OperationNotSupportedException.
            for (int index = 0; index < operationSequence.Count; ++index)
            {
                ECOperation operation = operationSequence[index];

                // For an update, only instances whose schema this strategy handles are touched;
                // instances of other schemas are left alone.
                if (operation is UpdateOperation)
                {
                    foreach (IECInstance instance in instances)
                    { 
                        // Check if the ElementRef needs to be saved/returned.
                        if (SupportsSchema(instance.ClassDefinition.Schema))
                        {   
                            // Resolves the instance's model ref, element ref and file path from
                            // the connection and the instance id.
                            bool filePathOfECInstanceFound = Utils.TryGetElementInfo(connection, instance.InstanceId, out overrideModelRef, out overrideElementRef, out filePath);

                            if (filePathOfECInstanceFound)
                            {
                                // Stores the resolved model and element ref on the instance,
                                // marked as an existing element.
                                ElementRefInfoAccessor.SetIn (instance, new ElementRefInfo (overrideModelRef, overrideElementRef, ElementRefInfo.ElementState.Existing));
                            }
                            else
                            {
                                // One handled instance whose element cannot be found aborts
                                // preprocessing with an exception, even if earlier instances were
                                // already resolved.
                                throw ThrowingPolicy.Apply (new DgnECPersistenceProviderException ("TryGetElementInfo failed to get ElementRef for ECInstance with instanceId of: " + instance.InstanceId));
                            }                        
                        }
                    }
                    // Skips the rejection loop below, so updates are never refused here.
                    continue; // property enabler will do the update
                }

                // Every non-update operation is refused if any instance belongs to a handled
                // schema, unless the operation is marked to be ignored when unsupported; instances
                // of other schemas never cause a refusal.
                foreach (IECInstance instance in instances)
                {
                    if (SupportsSchema(instance.ClassDefinition.Schema) && !operation.IgnoreIfNotSupported)
                    {
                        throw ThrowingPolicy.Apply (new OperationNotSupportedException ("ECPropertyEnablers only support reading and modification of ECInstances.", operationSequence, index));
                    }
                }
            }
        }
        /// <inheritdoc />
        /// <remarks>
        /// Calls <see cref="PropertyEnablerPersistenceStrategies.PreProcessOperations (DgnRepositoryConnection, IList{ECOperation}, IEnumerable{IECInstance}, Enum, Enum, IExtendedParameters)"/>.
        /// </remarks>
        public override void PreProcessOperations (DgnECOperationsContext operationsContext, IEnumerable<IECInstance> instances)
        {
            // Unpacks the operations context into the arguments of the overload above.
            PreProcessOperations (operationsContext.DgnConnection, operationsContext.Operations, instances, operationsContext.LoadMods, operationsContext.WriteMods, operationsContext.ExtendedParameters);
        }

        /// <inheritdoc />
        /// <remarks>
        /// This is a no-op.
        /// </remarks>
        public override void PostProcessOperations (DgnECOperationsContext operationsContext, IEnumerable<IECInstance> instances)
        {
        }
        /// <inheritdoc />
        /// <remarks>
        /// Walks the instances that the PropertyManager's element enablers of the schemas handled here give for the element,
        /// each under the local key PROPERTYENABLER_LOCALKEY and its class name (only the one of the element's local key
        /// when it has one, and those the filter accepts). The strategy adapters' enablers give instances of other strategies, so they are left out.
        /// </remarks>
        public override unsafe bool TraverseECInstances (ElementArgs elementArgs, TraverseECInstancesDelegate traverseElementInstances, Bentley.ECObjects.XML.IECDeserializationFilter filter, LoadModifiers loadModifiers, object instanceList)
        {
            // Wraps the native element ref and model in a managed element; with no element or no
            // registered enablers there is nothing to visit, and true is returned as for a
            // traversal that ran to its end.
            Bentley.Internal.MicroStation.Elements.Element element = Bentley.Internal.MicroStation.Elements.Element.ElementFactory ((IntPtr)elementArgs.ElementRef, (IntPtr)elementArgs.ElementModel);
            if (null == element || null == Bentley.Properties.PropertyManager.Instance.ElementPropertyEnablers)
                return true;
            foreach (Bentley.Properties.IPropertyEnabler enabler in Bentley.Properties.PropertyManager.Instance.ElementPropertyEnablers.ToArray ())
            {
                Bentley.Properties.IElementPropertyEnabler elementEnabler = enabler as Bentley.Properties.IElementPropertyEnabler;
                // Skips enablers that do not work on elements, strategy adapters, and enablers
                // whose schema this strategy does not handle.
                if (null == elementEnabler || enabler is StrategyAdapterForPropertyEnabler || !SupportsSchema (enabler.Schema))
                    continue;
                // A new list per enabler, so each enabler's instances are passed to the callback
                // only once.
                ECInstanceList instances = new ECInstanceList ();
                elementEnabler.GetProperties (instances, element, Bentley.ECObjects.UI.ECPropertyPane.PropertyCategory.All);
                foreach (IECInstance instance in instances)
                {
                    string localKey = PROPERTYENABLER_LOCALKEY + instance.ClassDefinition.Name;
                    // When the element asks for a local key, only the matching class passes: a
                    // request for "EPE::Pipe" keeps Pipe instances and drops the rest; a null
                    // filter accepts every schema and class.
                    if ((!string.IsNullOrEmpty (elementArgs.LocalKey) && elementArgs.LocalKey != localKey)
                        || (null != filter && !(filter.AcceptableSchema (enabler.Schema) && filter.AcceptableClass (enabler.Schema, instance.ClassDefinition.Name))))
                        continue;
                    // The instance is passed on under its "EPE::" plus class name key together
                    // with the element's connection, model, element ref and extended parameters.
                    InstanceArgs instanceArgs = new InstanceArgs (elementArgs.DGNConnection, elementArgs.ElementModel, elementArgs.ElementRef, localKey, instance, elementArgs.ExtendedParameters);
                    // Once the callback asks to stop, the remaining instances and enablers are not
                    // visited.
                    if (traverseElementInstances (instanceArgs, loadModifiers, instanceList))
                        return false;   // the callback aborts the traversal (it returns false to go on)
                }
            }
            // True means every enabler and instance was visited without the callback stopping the
            // walk.
            return true;
        }
        /// <inheritdoc />
        public override bool SupportsECRelationshipsPersistence { get { return false; } }

        /// <inheritdoc />
        /// <remarks>
        /// Throws a <see cref="ProgrammerException" />.
        /// </remarks>
        /// <seealso cref="PersistenceStrategy.AppendECInstance"/>
        public override string AppendECInstance (InstanceArgs instanceArgs)
        {
            // Appending is unsupported here; the exception goes through ThrowingPolicy like the
            // others in this class.
            throw ThrowingPolicy.Apply (new ProgrammerException ("PropertyEnablers do not support ECInstance append."));
        }

        /// <inheritdoc />
        /// <remarks>
        /// Throws a <see cref="ProgrammerException" />.
        /// </remarks>
        /// <seealso cref="PersistenceStrategy.ReplaceECInstance"/>
        public override void ReplaceECInstance (InstanceArgs instanceArgs)
        {
            // Replacement is unsupported; changes reach elements only through update operations
            // prepared in PreProcessOperations.
            throw ThrowingPolicy.Apply (new ProgrammerException ("PropertyEnablers do not support ECInstance replacement."));
        }

        /// <inheritdoc />
        /// <remarks>
        /// PropertyEnablers should not delete anything, so this method should never be called...
        /// </remarks>
        /// <seealso cref="PersistenceStrategy.RemoveECInstance"/>
        public override void RemoveECInstance (InstanceArgs instanceArgs)
        {
            // Unlike append and replace, removal does not throw: it logs a warning and removes
            // nothing.
            Utils.Log.warning ("Unsupported method was called for PropertyEnablers");
        }

	    /// <inheritdoc />
        public override PersistenceServicePolicy GetClassPolicy (RepositoryConnection connection, IECClass ecClass, ICollection<string> policyAssertions, IExtendedParameters extendedParameters)
        {
            // Starts from the connection's default policy, so every assertion except the two
            // changed below keeps its default value.
            var policy = DgnECPersistenceProvider.BuildDefaultRepositoryConnectionPolicy(Utils.GetDgnRepositoryConnection(connection));
            var falsePolicyAssertion = new PolicyAssertion (false);
            // Insert and delete are refused, matching the refusal of non-update operations in
            // PreProcessOperations.
            policy.Insertable = falsePolicyAssertion;
            policy.Deleteable = falsePolicyAssertion;

            return policy;
        }
        #endregion
    }
}
