/*
 * Supplies DGN tree definitions to the EC tree framework, with GetInstance handing out one shared
 * supplier. GetDefaultTrees lazily builds a single default active-model tree. CreateTreeDefinition
 * opens a repository through the open-repository control, and LoadTreeDefinition rebuilds trees
 * from saved configuration instances. Each tree created here subscribes to the singleton's
 * active-model and selection events, so one host notification reaches all of them. Presentation
 * options from configuration are merged with a maximum item count that a configuration variable
 * caps. The constructor hooks open-file events and installs a native locate callback, and
 * GetDefaultTrees registers the context menu and command executor used for the too-many-results
 * item.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Bentley.EC.Persistence.Query;
using Bentley.Exceptions;
using Bentley.EC.Controls;
using Bentley.EC.Persistence;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.ECSystem;
using Bentley.ECSystem.Extensibility;
using Bentley.ECSystem.Session;
using Bentley.Windowing;
using Bentley.ECObjects;
using Bentley.Collections;
using Bentley.UI.Controls.WinForms;
using Bentley.EC.AbstractUI;
using Bentley.ECSystem.Repository;
using Bentley.ConfigurableECPlugin;
using Bentley.ECPlugin.Common;
using Bentley.Internal.MicroStation;

namespace Bentley.DGNECPlugin {
  /// <summary>
  /// Tree supplier implementation
  /// </summary>
  [ECExtension]
  public class DgnTreeSupplier : TreeSupplier, IEventHookHandler {

    #region Version Upgrade
    /// <summary>
    /// Reimports the local schema over the repository copy when the repository holds an exact match
    /// whose tree definition class lacks the maximum-item-count or hierarchy-type property. It
    /// returns true only when that import ran. A read-only root model, a schema not found, or a
    /// class that has both properties all return false.
    /// </summary>
    internal static Boolean UpgradeOldTreeSupplierSchema(RepositoryConnection connection) {
      if (Utils.GetDgnRepositoryConnection(connection).IsRootModelReadOnly) {
        return false;
      }

      PersistenceService persistenceService = PersistenceServiceFactory.GetService();
      IECSchema source = DgnTreeSupplierHelper.LocalSchema;
      Object context = persistenceService.GetSchemaContext(connection);
      IECSchema targetSchema = ECObjects.ECObjects.LocateSchema(source.FullName, SchemaMatchType.Exact, null, context);
      if (null != targetSchema) {
        IECClass ecClass = targetSchema[DgnTreeSupplierHelper.TREE_DEFINITION_ECCLASS_NAME];
        if ((null == ecClass[DgnTreeSupplierHelper.CONFIGURATION_INSTANCE_MAX_NUMBER_OF_ITEMS]) || (null == ecClass[DgnTreeSupplierHelper.CONFIGURATION_INSTANCE_HIERARCHY_TYPE])) {
          IExtendedParameters importOptions = ExtendedParameters.Create();
          importOptions.Add(DgnECPersistence.DgnPersistenceProviderImportSchemaReplaceExistingSchemaKey, null);
          DgnECPersistenceProvider.GetInstance().ImportSchema(connection, source, importOptions);
          return true;
        }
      }
      return false;
    }
    #endregion

    #region private helpers
    /// <summary>
    /// Reads the array as alternating key and value entries. For example, the entries [MaxItems,
    /// 50, Foo, x] set MaxItems to "50" on the first presentation-options instance and skip Foo
    /// when that class does not define it. A trailing key with no value is ignored.
    /// </summary>
    private static void OverridePresentationOptions(ECInstanceList presentationOptionsInstance, IECArrayValue presentationOptionsToOverride) {
      const Boolean firstItem = true;
      if ((null != presentationOptionsToOverride) && (null != presentationOptionsInstance)) {
        String currentKey = "";
        foreach (IECPropertyValue item in presentationOptionsToOverride) {
          // Comparing with the true constant means an entry is taken as a key whenever no key is
          // pending. An entry whose string is empty leaves no key pending, so the next entry is
          // read as a key instead of a value.
          if (String.IsNullOrEmpty(currentKey) == firstItem) {
            currentKey = item.StringValue;
          } else {
            // Only properties that the instance's class defines are written, but the pair is
            // consumed either way.
            if (null != presentationOptionsInstance[0].ClassDefinition[currentKey]) {
              presentationOptionsInstance[0][currentKey].StringValue = item.StringValue;
            }
            currentKey = "";
          }
        }
      }
    }

    /// <summary>
    /// The check skips everything when the menu extension type is already reported as implemented.
    /// The executor is registered under the same check, so both are registered together or neither
    /// is.
    /// </summary>
    private static void RegisterAdditionalExtensions() {
      if (!Extensions.IsExtensionImplemented<IAUICommandManagerExtension>(typeof(DgnTreeContextMenuExtension).FullName)) {
        DgnTreeContextMenuExtension cmExtension = new DgnTreeContextMenuExtension();
        AUICommandManager.GetInstance().RegisterExtension(cmExtension);
        ExtensionDirectory.AddInterfaceImplementation(typeof(IAUICommandManagerExtension), cmExtension.GetType());

        DgnTreeCommandExecutor executor = new DgnTreeCommandExecutor();
        AUICommandExecutor cmExecutor = AUICommandExecutor.GetInstance();
        cmExecutor.RegisterExtension(executor);
      }
    }

    /// <summary>
    /// Writes each integer onto the tree's first presentation-options instance and skips keys its
    /// class does not define, so a class without these properties is left unchanged.
    /// </summary>
    private static void SetAdditionalPesentationOptions(Dictionary<String, int> additionalPresentationOptions, DgnTreeDefinition tree) {
      foreach (KeyValuePair<String, int> item in additionalPresentationOptions) {
        if (null != tree.PresentationOptions[0].ClassDefinition[item.Key]) {
          tree.PresentationOptions[0][item.Key].IntValue = item.Value;
        }
      }
    }

    /// <summary>
    /// Collect the following additional presentation options to override existing presentation options.
    /// Maximum Number Of Items
    /// Hierarchy Type
    /// </summary>
    /// <returns></returns>
    private static Dictionary<String, int> GetAdditionalPesentationOptions(IECInstance instance) {
      // The following additional presentation options are read from configuration instance. It might be more flexible to configure all presentation options but this is sufficient for now.
      int maximumNumberOfItems = 1000;
      // The configured maximum is used only when the class defines the property and the value is
      // set; otherwise the maximum stays at 1000.
      if ((null != instance.ClassDefinition[DgnTreeSupplierHelper.CONFIGURATION_INSTANCE_MAX_NUMBER_OF_ITEMS]) && !instance[DgnTreeSupplierHelper.CONFIGURATION_INSTANCE_MAX_NUMBER_OF_ITEMS].IsNull) {
        maximumNumberOfItems = instance[DgnTreeSupplierHelper.CONFIGURATION_INSTANCE_MAX_NUMBER_OF_ITEMS].IntValue;
      }
      
      int hierarchyType;
      // Only the out value is used as the starting hierarchy type, and the call's return value is
      // ignored. A set configuration value overrides it.
      DgnTreeSupplierHelper.NaturalTreeHierarchyDefined(out hierarchyType);
      if ((null != instance.ClassDefinition[DgnTreeSupplierHelper.CONFIGURATION_INSTANCE_HIERARCHY_TYPE]) && !instance[DgnTreeSupplierHelper.CONFIGURATION_INSTANCE_HIERARCHY_TYPE].IsNull) {
        hierarchyType = instance[DgnTreeSupplierHelper.CONFIGURATION_INSTANCE_HIERARCHY_TYPE].IntValue;
      }

      int limitFromMdlTextVariable = 10000;
      // The out value is whatever the helper assigns, so the limit that survives a failed read
      // depends on that helper and not on the initial 10000.
      if (DgnTreeSupplierHelper.TryGetCfgValueAsInt(DgnTreeSupplierHelper.CFG_VAR_TREE_HIERARCHY_MAXIMUM_NUMBER_OF_ITEMS_LIMIT, out limitFromMdlTextVariable)) {
        // MaximumNumberOfItems should be set to 1 if it's value is out of low edge of accepted value.
        if (limitFromMdlTextVariable < 1) {
          limitFromMdlTextVariable = 1;
        }
      }

      // Use the smaller maximum number if it is greater than mdl text variable.
      if (limitFromMdlTextVariable < maximumNumberOfItems) {
        // For example, a configured 5000 with a variable limit of 2000 gives 2000, and a
        // configured 500 with a limit of 2000 stays 500. A variable read as 0 is raised to 1, so
        // the tree shows one item.
        maximumNumberOfItems = limitFromMdlTextVariable;
      }

      // Keys are presentation-option property names, and SetAdditionalPesentationOptions writes
      // only the keys that exist on the tree's class.
      Dictionary<String, int> additionalPresentationOptions = new Dictionary<string, int>();
      additionalPresentationOptions.Add(DgnTreeDefinition.PRESENTATION_OPTIONS_MAXIMUM_NUMBER_OF_ITEMS, maximumNumberOfItems);
      additionalPresentationOptions.Add(DgnTreeDefinition.PRESENTATION_OPTIONS_HIERARCHY_TYPE, hierarchyType);

      return additionalPresentationOptions;
    }

    /// <summary>
    /// Set gui options and call back functions.
    /// </summary>
    /// <returns></returns>
    protected static IExtendedParameters GetExtendedParameters() {
      // A new parameter set is built on each call, so no two trees share one object.
      IExtendedParameters extendedParams = ExtendedParameters.Create();

      // Set the provider filter of the query.
      ProviderFilter filter = new ProviderFilter(true, new String[] { DgnTreeSupplierHelper.NAVIGATION_PROVIDER_ID, DgnTreeSupplier.REPOSITORY_PROVIDER_ID });
      // The filter names the navigation provider and this plugin's repository provider.
      NamedValueAccessor<ProviderFilter, ProviderFilter>.SetIn(extendedParams, filter);

      // This key, added with no value, is how DgnTreeContextMenuExtension recognises items that
      // come from these trees.
      extendedParams.Add("Bentley.DgnECPlugin.DgnTreeDefinition.DgnTree_Identificator", null);
      extendedParams.Add(ECXAttributes.ECXAttributes.MISSING_EXTERNAL_SCHEMAS, null);
      extendedParams.Add(DgnECPersistence.ShowWarningIfConnectingToRightsProtectedFile, true);

      // Set custom viewoptions
      ConfigurableECPluginViewOptions customViewOptions = new ConfigurableECPluginViewOptions();
      customViewOptions.SchemaNodeDetailsType = ConfigurableECPluginDetailsType.SchemaFullName;
      customViewOptions.ClassNodeDetailsType = ConfigurableECPluginDetailsType.ClassFullName;
      customViewOptions.RelationshipClassNodeDetailsType = ConfigurableECPluginDetailsType.ClassFullName;
      customViewOptions.InstanceNodeDetailsType = ConfigurableECPluginDetailsType.InstanceDisplayLabel;
      customViewOptions.MultiSelectedNodesDetailsType = ConfigurableECPluginDetailsType.InstanceDisplayLabel;
      customViewOptions.SearchNodeDetailsType = ConfigurableECPluginDetailsType.ClassFullName;
      NamedValueAccessor<ConfigurableECPluginViewOptions, ConfigurableECPluginViewOptions>.SetIn(extendedParams, customViewOptions);

      // Each top-level class list is copied in only when its variable expands to something
      // non-empty, so an unset variable leaves the key absent.
      String eCClassesToShowAtTopLevelOff = Bentley.Internal.MicroStation.Environment.ExpandVariable(DgnTreeSupplierHelper.CFG_VAR_TREE_ECCLASSES_TO_SHOW_AT_TOP_LEVEL_OFF);
      if (!String.IsNullOrEmpty(eCClassesToShowAtTopLevelOff)) {
        extendedParams["ECB_TREE_ECCLASSES_TO_SHOW_AT_TOP_LEVEL_OFF"] = eCClassesToShowAtTopLevelOff;
      }
      String eCClassesToShowAtTopLevel = Bentley.Internal.MicroStation.Environment.ExpandVariable(DgnTreeSupplierHelper.CFG_VAR_TREE_ECCLASSES_TO_SHOW_AT_TOP_LEVEL);
      if (!String.IsNullOrEmpty(eCClassesToShowAtTopLevel)) {
        extendedParams["ECB_TREE_ECCLASSES_TO_SHOW_AT_TOP_LEVEL"] = eCClassesToShowAtTopLevel;
      }

      return extendedParams;
    }
    #endregion

    #region private data
    /// <summary>
    /// Holds the one default tree. GetDefaultTrees creates the array lazily and replaces its
    /// element when that element is missing or disposed.
    /// </summary>
    private DgnTreeDefinition[] m_defaultTrees;
    private RepositoryIdentifier m_defaultRepositoryId;
    private static String TREE_TYPE_NAME = "DGN";
    private static String REPOSITORY_PROVIDER_ID = "Bentley.DGNECPlugin";
    private static DgnTreeSupplier s_instance = null;
    /// <summary>
    /// Starts as the localized default name. A default configuration instance in LoadTreeDefinition
    /// replaces it even when no live default tree exists, so the next default tree that
    /// GetDefaultTrees builds takes that name.
    /// </summary>
    private String m_defaultTreeName;
    #region IEventHookHandler
    /// <summary>
    /// Static cache filled on the first read of ApplicationTypes.
    /// </summary>
    private static String[] m_appTypes = null;
    #endregion
    #endregion

    /// <summary>
    /// Default repository identifier.
    /// </summary>
    protected RepositoryIdentifier DefaultRepositoryId {
      get {
        return m_defaultRepositoryId;
      }
    }

    #region Event handlers
    #region OnActiveModelChanged
    public delegate void OnActiveModelChangedHandler();
    public event OnActiveModelChangedHandler OnActiveModelChangedEvent;
    public void OnActiveModelChanged() {
      // Reads the event from the singleton rather than from this object, because trees subscribe
      // through GetInstance(); a call on any instance still reaches them.
      OnActiveModelChangedHandler handler = DgnTreeSupplier.GetInstance().OnActiveModelChangedEvent;
      if (null != handler) {
        handler();
      }
    }
    #endregion OnActiveModelChanged 
    #region GraphicalElementSelectionChanged
    public delegate void GraphicalElementSelectionChangedEventHandler(Boolean dragEvent);
    public event GraphicalElementSelectionChangedEventHandler GraphicalElementSelectionChangedEvent;
    internal void GraphicalElementSelectionChanged(Boolean dragEvent) {
      // Unlike OnActiveModelChanged, this raises the event on this instance. The handler is copied
      // to a local so that it is checked and invoked as one snapshot.
      GraphicalElementSelectionChangedEventHandler handler = GraphicalElementSelectionChangedEvent;
      if (null != handler) {
        handler(dragEvent);
      }
    }
    #endregion GraphicalElementSelectionChanged
    #endregion Event handlers

    #region IEventHookHandler
    /// <summary>
    /// Used internally to indicate with which application type the DGN TreeSupplier handles events. The default implementation is OpenRepositoryControlEvent.APPLICATION.
    /// </summary>
    /// <returns>Applications that this event hook handler will be called for.
    /// Return null for "All applications" or an array of application names (ex. new String[]{"MicroStation"} or new String[] {"MicroStation", "MicroStudio"}).
    /// Applications names cannot be empty strings.</returns>
    public virtual String[] ApplicationTypes {
      get {
        if (null == m_appTypes) {
          m_appTypes = new String[1] {OpenRepositoryControlEvent.APPLICATION};
        }
        return m_appTypes;
      }
    }

    /// <summary>
    /// Used internally for open repository control in DGN TreeSupplier
    /// </summary>
    /// <param name="application">Application name.</param>
    /// <param name="hookCode">Code for hook registration.</param>
    /// <param name="args">Event arguments.</param>
    /// <param name="returnCode">Return code that denotes how hook was processed (not used).</param>
    /// <returns>true if the hook was claimed; false otherwise.</returns>
    public virtual Boolean EventCallback(String application, int hookCode, Object args, ref int returnCode) {
      OpenRepositoryOpenFileEvent openFileEvent = null;
      String filename = null;

      // Only open-file hooks from the open-repository control that carry this plugin's
      // authentication provider ID are claimed; everything else returns false.
      if (application != OpenRepositoryControlEvent.APPLICATION) {
        return false;
      } else {
        if (hookCode == (int)OpenRepositoryControlEventHookCode.OpenFile) {
          try {
            // A failed cast of args is caught below like any other exception.
            openFileEvent = (OpenRepositoryOpenFileEvent)args;

            // Handle only requests for this plugin
            if (openFileEvent.AuthenticationProviderID != DgnECPersistence.PluginID) {
              return false;
            }

            // Handled is set before the file dialog runs. A null or empty file name leaves
            // Location unchanged, and the method still returns true.
            openFileEvent.Handled = true;
            filename = MSDocumentManagerIntegration.OpenDgnFile();

            if (!String.IsNullOrEmpty(filename)) {
              openFileEvent.Location = ECRepositoryConnectionHelper.BuildLocation(filename, String.Empty);
            }

            return true;
          } catch (Exception ex) {
            // Errors are shown in a message box and the hook returns false. Handled may already be
            // true at that point.
            RightToLeftAwareMessageBox.Show(Resources.GetLocalizedString(LocalizedStrings.CannotOpenDesignFile) + "\n\n" + ex.Message, Resources.GetLocalizedString(LocalizedStrings.Error), MessageBoxButtons.OK, MessageBoxIcon.Error);
          }

          return false;
        }

        return false;
      }
    }
    #endregion IEventHookHandler

    /// <summary>
    /// Constructor.
    /// </summary>
    public unsafe DgnTreeSupplier() {
      // Each construction registers this object as an event hook handler and installs the native
      // locate callback.
      m_defaultTreeName = Resources.GetLocalizedString(LocalizedStrings.TreeSupplierDefaultActiveModelTreeName);
      m_defaultTrees = null;

      // The default repository identifier uses a location built from empty strings. Non-default
      // loaded trees build theirs from the configured location.
      RepositoryIdentifier repositoryIdentifier = new RepositoryIdentifier("Bentley.DGNECPlugin",
                                                                           ECRepositoryConnectionHelper.BuildLocation("", ""),
                                                                           "DGN Model Repository",
                                                                           "DGN Model Repository",
                                                                           "ECRepositoryImage://MicroStationDocument");
      m_defaultRepositoryId = repositoryIdentifier;

      // Register event
      EventHookManager.RegisterEventHook(this);

      // The native current descriptor is switched to this add-in's descriptor only while the
      // locate callback is set. The finally block restores the previous descriptor, and restores
      // nothing when no previous one was returned.
      mdlDesc* oldDesc = null;
      try {
        System.IntPtr intPtr = DgnECPluginAddIn.GetInstance().GetMdlDesc();

        oldDesc = NativeMethods.mdlSystem_setCurrMdlDesc((mdlDesc*)intPtr.ToPointer());
        NativeMethods.mdlLocate_setFunction(MDL_LOCATE_Callbacks.MDL_LOCATE_row, NativeMethods.LocateCallback);
      } finally {
        if (null != oldDesc)
          NativeMethods.mdlSystem_setCurrMdlDesc(oldDesc);
      }
    }

    /// <summary>
    /// Get the name of this supplier.
    /// </summary>
    public override string Name {
      get {
        return TREE_TYPE_NAME;
      }
    }

    /// <summary>
    /// Get the list of out-of-the-box tree defintions.
    /// </summary>
    /// <param name="session"> ECSession.</param>
    /// <returns>Tree definitions that should always be loaded.</returns>
    public override TreeDefinition[] GetDefaultTrees(ECSession session) {
      if (null == session) {
        throw ThrowingPolicy.Apply(new ArgumentNullException("session"));
      }

      // Even the supplier is a singleton, since TreeSupplier objects might connect to different instances of ECSession objects, it's necessary to update default trees in session based on m_defaultTrees.
      if (null == m_defaultTrees) {
        m_defaultTrees = new DgnTreeDefinition[1];
      }

      // The default tree is rebuilt only when it is absent or disposed, and each rebuild
      // subscribes the new tree to the singleton's events.
      if ((null == m_defaultTrees[0]) || m_defaultTrees[0].IsDisposed) {
        DgnTreeDefinition defaultTreeDefinition = new DgnTreeDefinition(session, m_defaultTreeName, m_defaultRepositoryId, true, null, DgnTreeSupplierHelper.GetDefaultDgnConnectionOptions(), GetExtendedParameters());
        GetInstance().OnActiveModelChangedEvent += defaultTreeDefinition.OnActiveModelChanged;
        GetInstance().GraphicalElementSelectionChangedEvent += defaultTreeDefinition.GraphicalElementSelectionChanged;

        m_defaultTrees[0] = defaultTreeDefinition;
      }

      // Runs on every call; the check inside RegisterAdditionalExtensions keeps the menu and
      // executor from being registered twice.
      RegisterAdditionalExtensions();

      // The same cached array is returned each time, so callers share one default tree.
      return m_defaultTrees;
    }

    /// <summary>
    /// Create an out-of-the-box tree definition.
    /// </summary>
    /// <returns>The new tree definition, or null if no repository was opened.</returns>
    public override TreeDefinition CreateTreeDefinition(ECSession session) {
      if (null == session) {
        throw ThrowingPolicy.Apply(new ArgumentNullException("session"));
      }

      DgnECConnectionOptions options = DgnTreeSupplierHelper.GetDefaultDgnConnectionOptions();
      // Trees opened this way are always read-only, whatever the default options say.
      options.AllowEditing = false;

      ConnectionInfo repositoryConnectionInfo = (ConnectionInfo)options.ConnectionInfoObject;

      OpenRepositoryControl orc = new OpenRepositoryControl();
      orc.Session = session;
      RepositoryConnection connection = orc.Open(REPOSITORY_PROVIDER_ID, false, ECRepositoryConnectionHelper.BuildLocation("", ""), repositoryConnectionInfo, false);
      // A null connection from the control ends the call with null, and no tree is created.
      if (null == connection) {
        return null;
      }

      // Unlike loaded trees, this one is built from the live connection rather than from a
      // repository identifier.
      DgnTreeDefinition treeDefinition = new DgnTreeDefinition(session, connection, false, GetExtendedParameters());
      GetInstance().OnActiveModelChangedEvent += treeDefinition.OnActiveModelChanged;
      GetInstance().GraphicalElementSelectionChangedEvent += treeDefinition.GraphicalElementSelectionChanged;

      return treeDefinition;
    }

    /// <summary>
    /// Load a user-defined tree definition based on a configuration instance.
    /// </summary>
    /// <param name="session">ECSession.</param>
    /// <param name="instance">Configuration instance.</param>
    /// <returns>The loaded tree definition, or null if the instance does not describe a DGN tree or the default tree is not available.</returns>
    public override TreeDefinition LoadTreeDefinition(ECSession session, IECInstance instance) {
      if (null == session) {
        throw ThrowingPolicy.Apply(new ArgumentNullException("session"));
      }

      if (null == instance) {
        throw ThrowingPolicy.Apply(new ArgumentNullException("instance"));
      }

      IECArrayValue prParams = null;
      IECClass instanceClass = instance.ClassDefinition;
      // Only instances of the tree definition class from a schema whose full name matches the
      // local schema count as DGN trees; any other instance returns null.
      if ((instanceClass.Name == DgnTreeSupplierHelper.TREE_DEFINITION_ECCLASS_NAME) && (instanceClass.Schema.FullName == DgnTreeSupplierHelper.LocalSchema.FullName)) {
        // Load the values
        String treeID = instance[DgnTreeSupplierHelper.CONFIGURATION_INSTANCE_TREEID].StringValue;
        String name = instance[DgnTreeSupplierHelper.CONFIGURATION_INSTANCE_NAME].StringValue;
        String location = instance[DgnTreeSupplierHelper.CONFIGURATION_INSTANCE_LOCATION].StringValue;
        // Flags are stored as integers and only exactly 1 counts as true, so 0, 2 or -1 all read
        // as false.
        bool isDefault = (1 == instance[DgnTreeSupplierHelper.CONFIGURATION_INSTANCE_ISDEFAULT].IntValue ? true : false);

        // Load Additional Presentation Options
        Dictionary<String, int> additionalPresentationOptions = GetAdditionalPesentationOptions(instance);
        // PresentationOptions
        if (!instance[DgnTreeSupplierHelper.CONFIGURATION_INSTANCE_PRESENTATION_OPTIONS].IsNull && instance[DgnTreeSupplierHelper.CONFIGURATION_INSTANCE_PRESENTATION_OPTIONS].IsArray) {
          // The array is kept only when it is set and is an array; it is applied later as key and
          // value pairs.
          prParams = (IECArrayValue)instance[DgnTreeSupplierHelper.CONFIGURATION_INSTANCE_PRESENTATION_OPTIONS];
        }

        // Custom settings
        String query = instance[DgnTreeSupplierHelper.CONFIGURATION_INSTANCE_QUERY].StringValue;
        // Connection options start from the defaults. The stored editing and change-notification
        // flags and the three enum settings then overwrite them, with each enum cast directly from
        // its stored integer.
        DgnECConnectionOptions connOptions = DgnTreeSupplierHelper.GetDefaultDgnConnectionOptions();
        bool allowEditing = (1 == instance[DgnTreeSupplierHelper.CONFIGURATION_INSTANCE_CO_ALLOW_EDITING].IntValue ? true : false);
        connOptions.AllowEditing = allowEditing;

        // DGN ECPlugin specific custom settings
        bool changeNotifications = (1 == instance[DgnTreeSupplierHelper.CONFIGURATION_INSTANCE_CO_CHANGE_NOTIFICATION].IntValue ? true : false);
        connOptions.ChangeNotifications = changeNotifications;
        connOptions.DiscoverComponentTypes = (DiscoverComponentTypesOptions)instance[DgnTreeSupplierHelper.CONFIGURATION_INSTANCE_CO_DISCOVER_COMPONENT_TYPES].IntValue;
        connOptions.PropertyEnablerSearchSupport = (PropertyEnablerSearchSupportOptions)instance[DgnTreeSupplierHelper.CONFIGURATION_INSTANCE_CO_PROPERTY_ENABLER_SEARCH_SUPPORT].IntValue;
        connOptions.ReferenceModelScope = (ReferenceModelScopeOptions)instance[DgnTreeSupplierHelper.CONFIGURATION_INSTANCE_CO_REFERENCE_MODEL_SCOPE].IntValue;

        DgnTreeDefinition treeDefinition;

        if (isDefault) {
          // A default instance never creates a tree. It reconfigures the one cached by
          // GetDefaultTrees, so m_defaultTrees must already have been filled by that method.
          treeDefinition = m_defaultTrees[0];
          if ((null != treeDefinition) && !treeDefinition.IsDisposed) {
            treeDefinition.TreeName = name;
            treeDefinition.TreeID = treeID;
            treeDefinition.ConnectionOptions = connOptions;
            m_defaultTreeName = name;
            // The raw pairs are applied first, and then the maximum-item and hierarchy values
            // overwrite them, so those two come from GetAdditionalPesentationOptions even when the
            // array also names them.
            if (null != prParams) {
              OverridePresentationOptions(treeDefinition.PresentationOptions, prParams);
            }

            // override existing presentation options that will determine the behavior of the ecplugin only when they exist.
            SetAdditionalPesentationOptions(additionalPresentationOptions, treeDefinition);

            return treeDefinition;
          } else {
            // With no live default tree only the name is remembered; the query, connection options
            // and presentation settings from this instance are dropped.
            m_defaultTreeName = name;
            return null;
          }
        } else {
          // A non-default tree gets a new repository identifier pointing at the stored location,
          // and it carries the stored query.
          RepositoryIdentifier repositoryIdentifier = new RepositoryIdentifier("Bentley.DGNECPlugin",
                                                                               location,
                                                                               "DGN Model Repository",
                                                                               "DGN Model Repository",
                                                                               "ECRepositoryImage://MicroStationDocument");

          treeDefinition = new DgnTreeDefinition(session, name, repositoryIdentifier, false, query, connOptions, GetExtendedParameters());

          treeDefinition.TreeID = treeID;
          if (null != prParams) {
            // This uses the same order as the default branch, with raw pairs first and the capped
            // maximum and hierarchy type last.
            OverridePresentationOptions(treeDefinition.PresentationOptions, prParams);
          }

          // override existing presentation options that will determine the behavior of the ecplugin only when they exist.
          SetAdditionalPesentationOptions(additionalPresentationOptions, treeDefinition);

          // The new tree is subscribed to the singleton's events, just as trees from
          // GetDefaultTrees and CreateTreeDefinition are.
          GetInstance().OnActiveModelChangedEvent += treeDefinition.OnActiveModelChanged;
          GetInstance().GraphicalElementSelectionChangedEvent += treeDefinition.GraphicalElementSelectionChanged;

          return treeDefinition;
        }
      } else {
        return null;
      }
    }

    /// <summary>
    /// Determine whether to call SetQuery.
    /// </summary>
    /// <param name="connection">The repository connection that might be set in SetQuery.</param>
    /// <returns>Whether to call SetQuery method.</returns>
    public override Boolean MayHaveData(RepositoryConnection connection) {
      if (null == connection) {
        throw ThrowingPolicy.Apply(new ArgumentNullException("connection"));
      }

      PersistenceService persistenceService = PersistenceServiceFactory.GetService();
      IECSchema localSchema = DgnTreeSupplierHelper.LocalSchema;
      // Returns true when the repository's plugin supports a schema that has the local schema's
      // name and is write-compatible with its major and minor version; SetQuery asserts this
      // first.
      return persistenceService.SupportsSchema(connection, connection.RepositoryIdentifier.ECPluginID, localSchema.Name,
                                               localSchema.VersionMajor, localSchema.VersionMinor,
                                               SchemaMatchType.LatestWriteCompatible) != null;
    }

    /// <summary>
    /// Set the query based on the underlying supplier.
    /// </summary>
    /// <param name="connection">The repository connection that contains the instances.</param>
    /// <param name="query">The query to be set.</param>
    public override unsafe void SetQuery(RepositoryConnection connection, Bentley.EC.Persistence.Query.ECQuery query) {
      if (null == connection) {
        throw ThrowingPolicy.Apply(new ArgumentNullException("connection"));
      }

      if (null == query) {
        throw ThrowingPolicy.Apply(new ArgumentNullException("query"));
      }

      Utils.Assert(MayHaveData(connection), "Check with 'MayHaveData' if it makes sense to set query.Otherwise schema will be imported without any good reason");

      // Create query.
      IECClass treeDefinition = TreeDefinitionHelper.GetClassFromSchemaInRepository(connection, DgnTreeSupplierHelper.LocalSchema, DgnTreeSupplierHelper.TREE_DEFINITION_ECCLASS_NAME);
      Utils.Assert(null != treeDefinition, "Invalid schema in repository");
      query.AddSearchClass(treeDefinition);

      IntPtr currentModelPtr;
      DgnRepositoryConnection dgnConnection = Utils.GetDgnRepositoryConnection(connection);
      // Only a DGN connection adds its root model, as a pointer, as the model filter; any other
      // connection gets the class search alone.
      if (null != dgnConnection) {
        currentModelPtr = (IntPtr)dgnConnection.RootModel;
        query.ExtendedDataValueSetter[DgnECPersistence.ECQueryExtendedDataKey_ModelFilter_AsIntPtr] = currentModelPtr;
      }
    }

    /// <summary>
    /// Returns Default instance.
    /// </summary>
    /// <returns>a valid reference. Will not return null</returns>
    public static DgnTreeSupplier GetInstance() {
      // The supplier is created on the first call and returned on every later call. Because the
      // constructor registers hooks, a second construction would register them again.
      if (null == s_instance) {
        s_instance = new DgnTreeSupplier();
      }

      return s_instance;
    }
  }
}
