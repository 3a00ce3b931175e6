/*
 * Connects registered tree providers to the property pane. TreeProviderManager is a lazily created
 * singleton that holds the providers. Adding a provider while its list is empty checks and
 * registers the adapter extension types. GetItemsForECGrid raises CollectECGridItemsEvent, passing
 * the connection's provider as sender and a fresh CollectECGridItemsEventArgs whose lists the
 * handlers fill. ContentProviderAdapter.GetContents answers only for nodes of the adapter type
 * system in the Properties group. It gathers the selected NavigatorNodes, takes their property
 * lists or the instances collected for the grid, and wraps them in one pageable container.
 */
using System;
using System.Collections.Generic;

using Bentley.ECSystem;
using Bentley.ECSystem.Repository;
using Bentley.EC.Presentation.Navigation;
using Bentley.DesignExplorer;
using Bentley.EC.Presentation.View;
using Bentley.Exceptions;
using Bentley.ECObjects.Instance;
using Bentley.EC.AbstractUI;
using Bentley.EC.Controls;
using Bentley.EC.Plugin;
using Bentley.Collections;

namespace Bentley.ECUISupport.DesignExplorerAdapter
{
    /// ----------------------------------------------------------------------------------------
    /// <summary>
    /// A collection of items to show within ECGrid
    /// </summary>
    /// ----------------------------------------------------------------------------------------
    public class CollectECGridItemsEventArgs : EventArgs
    {
        /// <summary>
        /// The node collection supplied by the caller, stored as given, possibly null.
        /// </summary>
        private ICollection<NavigatorNode> m_selectedNodes;
        /// <summary>
        /// Both output lists start empty in the constructor and are exposed only through getters,
        /// so handlers add to them rather than replace them.
        /// </summary>
        private ICollection<IECInstance> m_instancesToShowInTheGrid;
        private ICollection<FieldDisplayInfo> m_fields;

        /// ----------------------------------------------------------------------------------------
        /// <summary>
        /// Creates a new instance of the <see cref="CollectECGridItemsEventArgs"/> class. 
        /// </summary>
        /// <param name="selectedNodes">Selected navigator nodes</param> 
        /// ----------------------------------------------------------------------------------------
        public CollectECGridItemsEventArgs(ICollection<NavigatorNode> selectedNodes)
        {
            m_selectedNodes = selectedNodes;
            m_instancesToShowInTheGrid = new List<IECInstance>();
            m_fields = new List<FieldDisplayInfo>();
        }
        
        /// <summary>
        /// Get the collection of selected navigator nodes.
        /// </summary>
        public ICollection<NavigatorNode> SelectedNodes
        {
            get { return m_selectedNodes; }
        }

        /// <summary>
        /// Put the collection/list over this property that you want to be shown in the grid.
        /// </summary>
        public ICollection<IECInstance> InstancesToShowInTheGrid
        {
            get { return m_instancesToShowInTheGrid; }
        }

        /// <summary>
        /// Put the collection/list over this property that you want to be shown in the grid.
        /// </summary>
        public ICollection<FieldDisplayInfo> ColumnsToShowInTheGrid
        {
            get { return m_fields; }
        }
    }

    /// ----------------------------------------------------------------------------------------
    /// <summary>
    /// Singleton class for managing tree providers.
    /// </summary>
    /// ----------------------------------------------------------------------------------------
    public class TreeProviderManager
    {
        #region private fields

        /// <summary>
        /// Created on the first GetInstance call and returned on every later one.
        /// </summary>
        private static TreeProviderManager s_treeProviderManagerInstance;

        /// <summary>
        /// Stays null until the first AddProvider call with a non-null provider; GetProvider and
        /// GetProviderCount treat null as having no providers.
        /// </summary>
        private List<IProvider> m_providers;

        #endregion

