using System;

namespace Bentley.ECUISupport.DesignExplorerAdapter
{
    /// ----------------------------------------------------------------------------------------
    /// <summary>
    /// Contains constants to be used inside the module and not exposed to the public.
    /// </summary>
    /// ----------------------------------------------------------------------------------------
    public sealed class AdapterConstants
    {
        #region private methods

        /// ----------------------------------------------------------------------------------------
        /// <summary>
        /// Private constructor, just to make this class non-instantiable.
        /// </summary>
        /// ----------------------------------------------------------------------------------------
        private AdapterConstants()
        {
        }

        #endregion

        #region internal constants

        #region Provider Id, ImageMoniker and ECPluginIdentifiers
        
        /// <summary>
        /// DE Navigation Adapter provider identifier
        /// </summary>
        internal static string REPOSITORY_PROVIDER_ID = "Bentley.ECUISupport.DEAProvider";

        /// <summary>
        /// DE Navigation Adapter provider image moniker
        /// </summary>
        internal static string REPOSITORY_PROVIDER_IMAGE_MONIKER = "ECLiteralImage://Hierarchy";

        /// <summary>
        /// Designexplorer Navigation Provider and Content Provider identifier
        /// </summary>
        internal static string NAVIGATION_PROVIDER_ID = "DesignExplorerNavigationAdapter";

        /// <summary>
        /// Type system for the provider
        /// </summary>
        internal static string NAVIGATION_TYPE_SYSTEM = "Bentley.ECUISupport.DesignExplorerNavigationAdapter";
        
        /// <summary>
        /// Key name for the navigator node
        /// </summary>
        internal static string NAVIGATOR_NODE = "NavigatorNode";

        /// <summary>
        /// Key Name for the ECGridItems
        /// </summary>
        internal static string ECGRID_ITEMS = "ECGridItems";
        #endregion
        #endregion
    }
}
