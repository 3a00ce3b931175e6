using System;

using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;


namespace Bentley.DGNECPlugin
{
    /// <summary>
    /// Internal, so only this assembly can see or implement it.
    /// </summary>
    internal interface IECXRelationshipDependencyHandlerInfo
    {
        /// <summary>
        /// Get-only; implementers report whether relationship change notifications are wanted.
        /// </summary>
        Boolean NotificationsNeeded { get; }
    }

    /// <summary>
    /// Implemented by relationship-using StrategyComponents to receive notication when related ECInstance change.
    /// Also implemented by ECXH-hosted intermediate SC classes to help bubble notification changes through hierarchy.
    /// </summary>
    public interface IECXRelationshipDependencyHandler
    {
        /// <summary>
        /// Is used to determine if a given IECXRelationshipDependencyHandler is interested in seeing changes
        /// to the specified ECRelationship's targets.
        /// </summary>
        Boolean RequiresTargetChangeNotification (DirectedRelationship classDefinition);

        /// <summary>
        /// Indicates the target of an ECDRelationship has changed. Handlers can act accordingly (for example be modified or deleted, or modify other ECX state).
        /// </summary>
        /// <param name="arg">Argument object specifying more details.</param>
        void ECXRelationshipTargetChanged (ECXRelationshipRootChangedArgs arg);

        /// <summary>
        /// Indicates whether a deleted local key clean check is to be performed by purview of the element's
        /// stategy (and related strategies).  In other words, this query asks 'does somebody in the stack of 
        /// strategies care about this'.
        /// </summary>
        unsafe Boolean RequiresDeletedLocalKeysCheck (IElementRef* elRef);

        /// <summary>
        /// Gets the target local keys that are missing for the element
        /// </summary>
        /// <param name="elRef"></param>
        /// <param name="targetLocalKeys"></param>
        /// <returns></returns>
        unsafe System.Collections.Generic.IEnumerable<string> GetMissingLocalKeys (IElementRef* elRef, System.Collections.Generic.IEnumerable<string> targetLocalKeys);
        }

    /// <summary>
    /// Checks local references of an ECRelationship
    /// </summary>
    public interface IECXRelationshipLocalReferenceChecker
        {
        /// <summary>
        /// Would be implemented to get differernce set, i.e. targetLocalKeys in the ECREL, but not in the
        /// target element.
        /// </summary>
        /// <param name="elRef"></param>
        /// <param name="targetLocalKeys"></param>
        /// <returns></returns>
        unsafe System.Collections.Generic.IEnumerable<string> GetMissingLocalKeys (IElementRef* elRef, System.Collections.Generic.IEnumerable<string> targetLocalKeys);
        }	//End of interface IECXRelationshipLocalReferenceChecker declaration

    /// <summary>
    /// Handles ECRelationship changes
    /// </summary>
    public interface IECXRelationshipChangeHandler
        {
        /// <summary>
        /// Notification of an ECRelationship change
        /// </summary>
        unsafe void OnRelationshipChange ( Bentley.EC.Persistence.ChangeSetElementState changeAction, IElementRef* sourceElement, string sourceLocalKey, int relationHomeModelId, Bentley.Ustn.Element.PersistentElementPath* path, IElementRef* targetElement, string targetLocalKey, object orderId, string name, DirectedRelationship relation );
        }

    /// <summary>
    /// Handles undo and redo of ECRelationship changes
    /// </summary>
    public interface IECXRelationshipUndoRedoHandler
        {
        /// <summary>
        /// The parameter order differs from OnRelationshipChange: the path comes before
        /// relationHomeModelId, and there is no target element pointer, only the target local key.
        /// </summary>
        unsafe void OnRelationshipUndoRedo ( Bentley.EC.Persistence.ChangeSetElementState changeAction, bool isUndo, IElementRef* sourceElement, string sourceLocalKey, Bentley.Ustn.Element.PersistentElementPath* path, int relationHomeModelId, string targetLocalKey, object orderId, string name, DirectedRelationship relation );
        }
    }
