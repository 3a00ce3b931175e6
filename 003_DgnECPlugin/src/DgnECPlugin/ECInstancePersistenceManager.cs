/*
 * Reads the ECInstances an element carries by asking the connection's registered strategies in
 * turn, and gathers the results through traversal callbacks. Load is the shared core: every
 * strategy that accepts the element traverses it into one list, and CollectInstance stamps each
 * instance with its ECInstanceId and ElementKey on the way. The single-instance loaders take the
 * first entry of that list, and the key lister maps the same list to keys. GatherInstanceInfo and
 * IndexInstancesOnElement instead drive one given strategy, with a counting or indexing callback
 * and the caller's dictionary or indexer as the user value.
 */
using System.Collections.Generic;
using Bentley.Collections;
using Bentley.EC.Persistence;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.XML;
using Bentley.Ustn;

namespace Bentley.DGNECPlugin
{
    /// <summary>
    /// Loads the ECInstances stored on an element: each registered PersistenceStrategy that accepts the element walks
    /// the instances it stores there; each instance gets the ECInstanceId of its element and local key, and its ElementKey.
    /// </summary>
    internal sealed class ECInstancePersistenceManager
    {
        /// <summary>
        /// The shared instance is created lazily by the Instance getter; the loaders below are
        /// static and do not touch it.
        /// </summary>
        static ECInstancePersistenceManager s_instance;

        ECInstancePersistenceManager ()
        {
        }

        internal static ECInstancePersistenceManager Instance
        {
            get
                {
                if (null == s_instance)
                    s_instance = new ECInstancePersistenceManager ();
                return s_instance;
                }
        }

        internal static unsafe IList<IECInstance> LoadAllECInstances (DgnRepositoryConnection connection, IElementRef* elementRef, DgnModelRef* modelRef, LoadModifiers loadModifiers, IExtendedParameters extendedParameters)
        {
            // A null local key and null filter make Load return every instance on the element,
            // from every accepting strategy.
            return Load (connection, elementRef, modelRef, null, null, loadModifiers, extendedParameters);
        }

        internal static unsafe IECInstance LoadECInstance (DgnRepositoryConnection connection, ElementKey elementKey, LoadModifiers loadModifiers, IList<string> propertiesNames, IExtendedParameters extendedParameters)
        {
            // Passes no deserialization filter, so this behaves as the filtered overload with the
            // filter left out.
            return LoadECInstanceFiltered (connection, elementKey, loadModifiers, null, extendedParameters);
        }

        internal static unsafe IECInstance LoadECInstanceFiltered (DgnRepositoryConnection connection, ElementKey elementKey, LoadModifiers loadModifiers, IECDeserializationFilter filter, IExtendedParameters extendedParameters)
        {
            // The local key comes from the ElementKey, so a key with no local key returns whatever
            // the strategies yield for the whole element.
            IList<IECInstance> instances = Load (connection, elementKey.ElementRef, elementKey.ElementModel, elementKey.LocalKey, filter, loadModifiers, extendedParameters);
            // When more than one strategy yields a match, the one registered first wins; an empty
            // result gives null, not an exception.
            return (0 == instances.Count) ? null : instances[0];
        }

        /// <summary>
        /// The instance stored on the element under the local key (through the filter when one is given).
        /// </summary>
        internal static unsafe IECInstance LoadECInstance (DgnRepositoryConnection connection, IElementRef* elementRef, DgnModelRef* modelRef, int reserved, string localKey,
                                                          LoadModifiers loadModifiers, IList<string> propertiesNames, IExtendedParameters extendedParameters, IECDeserializationFilter filter)
        {
            // Same first-match rule as the ElementKey overload, with the element, model and local
            // key passed separately.
            IList<IECInstance> instances = Load (connection, elementRef, modelRef, localKey, filter, loadModifiers, extendedParameters);
            return (0 == instances.Count) ? null : instances[0];
        }

        /// <summary>
        /// The keys (class and ECInstanceId) of the instances stored on the element.
        /// </summary>
        internal static unsafe List<ECInstanceKey> GetAllECInstanceKeys (DgnRepositoryConnection connection, IElementRef* elementRef, DgnModelRef* modelRef, IExtendedParameters extendedParameters)
        {
            List<ECInstanceKey> keys = new List<ECInstanceKey> ();
            // Reuses Load, so each key carries the ECInstanceId that CollectInstance assigned.
            foreach (IECInstance instance in Load (connection, elementRef, modelRef, null, null, LoadModifiers.None, extendedParameters))
                keys.Add (new ECInstanceKey (instance.ClassDefinition, instance.InstanceId));
            return keys;
        }

