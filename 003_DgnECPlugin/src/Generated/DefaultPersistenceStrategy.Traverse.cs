namespace Bentley.DGNECPlugin
{
    using System.Collections.Generic;
    using Bentley.EC.Persistence;
    using Bentley.ECObjects.Instance;
    using Bentley.ECObjects.Schema;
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
                // A null or empty local key walks every instance. Otherwise only the ordinally
                // equal key passes.
                if (!string.IsNullOrEmpty (elementArgs.LocalKey) && elementArgs.LocalKey != stored.Key)
                    continue;

                InstanceArgs instanceArgs = new InstanceArgs (elementArgs.DGNConnection, elementArgs.ElementModel, elementArgs.ElementRef, stored.Key, stored.Value, elementArgs.ExtendedParameters);
                // The method returns false only when the callback stopped it. It returns true
                // after a full walk, including one over no instances.
                if (traverseElementInstances (instanceArgs, loadModifiers, instanceList))
                    return false;   // the callback aborts the traversal (it returns false to go on)
                }
            return true;
            }

        /// <inheritdoc />
        /// <remarks>
        /// Walks the relationships stored as relationship-block XAttributes on the element (those of the element's local key
        /// when it has one) of the relationship and direction given (also of derived relationships when polymorphic; all
        /// when none is given): each path of a set names a related element and instance.
        /// </remarks>
        public override unsafe void TraverseECRelationships (ElementArgs elementArgs, DirectedRelationship directedRelationship, bool isRelationshipPolymorphic, TraverseRelatedInstancesDelegate traverseElementInstances, object userArgs)
            {
            IEnumerator<RelationBlockSetCache> sets = ECXRelationshipsManager.InstanceOfGetRelationEnumerator (elementArgs.ElementRef);
            while (sets.MoveNext ())
                {
                DirectedRelationship stored = sets.Current.Relation;
                // Sets with no relation are skipped, as are sets of another local key when the
                // element has one.
                if (null == stored || (!string.IsNullOrEmpty (elementArgs.LocalKey) && elementArgs.LocalKey != sets.Current.LocalKey))
                    continue;
                // A null directedRelationship matches every set. Otherwise the direction must be
                // equal, and the class must have the same full name or, when polymorphic, derive
                // from it.
                if (null != directedRelationship && (directedRelationship.RelatedDirection != stored.RelatedDirection || !(stored.RelationshipClass.FullName == directedRelationship.RelationshipClass.FullName
                    || (isRelationshipPolymorphic && stored.RelationshipClass.Is (directedRelationship.RelationshipClass)))))
                    continue;
                foreach (string relatedId in sets.Current.GetRelatedInstanceIds ())
                    {
                    Bentley.Ustn.DgnModelRef* relatedModel;
                    IElementRef* relatedElement;
                    string relatedLocalKey;
                    // Ids that resolve to no element, including deleted ones since onUndoRedo is
                    // false, are skipped silently. The null model makes the id's own home model
                    // decide.
                    if (!Utils.TryGetElementInfo (elementArgs.DGNConnection, null, relatedId, out relatedModel, out relatedElement, out relatedLocalKey, false))
                        continue;
                    RelationArgs relationArgs = new RelationArgs (elementArgs.DGNConnection, elementArgs.ElementModel, elementArgs.ElementRef, sets.Current.LocalKey, stored, relatedModel, relatedElement, relatedLocalKey, elementArgs.ExtendedParameters);
                    // A true from the callback ends the whole traversal, including the remaining
                    // sets.
                    if (traverseElementInstances (relationArgs, new ExtendedRelationshipData (sets.Current.GetRelatedPersistentPathAccessor (relatedId).OrderId), userArgs))
                        return;
                    }
                }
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