        #region private methods

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        private static bool ExtensionTypeRegistered(Type generalType, string childTypeName)
        {
            // Compares full type names, so any registered type with the same full name counts as
            // present, whatever its assembly.
            Type[] registeredTypes = Bentley.ECSystem.Extensibility.ExtensionDirectory.GetImplementationsOf(generalType);

            int ii;

            // A null result from the extension directory is treated as nothing registered.
            if (null == registeredTypes)
                return false;

            for (ii = 0; ii < registeredTypes.Length; ii++)
            {
                if (registeredTypes[ii].FullName == childTypeName)
                    return true;

            }

            return (false);
        }

        private static void CheckAndRegisterExtensions()
        {
            // Each of the six registrations is guarded by this name check, so a repeat run only
            // adds types not yet present. The instance created in each block supplies the Type
            // that gets registered through GetType.
            if (!ExtensionTypeRegistered(typeof(ViewProvider), typeof(ViewProviderAdapter).FullName))
            {
                ViewProviderAdapter viewProviderAdapter = new ViewProviderAdapter();
                Bentley.ECSystem.Extensibility.ExtensionDirectory.AddInterfaceImplementation(typeof(ViewProvider), viewProviderAdapter.GetType());
            }

            if (!ExtensionTypeRegistered(typeof(ContentProvider), typeof(ContentProviderAdapter).FullName))
            {
                ContentProviderAdapter contentProviderAdapter = new ContentProviderAdapter();
                Bentley.ECSystem.Extensibility.ExtensionDirectory.AddInterfaceImplementation(typeof(ContentProvider), contentProviderAdapter.GetType());
            }

            if (!ExtensionTypeRegistered(typeof(TreeSupplier), typeof(DEATreeSupplier).FullName))
            {
                DEATreeSupplier m_treeSupplier = new DEATreeSupplier();
                Bentley.ECSystem.Extensibility.ExtensionDirectory.AddInterfaceImplementation(typeof(TreeSupplier), m_treeSupplier.GetType());
            }

            // Register the AdapterElementLocator for the DesignExplorerTreeSupplier.
            if (!ExtensionTypeRegistered(typeof(ElementLocator), typeof(AdapterElementLocator).FullName))
            {
                AdapterElementLocator m_locator = new AdapterElementLocator();
                Bentley.ECSystem.Extensibility.ExtensionDirectory.AddInterfaceImplementation(typeof(ElementLocator), m_locator.GetType());
            }
            if (!ExtensionTypeRegistered(typeof(RepositoryConnectionProvider), typeof(DEARepositoryConnectionProvider).FullName))
            {
                DEARepositoryConnectionProvider m_repositoryConnectionProvider = new DEARepositoryConnectionProvider();

                // Besides having its type registered, this instance is added to the repository
                // connection service; the two steps happen only together.
                RepositoryConnectionServiceFactory.GetService().AddProvider(m_repositoryConnectionProvider);
                Bentley.ECSystem.Extensibility.ExtensionDirectory.AddInterfaceImplementation(typeof(RepositoryConnectionProvider), m_repositoryConnectionProvider.GetType());
            }
            // Register the DEAPersistenceProvider.
            if (!ExtensionTypeRegistered(typeof(Bentley.EC.Plugin.PersistenceProvider), typeof(DEAPersistenceProvider).FullName))
            {
                DEAPersistenceProvider m_persistenceProvider = new DEAPersistenceProvider();

                // Likewise, the persistence provider instance goes to the persistence service
                // before its type is registered.
                Bentley.EC.Persistence.PersistenceServiceFactory.GetService().AddProvider(m_persistenceProvider);
                Bentley.ECSystem.Extensibility.ExtensionDirectory.AddInterfaceImplementation(typeof(Bentley.EC.Plugin.PersistenceProvider), m_persistenceProvider.GetType());
            }

        }

