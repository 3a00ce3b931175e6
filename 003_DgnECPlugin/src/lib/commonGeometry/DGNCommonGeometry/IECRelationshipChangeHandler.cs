using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;
using Bentley.EC.Persistence.Query;
using BE = Bentley.ECObjects.Instance;
using Bentley.EC.Persistence;
using Bentley.EC.Persistence.Operations;
using Bentley.Ustn;
using Bentley.MicroStation;


namespace Bentley.DGNECPlugin
    {
    /// <summary>
    /// Interface to handle ECRelationship change events
    /// </summary>
    public interface IECRelationshipChangeHandler
        {
        /// <summary>
        /// POD change of ECRelationship. This method may not be called in the same order as a relationship change that occurred in the source DGN
        /// </summary>
        /// <param name="changeAction">ChangedAction that cause the notification to be sent (add, delete, modify)</param>
        /// <param name="sourceElement">An IElementRef that localKey points if it refers to an element in the same DGN file</param>
        /// <param name="sourceLocalKey">A modelId-identifier that points to a source of an ECRelationship</param>
        /// <param name="relationHomeModelId">The model where the a POD ECRelationship is located in which the source of the relationship that was changed is found.</param>
        /// <param name="path">A persistent path that locates the relationship itself. For a POD relationship that is not the root element, or stackend element of a path, this is null.</param>
        /// <param name="targetElement">An IElementRef that localKey points to if it refers to an element in the same DGN file</param>
        /// <param name="targetLocalKey">A modelId-identifier that points to a target of an ECRelationship</param>
        /// <param name="relation">The relationship object</param>
        unsafe void HandleRelationshipChange ( Bentley.EC.Persistence.ChangeSetElementState changeAction, IElementRef* sourceElement, string sourceLocalKey, int relationHomeModelId, Bentley.Ustn.Element.PersistentElementPath* path, IElementRef* targetElement, string targetLocalKey, DirectedRelationship relation );

        /// <summary>
        /// POD change of ECRelationship. This method may not be called in the same order as a relationship change that occurred in the source DGN
        /// </summary>
        /// <param name="changeAction">ChangedAction that cause the notification to be sent (addUndo, deleteUndo, modifyUndo or addRedo, deleteRedo, modifyRedo)</param>
        /// <param name="isUndo">True if it's an UNDO operation, False if it's a REDO operation</param>
        /// <param name="sourceElement">An IElementRef that localKey points if it refers to an element in the same DGN file</param>
        /// <param name="sourceLocalKey">A modelId-identifier that points to a source of an ECRelationship</param>
        /// <param name="targetElement">A persistent path that locates the relationship itself. For a Pod Relationship that is not the root element, or stackend element of a path, this is null.</param>
        /// <param name="homeModelId">The model where the a POD ECRelationship is located in which the source of the relationship that was changed is found.</param>
        /// <param name="targetLocalKey">A modelId-identifier that points to a target of an ECRelationship</param>
        /// <param name="relation">The relationship object</param>
        /// <param name="relationshipExtendedDataUndoRedo">POD relationship extended data either new or old, depending on the UNDO/REDO operation</param>
        unsafe void HandleRelationshipUndoRedo ( Bentley.EC.Persistence.ChangeSetElementState changeAction, bool isUndo, IElementRef* sourceElement, string sourceLocalKey, Bentley.Ustn.Element.PersistentElementPath* targetElement, int homeModelId, string targetLocalKey, DirectedRelationship relation, ECXRelationshipExtendedDataUndoRedo relationshipExtendedDataUndoRedo );
        }
    }
