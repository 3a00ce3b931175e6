/*
 * Keeps a provider's navigator tree: a root built on first use and a list of selected nodes. The
 * add, remove and clear calls all run the same sequence in ChangeSelection: fire SelectChanging,
 * hand the nodes to the provider if it implements ISelectionHandler, update the local list, then
 * fire the specific event and SelectChanged, all with one event-args object. AbstractTreeProvider
 * takes node identity from IGetIDHandler or from the node's path and name. It keeps registered
 * nodes in a set that uses NavigatorNodeEqualityComparer, and it routes its reload, refresh and
 * clear calls to its own NavigatorTree, which it creates on first use.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Bentley.DesignExplorer
    {
    //=================================================================================
    // @class       NavigatorTree
    //
    // @remarks     The tree of a provider: its root (INavigatorTreeProvider.CreateRoot)
    //              and the selected nodes, handed on to the provider's ISelectionHandler.
    //=================================================================================
    public class NavigatorTree
        {
        private INavigatorTreeProvider m_provider;
        private NavigatorNode m_root;
        private List<NavigatorNode> m_selection = new List<NavigatorNode> ();
        private NavigatorNodeEqualityComparer m_comparer = new NavigatorNodeEqualityComparer ();

        public event NavigatorTreeEventHandler SelectAdd;
        public event NavigatorTreeEventHandler SelectRemove;
        public event NavigatorTreeEventHandler SelectClear;
        public event NavigatorTreeEventHandler SelectChanging;
        public event NavigatorTreeEventHandler SelectChanged;
        public event NavigatorTreeEventHandler RefreshTree;

        public NavigatorTree (INavigatorTreeProvider providerIn)
            {
            m_provider = providerIn;
            }

        public INavigatorTreeProvider Provider { get { return m_provider; } }

        public NavigatorNode Root
            {
            get
                {
                // The first read of Root builds the tree through Reload, so that read also fires
                // RefreshTree. If CreateRoot returns null, m_root stays null and every later read
                // calls CreateRoot again.
                if (null == m_root)
                    Reload ();
                return m_root;
                }
            }

        // creates the root again; the selection is dropped
        public void Reload ()
            {
            // The old root leaves the provider's registered set before the new one enters it.
            // Dropping the selection here fires none of the selection events, only RefreshTree
            // with an empty node list.
            if (null != m_root)
                m_provider.DeregisterNode (m_root);
            m_selection.Clear ();
            m_root = m_provider.CreateRoot ();
            if (null != m_root)
                m_provider.RegisterNode (m_root);
            if (null != RefreshTree)
                RefreshTree (this, new NavigatorTreeEventArgs (new List<NavigatorNode> ()));
            }

        public List<NavigatorNode> GetSelectedNavigatorNodes ()
            {
            // Returns a copy, so callers can change the returned list without touching the
            // selection.
            return new List<NavigatorNode> (m_selection);
            }

        public void AddToSelection (List<NavigatorNode> navigatorNodesIn)
            {
            // The provider's handler receives the full incoming list, duplicates included, while
            // the local list only gains nodes the comparer does not already find in it.
            ChangeSelection (navigatorNodesIn, SelectAdd, delegate (ISelectionHandler handler) { handler.AddToSelection (this, navigatorNodesIn); },
                delegate (NavigatorNode node) { if (!m_selection.Contains (node, m_comparer)) m_selection.Add (node); });
            }

        public void RemoveFromSelection (List<NavigatorNode> navigatorNodesIn)
            {
            ChangeSelection (navigatorNodesIn, SelectRemove, delegate (ISelectionHandler handler) { handler.RemoveFromSelection (this, navigatorNodesIn); },
                delegate (NavigatorNode node) { m_selection.RemoveAll (delegate (NavigatorNode selected) { return m_comparer.Equals (selected, node); }); });
            }

        public void ClearSelection ()
            {
            // The loop runs over this snapshot rather than m_selection, because the change step
            // clears m_selection and clearing a list inside its own foreach would throw. The
            // snapshot also gives handlers and events the nodes that were selected. With nothing
            // selected the events still fire, with an empty list.
            List<NavigatorNode> cleared = new List<NavigatorNode> (m_selection);
            ChangeSelection (cleared, SelectClear, delegate (ISelectionHandler handler) { handler.ClearSelection (this, cleared); },
                delegate (NavigatorNode node) { m_selection.Clear (); });
            }

        private void ChangeSelection (List<NavigatorNode> nodesIn, NavigatorTreeEventHandler eventIn, Action<ISelectionHandler> handOn, Action<NavigatorNode> change)
            {
            // One args object carries nodesIn, the caller's own list, to SelectChanging, the
            // specific event and SelectChanged alike.
            NavigatorTreeEventArgs args = new NavigatorTreeEventArgs (nodesIn);
            if (null != SelectChanging)
                SelectChanging (this, args);
            // The provider is told before m_selection changes, so during its call
            // GetSelectedNavigatorNodes still returns the old selection.
            ISelectionHandler handler = m_provider as ISelectionHandler;
            if (null != handler)
                handOn (handler);
            foreach (NavigatorNode node in nodesIn)
                change (node);
            if (null != eventIn)
                eventIn (this, args);
            if (null != SelectChanged)
                SelectChanged (this, args);
            }
        }

    //=================================================================================
    // @class       AbstractTreeProvider
    //
    // @remarks     Base of a navigator tree provider: the provider's tree, its registered
    //              nodes and the node identity (IGetIDHandler, else the node's path and name).
    //=================================================================================
    public abstract class AbstractTreeProvider : INavigatorTreeProvider
        {
        private NavigatorTree m_navigatorTree;
        private ActionGeneratorManager m_actionGeneratorManager = new ActionGeneratorManager ();
        /// <summary>
        /// Registering a node equal to one already in the set keeps a single entry, and
        /// deregistering removes whichever entry compares equal.
        /// </summary>
        private HashSet<NavigatorNode> m_registeredNodes = new HashSet<NavigatorNode> (new NavigatorNodeEqualityComparer ());
        private NavigatorTreeLayout m_layout = NavigatorTreeLayout.Tree;
        private bool m_enabled = true;
        private bool m_visible = true;
        private string m_imageName;

        public abstract object Application { get; }
        public abstract string Name { get; }
        public abstract NavigatorNode CreateRoot ();

        public virtual string LocalizedName { get { return Name; } }
        public bool IsEnabled { get { return m_enabled; } }
        public bool Visible { get { return m_visible; } set { m_visible = value; } }
        public string ImageName { get { return m_imageName; } set { m_imageName = value; } }

        public NavigatorTree NavigatorTree
            {
            get
                {
                // The tree is built on first use, so Reload, Refresh and Clear below also create
                // it when nothing has read it yet.
                if (null == m_navigatorTree)
                    m_navigatorTree = new NavigatorTree (this);
                return m_navigatorTree;
                }
            }

        public ActionGeneratorManager ActionGeneratorManager { get { return m_actionGeneratorManager; } }
        public NavigatorTreeLayout Layout { get { return m_layout; } set { m_layout = value; } }

        protected virtual string GetNodeID (NavigatorNode nodeIn)
            {
            IGetIDHandler handler = this as IGetIDHandler;
            // Without IGetIDHandler the ID is the ancestor path plus the name: a node named Beam
            // under Floor1 under root Model has PathName Model\Floor1\ and ID Model\Floor1\Beam.
            return null != handler ? handler.GetID (nodeIn) : nodeIn.PathName + nodeIn.Name;
            }

        public virtual int GetHashCode (NavigatorNode nodeIn)
            {
            string id = GetNodeID (nodeIn);
            // A null ID hashes to 0.
            return null == id ? 0 : id.GetHashCode ();
            }

        public virtual bool IsEqual (NavigatorNode leftIn, NavigatorNode rightIn)
            {
            // Nodes of different providers never compare equal, even with the same ID; the IDs are
            // compared as strings by value.
            return leftIn.Provider == rightIn.Provider && GetNodeID (leftIn) == GetNodeID (rightIn);
            }

        public void RegisterNode (NavigatorNode nodeIn)
            {
            m_registeredNodes.Add (nodeIn);
            }

        public void DeregisterNode (NavigatorNode nodeIn)
            {
            m_registeredNodes.Remove (nodeIn);
            }

        public bool DoesAllowChildren (NavigatorNode nodeIn)
            {
            IChildHandler handler = this as IChildHandler;
            // Without IChildHandler, no node may have children.
            return null != handler && handler.CanHaveChildren (nodeIn);
            }

        public List<Action> GetActionList (NavigatorNode nodeIn)
            {
            return m_actionGeneratorManager.GetActionList (nodeIn);
            }

        // a selection provider comes from the Design Explorer selection add-in, which is not loaded here
        public virtual IProvider GetSelectionProvider (object addIn, IStringLocalizer localizer)
            {
            return null;
            }

        public void Enable () { m_enabled = true; }
        public void Disable () { m_enabled = false; }
        public void Reload () { NavigatorTree.Reload (); }
        public void Refresh (bool refreshPropertiesIn) { NavigatorTree.Reload (); }
        /// <summary>
        /// The Schedule methods do their work at once rather than deferring it.
        /// </summary>
        public void ScheduleReload () { Reload (); }
        public void Clear () { NavigatorTree.ClearSelection (); }
        public void ScheduleRefresh (bool reloadPropertiesIn) { Refresh (reloadPropertiesIn); }
        }
    }