        /// ----------------------------------------------------------------------------------------
        /// <summary>
        /// Collects the items to show in the EC grid from the provider of the connection.
        /// </summary>
        /// ---------------------------------------------------------------------------------------
        internal CollectECGridItemsEventArgs GetItemsForECGrid(RepositoryConnection connection, ICollection<NavigatorNode> selectedNodes)
        {
            // call back to the implementer to get details of grid items 
            IProvider provider = (IProvider)connection.ExtendedData[connection.RepositoryIdentifier.Location];
            //raise events

            CollectECGridItemsEventArgs eventArgs = new CollectECGridItemsEventArgs(selectedNodes);
            // The provider was taken from the connection's ExtendedData under the repository
            // location and is passed as the sender. With no subscribers, the returned args keep
            // empty instance and column lists.
            raise_CollectECGridItemsEvent(provider, eventArgs);

            return eventArgs;
        }

        /// <summary>
        /// Raised to collect the items to show in the EC grid.
        /// </summary>
        public event CollectECGridItemsEventHandler CollectECGridItemsEvent;

        #endregion
        #region public methods

        /// ----------------------------------------------------------------------------------------
        /// <summary>
        /// Returns an instance of this singleton class.
        /// </summary>
        /// ----------------------------------------------------------------------------------------
        public static TreeProviderManager GetInstance()
        {
            // The first call creates the instance; later calls return that same instance.
            if (null == s_treeProviderManagerInstance)
                s_treeProviderManagerInstance = new TreeProviderManager();

            return s_treeProviderManagerInstance;
        }

        /// ----------------------------------------------------------------------------------------
        /// <summary>
        /// Gets a tree provider from the collection.
        /// </summary>
        /// ----------------------------------------------------------------------------------------
        public IProvider GetProvider(int index)
        {
            if (null == m_providers)
                return null;

            // A null list gives null, but an index outside 0..Count-1 makes the list indexer throw
            // ArgumentOutOfRangeException.
            return (m_providers[index]);
        }

        /// ----------------------------------------------------------------------------------------
        /// <summary>
        /// Returns the number of providers in the collection.
        /// </summary>
        /// ----------------------------------------------------------------------------------------
        public int GetProviderCount()
        {
            if (null == m_providers)
                return 0;

            return m_providers.Count;
        }

        // -------------------------------------------------------------------------------------
        /// <summary>
        /// Adds a new Provider.
        /// </summary>
        /// ---------------------------------------------------------------------------------------
        public void AddProvider(IProvider provider)
        {
            // Null providers are ignored.
            if (null != provider)
            {
                if (null == m_providers)
                    m_providers = new List<IProvider>();

                // Registration runs whenever the list is empty at add time: on the first add, and
                // again after every provider has been removed. The name checks make repeat runs
                // add only missing types.
                if (m_providers.Count == 0)
                    CheckAndRegisterExtensions();

                // Duplicates are allowed: adding one provider twice stores it twice, and each
                // RemoveProvider call takes out one occurrence.
                m_providers.Add(provider);
            }
        }

        // -------------------------------------------------------------------------------------
        /// <summary>
        /// Removes a Provider.
        /// </summary>
        /// ---------------------------------------------------------------------------------------
        public void RemoveProvider(IProvider provider)
        {
            if (null != provider && null != m_providers)
            {
                // Contains is checked first. List.Remove then removes only the first matching
                // entry, and the list stays allocated even when it becomes empty.
                if (m_providers.Contains(provider))
                {
                    m_providers.Remove(provider);
                }
            }
        }

        /// <summary>
        /// Raises the CollectECGridItemsEvent event.
        /// </summary>
        protected void raise_CollectECGridItemsEvent(IProvider provider, CollectECGridItemsEventArgs args)
        {
            // Copying the delegate to a local keeps a concurrent unsubscribe from making it null
            // between the check and the call.
            CollectECGridItemsEventHandler handler = CollectECGridItemsEvent;
            if (handler != null)
            {
                handler(provider, args);
            }
        }
        #endregion
    }

    /// ----------------------------------------------------------------------------------------
    /// <summary>
    /// Concrete implementation of <see cref="Bentley.EC.Plugin.ContentProvider"/>.  Responsibilities:
    /// 1. Retrieves contents for the content control.
    /// </summary>
    /// ----------------------------------------------------------------------------------------
    [Bentley.ECSystem.Extensibility.ECExtension]
    public class ContentProviderAdapter : Bentley.EC.Plugin.ContentProvider
    {
        #region private fields

