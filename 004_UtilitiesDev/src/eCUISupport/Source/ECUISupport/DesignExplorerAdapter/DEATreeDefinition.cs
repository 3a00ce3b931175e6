using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.EC.AbstractUI;
using Bentley.EC.Controls;
using Bentley.EC.Presentation.Navigation;
using Bentley.ECSystem.Repository;
using Bentley.ECSystem.Session;
using Bentley.ECSystem.Extensibility;
using Bentley.DesignExplorer;
using Bentley.UI;
using Bentley.Collections;
using Bentley.Exceptions;

namespace Bentley.ECUISupport.DesignExplorerAdapter
{
    /// <summary>
    /// An instance of this class defines display data for a navigation tree.
    /// </summary>
    public class DEATreeDefinition : TreeDefinition
    {
        // Fields
        private NavigatorTree m_navigatorTree;
        /// <summary>
        /// True between SelectChanging and SelectChanged, so the per-node add, remove and clear
        /// events of one change do not each publish a selection. A single publish happens at
        /// SelectChanged.
        /// </summary>
        private bool m_selectionChangeIsInProgress;

        // Methods
        /// <summary>
        /// Constructs a new DEATreeDefinition object.
        /// </summary>
        /// <param name="name">The name of the tree definition to create.</param>
        /// <param name="connection">The repository connection to display on the tree.</param>
        /// <param name="customControl">The control used for hosting the tree.</param>
        /// <param name="navigatorTree">The navigator tree.</param>
        /// <param name="extendedParameters">Extended Parameters interface to pass with the tree definition for future enhancements</param>
        public DEATreeDefinition(string name, RepositoryConnection connection, Control customControl, NavigatorTree navigatorTree, IExtendedParameters extendedParameters)
            : base(connection.Session, name, connection, customControl, extendedParameters)
        {
            // This stays false unless every step below succeeds. If any check or subscription
            // throws, the finally block disposes the partly built definition.
            bool preventUnloadOnException = false;
            try
            {
                // An empty name is rejected the same way as a null one.
                if (string.IsNullOrEmpty(name))
                { throw ThrowingPolicy.Apply(new ArgumentNullException("name")); }

                if (null == connection)
                { throw ThrowingPolicy.Apply(new ArgumentNullException("connection")); }
                if (null == customControl)
                { throw ThrowingPolicy.Apply(new ArgumentNullException("customControl")); }
                if (null == navigatorTree)
                { throw ThrowingPolicy.Apply(new ArgumentNullException("navigatorTree")); }

                customControl.Dock = DockStyle.Fill;
                m_navigatorTree = navigatorTree;
                // All four events publish the tree's whole current selection. RefreshTree is
                // included so the selection is sent again after a reload.
                m_navigatorTree.SelectAdd += new NavigatorTreeEventHandler(NodeSelected);
                m_navigatorTree.SelectRemove += new NavigatorTreeEventHandler(NodeSelected);
                m_navigatorTree.SelectClear += new NavigatorTreeEventHandler(NodeSelected);
                m_navigatorTree.RefreshTree += new NavigatorTreeEventHandler(NodeSelected);
                // SelectChanging and SelectChanged bracket a batch change; see
                // m_selectionChangeIsInProgress.
                m_navigatorTree.SelectChanging += new NavigatorTreeEventHandler(NodeSelectionChanging);
                m_navigatorTree.SelectChanged += new NavigatorTreeEventHandler(NodeSelectionChanged);
                OnTreeDefinitionRefresh += new OnTreeDefinitionRefreshHandler(OnTreeDefinitionRefreshed);

                // we want the tree definition to use the standard property pane (which is derived from propertygrid)
                // set the PropertyPaneFilterList to the PropertyManager's list of filters
                // set the PropertyMenuProviderList to the PropertyManager's list of PopupMenu providers
                PropertyPaneFilterList = Bentley.Properties.PropertyManager.Instance.PropertyFilters;
                PropertyPaneMenuProviderList = Bentley.Properties.PropertyManager.Instance.MenuProviders;

                // DesignExplorer already does all the event management., so we turn off the tree definitions event handling
                DoNotHandleEventsBetweenContentControls = true;

                // This must remain the last statement in the try block, so that any earlier throw
                // still disposes the object.
                preventUnloadOnException = true;
            }
            finally
            {
                if (!preventUnloadOnException)
                {
                    this.Dispose();
                }
            }
        }

        /// <summary>
        /// A refresh of the tree definition reloads the underlying navigator tree.
        /// </summary>
        private void OnTreeDefinitionRefreshed(TreeDefinition sender)
        {
            m_navigatorTree.Reload();
        }

