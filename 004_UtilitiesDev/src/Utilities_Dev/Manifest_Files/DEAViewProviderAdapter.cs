/*
 * Builds the content view shown for a selected Design Explorer navigation node. GetView ignores
 * nodes from other type systems and resolves the selected navigator nodes through
 * ContentProviderAdapter. When extendedParameters carry the SupportsSpecialGridView flag, it asks
 * TreeProviderManager for grid items, caches them in extendedParameters under ECGRID_ITEMS, and
 * returns early if there are no instances. Otherwise it fills the supplied ECView with a fresh ID
 * and a single Properties content group whose display type and columns depend on the grid flag.
 * GetProviderPolicy opts in to the special grid view capability, and GetECPluginIdentifier names
 * the provider under the navigation plugin ID.
 */
using System;
using System.Collections.Generic;
using Bentley.EC.Plugin;
using Bentley.ECSystem;
using Bentley.Collections;
using Bentley.EC.Persistence;
using Bentley.EC.Persistence.Query;
using Bentley.ECSystem.Session;
using Bentley.ECSystem.Repository;
using Bentley.EC.Presentation.Navigation;
using Bentley.EC.Presentation.View;
using Bentley.ECObjects.Schema;
using Bentley.ECSystem.Extensibility;
using Bentley.ECObjects.Instance;

using Bentley.DesignExplorer;
using Bentley.Logging;

using Bentley.EC.AbstractUI;
using Bentley.Exceptions;



namespace Bentley.ECUISupport.DesignExplorerAdapter
{
    [ECExtension]
    public class ViewProviderAdapter : Bentley.EC.Plugin.ViewProvider
    {
        #region Private Member Variables
        private static String PROVIDER_NAME = @"DesignExplorerViewProviderAdapter";
        #endregion // Private Member Variables

        /// <summary>
        /// Method : Getview
        /// Description : Get view using selected navigator node and populate view layout
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="ecView"></param>
        /// <param name="navNode"></param>
        /// <param name="requiredFields"></param>
        /// <param name="extendedParameters"></param>
        public override void GetView(RepositoryConnection connection, ECView ecView, NavNode navNode, string[] requiredFields, IExtendedParameters extendedParameters)
        {
            if (null == connection)
                throw ThrowingPolicy.Apply(new ArgumentNullException(@"connection"));

            //If the selected node's type system is not a Design Explorer type then dont process the node and return.
            if (null != navNode && navNode.Key.TypeSystem != AdapterConstants.NAVIGATION_TYPE_SYSTEM)
                return;

            bool supportsSpecialGridView = false;

            // Reads the grid-capability flag from extendedParameters. The flag decides both
            // whether grid items are fetched and which display type the content group gets.
            NamedValueAccessor<SupportsSpecialGridViewAccessor, bool>.TryGetFrom(extendedParameters, out supportsSpecialGridView);

            //Get navigator nodes
            IList<NavigatorNode> navigatorNodes = ContentProviderAdapter.GetSelectedNavigatorNodes(navNode, extendedParameters);

            //Dont show any view if there is no element
            if (null == navigatorNodes || navigatorNodes.Count <= 0)
                return;

            CollectECGridItemsEventArgs gridItems=null;
            if (supportsSpecialGridView)
            {          
                // Grid items are stored before the empty check, even when null or empty. The
                // ECGRID_ITEMS entry therefore holds this call's result whenever
                // extendedParameters is supplied.
                gridItems = TreeProviderManager.GetInstance().GetItemsForECGrid(connection, navigatorNodes);
                if (null != extendedParameters)
                {
                    //save gridItems into the extended data for the subsequent access
                    extendedParameters[AdapterConstants.ECGRID_ITEMS] = gridItems;
                }

                //Dont show any view if there are no columns or instances to show in the grid
                if (null == gridItems || gridItems.InstancesToShowInTheGrid.Count <= 0)
                    return;
            }

            // A new GUID per call gives each returned view a distinct Id: ContentView followed by
            // the GUID in its 36-character hyphenated form.
            Guid guid = System.Guid.NewGuid();
            ecView.Id = @"ContentView" + guid.ToString();
            ecView.Label = @"Default View";
            ecView.Description = @"This is view for displaying the content";
           
            List<ContentGroup> contentGroups = new List<ContentGroup>();

            //create a content group 
            ContentGroup contentGroup1 = new ContentGroup();
            contentGroup1.Name = @"Properties";
            // The group's query list is left empty.
            contentGroup1.Queries = new List<ECQuery>();

            contentGroups.Add(contentGroup1);
            ecView.ContentGroups = contentGroups;

            string displayType;
            // The grid flag selects FlexibleGrid. Without it, a property pane for composed
            // instances is used.
            if (supportsSpecialGridView)
            {
                displayType = @"FlexibleGrid";
            }
            else
            {
                displayType = @"Propertypane_For_ComposedInstances";
            }

            contentGroup1.DisplayType = displayType;
            if (supportsSpecialGridView)
            {               
                // Columns come straight from the grid items gathered above. In the non-grid case
                // FieldDisplayInfos is not set at all.
                contentGroup1.FieldDisplayInfos = new List<FieldDisplayInfo>();
                if (null != gridItems && gridItems.ColumnsToShowInTheGrid.Count > 0)
                {
                    contentGroup1.FieldDisplayInfos.AddRange(gridItems.ColumnsToShowInTheGrid);
                }
            }
        }
        #region GetPolicy

        public override ECPluginIdentifier GetECPluginIdentifier(ECSession session)
        {
            // A new identifier is built on every call. Its display label and plugin ID are then
            // set again to the same name and ID already passed to the constructor.
            ECPluginIdentifier identifier = new ECPluginIdentifier(AdapterConstants.NAVIGATION_PROVIDER_ID, PROVIDER_NAME);
            identifier.DisplayLabel = PROVIDER_NAME;
            identifier.ECPluginID = AdapterConstants.NAVIGATION_PROVIDER_ID;
            return identifier;
        }

        public override void GetProviderPolicy(ViewServicePolicy policy, ICollection<string> policyAssertions, IExtendedParameters extendedParameters)
        {
            // SupportsSpecialGridView is asserted true on an enabled view policy, which is then
            // merged into the caller's policy as an opt-in assertion.
            PolicyAssertion specialGridView = new PolicyAssertion(true);
            ViewServicePolicy designExplorerAdapterPolicy = new ViewServicePolicy(ECPolicyEnforcement.eEnabled);
            designExplorerAdapterPolicy.SupportsSpecialGridView = specialGridView;
            policy.AcquireOptInPolicyAssertions(designExplorerAdapterPolicy);
        }

        #endregion
    }
}
