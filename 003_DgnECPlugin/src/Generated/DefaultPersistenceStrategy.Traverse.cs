namespace Bentley.DGNECPlugin
{
    using System.Collections.Generic;
    using Bentley.EC.Persistence;
    using Bentley.ECObjects.Instance;
    using Bentley.ECObjects.XML;

    public partial class DefaultPersistenceStrategy
    {
        /// <inheritdoc />
        /// <remarks>
        /// Walks the ECInstances stored as ECXAttributes on the element (only the one of the element's local key when it has one).
        /// </remarks>
        public override unsafe bool TraverseECInstances (ElementArgs elementArgs, TraverseECInstancesDelegate traverseElementInstances, IECDeserializationFilter filter, LoadModifiers loadModifiers, object instanceList)
            {
            foreach (KeyValuePair<string, IECInstance> stored in ECXAttributesManager.ReadInstances (elementArgs.ElementRef, filter))
                {
                if (!string.IsNullOrEmpty (elementArgs.LocalKey) && elementArgs.LocalKey != stored.Key)
                    continue;

                InstanceArgs instanceArgs = new InstanceArgs (elementArgs.DGNConnection, elementArgs.ElementModel, elementArgs.ElementRef, stored.Key, stored.Value, elementArgs.ExtendedParameters);
                if (traverseElementInstances (instanceArgs, loadModifiers, instanceList))
                    return false;   // the callback aborts the traversal (it returns false to go on)
                }
            return true;
            }

        /// <inheritdoc />
        /// <remarks>
        /// This is a no-op: the ECXAttributes are written as each operation runs.
        /// </remarks>
        public override void PostProcessOperations (DgnECOperationsContext operationsContext, IEnumerable<IECInstance> instances)
            {
            }
    }
}
