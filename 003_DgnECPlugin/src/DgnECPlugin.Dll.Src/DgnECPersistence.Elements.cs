using System.Collections.Generic;
using System.Linq;
using Bentley.EC.Persistence;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.Ustn;

namespace Bentley.DGNECPlugin
{
    // The DgnECPersistence members that read the EC data of an element.
    public static partial class DgnECPersistence
    {
        /// <summary>
        /// The instance an ElementKey names (its element and local key); null when the element holds none.
        /// </summary>
        public static IECInstance GetInstanceFromElement (DgnRepositoryConnection connection, ElementKey elementKey, LoadModifiers loadModifiers)
        {
            return ECInstancePersistenceManager.LoadECInstance (connection, elementKey, loadModifiers, null, null);
        }

        /// <summary>
        /// The keys (class and ECInstanceId) of the instances stored on the element.
        /// </summary>
        public static unsafe List<ECInstanceKey> GetLinkedInstanceKeys (DgnRepositoryConnection connection, IElementRef* elementRef, DgnModelRef* modelRef)
        {
            List<ECInstanceKey> keys = new List<ECInstanceKey> ();
            foreach (IECInstance instance in ECInstancePersistenceManager.LoadAllECInstances (connection, elementRef, modelRef, LoadModifiers.None, null))
                if (!(connection.GetStrategy (instance.ClassDefinition.Schema) is PropertyEnablerPersistenceStrategies))
                    keys.Add (new ECInstanceKey (instance.ClassDefinition, instance.InstanceId));
            return keys;
        }

        /// <summary>
        /// The instances stored on the element (not the element's own property-enabler instances), with their related
        /// instances to that depth.
        /// </summary>
        public static unsafe IList<IECInstance> GetAllInstancesOnElement (Bentley.ECSystem.Repository.RepositoryConnection connection, System.IntPtr elementRef, System.IntPtr modelRef,
            LoadModifiers loadModifiersForInstances, LoadModifiers loadModifiersForRelatedInstances, int relationDepth, Bentley.Collections.IExtendedParameters extendedParameters)
        {
            DgnRepositoryConnection dgnConnection = Utils.GetDgnRepositoryConnection (connection);
            return DgnECRepository.GetAllInstancesOnElement (dgnConnection, (IElementRef*)elementRef, (DgnModelRef*)modelRef, loadModifiersForInstances, loadModifiersForRelatedInstances,
                relationDepth, extendedParameters).Where (i => !(dgnConnection.GetStrategy (i.ClassDefinition.Schema) is PropertyEnablerPersistenceStrategies)).ToList ();
        }

        /// <summary>
        /// The extended data key of the order id of an ordered relationship instance.
        /// </summary>
        public const string OrderIdKey = "OrderId";

        /// <summary>
        /// The extended data key of the count an instance-count query reports for a class.
        /// </summary>
        public const string InstanceCountKey = "InstanceCount";

        /// <summary>
        /// The instance an ECXAttribute holds; null when it holds none.
        /// </summary>
        public static unsafe IECInstance GetInstanceFromECXAttribute (DgnRepositoryConnection connection, Bentley.Ustn.Element.XAttributeHandle* xAttr, LoadModifiers loadModifiers)
        {
            return global::Module1.GetIECInstanceForXAttribute (connection, xAttr, loadModifiers, null);
        }

        /// <summary>
        /// Whether the relationship is stored as ECXAttributes: a strategy that persists relationships handles its schema.
        /// </summary>
        public static bool IsECXRelationship (DirectedRelationship relationship)
        {
            return null != relationship && null != relationship.RelationshipClass && null != ECXRelationshipsManager.GetHandler (relationship.RelationshipClass.Schema);
        }
    }
}
