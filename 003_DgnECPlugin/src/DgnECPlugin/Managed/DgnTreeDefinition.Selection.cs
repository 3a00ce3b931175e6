using System.Collections.Generic;
using Bentley.EC.Persistence;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.Ustn;

namespace Bentley.DGNECPlugin
{
    // The member of DgnTreeDefinition that keeps the tree's selection node in step with the graphical selection.
    public partial class DgnTreeDefinition
    {
        /// <summary>
        /// Reads the elements of MicroStation's selection set into the selection node's data: the ECInstanceIds (and the
        /// classes, with their counts) of the instances stored on them. A drag only adds to the node; otherwise the node
        /// is filled again. Done later (on the next activation of the panel) when the node is disabled.
        /// </summary>
        private unsafe void HandleGraphicalElementSelectionChange (bool dragEvent, bool updateSelectionNode)
        {
            // Remembers that the node missed this change while disabled, so it can be filled on
            // the next activation. The flag is cleared again once the node is enabled.
            m_updateSelectioNodeOnGroupPanelExpand = !SelectionNodeEnabled;
            if (!SelectionNodeEnabled || !updateSelectionNode || IsConnectionNullOrClosed)
                return;

            DgnRepositoryConnection dgnConnection = Utils.GetDgnRepositoryConnection (this.Connection);
            if (null == dgnConnection)
                return;

            // A drag adds to the counts already held. Any other change starts both maps from
            // empty.
            if (!dragEvent)
            {
                m_selectedClasses.Clear ();
                m_selectedInstanceIDs.Clear ();
            }

            int count = global::Module1.mdlSelect_numSelected ();
            for (int index = 0; index < count; ++index)
            {
                IElementRef* elementRef = null;
                DgnModelRef* modelRef = null;
                // A selection entry that yields a nonzero status or no element is skipped.
                if (0 != global::Module1.mdlSelect_getElementRef (index, &elementRef, &modelRef) || null == elementRef)
                    continue;
                foreach (IECInstance instance in ECInstancePersistenceManager.LoadAllECInstances (dgnConnection, elementRef, modelRef, LoadModifiers.None, null))
                {
                    int instanceCount;
                    // TryGetValue leaves the count at 0 for a new key, so the first sighting
                    // stores 1. An instance found twice stores 2.
                    m_selectedInstanceIDs.TryGetValue (instance.InstanceId, out instanceCount);
                    m_selectedInstanceIDs[instance.InstanceId] = instanceCount + 1;
                    int classCount;
                    m_selectedClasses.TryGetValue (instance.ClassDefinition, out classCount);
                    m_selectedClasses[instance.ClassDefinition] = classCount + 1;
                }
            }
            this.NavigationTreeControl.UpdateCount++;
        }
    }
}