        /// <summary>
        /// Counts, by class, the instances the strategy stores on the element (an instance count query).
        /// </summary>
        internal static unsafe void GatherInstanceInfo (IDictionary<Bentley.ECObjects.Schema.IECClass, int> instanceCounts, DgnECQueryEvaluator evaluator, PersistenceStrategy strategy, ElementKey elementKey)
        {
            DgnRepositoryConnection connection = evaluator.DgnConnection;
            // Only this one strategy is consulted, unlike Load, which goes through all of them.
            if (!strategy.IsAcceptableElement (connection, elementKey.ElementModel, elementKey.ElementRef, evaluator.ExtendedParameters))
                return;
            ElementArgs elementArgs = new ElementArgs (connection, elementKey.ElementModel, elementKey.ElementRef, elementKey.LocalKey, evaluator.ExtendedParameters);
            // The caller's dictionary is the user value, so repeated calls over many elements add
            // into the same per-class totals.
            strategy.TraverseECInstances (elementArgs, CountInstance, null, LoadModifiers.None, instanceCounts);
        }

        /// <summary>
        /// Indexes the instances the strategy stores on the element (class, element and local key) into the indexer.
        /// </summary>
        internal static unsafe void IndexInstancesOnElement (DgnRepositoryConnection connection, PersistenceStrategy strategy, ElementKey elementKey, DgnModelIndexer dgnModelIndexer, IExtendedParameters extendedParameters)
        {
            if (!strategy.IsAcceptableElement (connection, elementKey.ElementModel, elementKey.ElementRef, extendedParameters))
                return;
            ElementArgs elementArgs = new ElementArgs (connection, elementKey.ElementModel, elementKey.ElementRef, elementKey.LocalKey, extendedParameters);
            // The indexer is passed as the user value for the indexing callback to write into.
            strategy.TraverseECInstances (elementArgs, global::DGNECPlugin.DGNECPluginInternalHelpers.Module1.IndexECInstanceFromElement, null, LoadModifiers.None, dgnModelIndexer);
        }

        static bool CountInstance (InstanceArgs instanceArgs, LoadModifiers loadModifiers, object userValue)
        {
            IDictionary<Bentley.ECObjects.Schema.IECClass, int> instanceCounts = (IDictionary<Bentley.ECObjects.Schema.IECClass, int>)userValue;
            Bentley.ECObjects.Schema.IECClass ecClass = instanceArgs.ECInstance.ClassDefinition;
            int count;
            // A missing class leaves count at 0, so the first instance stores 1; two instances of
            // one class end at 2.
            instanceCounts.TryGetValue (ecClass, out count);
            instanceCounts[ecClass] = count + 1;
            return false;   // never abort the traversal
        }

        static unsafe IList<IECInstance> Load (DgnRepositoryConnection connection, IElementRef* elementRef, DgnModelRef* modelRef, string localKey, IECDeserializationFilter filter, LoadModifiers loadModifiers, IExtendedParameters extendedParameters)
        {
            List<IECInstance> instances = new List<IECInstance> ();
            ElementArgs elementArgs = new ElementArgs (connection, modelRef, elementRef, localKey, extendedParameters);
            // Results from all accepting strategies are added to one list, in the order the
            // strategies are registered.
            foreach (PersistenceStrategy strategy in connection.RegisteredStrategies)
                {
                if (strategy.IsAcceptableElement (connection, modelRef, elementRef, extendedParameters))
                    strategy.TraverseECInstances (elementArgs, CollectInstance, filter, loadModifiers, instances);
                }
            return instances;
        }

        static unsafe bool CollectInstance (InstanceArgs instanceArgs, LoadModifiers loadModifiers, object userValue)
        {
            IECInstance instance = instanceArgs.ECInstance;
            // The id is derived from the element, its model and the local key, so the same stored
            // instance gets the same id on every load.
            instance.InstanceId = Utils.CreateInstanceId (instanceArgs.DGNConnection, instanceArgs.ElementModel, instanceArgs.ElementRef, instanceArgs.LocalKey);
            // The ElementKey uses the connection's root cache, so later lookups through this key
            // resolve against that connection's root model.
            NamedValueAccessor<ElementKeyAccessor, ElementKey>.SetIn (instance, new ElementKey (instanceArgs.DGNConnection.RootDgnCache, instanceArgs.ElementRef, instanceArgs.ElementModel, instanceArgs.LocalKey));
            ((List<IECInstance>)userValue).Add (instance);
            return false;   // never abort the traversal
        }
    }
}