        /// <summary>
        /// Serves as both the plugin name and its display label in GetECPluginIdentifier.
        /// </summary>
        private static string PROVIDER_NAME = "DesignExplorerContentProviderAdapter";

        #endregion

        #region private methods

        internal static IList<NavigatorNode> GetSelectedNavigatorNodes(NavNode navNode, Bentley.Collections.IExtendedParameters extendedParameters)
        {
            IList<AUIDisplayItem> auiDisplayItems = null;

            // A multi-selection list in the extended parameters takes priority. If the key is
            // missing or the value is not an IList<AUIDisplayItem>, the single navNode is used
            // instead.
            if ((null != extendedParameters) && (extendedParameters.ContainsKey("MultiSelectionSelectedItems")))
            {
                auiDisplayItems = extendedParameters["MultiSelectionSelectedItems"] as IList<AUIDisplayItem>;
            }

            if (null == auiDisplayItems)
            {
                auiDisplayItems = new List<AUIDisplayItem>();
                auiDisplayItems.Add(navNode);
            }

            IList<NavigatorNode> selectedNodes = new List<NavigatorNode>();

            // Items are skipped when null, when they have no NavigatorNode entry, or when that
            // entry is null. Example: three selected items where one has no entry give two nodes,
            // and a null navNode with no multi-selection gives an empty list.
            foreach (AUIDisplayItem auiDisplayItem in auiDisplayItems)
            {
                if (null == auiDisplayItem)
                    continue;

                if (!auiDisplayItem.ExtendedData.ContainsKey(AdapterConstants.NAVIGATOR_NODE))
                    continue;

                // The direct cast throws InvalidCastException if the entry holds something other
                // than a NavigatorNode.
                NavigatorNode navigatorNode = (NavigatorNode)auiDisplayItem.ExtendedData[AdapterConstants.NAVIGATOR_NODE];

                if (null == navigatorNode)
                    continue;

                selectedNodes.Add(navigatorNode);
            }

            return selectedNodes;
        }
        #endregion

        #region public overriden

