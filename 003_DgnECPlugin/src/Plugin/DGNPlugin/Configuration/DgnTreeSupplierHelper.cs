/*
 * Reads configuration variables that control the DGN tree view and turns them into settings: a
 * hierarchy type, connection options, and presentation option instances taken from a registered
 * navigation provider. Each setting begins from a hard-coded default and is overridden only when
 * its variable expands to a recognised value. Text values are matched after ToUpperInvariant, so
 * matching ignores case. The class also lazily loads its own EC schema from an embedded resource
 * and exposes the property names and configuration variable names used elsewhere as public static
 * strings.
 */
namespace Bentley.DGNECPlugin
{
    using Bentley.Collections;
    using Bentley.ECObjects.Instance;
    using Bentley.ECObjects.Schema;
    using Bentley.ECObjects.XML;
    using Bentley.ECSystem.Extensibility;
    using Bentley.ECSystem.Repository;
    using Bentley.ECSystem.Session;
    using Bentley.EC.Controls;
    using Bentley.EC.Plugin;
    using Bentley.EC.Presentation.Navigation;
    using Bentley.Exceptions;
    using Bentley.Internal.MicroStation;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;
    using Environment = Bentley.Internal.MicroStation.Environment;

    internal class DgnTreeSupplierHelper : TreeDefinitionHelper
    {
        /// <summary>
        /// Loaded on first access and cached in s_schema. Later calls return the same object
        /// without reading the resource again.
        /// </summary>
        public static ECSchema LocalSchema
        {
            get
            {
                if (null == s_schema)
                {
                    // The schema is created with its name and version first, and Deserialize then
                    // fills it from the embedded XML. The resource name carries that same name and
                    // version, 01.00.
                    s_schema = new ECSchema("DgnTreeSupplier", 1, 0, "DGNTTS");
                    // The stream and the reader are both wrapped in using blocks, so they are
                    // closed even if deserialization throws.
                    using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("DgnTreeSupplier.01.00.ecschema.xml"))
                    {
                        using (ECSchemaXmlStreamReader reader = new ECSchemaXmlStreamReader(stream))
                        {
                            reader.Deserialize(s_schema);
                        }
                    }
                }
                return s_schema;
            }
        }