        /// <summary>
        /// The selection is read from the tree, not from eventArgsIn, which may be null (Activate
        /// passes null). A null or empty selection still publishes an empty list.
        /// </summary>
        private void NodeSelected(object senderIn, NavigatorTreeEventArgs eventArgsIn)
        {
            if (!m_selectionChangeIsInProgress)
            {
                List<NavigatorNode> selection;
                IList<AUIDisplayItem> selectedItems = new List<AUIDisplayItem>();
                selection = m_navigatorTree.GetSelectedNavigatorNodes();

                if (null != selection)
                {
                    foreach (NavigatorNode navigatorNode in selection)
                    { selectedItems.Add((AUIDisplayItem)CreateNodeFromNavigatorNode(navigatorNode)); }
                }
                SelectionControl selectionControl = new SelectionControl(selectedItems);
                new KeyMultiSelectedEvent(Session, this, EventHub, Connection, selectionControl).Trigger(false, 0);
            }
        }

        /// <summary>
        /// The key is PathName and Name joined with no separator; for example, "Models/" + "Door"
        /// gives "Models/Door". AdapterElementLocator.GetElement later finds the node through this
        /// type system and the NAVIGATOR_NODE entry.
        /// </summary>
        private static NavNode CreateNodeFromNavigatorNode(NavigatorNode navigatorNode)
        {
            NavNode navNode;
            // not needed since we don't create nodes that can link to sub-trees
            string emptyString = "";
            navNode = new NavNode(AdapterConstants.NAVIGATION_TYPE_SYSTEM, emptyString, emptyString, (navigatorNode.PathName + navigatorNode.Name));
            navNode.Description = navigatorNode.Name;
            navNode.Label = navigatorNode.Name;
            // This is set for every node, whatever the navigator node actually contains.
            navNode.HasChildren = true;
            navNode.ExtendedDataValueSetter[AdapterConstants.NAVIGATOR_NODE] = navigatorNode;
            return navNode;
        }

        private void NodeSelectionChanging(object senderIn, NavigatorTreeEventArgs eventArgsIn)
        { m_selectionChangeIsInProgress = true; }

        /// <summary>
        /// The flag must be cleared before calling NodeSelected, or that call would be suppressed.
        /// </summary>
        private void NodeSelectionChanged(object senderIn, NavigatorTreeEventArgs eventArgsIn)
        {
            m_selectionChangeIsInProgress = false;
            NodeSelected(senderIn, eventArgsIn);
        }

        /// <summary>
        /// <para>true if the tree definition should be used by every instance of the tree control that does not have a set tree definition.
        /// Derived classes should override.
        /// </para>
        /// </summary>
        public override bool IsDefaultTreeDefinition
        { get { return true; } }
        /// <summary>
        /// Determines if the user has the ability to edit the name of the TreeDefinition (and change the connection).
        /// </summary>
        /// <returns>true if the user has the ability to edit the name of the TreeDefinition (and change the connection) in the UI.
        /// </returns>
        public override bool IsNameEditable { get { return false; } }

        /// <summary>
        /// <para>
        /// Returns the control used for editing the options for the specific instance of this class.
        /// </para>
        /// </summary>
        public override Control GetOptionsControl(Control applyButton)
        {
            // There are no options to edit, so Apply is disabled and no control is returned.
            applyButton.Enabled = false;
            return null;
        }
        /// <summary>
        /// <para>
        /// Accepts the options data entered in the GetOptionsControl control as the options for the specific instance of this class.
        /// </para>
        /// </summary>
        public override void AcceptOptions() { }

        /// <summary>
        /// <para>
        /// Writes the persistent options and repository connection to an EC instance for saving in the profile.
        /// </para>
        /// </summary>
        /// <param name="connection">The repository connection to save within the instance</param>
        public override IECInstance GetInstanceToSave(RepositoryConnection connection)
        { return null; }

        /// <summary>
        /// <para>
        /// Does something when the tree control win32 control is shown.
        /// This is called from the ItemChanged event handler.
        /// </para>
        /// </summary>
        public override void Activate(ECSession session)
        { NodeSelected(this, null); }

        /// <summary>
        /// <para>Edits the connection used by this tree definition.  This would change the repository connection for this tree definition.</para>
        /// </summary>
        public override void EditConnection()
        {
            // DesignExplorer connection is not user editable
            MessageBox.Show(ECUISupportResourceManager.GetLocalizedString(Constants.LSID_ECUISupportMessageConnectionIsNotEditable),
                ECUISupportResourceManager.GetLocalizedString(Constants.LSID_ECUISupportMessageLabelInformation),
                MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, (MessageBoxOptions)0);
        }
    }
}