        // -------------------------------------------------------------------------------------
        /// <summary>
        /// Gets the contents of the content control.
        /// </summary>
        /// ---------------------------------------------------------------------------------------
        public override int GetContents(RepositoryConnection connection, IList<Bentley.EC.Presentation.Content.ContentProviderPageableContainer> contentProviderPageableContainers, ContentGroup contentGroup, NavNode navNode, int pageSize, Bentley.Collections.IExtendedParameters extendedParameters)
        {
            // Both null checks run before the type-system test, so a null connection or content
            // group throws even for nodes this adapter would otherwise ignore.
            if (null == connection)
                throw ThrowingPolicy.Apply(new ArgumentNullException("connection"));
            if (null == contentGroup)
                throw ThrowingPolicy.Apply(new ArgumentNullException("contentGroup"));

            // Nodes from other type systems, and a null navNode, fall through to return 0 without
            // adding a container.
            if (null != navNode && navNode.Key.TypeSystem == AdapterConstants.NAVIGATION_TYPE_SYSTEM)
            {
                // Each guard here returns 0 before any container is added: a content group not
                // named Properties, no active model, or a connection that is not Connected.
                if (contentGroup.Name != "Properties")
                    return 0;

                if (!MicrostationCommands.IsFileOpen())
                    return 0;

                ConnectionState connectionState = RepositoryConnectionServiceFactory.GetService().GetState(connection, null);

                if (ConnectionState.Connected != connectionState)
                    return 0;

                List<object> sourceList = new List<object>();
                IList<NavigatorNode> selectedNavigatorNodes = GetSelectedNavigatorNodes(navNode, extendedParameters);

                // For the composed-instances display type, each non-empty PropertyList is added
                // whole, so sourceList counts lists, not instances. Example: a node with two
                // instances that passes through to children A (one instance) and B (none) yields
                // two entries: its own list and A's.
                if ("Propertypane_For_ComposedInstances" == contentGroup.DisplayType)
                {
                    foreach (NavigatorNode selectedNavigatorNode in selectedNavigatorNodes)
                    {
                        ECInstanceList instanceList = selectedNavigatorNode.PropertyList;
                        if (instanceList != null && instanceList.Count > 0)
                            sourceList.Add(instanceList);

                        if (selectedNavigatorNode.PassesThruChildrenProperties)
                        {
                            // fill children.
                            selectedNavigatorNode.FillChildren();
                            // FillChildren is called before Children is read, so the child nodes
                            // are filled before their property lists are collected.
                            List<NavigatorNode> navigatorNodesChildren = selectedNavigatorNode.Children;

                            if (null != navigatorNodesChildren && navigatorNodesChildren.Count > 0)
                            {
                                foreach (NavigatorNode navigatorNodeChild in navigatorNodesChildren)
                                {
                                    ECInstanceList instanceListChild = navigatorNodeChild.PropertyList;
                                    if (instanceListChild != null && instanceListChild.Count > 0)
                                        sourceList.Add(instanceListChild);
                                }
                            }
                        }
                    }
                }
                else
                {
                    CollectECGridItemsEventArgs items = null;

                    // When extendedParameters exist, items come only from their ECGridItems entry
                    // and the event is not raised. Only with null parameters does the manager
                    // raise CollectECGridItemsEvent.
                    if (null != extendedParameters)
                    {
                        extendedParameters.TryGetValueAs<CollectECGridItemsEventArgs>(AdapterConstants.ECGRID_ITEMS, out items);
                    }
                    else
                    {
                        items = TreeProviderManager.GetInstance().GetItemsForECGrid(connection, selectedNavigatorNodes);
                    }

                    if (null != items)
                    {
                        // Only the collected instances are read here; each one becomes its own
                        // entry in sourceList.
                        foreach (IECInstance item in items.InstancesToShowInTheGrid)
                        {
                            sourceList.Add(item);
                        }
                    }
                }

                // The forward cursor supplier reads from the same sourceList whose count is given
                // to the container.
                IPageableContainerDataSupplier<object> dataSupplier = new ForwardCursorDataSupplier<object>(sourceList);

                contentGroup.CustomAttributes["ShowPropertyPaneButtons "] = false;

                // The container is bound to this content group and connection and sized with
                // sourceList.Count.
                Bentley.EC.Presentation.Content.ContentProviderPageableContainer presentationPageableContainer =  
                    new Bentley.EC.Presentation.Content.ContentProviderPageableContainer(contentGroup, connection, sourceList.Count, 5 /*pageSize*/, dataSupplier);

                contentProviderPageableContainers.Add(presentationPageableContainer);

                // Besides getting the container's Count as the return value, the caller finds the
                // container appended to contentProviderPageableContainers.
                return presentationPageableContainer.Count;
            }

            return 0;
        }

        // -----------------------------------------------------------------------------
        /// <summary>
        /// Implement this method to return the pluginIdentifier.
        /// </summary>
        /// ---------------------------------------------------
        public override Bentley.ECSystem.ECPluginIdentifier GetECPluginIdentifier(Bentley.ECSystem.Session.ECSession session)
        {
            // The plugin id is NAVIGATION_PROVIDER_ID, and the name and label are both
            // PROVIDER_NAME; the ECPluginID assignment sets that same id again.
            ECPluginIdentifier pluginIdentifier = new ECPluginIdentifier(AdapterConstants.NAVIGATION_PROVIDER_ID, PROVIDER_NAME);

            pluginIdentifier.DisplayLabel = PROVIDER_NAME;
            pluginIdentifier.ECPluginID = AdapterConstants.NAVIGATION_PROVIDER_ID;

            return pluginIdentifier;
        }
        #endregion
    }
}