        /// <summary>
        /// Returns true only when the hierarchy-type variable expands to an integer. The out value
        /// starts at 1 and becomes 0 only when that integer is 0. Examples: "0" gives true and 0,
        /// "2" gives true and 1, "abc" gives false and 1, and an unset variable gives false and 1.
        /// </summary>
        public static bool NaturalTreeHierarchyDefined(out int hierarchyType)
        {
            hierarchyType = 1;
            string str = Environment.ExpandVariable(CFG_VAR_TREE_HIERARCHY_TYPE);
            if (string.IsNullOrEmpty(str))
            {
                return false;
            }
            int result = 0;
            if (int.TryParse(str, out result))
            {
                if (0 == result)
                {
                    hierarchyType = 0;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Searches the shared NavigationProvider extensions for the one whose plugin ID equals
        /// NAVIGATION_PROVIDER_ID. It builds one options instance for each options class that
        /// provider reports.
        /// </summary>
        public static ECInstanceList GetPresentationOptions(Bentley.ECSystem.Session.ECSession session)
        {
            NavigationProvider[] extensionImplementationsOf = (NavigationProvider[])ExtensionDirectory.GetSharedImplementationsOf(typeof(NavigationProvider));
            int index = 0;
            // The length check guards the do/while loop, because a do/while body runs at least
            // once and would index an empty array.
            if (0 < extensionImplementationsOf.Length)
            {
                do
                {
                    NavigationProvider provider = extensionImplementationsOf[index];
                    if (provider.GetECPluginIdentifier(session).ECPluginID == NAVIGATION_PROVIDER_ID)
                    {
                        // No connection and no extended parameters are passed, so the provider is
                        // asked for its options classes outside any specific repository.
                        ICollection<IECClass> treePresentationOptionsInfo = provider.GetTreePresentationOptionsInfo((RepositoryConnection)null, (IExtendedParameters)null);
                        if ((null != treePresentationOptionsInfo) && (treePresentationOptionsInfo.Count >= 1))
                        {
                            ECInstanceList list = new ECInstanceList();
                            list.Capacity = treePresentationOptionsInfo.Count;
                            foreach (IECClass optionsClass in treePresentationOptionsInfo)
                            {
                                // The class's custom-attribute instance is used when there is one;
                                // otherwise a new default instance of the class is created. The
                                // Clone() result is what goes into the list.
                                IECInstance instance = optionsClass.GetCustomAttributes(optionsClass);
                                if (null == instance)
                                {
                                    instance = optionsClass.CreateInstance();
                                }
                                list.Add((IECInstance)instance.Clone());
                            }
                            return list;
                        }
                        // A matching provider that reports no options classes ends the search with
                        // null, and no other provider is checked. Only the case where no provider
                        // matches at all reaches the exception below.
                        return null;
                    }
                    index++;
                }
                while (index < extensionImplementationsOf.Length);
            }
            // ThrowingPolicy.Apply wraps the exception, and its result is thrown here.
            throw ThrowingPolicy.Apply(new ApplicationException("Missing ConfigurableNavigationProvider"));
        }

        /// <summary>
        /// Starts from fixed defaults: all component types, editing allowed, all reference models,
        /// non-EC property-enabler searching, and no change notifications. It then applies each
        /// configuration variable in turn. An unset variable or an unrecognised text value keeps
        /// the default for that setting.
        /// </summary>
        public static DgnECConnectionOptions GetDefaultDgnConnectionOptions()
        {
            DgnECConnectionOptions options = new DgnECConnectionOptions();
            options.DiscoverComponentTypes = DiscoverComponentTypesOptions.DCT_All;
            options.AllowEditing = true;
            options.ReferenceModelScope = ReferenceModelScopeOptions.RMS_All;
            options.PropertyEnablerSearchSupport = PropertyEnablerSearchSupportOptions.PESS_NonEC;
            // ChangeNotifications has no configuration variable, so it is always false in the
            // returned options.
            options.ChangeNotifications = false;
            string str = Environment.ExpandVariable(CFG_VAR_TREE_INCLUDE_REFERENCE_MODELS);
            if (!string.IsNullOrEmpty(str))
            {
                // Upper-casing the value lets "directonly" and "DirectOnly" both match DIRECTONLY.
                str = str.ToUpperInvariant();
                if (CFG_VAR_TREE_INCLUDE_REFERENCE_MODELS_ALL == str)
                {
                    options.ReferenceModelScope = ReferenceModelScopeOptions.RMS_All;
                }
                else if (CFG_VAR_TREE_INCLUDE_REFERENCE_MODELS_DIRECT_ONLY == str)
                {
                    options.ReferenceModelScope = ReferenceModelScopeOptions.RMS_TopOnly;
                }
                else if (CFG_VAR_TREE_INCLUDE_REFERENCE_MODELS_NONE == str)
                {
                    options.ReferenceModelScope = ReferenceModelScopeOptions.RMS_Exclude;
                }
            }
            int allowEditingValue = 0;
            // If the variable is unset or not numeric, editing stays allowed.
            if (TryGetCfgValueAsInt(CFG_VAR_TREE_ALLOW_EDITING, out allowEditingValue))
            {
                // Only the integer 1 enables editing. Any other integer, such as 0 or 2, disables
                // it.
                bool allowEditing = 1 == allowEditingValue;
                options.AllowEditing = allowEditing;
            }
            // The discovery variable maps ALL, USEDINFILE and STOREDINFILE to the three
            // DiscoverComponentTypes values.
            str = Environment.ExpandVariable(CFG_VAR_TREE_DISCOVER_ITEM_TYPES);
            if (!string.IsNullOrEmpty(str))
            {
                str = str.ToUpperInvariant();
                if (CFG_VAR_TREE_DISCOVER_ITEM_TYPES_ALL == str)
                {
                    options.DiscoverComponentTypes = DiscoverComponentTypesOptions.DCT_All;
                }
                else if (CFG_VAR_TREE_DISCOVER_ITEM_TYPES_USED == str)
                {
                    options.DiscoverComponentTypes = DiscoverComponentTypesOptions.DCT_UsedInFile;
                }
                else if (CFG_VAR_TREE_DISCOVER_ITEM_TYPES_STORED == str)
                {
                    options.DiscoverComponentTypes = DiscoverComponentTypesOptions.DCT_StoredInFile;
                }
            }
            // Property-enabler searching maps ALL, ENGINEERINGCONTENT and NONE. NONE selects
            // PESS_NonEC, which is also the default.
            str = Environment.ExpandVariable(CFG_VAR_TREE_PROPERTY_ENABLER_SEARCHING);
            if (!string.IsNullOrEmpty(str))
            {
                str = str.ToUpperInvariant();
                if (CFG_VAR_TREE_PROPERTY_ENABLER_SEARCHING_ALL == str)
                {
                    options.PropertyEnablerSearchSupport = PropertyEnablerSearchSupportOptions.PESS_All;
                }
                else if (CFG_VAR_TREE_PROPERTY_ENABLER_SEARCHING_EC == str)
                {
                    options.PropertyEnablerSearchSupport = PropertyEnablerSearchSupportOptions.PESS_EC;
                }
                else if (CFG_VAR_TREE_PROPERTY_ENABLER_SEARCHING_NONE == str)
                {
                    options.PropertyEnablerSearchSupport = PropertyEnablerSearchSupportOptions.PESS_NonEC;
                }
            }
            return options;
        }

        /// <summary>
        /// Returns false when the variable is unset, empty or not an integer. In those cases value
        /// is 0, because it is set to 0 first and int.TryParse also writes 0 when parsing fails.
        /// </summary>
        public static bool TryGetCfgValueAsInt(string cfgVariableName, out int value)
        {
            value = 0;
            string str = Environment.ExpandVariable(cfgVariableName);
            if (string.IsNullOrEmpty(str))
            {
                return false;
            }
            // For example, " 7" with a leading space parses to 7 under int.TryParse's default
            // integer style, and "7.5" fails and returns false.
            return (!int.TryParse(str, out value) ? false : true);
        }

        /// <summary>
        /// Backing field for LocalSchema; it stays null until that property is first read.
        /// </summary>
        private static ECSchema s_schema = null;
        /// <summary>
        /// The CONFIGURATION_INSTANCE_* strings name properties of a tree configuration instance.
        /// The PresentationOptions_ and ConnectionOptions_ prefixes mark which options group each
        /// one belongs to.
        /// </summary>
        public static string CONFIGURATION_INSTANCE_TREEID = "TreeID";
        public static string CONFIGURATION_INSTANCE_NAME = "Name";
        public static string CONFIGURATION_INSTANCE_ISDEFAULT = "IsDefault";
        public static string CONFIGURATION_INSTANCE_LOCATION = "RepositoryIdentifier_Location";
        public static string CONFIGURATION_INSTANCE_PRESENTATION_OPTIONS = "PresentationOptions";
        public static string CONFIGURATION_INSTANCE_QUERY = "Query";
        public static string CONFIGURATION_INSTANCE_MAX_NUMBER_OF_ITEMS = "PresentationOptions_MaximumNumberOfItems";
        public static string CONFIGURATION_INSTANCE_HIERARCHY_TYPE = "PresentationOptions_HierarchyType";
        public static string CONFIGURATION_INSTANCE_CO_ALLOW_EDITING = "ConnectionOptions_AllowEditing";
        public static string CONFIGURATION_INSTANCE_CO_CHANGE_NOTIFICATION = "ConnectionOptions_ChangeNotifications";
        public static string CONFIGURATION_INSTANCE_CO_DISCOVER_COMPONENT_TYPES = "ConnectionOptions_DiscoverComponentTypes";
        public static string CONFIGURATION_INSTANCE_CO_PROPERTY_ENABLER_SEARCH_SUPPORT = "ConnectionOptions_PropertyEnablerSearchSupport";
        public static string CONFIGURATION_INSTANCE_CO_REFERENCE_MODEL_SCOPE = "ConnectionOptions_ReferenceModelScope";
        public static string TREE_DEFINITION_ECCLASS_NAME = "DgnTreeDefinition";
        public static string NAVIGATION_PROVIDER_ID = "ConfigurableNavigationProvider";
        /// <summary>
        /// The CFG_VAR_* strings are configuration variable names passed to
        /// Environment.ExpandVariable. Some of these names are used by the methods above, and
        /// others are exposed for callers.
        /// </summary>
        public static string CFG_VAR_DISABLE_DGN_TREE_AUTO_UPDATE = "ECB_DISABLEDGNTREEAUTOUPDATE";
        public static string CFG_VAR_DISABLE_SELECTION_NODE = "ECB_DISABLE_SELECTION_NODE";
        public static string CFG_VAR_ENABLE_RECURSION_PREVENTION = "ECB_ENABLE_RECURSION_PREVENTION";
        public static string CFG_VAR_ENABLE_BACKTRACK_PREVENTION = "ECB_ENABLE_BACKTRACK_PREVENTION";
        public static string CFG_VAR_TREE_HIERARCHY_GROUP_BY_LIBRARY = "ECB_TREE_HIERARCHY_GROUP_BY_LIBRARY";
        public static string CFG_VAR_TREE_HIERARCHY_GROUP_BY_ITEM_TYPE = "ECB_TREE_HIERARCHY_GROUP_BY_ITEM_TYPE";
        public static string CFG_VAR_TREE_HIERARCHY_HIDE_THAT_CONTAIN_NO_ITEMS = "ECB_TREE_HIERARCHY_HIDE_THAT_CONTAIN_NO_ITEMS";
        public static string CFG_VAR_TREE_HIERARCHY_GROUP_BY_SUBTYPES = "ECB_TREE_HIERARCHY_GROUP_BY_SUBTYPES";
        public static string CFG_VAR_TREE_HIERARCHY_GROUP_RELATED_ITEMS = "ECB_TREE_HIERARCHY_GROUP_RELATED_ITEMS";
        public static string CFG_VAR_TREE_HIERARCHY_SHOW_HIDDEN_ITEMS = "ECB_TREE_HIERARCHY_SHOW_HIDDEN_ITEMS";
        public static string CFG_VAR_TREE_HIERARCHY_TYPE = "ECB_TREE_HIERARCHY_TYPE";
        public static string CFG_VAR_TREE_HIERARCHY_MAXIMUM_NUMBER_OF_ITEMS = "ECB_TREE_HIERARCHY_MAXIMUM_NUMBER_OF_ITEMS";
        public static string CFG_VAR_TREE_HIERARCHY_MAXIMUM_NUMBER_OF_ITEMS_LIMIT = "ECB_TREE_HIERARCHY_MAXIMUM_NUMBER_OF_ITEMS_LIMIT";
        public static string CFG_VAR_TREE_INCLUDE_REFERENCE_MODELS = "ECB_TREE_INCLUDE_REFERENCE_MODELS";
        /// <summary>
        /// The text values that the variables are compared against are upper-case, because the
        /// methods above upper-case the expanded value before comparing. The same "ALL" text
        /// appears in several of these groups.
        /// </summary>
        public static string CFG_VAR_TREE_INCLUDE_REFERENCE_MODELS_ALL = "ALL";
        public static string CFG_VAR_TREE_INCLUDE_REFERENCE_MODELS_DIRECT_ONLY = "DIRECTONLY";
        public static string CFG_VAR_TREE_INCLUDE_REFERENCE_MODELS_NONE = "NONE";
        public static string CFG_VAR_TREE_ALLOW_EDITING = "ECB_TREE_ALLOW_EDITING";
        public static string CFG_VAR_TREE_DISCOVER_ITEM_TYPES = "ECB_TREE_DISCOVER_ITEM_TYPES";
        public static string CFG_VAR_TREE_DISCOVER_ITEM_TYPES_ALL = "ALL";
        public static string CFG_VAR_TREE_DISCOVER_ITEM_TYPES_USED = "USEDINFILE";
        public static string CFG_VAR_TREE_DISCOVER_ITEM_TYPES_STORED = "STOREDINFILE";
        public static string CFG_VAR_TREE_PROPERTY_ENABLER_SEARCHING = "ECB_TREE_PROPERTY_ENABLER_SEARCHING";
        public static string CFG_VAR_TREE_PROPERTY_ENABLER_SEARCHING_ALL = "ALL";
        public static string CFG_VAR_TREE_PROPERTY_ENABLER_SEARCHING_EC = "ENGINEERINGCONTENT";
        public static string CFG_VAR_TREE_PROPERTY_ENABLER_SEARCHING_NONE = "NONE";
        public static string CFG_VAR_TREE_ECCLASSES_TO_SHOW_AT_TOP_LEVEL = "ECB_TREE_ECCLASSES_TO_SHOW_AT_TOP_LEVEL";
        public static string CFG_VAR_TREE_ECCLASSES_TO_SHOW_AT_TOP_LEVEL_OFF = "ECB_TREE_ECCLASSES_TO_SHOW_AT_TOP_LEVEL_OFF";
    }
}
