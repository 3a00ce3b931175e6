using System;
using System.Collections.Generic;
using Bentley.DGNECPlugin;
using Bentley.EC.Persistence;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;

namespace DGNECPlugin.DGNECPluginInternalHelpers
{
    // The members of the plugin's internal-helper module (DGNECPluginInternalHelpers.cs beside) that its functions call:
    // the host's scan criteria and element functions, the instances of an element for a query, and the native memory
    // functions of the cache's heap zone.
    internal static unsafe partial class Module1
    {
        internal static scanCriteria* mdlScanCriteria_create () { return global::Module1.mdlScanCriteria_create (); }
        internal static int mdlScanCriteria_free (scanCriteria* criteria) { return global::Module1.mdlScanCriteria_free (criteria); }

        /// <summary>
        /// The element types the criteria accept (a mask of typeMaskSize words; none: every type). The host's scan
        /// criteria accept every element of their model, so there is nothing to keep; 0 on success.
        /// </summary>
        internal static int mdlScanCriteria_setElementTypeTest (scanCriteria* criteria, int typeMask, int typeMaskSize)
        {
            // This returns nonzero only for a null criteria pointer.
            return null == criteria ? 1 : 0;
        }

        /// <summary>
        /// Whether the element is one an instance is read from: not a component of a complex element (a component's
        /// instances are those of its complex element).
        /// </summary>
        internal static bool IsElementAnInstance (Bentley.IElementRef* elementRef)
        {
            // A null element is not an instance. Only elements whose IsComplexComponent is 0 are.
            return null != elementRef && 0 == elementRef->IsComplexComponent ();
        }

        /// <summary>
        /// Adds the instances of the element (of its local key, when the key names one) that the query searches for and,
        /// when evaluateWhereCriteria, meet its where criteria; an instance already in the results is replaced by the one
        /// just read.
        /// </summary>
        internal static void AddOrMergeInstancesOnElement (DgnECQueryEvaluator evaluator, ElementKey elementKey, bool evaluateWhereCriteria, List<IECInstance> results)
        {
            IList<IECInstance> instances = ECInstancePersistenceManager.LoadAllECInstances (evaluator.DgnConnection, elementKey.ElementRef, elementKey.ElementModel, evaluator.InstanceLoadModifiers, evaluator.ExtendedParameters);
            foreach (IECInstance instance in instances)
            {
                // A null local key keeps every instance on the element.
                if (null != elementKey.LocalKey && elementKey.LocalKey != Utils.GetLocalKey (instance.InstanceId))
                    continue;
                if (!IsSearchedClass (evaluator, instance.ClassDefinition))
                    continue;
                // When evaluateWhereCriteria is false, every instance of a searched class is kept.
                if (evaluateWhereCriteria && !evaluator.EvaluateWhereCriteria (null, instance, evaluator.Query.WhereClause))
                    continue;
                // This is a linear search by InstanceId. A repeat replaces the entry in place and
                // keeps its position: with [A, B], reading B again overwrites index 1.
                int existing = results.FindIndex (delegate (IECInstance result) { return result.InstanceId == instance.InstanceId; });
                if (existing < 0)
                    results.Add (instance);
                else
                    results[existing] = instance;
            }
        }

        static bool IsSearchedClass (DgnECQueryEvaluator evaluator, IECClass ecClass)
        {
            IECClass[] searchClasses = evaluator.Query.SearchClasses;
            // A query with no search classes accepts every class.
            if (null == searchClasses || 0 == searchClasses.Length)
                return true;
            foreach (IECClass searchClass in searchClasses)
            {
                // A class also matches by name plus schema full name, so an equal class from a
                // different schema object still matches.
                if (searchClass == ecClass || (searchClass.Name == ecClass.Name && searchClass.Schema.FullName == ecClass.Schema.FullName))
                    return true;
                // Subclasses match only for search classes marked polymorphic.
                if (evaluator.Query.PolymorphicSearchClasses.Contains (searchClass) && ecClass.Is (searchClass))
                    return true;
            }
            return false;
        }

        // MicroStation's functions and its heap zone's memory (the pools of small blocks, boost pools for larger ones),
        // forwarded to the host's global Mdl functions; free is the C runtime's, of the host's native memory.
        internal static int mdlSystem_isGraphicsInitialized () { return Mdl.mdlSystem_isGraphicsInitialized (); }
        internal static void* SmallSize_alloc (boost.h* pool) { return Mdl.SmallSize_alloc (pool); }
        internal static void* memutil_malloc (uint size, int tag) { return Mdl.memutil_malloc (size, tag); }
        internal static void memutil_free (void* memory) { Mdl.memutil_free (memory); }
        internal static void* boost_allocate (boost.h* pool, uint chunks) { return Mdl.boost_allocate (pool, chunks); }
        internal static void boost_free (boost.h* pool, void* memory, uint chunks) { Mdl.boost_free (pool, memory, chunks); }
        internal static void DestroyXAttributeHandleNode (Bentley.Ustn.Element.XAttributeHandle.Node* node) { Mdl.DestroyXAttributeHandleNode (node); }
        internal static void free (void* memory) { Mdl.memutil_free (memory); }
    }
}

namespace Bentley.DGNECPlugin
{
    /// <summary>
    /// Collects the instances found on elements (the user object of GatherECInstanceFromElement).
    /// </summary>
    internal class ECInstanceGatherer
    {
        /// <summary>
        /// Instances returns this list itself, not a copy, so later Add calls show through it.
        /// </summary>
        readonly List<IECInstance> m_instances = new List<IECInstance> ();

        internal void Add (IECInstance instance)
        {
            m_instances.Add (instance);
        }

        internal IList<IECInstance> Instances
        {
            get { return m_instances; }
        }
    }

    /// <summary>
    /// Collects the keys of the instances found on elements (the user object of GatherECInstanceIdFromElement).
    /// </summary>
    internal class InstanceKeyGatheringCallbackArgument
    {
        internal List<ECInstanceKey> m_instanceKeyList = new List<ECInstanceKey> ();
    }
}
