using System.Collections.Generic;
using Bentley.EC.Persistence;
using Bentley.ECPlugin.Common;

namespace Bentley.DGNECPlugin
    {
    // The member of InstanceChangeEventTrigger that fires the event of the changes cached so far.
    internal partial class InstanceChangeEventTrigger
        {
        //---------------------------------------------------------------------------------------
        //! Fires one instance changed event with the records cached for the kind of change (normal changes, dependency
        //! changes, undo/redo changes; the end of a wave of dependency changes fires all of them), then drops those
        //! records. Nothing is fired while the trigger is suppressed or when nothing was cached.
        //---------------------------------------------------------------------------------------
        public void TriggerInstanceChangeEvent (ChangeClassification changeClassification)
            {
            if (m_suppressEventTrigger)
                return;

            List<InstanceChangeRecord> instanceChanges = new List<InstanceChangeRecord> ();
            List<RelationshipChangeRecord> relationshipChanges = new List<RelationshipChangeRecord> ();
            bool all = ChangeClassification.End == changeClassification;

            if (all || ChangeClassification.NORMAL == changeClassification)
                {
                CheckForDeletedResources ();
                instanceChanges.AddRange (m_instanceChanges.Values);
                relationshipChanges.AddRange (m_relationshipChanges);
                m_instanceChanges.Clear ();
                m_relationshipChanges.Clear ();
                }
            if (all || ChangeClassification.DEPENDENCY_CHANGE == changeClassification)
                {
                instanceChanges.AddRange (m_instanceDependencyChanges);
                relationshipChanges.AddRange (m_relationshipDependencyChanges);
                m_instanceDependencyChanges.Clear ();
                m_relationshipDependencyChanges.Clear ();
                }
            if (all || ChangeClassification.UNDO_CHANGE == changeClassification || ChangeClassification.REDO_CHANGE == changeClassification)
                {
                instanceChanges.AddRange (m_instanceUndoRedoChanges.Values);
                relationshipChanges.AddRange (m_relationshipUndoRedoChanges.Values);
                m_instanceUndoRedoChanges.Clear ();
                m_relationshipUndoRedoChanges.Clear ();
                }

            if (0 == instanceChanges.Count && 0 == relationshipChanges.Count)
                return;

            TriggerEvent (all ? ChangeClassification.DEPENDENCY_CHANGE : changeClassification, instanceChanges, relationshipChanges);
            }
        }
    }
