/*
 * Builds and maintains a navigation tree definition over a repository connection. It lets the user
 * pick a search and presentation options, saves those settings, and updates the tree as repository
 * data changes. A definition is built either from an open connection or from a persisted
 * repository identifier plus a serialized search, and both paths end in the common constructor,
 * which loads presentation options and overlays configured defaults. Activate opens the connection
 * lazily and puts the deserialized search into ExtendedParameters under the navigation query key.
 * The options UI handlers track an edited search and two change flags that drive the apply button,
 * AcceptOptions writes them back, GetInstanceToSave persists the state, and EventCallback routes
 * search file, refresh and instance change events.
 */
using System; 
using System.Collections.Generic; 
using System.Diagnostics; 
using System.Globalization; 
using System.IO; 
using System.Windows.Forms; 
using System.Xml.Serialization; 
using Bentley.Collections;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.XML;
using Bentley.ECPlugin.Common;
using Bentley.ECSystem.Repository;
using Bentley.ECSystem.Session;
using Bentley.EC.Controls; 
using Bentley.EC.Persistence.Query;
using Bentley.EC.Presentation;
using Bentley.EC.Presentation.Navigation;
using Bentley.Geometry; 
using Bentley.Exceptions;

using Bentley.EC.Persistence;
using Bentley.ECPlugin.Common;
using Bentley.UI.Controls.WinForms;
using Bentley.Windowing;

using Bentley.PowerPlatform;

using Bentley.ConfigurableECPlugin;

using Environment = Bentley.Internal.MicroStation.Environment;
using Bentley.ECSystem.Logging;

//-----------------------------------------------------------------------------------------

namespace Bentley.DGNECPlugin
    {
    /// <summary>
    /// TreeDefiniton, it defines a tree definitions
    /// 
    /// DgnTreeDefinition builds off of TreeDefinition to do the following
    ///     1. let the user define a search and presentation options for the tree
    ///     2. support auto updating the tree when data changes are made in the repository
    /// </summary>
    public partial class DgnTreeDefinition : TreeDefinition
        {
        /// <summary>
        /// Logger for DgnTreeDefinition
        /// </summary>
        private static Bentley.Logging.ILogger s_log = LoggerManager.CreateLogger ("DgnECPlugin.DgnTreeDefinition");

        /// <summary>
        /// Passed to both base constructors as the hide-root-node flag.
        /// </summary>
        private static bool HIDE_ROOT_NODE  = true;

        /// <summary>
        /// Passed to both base constructors as the multiselect flag.
        /// </summary>
        private static bool ALLOW_MULTISELECT = true;

        /// <summary>
        /// Key under which this tree's listener options are set on a connection and read back in
        /// EventCallback; both places must use the same id, or EventCallback would consult a
        /// different options entry.
        /// </summary>
        private static string INSTANCE_CHANGE_EVENT_LISTENER_ID = "DgnTreeDefinitionListener";

        // hook codes
        private const int QUERY_FORM_FILE_OPEN_HOOK_CODE = 1;
        /// <summary>
        /// Hook codes are compared only together with an application key. Open and save belong to
        /// the query form file application, refresh to the repository application, and instance
        /// changed to its own key, so INSTANCE_CHANGED_HOOK_CODE sharing the value 1 with the open
        /// code does not clash.
        /// </summary>
        private const int QUERY_FORM_FILE_SAVE_HOOK_CODE = 2;
        private const int REFRESH_CONNECTION_POST_HOOK_CODE = 7;
        private const int INSTANCE_CHANGED_HOOK_CODE = 1;

        /// <summary>
        /// Converted with an unchecked cast in the common constructor; when FeatureAspects allows
        /// that aspect, a FocusedNodeData entry is added to ExtendedParameters under
        /// ConfigurableFocusNode.
        /// </summary>
        private const int FOCUSED_NODE_ASPECT_ID = -827222638;

        // KEYS
        private static string CONFIGURABLE_NAVIGATION_PROVIDER_QUERY = "ConfigurableNavigationProviderQuery";
        /// <summary>
        /// Removed from ExtendedParameters by Activate whenever it has to open a connection.
        /// </summary>
        private static string CONFIGURABLE_NAVIGATION_PROVIDER_ADHOC_QUERY = "ConfigurableNavigationProviderAdhocQuery";
        /// <summary>
        /// Property names in the presentation options instance. CheckOptionsControlState,
        /// AcceptOptions and AddPresentationOptionsCustomDefaultValues all index it by these
        /// strings, so they must match the schema's property names.
        /// </summary>
        private static string PRESENTATION_OPTIONS_SHCEMA_SHOWING = "SchemaShowing";
        private static string PRESENTATION_OPTIONS_CLASS_SHOWING = "ClassShowing";
        private static string PRESENTATION_OPTIONS_CLASS_FILTERING = "ClassFiltering";
        private static string PRESENTATION_OPTIONS_HIDDEN_FILTERING = "HiddenFiltering";
        private static string PRESENTATION_OPTIONS_RELATIONSHIP_CLASS_SHOWING = "RelationshipClassShowing";
        /// <summary>
        /// Internal, and skipped together with HierarchyType when GetInstanceToSave writes the
        /// name/value list, because both are saved in their own properties.
        /// </summary>
        internal static string PRESENTATION_OPTIONS_MAXIMUM_NUMBER_OF_ITEMS = "MaximumNumberOfItems";
        internal static string PRESENTATION_OPTIONS_HIERARCHY_TYPE = "HierarchyType";

        // Because user can pass in a non-data source repository identifier as a template for new repository connections, it
        // is necessary to keep this identifier around separate from the repository connection
        private RepositoryIdentifier m_repositoryIdentifier = null;
        /// <summary>
        /// When true, Activate ignores the stored location and connects through the location built
        /// from two empty strings, and GetInstanceToSave stores 1 in the is-default property.
        /// </summary>
        private bool m_isDefaultTreeDefinition;
        
        // The query that the user modified (may or may not get applied)
        private string m_serializedQuery = null;
        /// <summary>
        /// Opening options passed to the repository connection service by Activate and saved by
        /// GetInstanceToSave. They are built from the connection in the first constructor and in
        /// SetNewConnection, or taken as given by the persisted-tree constructor.
        /// </summary>
        private DgnECConnectionOptions m_connectionOptions = null;
        /// <summary>
        /// Container of the options UI; child controls are looked up by names such as
        /// treePresentationOptions_Control and search_Control. Several handlers check that it is
        /// non-null and not disposed, while CheckOptionsControlState and SetUIForDefinedSearch
        /// require it to be present.
        /// </summary>
        private Control m_optionsControl = null;
        /// <summary>
        /// Search being edited in the options UI. It becomes the defined search only through
        /// ApplyDefinedSearchChanges, and CheckSearchControlState compares it to the defined search
        /// by reference.
        /// </summary>
        private ECQuery m_ecQueryToModify = null;
        /// <summary>
        /// CheckOptionsControlState, CheckSearchControlState and SaveDefinedSearch enable it
        /// whenever either change flag is set.
        /// </summary>
        private Control m_applyButton = null;
        /// <summary>
        /// Lazily built cache for ApplicationTypes; once filled it is returned as is, so later
        /// changes in base.ApplicationTypes are not picked up.
        /// </summary>
        private string[] m_appTypes = null;
        /// <summary>
        /// Set by CheckSearchControlState when the edited search differs from the defined one, and
        /// cleared by ApplyDefinedSearchChanges; SaveDefinedSearch prompts only while it is set.
        /// </summary>
        private bool m_searchControlStateChanged = false;
        /// <summary>
        /// Recomputed from scratch by CheckOptionsControlState and cleared by AcceptOptions.
        /// </summary>
        private bool m_optionControlStateChanged = false;
        /// <summary>
        /// Reset to false by each call to Activate.
        /// </summary>
        private bool m_hadDrag;
        /// <summary>
        /// Backs ShowWaitFormDuringRefresh; starts true.
        /// </summary>
        private bool m_showWaitFormDuringRefresh = true;
        
        /// <summary>
        /// Both dictionaries are created empty by the common constructor and are internal, so other
        /// code in the assembly can fill and read them.
        /// </summary>
        internal Dictionary<IECClass, int> m_selectedClasses;       
        internal Dictionary<string, int> m_selectedInstanceIDs;     
        /// <summary>
        /// Backs SelectionNodeEnabled, which the common constructor sets to false only when the
        /// disable-selection-node configuration variable is defined.
        /// </summary>
        private bool m_isSelectionNodeEnabled;
        /// <summary>
        /// Set when the graphical selection changes while the tree is inactive; ActivateGroupPanel
        /// then refreshes the selection node if a connection is open.
        /// </summary>
        private bool m_updateSelectioNodeOnGroupPanelExpand;

        internal static int MaximumNumberOfItemsLimitDefaultValue = 10000;
        /// <summary>
        /// CheckOptionsControlState compares the spin box against this value when the stored
        /// maximum-number-of-items property is null.
        /// </summary>
        internal static int MaximumNumberOfItemsDefaultValue = 1000;

        //-----------------------------------------------------------------------------------------
        /// <summary>
        /// Common code performed by the constructor
        /// </summary>
        private void DgnTreeDefinitionCommonContructor(ECSession session, bool isDefaultTreeDefinition)
        {
            // Shared tail of both constructors, run after each has set its connection-related
            // fields. It records the default flag, creates the selection dictionaries, loads
            // presentation options for the session, sets view and property pane defaults, and
            // reads configuration for the selection node and for recursion and backtrack
            // prevention. It ends by overlaying the configured presentation defaults.
            if (FeatureAspects.IsAllowed(unchecked((AspectID)FOCUSED_NODE_ASPECT_ID)))
                ExtendedParameters.Add("ConfigurableFocusNode", new FocusedNodeData());

            m_isDefaultTreeDefinition = isDefaultTreeDefinition;
            // Created here so the dictionaries exist no matter which constructor ran.
            m_selectedClasses       = new Dictionary<IECClass,int>();
            m_selectedInstanceIDs   = new Dictionary<string,int>();
            
            // Must be assigned before AddPresentationOptionsCustomDefaultValues at the end of this
            // method, which changes these instances in place.
            this.PresentationOptions = DgnTreeSupplierHelper.GetPresentationOptions(session);

            // The details pane list view starts in details style.
            this.DetailsPaneListViewStyle = View.Details;

            // Allows ad hoc queries; Activate later removes any ad hoc query parameter once it
            // opens a connection.
            this.SupportsAdHocQueries = true;

            // The property pane uses the filters of the shared PropertyManager instance.
            PropertyPaneFilterList = Bentley.Properties.PropertyManager.Instance.PropertyFilters;

            // Check config var to see if we need to disable selection node
            if (Environment.IsVariableDefined(DgnTreeSupplierHelper.CFG_VAR_DISABLE_SELECTION_NODE))
                SelectionNodeEnabled = false;
            else
                SelectionNodeEnabled = true;            
            
            // Check to see if recursion prevention logic should be used
            if (Environment.IsVariableDefined(DgnTreeSupplierHelper.CFG_VAR_ENABLE_RECURSION_PREVENTION))
            {
                // Set recursion/backtrack strategies by info from config file. 
                ExtendedParameters["AllowFullRecursionPreventionAssessor"] = true;
            }
            
            // Recursion prevention above depends only on whether its variable is defined, but for
            // backtrack prevention the expanded value supplies relationship names.
            if (Environment.IsVariableDefined(DgnTreeSupplierHelper.CFG_VAR_ENABLE_BACKTRACK_PREVENTION))
            {
                string relationNames = Environment.ExpandVariable(DgnTreeSupplierHelper.CFG_VAR_ENABLE_BACKTRACK_PREVENTION);
                
                if (!string.IsNullOrEmpty(relationNames))
                {
                    string[] delimiters = new string[]{";", ","};
                    // Splits on semicolons and commas and drops empty pieces; for example "A;B,,C"
                    // yields A, B and C.
                    string[] relations = relationNames.Split(delimiters, StringSplitOptions.RemoveEmptyEntries);
                
                    // A value made only of delimiters, such as ";;", yields no names and leaves
                    // the parameter unset.
                    if (0 < relations.Length)
                    {
                        // Each relationship name maps to itself; a repeated name is stored once
                        // because the indexer overwrites the earlier entry.
                        Dictionary<string, string> backtrackStrategies  = new Dictionary<string,string>();
                        foreach(string relationName in relations)
                        {
                            backtrackStrategies[relationName] = relationName;
                        }
                        // Indexer assignment replaces any value already stored under this key.
                        ExtendedParameters["EnableBacktrackPreventionAssessor"] = backtrackStrategies; 
                    }
                }
            }
            // Runs last so configured defaults override the options loaded above.
            AddPresentationOptionsCustomDefaultValues();
        }
        //-----------------------------------------------------------------------------------------
        /// <summary>
        /// Compares the state of the presentation options controls with the current presentation options
        /// and enables the apply button if anything changed
        /// </summary>
        private void CheckOptionsControlState(object sender, EventArgs e)
        {
            // Recomputes whether the options UI differs from the stored first presentation options
            // instance, using the same control-to-value mapping as AcceptOptions, then enables the
            // apply button if this or the search flag is set. The flag is reset first, so
            // switching a control back to its stored value clears it. A change to the mapping in
            // AcceptOptions needs the same change here, or the apply button will disagree with
            // what Accept writes.
            m_optionControlStateChanged = false;
            Control treePresentationOptions;
            // Child controls are found by name, so these strings must match the names used by the
            // options UI.
            treePresentationOptions = m_optionsControl.Controls["treePresentationOptions_Control"];

            //get the controls corresponding to each of the options
            CheckBox showSchemasCheckBox = (CheckBox) treePresentationOptions.Controls["showSchemas_CheckBox"];
            CheckBox showClassesCheckBox = (CheckBox) treePresentationOptions.Controls["showClasses_CheckBox"];
            CheckBox filterClassesCheckBox = (CheckBox) treePresentationOptions.Controls["filterClasses_CheckBox"];
            CheckBox hierarchicalOrganizationCheckBox = (CheckBox) treePresentationOptions.Controls["hierarchicalOrganization_CheckBox"];
            CheckBox showRelationshipClassesCheckBox = (CheckBox)treePresentationOptions.Controls["showRelationshipClasses_CheckBox"];
            CheckBox showHiddenClassesCheckBox = (CheckBox)treePresentationOptions.Controls["showHiddenClasses_CheckBox"];
            CheckBox showAllRelatedItemsInHierarchyCheckBox = (CheckBox)treePresentationOptions.Controls["showAllRelatedItemsInHierarchy_CheckBox"];
            NumericUpDown maximumNumberOfItems = (NumericUpDown)treePresentationOptions.Controls["maximumNumberOfItems_numericUpDown"];

            // Only the first presentation options instance is compared, which is the one
            // AcceptOptions writes.
            IECInstance presentationOptionsInstance = (IECInstance)PresentationOptions[0];

            //-------
            int newSchemaShowingValue = (showSchemasCheckBox.Checked == false)? 1 : 2;
            // Unchecked schema box maps to 1, checked to 2.
            if (presentationOptionsInstance[PRESENTATION_OPTIONS_SHCEMA_SHOWING].IntValue != newSchemaShowingValue)
                {
                m_optionControlStateChanged = true;
                }

            //-------
            int newClassShowingOption;
            // Class showing takes three values: 1 when classes are hidden, 2 when they are shown
            // with hierarchical organization, and 3 when shown without it; for example
            // show-classes checked and hierarchy unchecked gives 3.
            if (!showClassesCheckBox.Checked)
                {
                newClassShowingOption = 1;
                }
            else
                {
                if (!hierarchicalOrganizationCheckBox.Checked)
                    {
                    newClassShowingOption = 3;
                    }
                else
                    {
                    newClassShowingOption = 2;
                    }
                }
            
            if (presentationOptionsInstance[PRESENTATION_OPTIONS_CLASS_SHOWING].IntValue != newClassShowingOption)
                {
                m_optionControlStateChanged = true;
                }

            //-------
            int newClassFilteringOption = (filterClassesCheckBox.Checked == false)? 2: 1;
            
            // Filtering maps the other way round: a checked box gives 1 and an unchecked one gives
            // 2.
            if (presentationOptionsInstance[PRESENTATION_OPTIONS_CLASS_FILTERING].IntValue != newClassFilteringOption)
                {
                m_optionControlStateChanged = true;
                }

            //-------
            int newRelationshipClassShowingOption = (showRelationshipClassesCheckBox.Checked == false) ? 1 : 2;
            
            // Relationship classes: unchecked 1, checked 2.
            if (presentationOptionsInstance[PRESENTATION_OPTIONS_RELATIONSHIP_CLASS_SHOWING].IntValue != newRelationshipClassShowingOption)
                {
                m_optionControlStateChanged = true;
                }

            //-------
            int newHiddenClassFilteringOption = (showHiddenClassesCheckBox.Checked == false) ? 1 : 2;
            
            // Hidden classes: unchecked 1, checked 2.
            if (presentationOptionsInstance[PRESENTATION_OPTIONS_HIDDEN_FILTERING].IntValue != newHiddenClassFilteringOption)
                {
                m_optionControlStateChanged = true;
                }

            //-------
            int hierarchyTypeToSet = (showAllRelatedItemsInHierarchyCheckBox.Checked == false) ? 1 : 0;
            
            // Hierarchy type is 0 when the show-all-related-items box is checked and 1 when it is
            // not.
            if (presentationOptionsInstance[PRESENTATION_OPTIONS_HIERARCHY_TYPE].IntValue != hierarchyTypeToSet)
                {
                m_optionControlStateChanged = true;
                }
                
            //-------
            IECPropertyValue maxItemsInTree = presentationOptionsInstance[PRESENTATION_OPTIONS_MAXIMUM_NUMBER_OF_ITEMS];

            // A null stored maximum counts as MaximumNumberOfItemsDefaultValue, so a spin box left
            // at that default is unchanged. Otherwise the stored integer is compared; for example
            // a stored 500 against a spin box of 750 marks a change.
            if (maxItemsInTree.IsNull)
                {
                if ((decimal) MaximumNumberOfItemsDefaultValue != maximumNumberOfItems.Value)
                    {
                    m_optionControlStateChanged = true;
                    }
                }
            else
                {
                if((decimal) maxItemsInTree.IntValue != maximumNumberOfItems.Value)
                    {
                    m_optionControlStateChanged = true;
                    }
                }

            //------
            m_applyButton.Enabled = (m_searchControlStateChanged || m_optionControlStateChanged);
        }
        //-----------------------------------------------------------------------------------------
        /// <summary>
        /// Compares the search being edited with the defined search and enables the apply button if they differ
        /// </summary>
        private void CheckSearchControlState()
        {
            // The defined search is null when nothing, or a null value, is stored under the
            // navigation query key.
            ECQuery definedQuery = null;
            if (this.ExtendedParameters.ContainsKey(CONFIGURABLE_NAVIGATION_PROVIDER_QUERY))
                {
                definedQuery = (ECQuery)this.ExtendedParameters[CONFIGURABLE_NAVIGATION_PROVIDER_QUERY];
                }

            // Reference comparison: a search returned by the query form is a new object, so it
            // counts as changed even if equivalent. After ApplyDefinedSearchChanges both sides are
            // the same object and the flag clears; two nulls also count as unchanged.
            m_searchControlStateChanged = !ReferenceEquals(definedQuery, m_ecQueryToModify);

            m_applyButton.Enabled = (m_searchControlStateChanged || m_optionControlStateChanged);
        }
        //-----------------------------------------------------------------------------------------
        /// <summary>
        /// Enables the class options only while classes are shown
        /// </summary>
        private void ShowClasses_GroupBox_CheckedChanged(object sender, EventArgs e)
        {
            // Filtering and hierarchical organization apply only while classes are shown, so they
            // are enabled along with the show-classes box; the sender is cast to that CheckBox.
            if (m_optionsControl != null && !m_optionsControl.IsDisposed)
                {
                CheckBox showClassesCheckBox = (CheckBox)sender;
                Control treePresentationOptions = m_optionsControl.Controls["treePresentationOptions_Control"];
                treePresentationOptions.Controls["filterClasses_CheckBox"].Enabled = showClassesCheckBox.Checked;
                treePresentationOptions.Controls["hierarchicalOrganization_CheckBox"].Enabled = showClassesCheckBox.Checked;
                }
        }
        //-----------------------------------------------------------------------------------------
        /// <summary>
        /// Lets the user build the search that defines the tree
        /// </summary>
        private void BuildSearch_Button_Click(object sender, EventArgs e)
        {
            // The query form needs a connection, so an unconnected tree is activated first.
            if (IsConnectionNullOrClosed)
                Activate(this.Session);

            // If activation could not open the connection, the form is not shown.
            if (IsConnectionNullOrClosed)
                return;

            // The form starts from the current edit, so building on an edited but unapplied search
            // continues from it.
            QueryForm queryForm = new QueryForm(this.Connection, m_ecQueryToModify);
            queryForm.ShowOnlyClassesWithInstances = true;
            queryForm.StartPosition = FormStartPosition.CenterScreen;

            // Only an OK result replaces the edit; a cancelled dialog keeps the previous one.
            if (queryForm.ShowDialog() == DialogResult.OK)
                m_ecQueryToModify = queryForm.Query;

            // The UI is touched only while the options control exists, since the dialog may have
            // been opened from a tree whose options UI is gone.
            if (m_optionsControl != null && !m_optionsControl.IsDisposed)
                {
                // A null search only resets the label; a non-null one also rechecks the search
                // state so the apply button reflects the new edit.
                if (null == m_ecQueryToModify)
                    {
                    SetUIForDefinedSearch(false);
                    }
                else
                    {
                    SetUIForDefinedSearch(true);
                    CheckSearchControlState();
                    }
                }
        }
        //-----------------------------------------------------------------------------------------
        /// <summary>
        /// Clears the defined search after the user confirms
        /// </summary>
        private void ClearSearch_Button_Click(object sender, EventArgs e)
        {
            // Clearing happens only when the user answers Yes.
            if (DialogResult.Yes == MessageBox.Show(Resources.GetLocalizedString(LocalizedStrings.OptionsFormDefinedSearchClearMessageText),
                Resources.GetLocalizedString(LocalizedStrings.OptionsFormDefinedSearchMessageTitle),
                MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1))
                {
                ClearSearchControl();
                }
        }
        //-----------------------------------------------------------------------------------------
        /// <summary>
        /// Removes the search being edited and resets the search controls
        /// </summary>
        private void ClearSearchControl()
        {
            // Only the edited search is cleared; the defined one stays until
            // ApplyDefinedSearchChanges, and RestoreDefinedSearch can bring it back.
            m_ecQueryToModify = null;

            // Without a live options control the edit is still cleared, but no controls are
            // updated and the search flag is not recomputed.
            if (m_optionsControl != null && !m_optionsControl.IsDisposed)
                {
                Control searchControl = m_optionsControl.Controls["search_Control"];
                searchControl.Controls["queryLabel_TextBox"].Text = Resources.GetLocalizedString(LocalizedStrings.OptionsFormBuildSearchLabelNoSearch);
                // Nothing is left to clear, so the clear button is disabled.
                searchControl.Controls["clearSearch_Button"].Enabled = false;
                // Comparing null with a defined search marks the search as changed, which enables
                // the apply button.
                CheckSearchControlState();
                }
        }
        //-----------------------------------------------------------------------------------------
        /// <summary>
        /// Registers this tree as a listener of instance change events on the connection, unless auto update is disabled
        /// </summary>
        private static void SetDefaultInstanceChangeEventOptions(RepositoryConnection connection)
        {
            // When the disable-auto-update configuration variable is defined, the connection's
            // listener options are left as they are, and EventCallback's check of
            // ListenToInstanceChangeEvents reads whatever that entry holds.
            if (!IsAutoUpdateAllowed)
                return;

            // Options are looked up per connection and per listener id; EventCallback reads the
            // same entry to decide whether to update the tree.
            InstanceChangeEventOptionsValues values = InstanceChangeEventOptions.GetInstanceChangeEventOptions(connection).GetInstanceChangeEventOptionsById(INSTANCE_CHANGE_EVENT_LISTENER_ID);
            // Instances are included in events, and instance change and undo/redo events are
            // listened to, while dependency and resource change events are not.
            values.IncludeInstanceInEvents = true;
            values.ListenToDependencyEvents = false;
            values.ListenToInstanceChangeEvents = true;
            values.ListenToResourceChangeEvents = false;
            values.ListenToUndoRedoEvents = true;
        }
        //-----------------------------------------------------------------------------------------
        /// <summary>
        /// Copies an integer presentation option into the tree definition instance if both classes define the property
        /// </summary>
        private static void SetPropertyValueFromPresentaionOptionsToTree(string presentationOptionsPropertyName, string treeDefinitionPropertyName, IECInstance treeDefinitionInstance, IECInstance presentationOptions)
        {
            // Both class definitions are checked for their property first, so if either schema
            // lacks it the target value is left untouched.
            if (null != presentationOptions.ClassDefinition[presentationOptionsPropertyName] && null != treeDefinitionInstance.ClassDefinition[treeDefinitionPropertyName])
                {
                treeDefinitionInstance[treeDefinitionPropertyName].IntValue = presentationOptions[presentationOptionsPropertyName].IntValue;
                }
        }
        //-----------------------------------------------------------------------------------------
        /// <summary>
        /// True unless automatic tree updates are disabled by configuration
        /// </summary>
        private static bool IsAutoUpdateAllowed
        {
            get
            {
                // The variable is read on every access, so each new connection setup sees the
                // current configuration.
                return !Environment.IsVariableDefined(DgnTreeSupplierHelper.CFG_VAR_DISABLE_DGN_TREE_AUTO_UPDATE);
            }
        }
        //-----------------------------------------------------------------------------------------
        /// <summary>
        /// Returns false if the defined search can not be used with the given connection
        /// </summary>
        private bool DefinedSettingsStillValid(RepositoryConnection connection)
        {
            // With no saved search, any connection is acceptable.
            if (string.IsNullOrEmpty(m_serializedQuery))
                return true;

            ECQuery query = null;
            try
                {
                // The saved string is deserialized against the candidate connection, so the search
                // is tested against that repository.
                query = Bentley.EC.Controls.ManageTreesDialog.DeserializeQueryFromString(m_serializedQuery, connection);
                }
            catch (Exception ex)
                {
                // A thrown exception goes through the handling policy and counts as invalid.
                Bentley.Exceptions.HandlingPolicy.Apply(ex);
                return false;
                }

            // A deserialization that returns null also counts as invalid.
            return (null != query);
        }
        //-----------------------------------------------------------------------------------------
        /// <summary>
        /// Asks the user what to do with an unapplied search. Returns false if the user cancelled.
        /// </summary>
        private bool SaveDefinedSearch()
        {
            // Returns true when there is nothing to ask. With an unapplied edit it shows a
            // Yes/No/Cancel prompt: Yes applies the edit, updates the apply button and refreshes;
            // No restores the defined search; Cancel returns false, so EditConnection stops.
            if (!m_searchControlStateChanged)
                return true;

            string caption = Resources.GetLocalizedString(LocalizedStrings.OptionsFormDefinedSearchMessageTitle);
            DialogResult result = MessageBox.Show(Resources.GetLocalizedString(LocalizedStrings.OptionsFormUnsavedDefinedSearchMessageText), caption,
                MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);

            if (DialogResult.Yes == result)
                {
                ApplyDefinedSearchChanges();
                // ApplyDefinedSearchChanges has just cleared the search flag, so the button stays
                // enabled only if option edits are still pending.
                m_applyButton.Enabled = (m_searchControlStateChanged || m_optionControlStateChanged);
                // RefreshTree rethrows after reporting, so a failed refresh propagates out of
                // EditConnection.
                RefreshTree();
                return true;
                }

            // Declining discards the edit but still lets the caller go on.
            if (DialogResult.No == result)
                {
                RestoreDefinedSearch();
                return true;
                }

            return false;
        }
        //-----------------------------------------------------------------------------------------
        /// <summary>
        /// Discards the search being edited and goes back to the defined search
        /// </summary>
        private void RestoreDefinedSearch()
        {
            // Four cases. With no defined search and no edit, nothing changes. With no defined
            // search but an edit, the edit is cleared. With a defined search and no edit, the
            // label and clear button are restored. With a defined search, the edit becomes that
            // same object, so the reference check in CheckSearchControlState sees no change.
            ECQuery definedQuery = null;
            if (this.ExtendedParameters.ContainsKey(CONFIGURABLE_NAVIGATION_PROVIDER_QUERY))
                {
                definedQuery = (ECQuery)this.ExtendedParameters[CONFIGURABLE_NAVIGATION_PROVIDER_QUERY];
                }

            if (null == definedQuery)
                {
                if (null != m_ecQueryToModify)
                    ClearSearchControl();
                }
            else
                {
                if (null == m_ecQueryToModify)
                    SetUIForDefinedSearch(true);

                m_ecQueryToModify = definedQuery;
                }

            CheckSearchControlState();
        }
        //-----------------------------------------------------------------------------------------
        /// <summary>
        /// Updates the search controls to show whether a search is defined
        /// </summary>
        private void SetUIForDefinedSearch(bool searchIsDefined)
        {
            // Callers must make sure the options control exists, because its children are read
            // directly.
            Control searchControl = m_optionsControl.Controls["search_Control"];
            Button clearSearchButton = (Button)searchControl.Controls["clearSearch_Button"];
            TextBox queryLabelTextBox = (TextBox)searchControl.Controls["queryLabel_TextBox"];

            // Only the defined case enables the clear button; ClearSearchControl is what disables
            // it when the edit is removed.
            if (searchIsDefined)
                {
                queryLabelTextBox.Text = Resources.GetLocalizedString(LocalizedStrings.OptionsFormBuildSearchLabelSearchDefined);
                clearSearchButton.Enabled = true;
                }
            else
                {
                queryLabelTextBox.Text = Resources.GetLocalizedString(LocalizedStrings.OptionsFormBuildSearchLabelNoSearch);
                }
        }
        //-----------------------------------------------------------------------------------------
        /// <summary>
        /// Makes the search being edited the defined search of the tree
        /// </summary>
        private void ApplyDefinedSearchChanges()
        {
            // The string form is what Activate deserializes and GetInstanceToSave persists; it is
            // built without a connection argument, and a null edit removes the saved search.
            if (null != m_ecQueryToModify)
                m_serializedQuery = Bentley.EC.Controls.ManageTreesDialog.SerializeQueryToString(m_ecQueryToModify, null);
            else
                m_serializedQuery = null;

            // When the search is cleared, the key stays present with a null value, which
            // RestoreDefinedSearch and CheckSearchControlState read as no defined search.
            this.ExtendedParameters[CONFIGURABLE_NAVIGATION_PROVIDER_QUERY] = m_ecQueryToModify;
            // The edited and defined searches are now the same object, so there is nothing left to
            // apply.
            m_searchControlStateChanged = false;
        }
        //-----------------------------------------------------------------------------------------
        /// <summary>
        /// Switches the tree over to a new connection
        /// </summary>
        private void SetNewConnection(RepositoryConnection connection)
        {
            // The options are rebuilt from the new connection's info, so a later save or
            // re-activation uses the new settings.
            m_connectionOptions = new DgnECConnectionOptions(connection.ConnectionInfo);
            // Listener options are set on the new connection before it is installed on the tree.
            SetDefaultInstanceChangeEventOptions(connection);
            this.SetConnection(connection);
            // Taking the identifier straight from the connection replaces the identifier the first
            // constructor built from GetRepositoryLocationFromConnection.
            m_repositoryIdentifier = connection.RepositoryIdentifier;
        }
        //-----------------------------------------------------------------------------------------
        /// <summary>
        /// Refreshes the tree and reports any failure as an error event
        /// </summary>
        private void RefreshTree()
        {
            // Any refresh exception is reported through the error event with its inner messages
            // appended, then rethrown so callers such as AcceptOptions and SaveDefinedSearch still
            // see it.
            try
                {
                this.Refresh();
                }
            catch (Exception ex)
                {
                string errorMessage = ex.Message;
                Bentley.Exceptions.ExceptionPolicyConfiguration.AppendInnerExceptionMessage(ref errorMessage, ex);
                this.FireErrorEvent(errorMessage);
                // A bare throw keeps the original stack trace.
                throw;
                }
        }
        //-----------------------------------------------------------------------------------------
        /// <summary>
        /// Overrides the default presentation options with the values given by configuration variables
        /// </summary>
        private void AddPresentationOptionsCustomDefaultValues()
        {
            // Every presentation options instance is adjusted, each option only when the instance
            // has that property and its configuration variable is defined. An expanded value of
            // exactly "1" selects the first mapping and any other value selects the second.
            foreach (IECInstance presentationOption in PresentationOptions)
            {
                if (null != presentationOption.FindPropertyValue(PRESENTATION_OPTIONS_SHCEMA_SHOWING, false, false, false) &&
                    Environment.IsVariableDefined(DgnTreeSupplierHelper.CFG_VAR_TREE_HIERARCHY_GROUP_BY_LIBRARY))
                {
                    // For example, a group-by-library value of "1" sets schema showing to 2, and
                    // "0" or "yes" sets it to 1.
                    bool groupByLibrary = ("1" == Environment.ExpandVariable(DgnTreeSupplierHelper.CFG_VAR_TREE_HIERARCHY_GROUP_BY_LIBRARY));
                    presentationOption[PRESENTATION_OPTIONS_SHCEMA_SHOWING].IntValue = groupByLibrary ? 2 : 1;
                }

                if (null != presentationOption.FindPropertyValue(PRESENTATION_OPTIONS_CLASS_SHOWING, false, false, false) &&
                    Environment.IsVariableDefined(DgnTreeSupplierHelper.CFG_VAR_TREE_HIERARCHY_GROUP_BY_ITEM_TYPE))
                {
                    bool groupByItemType = ("1" == Environment.ExpandVariable(DgnTreeSupplierHelper.CFG_VAR_TREE_HIERARCHY_GROUP_BY_ITEM_TYPE));
                    // Group by item type "1" gives class showing 3; other values give 1.
                    presentationOption[PRESENTATION_OPTIONS_CLASS_SHOWING].IntValue = groupByItemType ? 3 : 1;
                }

                // Checked after the item-type rule, so when both group-by-item-type and
                // group-by-subtypes are "1", class showing ends as 2 rather than 3; a subtypes
                // value other than "1" changes nothing.
                if (null != presentationOption.FindPropertyValue(PRESENTATION_OPTIONS_CLASS_SHOWING, false, false, false) &&
                    Environment.IsVariableDefined(DgnTreeSupplierHelper.CFG_VAR_TREE_HIERARCHY_GROUP_BY_SUBTYPES) &&
                    "1" == Environment.ExpandVariable(DgnTreeSupplierHelper.CFG_VAR_TREE_HIERARCHY_GROUP_BY_SUBTYPES))
                {
                    presentationOption[PRESENTATION_OPTIONS_CLASS_SHOWING].IntValue = 2;
                }

                if (null != presentationOption.FindPropertyValue(PRESENTATION_OPTIONS_CLASS_FILTERING, false, false, false) &&
                    Environment.IsVariableDefined(DgnTreeSupplierHelper.CFG_VAR_TREE_HIERARCHY_HIDE_THAT_CONTAIN_NO_ITEMS))
                {
                    bool hideEmpty = ("1" == Environment.ExpandVariable(DgnTreeSupplierHelper.CFG_VAR_TREE_HIERARCHY_HIDE_THAT_CONTAIN_NO_ITEMS));
                    // Hide-empty "1" gives class filtering 1, the same value a checked filter box
                    // gives in AcceptOptions; any other value gives 2.
                    presentationOption[PRESENTATION_OPTIONS_CLASS_FILTERING].IntValue = hideEmpty ? 1 : 2;
                }

                if (null != presentationOption.FindPropertyValue(PRESENTATION_OPTIONS_RELATIONSHIP_CLASS_SHOWING, false, false, false) &&
                    Environment.IsVariableDefined(DgnTreeSupplierHelper.CFG_VAR_TREE_HIERARCHY_GROUP_RELATED_ITEMS))
                {
                    bool groupRelatedItems = ("1" == Environment.ExpandVariable(DgnTreeSupplierHelper.CFG_VAR_TREE_HIERARCHY_GROUP_RELATED_ITEMS));
                    // Group related items "1" gives relationship showing 2; other values give 1.
                    presentationOption[PRESENTATION_OPTIONS_RELATIONSHIP_CLASS_SHOWING].IntValue = groupRelatedItems ? 2 : 1;
                }

                if (null != presentationOption.FindPropertyValue(PRESENTATION_OPTIONS_HIDDEN_FILTERING, false, false, false) &&
                    Environment.IsVariableDefined(DgnTreeSupplierHelper.CFG_VAR_TREE_HIERARCHY_SHOW_HIDDEN_ITEMS))
                {
                    bool showHidden = ("1" == Environment.ExpandVariable(DgnTreeSupplierHelper.CFG_VAR_TREE_HIERARCHY_SHOW_HIDDEN_ITEMS));
                    // Show hidden "1" gives hidden filtering 2; other values give 1.
                    presentationOption[PRESENTATION_OPTIONS_HIDDEN_FILTERING].IntValue = showHidden ? 2 : 1;
                }

                int hierarchyType;
                // NaturalTreeHierarchyDefined supplies the hierarchy type through its out
                // parameter, and the value is used only when it returns true.
                if (null != presentationOption.FindPropertyValue(PRESENTATION_OPTIONS_HIERARCHY_TYPE, false, false, false) &&
                    DgnTreeSupplierHelper.NaturalTreeHierarchyDefined(out hierarchyType))
                {
                    presentationOption[PRESENTATION_OPTIONS_HIERARCHY_TYPE].IntValue = hierarchyType;
                }

                if (null != presentationOption.FindPropertyValue(PRESENTATION_OPTIONS_MAXIMUM_NUMBER_OF_ITEMS, false, false, false) &&
                    Environment.IsVariableDefined(DgnTreeSupplierHelper.CFG_VAR_TREE_HIERARCHY_MAXIMUM_NUMBER_OF_ITEMS))
                {
                    int maximumNumberOfItems;
                    // A value TryGetCfgValueAsInt cannot parse leaves the loaded maximum
                    // unchanged.
                    if (DgnTreeSupplierHelper.TryGetCfgValueAsInt(DgnTreeSupplierHelper.CFG_VAR_TREE_HIERARCHY_MAXIMUM_NUMBER_OF_ITEMS, out maximumNumberOfItems))
                        presentationOption[PRESENTATION_OPTIONS_MAXIMUM_NUMBER_OF_ITEMS].IntValue = maximumNumberOfItems;
                }

                if (null != presentationOption.FindPropertyValue(PRESENTATION_OPTIONS_MAXIMUM_NUMBER_OF_ITEMS, false, false, false) &&
                    Environment.IsVariableDefined(DgnTreeSupplierHelper.CFG_VAR_TREE_HIERARCHY_MAXIMUM_NUMBER_OF_ITEMS_LIMIT))
                {
                    int maximumNumberOfItemsLimit;
                    // A parsed limit below 1 is raised to 1. This runs after the maximum rule, so
                    // a configured maximum is capped as well.
                    if (DgnTreeSupplierHelper.TryGetCfgValueAsInt(DgnTreeSupplierHelper.CFG_VAR_TREE_HIERARCHY_MAXIMUM_NUMBER_OF_ITEMS_LIMIT, out maximumNumberOfItemsLimit) && maximumNumberOfItemsLimit < 1)
                        maximumNumberOfItemsLimit = 1;

                    // The maximum is lowered to the limit only when it is larger; for example a
                    // maximum of 5000 with a limit of 2000 becomes 2000, and a limit of 0, raised
                    // to 1, caps the maximum at 1.
                    if (maximumNumberOfItemsLimit < presentationOption[PRESENTATION_OPTIONS_MAXIMUM_NUMBER_OF_ITEMS].IntValue)
                        presentationOption[PRESENTATION_OPTIONS_MAXIMUM_NUMBER_OF_ITEMS].IntValue = maximumNumberOfItemsLimit;
                }
            }
        }
        //-----------------------------------------------------------------------------------------------
        // IDisposable Implementation
        //-----------------------------------------------------------------------------------------------       
        /// <summary>
        /// Unsubscribes from the tree supplier events
        /// </summary>        
        protected override void ClearLocalResourcesOnDispose ( bool disposing )
        {
            // On explicit disposal the handlers are removed from the shared tree supplier's
            // model-change and selection events, so the supplier's delegates no longer reference
            // this tree.
            if (disposing)
            {
                DgnTreeSupplier.GetInstance().OnActiveModelChangedEvent -= this.OnActiveModelChanged;
                DgnTreeSupplier.GetInstance().GraphicalElementSelectionChangedEvent -= this.GraphicalElementSelectionChanged;
            }

            // Base cleanup runs after the handlers are detached.
            base.ClearLocalResourcesOnDispose (disposing);
        }
        //-----------------------------------------------------------------------------------------
        /// <summary>
        /// Constructor for the DgnTreeDefinition - called by DgnTreeSupplier - currently called when new trees are created.
        /// </summary>
        /// <param name="session">session for this activation</param>
        /// <param name="connection">RepositoryConnection to use for navigating the tree</param>
        /// <param name="extendedParameters">host supplied extendedParameters</param>
        public DgnTreeDefinition(ECSession session, RepositoryConnection connection, bool isDefaultTreeDefinition, IExtendedParameters extendedParameters)
            : base (session, string.Empty, connection, HIDE_ROOT_NODE, ALLOW_MULTISELECT, extendedParameters)
            {
            // Builds a definition from an already open connection, which the base constructor
            // receives and this.Connection returns below. Anything thrown during setup leaves
            // initializationSuccessful false, so the finally block disposes the partly built
            // object before the exception propagates.
            bool initializationSuccessful = false;
            
            try
                {
                // The null check runs after the base constructor has already received the
                // connection.
                if (connection == null)
                    throw Bentley.Exceptions.ThrowingPolicy.Apply (new ArgumentNullException("connection"));

                // Listener options are set on the connection before the identifier and options are
                // derived from it.
                SetDefaultInstanceChangeEventOptions(connection);
                
                // remove the data source part of the repository identifier name so that when it comes time to save the treedefinition,
                // the data source won't prevent it from being saved with a defined search.
                RepositoryIdentifier repositoryIdentifierFromConnection = connection.RepositoryIdentifier;
                string location = GetRepositoryLocationFromConnection(connection);
                // The identifier keeps the plugin id, label, description and image from the
                // connection but takes its location from GetRepositoryLocationFromConnection.
                m_repositoryIdentifier = new RepositoryIdentifier(repositoryIdentifierFromConnection.ECPluginID, location, 
                    repositoryIdentifierFromConnection.DisplayLabel, repositoryIdentifierFromConnection.Description, repositoryIdentifierFromConnection.ImageMoniker);

                m_serializedQuery = null;
                m_connectionOptions = new DgnECConnectionOptions(connection.ConnectionInfo);

                // A location equal to the one built from two empty strings gets the localized
                // active model tree name; any other location uses the connection's display label.
                if (ECRepositoryConnectionHelper.BuildLocation("", "") == location)
                {
                    TreeName = Resources.GetLocalizedString(LocalizedStrings.TreeSupplierActiveModelTreeName);
                }
                else
                {
                    TreeName = this.Connection.DisplayLabel;
                }

                // Runs last, after the identifier, search and options fields are set.
                DgnTreeDefinitionCommonContructor(session, isDefaultTreeDefinition);

                initializationSuccessful = true;
                }
            finally
                {
                if (!initializationSuccessful)
                    Dispose();
                }
            }
        //-----------------------------------------------------------------------------------------
        /// <summary>
        /// Constructor for the DgnTreeDefinition - called when the host loads up existing persisted trees stored in our schema
        /// </summary>
        public DgnTreeDefinition(ECSession session, string name, RepositoryIdentifier repositoryIdentifier, bool isDefaultTreeDefinition, string query, DgnECConnectionOptions connectionOptions, IExtendedParameters extendedParameters)
            : base(session, name, repositoryIdentifier, HIDE_ROOT_NODE, ALLOW_MULTISELECT, extendedParameters)
            {
            // Builds a definition from persisted settings without opening a connection; Activate
            // opens it later from the stored identifier, serialized search and connection options.
            // As in the other constructor, a failure disposes the object in the finally block.
            bool initializationSuccessful = false;
            
            try
                {
                // The identifier is required because Activate and GetInstanceToSave read its
                // plugin id and location.
                if (repositoryIdentifier == null)
                    throw Bentley.Exceptions.ThrowingPolicy.Apply(new ArgumentNullException("repositoryIdentifier"));

                m_repositoryIdentifier = repositoryIdentifier;

                // The search stays in string form until Activate can deserialize it against a
                // connection.
                m_serializedQuery = query;
                m_connectionOptions = connectionOptions;

                DgnTreeDefinitionCommonContructor(session, isDefaultTreeDefinition);

                initializationSuccessful = true;
                }
            finally
                {
                if (!initializationSuccessful)
                    Dispose();
                }
            }
        #region TreeDefintion methods

        /// <summary>
        /// Returns if this treedefinition is a default treedefinition - meaning it represents the [All Data Sources] tree
        /// </summary>
        public override bool IsDefaultTreeDefinition
            {
            // Fixed at construction by the common constructor.
            get
            {
                return m_isDefaultTreeDefinition;
            }
            } // ---------------------------------------------------------------------------------   
        /// <summary>
        /// Apply the settings the user has selected in the options control and refresh the tree.
        /// </summary>
        public override void AcceptOptions()
        {
            // TreePresentationOptions
            if (m_optionsControl != null && !m_optionsControl.IsDisposed)
                {
                // Writes every option control into the first presentation options instance with
                // the same mapping that CheckOptionsControlState compares, then applies the edited
                // search and refreshes. When the options UI is missing or disposed, nothing is
                // applied, not even the search.
                m_optionControlStateChanged = false;
                Control treePresentationOptions;
                treePresentationOptions = m_optionsControl.Controls["treePresentationOptions_Control"];
           
                 //get the controls corresponding to each of the options
                CheckBox showSchemasCheckBox = (CheckBox) treePresentationOptions.Controls["showSchemas_CheckBox"];
                CheckBox showClassesCheckBox = (CheckBox) treePresentationOptions.Controls["showClasses_CheckBox"];
                CheckBox filterClassesCheckBox = (CheckBox) treePresentationOptions.Controls["filterClasses_CheckBox"];
                CheckBox hierarchicalOrganizationCheckBox = (CheckBox) treePresentationOptions.Controls["hierarchicalOrganization_CheckBox"];
                CheckBox showRelationshipClassesCheckBox = (CheckBox)treePresentationOptions.Controls["showRelationshipClasses_CheckBox"];
                CheckBox showHiddenClassesCheckBox = (CheckBox)treePresentationOptions.Controls["showHiddenClasses_CheckBox"];
                CheckBox showAllRelatedItemsInHierarchyCheckBox = (CheckBox)treePresentationOptions.Controls["showAllRelatedItemsInHierarchy_CheckBox"];
                NumericUpDown maximumNumberOfItems = (NumericUpDown)treePresentationOptions.Controls["maximumNumberOfItems_numericUpDown"];

                // get the (only) options presentation instance and set all the options properties
                IECInstance presentationOptionsInstance = (IECInstance)PresentationOptions[0];

                //-------
                int newSchemaShowingValue = (showSchemasCheckBox.Checked == false)? 1 : 2;
                // Schema showing: unchecked 1, checked 2.
                presentationOptionsInstance[PRESENTATION_OPTIONS_SHCEMA_SHOWING].IntValue = newSchemaShowingValue;

                //-------
                if (!showClassesCheckBox.Checked)
                    {
                    // Hidden classes give 1, whatever the hierarchy box says.
                    presentationOptionsInstance[PRESENTATION_OPTIONS_CLASS_SHOWING].IntValue = 1;
                    }
                else
                    {
                    // Shown classes give 2 with hierarchical organization and 3 without.
                    presentationOptionsInstance[PRESENTATION_OPTIONS_CLASS_SHOWING].IntValue = (hierarchicalOrganizationCheckBox.Checked == false) ? 3 : 2;
                    }

                //-------
                int newClassFilteringOption = (filterClassesCheckBox.Checked == false)? 2: 1;
                // Filtering: checked 1, unchecked 2.
                presentationOptionsInstance[PRESENTATION_OPTIONS_CLASS_FILTERING].IntValue = newClassFilteringOption;

                //-------
                int newHiddenClassFilteringOption = (showHiddenClassesCheckBox.Checked == false) ? 1 : 2;
                presentationOptionsInstance[PRESENTATION_OPTIONS_HIDDEN_FILTERING].IntValue = newHiddenClassFilteringOption;

                //-------
                int newRelationshipClassShowingOption = (showRelationshipClassesCheckBox.Checked == false) ? 1 : 2;
                // Relationship classes: unchecked 1, checked 2.
                presentationOptionsInstance[PRESENTATION_OPTIONS_RELATIONSHIP_CLASS_SHOWING].IntValue = newRelationshipClassShowingOption;

                //-------
                decimal theValue = maximumNumberOfItems.Value;

                // The decimal cast drops any fraction; for example 12.7 becomes 12.
                presentationOptionsInstance[PRESENTATION_OPTIONS_MAXIMUM_NUMBER_OF_ITEMS].IntValue = (int)theValue;
                
                //-------
                int newHierarchyType = (showAllRelatedItemsInHierarchyCheckBox.Checked == false)? 1 : 0;

                // Hierarchy type: checked show-all-related-items gives 0, unchecked gives 1.
                presentationOptionsInstance[PRESENTATION_OPTIONS_HIERARCHY_TYPE].IntValue = newHierarchyType;
                
                // The search is applied after the options, so a single refresh covers both.
                ApplyDefinedSearchChanges();
                // RefreshTree reports and rethrows refresh failures to the caller.
                this.RefreshTree();
                }
            }
        //-------------------------------------------------------------------------------------------
        /// <summary>
        /// returns an instance that can be saved into the ECDB as part of the host tree definition
        /// </summary>
        public override IECInstance GetInstanceToSave(RepositoryConnection connection)
        {
            // A fresh instance of the tree definition class is created from the local schema in
            // the given repository, so that class must exist there.
            IECInstance configurationInstance = TreeDefinitionHelper.GetClassFromSchemaInRepository(connection, DgnTreeSupplierHelper.LocalSchema, DgnTreeSupplierHelper.TREE_DEFINITION_ECCLASS_NAME).CreateInstance();

            // The tree id, name, default flag as 1 or 0, and stored location identify the tree
            // when it is loaded again.
            configurationInstance[DgnTreeSupplierHelper.CONFIGURATION_INSTANCE_TREEID].StringValue = this.TreeID;
            configurationInstance[DgnTreeSupplierHelper.CONFIGURATION_INSTANCE_NAME].StringValue = this.TreeName;
            configurationInstance[DgnTreeSupplierHelper.CONFIGURATION_INSTANCE_ISDEFAULT].IntValue = ((this.IsDefaultTreeDefinition)? 1: 0);
            // The location comes from m_repositoryIdentifier, which the first constructor built
            // from GetRepositoryLocationFromConnection.
            configurationInstance[DgnTreeSupplierHelper.CONFIGURATION_INSTANCE_LOCATION].StringValue = m_repositoryIdentifier.Location;

            // Boolean connection options are stored as 1 or 0 and the enum options as their
            // integer values.
            configurationInstance[DgnTreeSupplierHelper.CONFIGURATION_INSTANCE_CO_ALLOW_EDITING].IntValue = (m_connectionOptions.AllowEditing  == false)? 0 : 1;
            configurationInstance[DgnTreeSupplierHelper.CONFIGURATION_INSTANCE_CO_CHANGE_NOTIFICATION].IntValue = (m_connectionOptions.ChangeNotifications == false)? 0 : 1 ;
            configurationInstance[DgnTreeSupplierHelper.CONFIGURATION_INSTANCE_CO_DISCOVER_COMPONENT_TYPES].IntValue = (int)m_connectionOptions.DiscoverComponentTypes;
            configurationInstance[DgnTreeSupplierHelper.CONFIGURATION_INSTANCE_CO_PROPERTY_ENABLER_SEARCH_SUPPORT].IntValue = (int)m_connectionOptions.PropertyEnablerSearchSupport;
            configurationInstance[DgnTreeSupplierHelper.CONFIGURATION_INSTANCE_CO_REFERENCE_MODEL_SCOPE].IntValue = (int)m_connectionOptions.ReferenceModelScope;

            // two of options are saved in separate properties
            SetPropertyValueFromPresentaionOptionsToTree(PRESENTATION_OPTIONS_MAXIMUM_NUMBER_OF_ITEMS, DgnTreeSupplierHelper.CONFIGURATION_INSTANCE_MAX_NUMBER_OF_ITEMS, configurationInstance, (IECInstance) PresentationOptions[0]);

            SetPropertyValueFromPresentaionOptionsToTree (PRESENTATION_OPTIONS_HIERARCHY_TYPE, DgnTreeSupplierHelper.CONFIGURATION_INSTANCE_HIERARCHY_TYPE, configurationInstance, (IECInstance) PresentationOptions[0]);

            // save the rest of the options into a list of nvps
            IECArrayValue arrayValue = (IECArrayValue)configurationInstance[DgnTreeSupplierHelper.CONFIGURATION_INSTANCE_PRESENTATION_OPTIONS];
                
            if (null != this.PresentationOptions && null != this.PresentationOptions[0])
                {
                // Each remaining property takes two consecutive array entries, name then string
                // value; for example SchemaShowing=2 and ClassShowing=3 fill index 0 with
                // SchemaShowing, 1 with "2", 2 with ClassShowing and 3 with "3".
                int index = 0;
                foreach (IECPropertyValue propertyValue in (IECInstance) PresentationOptions[0])
                    {
                    // max items and hierarchy are stored separately, skip them in this enumeration so they don't get saved twice
                    if (PRESENTATION_OPTIONS_MAXIMUM_NUMBER_OF_ITEMS == propertyValue.AccessString || PRESENTATION_OPTIONS_HIERARCHY_TYPE == propertyValue.AccessString)
                        {
                        continue;
                        }
                    arrayValue[index++].StringValue = propertyValue.AccessString;
                    arrayValue[index++].StringValue = propertyValue.StringValue;
                    }
                }

            // A missing search is stored as an empty string, which Activate and
            // DefinedSettingsStillValid treat as no search because they test with IsNullOrEmpty.
            string seriealizedSearch = "";

            // if there is a search save it
            if (null != m_serializedQuery)
                {
                seriealizedSearch = m_serializedQuery;
                }

            configurationInstance[DgnTreeSupplierHelper.CONFIGURATION_INSTANCE_QUERY].StringValue = seriealizedSearch;

            return configurationInstance;
            } // ---------------------------------------------------------------------------------
        /// <summary>
        /// Connect to the repository if the DgnTreeDefinition hasn't been activated already
        /// 
        /// We only connect to repositories that are activated by the user to avoid overhead from rebuilding tons of unused trees
        /// </summary>
        public override void Activate(ECSession session)
            {
            // Does nothing but time and log when a connection is already open. Otherwise it opens
            // a connection with the default-tree location or the stored one and the saved options,
            // then deserializes any saved search; a search that throws or comes back null closes
            // the connection, fires an error and returns before the tree is connected. On success
            // it sets listener options, installs the connection, sets node repopulation and fills
            // the selection node.
            RepositoryConnection repositoryConnection = null;
            ECQuery ecQuery = null;
            RepositoryIdentifier repositoryIdentifier = null;
            string exceptionErrorMessage = null;
            Exception exceptionThrown = null;
            Exception exceptionToValidate = null;
            
            m_hadDrag = false;

            // A null session throws before any timing starts.
            if (session == null)
                {
                throw ThrowingPolicy.Apply(new ArgumentNullException("session"));
                }
            
            // Timing covers the whole call, including the already-connected case, and is logged at
            // the end.
            Stopwatch sw = new Stopwatch();
            sw.Start();

            if (this.IsConnectionNullOrClosed)
                {
                RepositoryConnectionService repConnService = RepositoryConnectionServiceFactory.GetService();

                // Calling Open requires three things:
                // 
                // RepositoryIdentifier - information about the repository to connect to
                // ConnectionInfo - information about the database we connect to the repository through
                // session - a context that all operations within ECObjects will occur within - it enables nesting
                try
                    {
                    // If we are a defaultTreeDefinition - use the special [All datasources] smarts to create 
                    // the repositoryIdentifier
                    string location;
                    if (m_isDefaultTreeDefinition)
                        {
                        location = ECRepositoryConnectionHelper.BuildLocation("", "");
                        }
                    else
                        {
                        location = m_repositoryIdentifier.Location;
                        }

                    // A fresh identifier is built for each open, so the default tree can
                    // substitute its location without altering m_repositoryIdentifier.
                    repositoryIdentifier = new RepositoryIdentifier(m_repositoryIdentifier.ECPluginID, location, m_repositoryIdentifier.DisplayLabel, m_repositoryIdentifier.Description, m_repositoryIdentifier.ImageMoniker);

                    // This tree's extended parameters are wrapped with ExtendedParameters.Create
                    // and passed to the open call.
                    repositoryConnection = repConnService.Open(session, repositoryIdentifier, m_connectionOptions.ConnectionInfoObject, Bentley.Collections.ExtendedParameters.Create (this.ExtendedParameters));
                    }
                catch(Exception ex)
                    {
                    // An open failure is reported through the error event with its inner messages.
                    // Activation then goes on with a null connection: setup is skipped, but the ad
                    // hoc query is still removed and the time logged.
                    exceptionThrown = ex;
                    exceptionErrorMessage = exceptionThrown.Message;
                    Bentley.Exceptions.ExceptionPolicyConfiguration.AppendInnerExceptionMessage(ref exceptionErrorMessage, exceptionThrown);
                    this.FireErrorEvent(string.Format(CultureInfo.CurrentCulture, Resources.GetLocalizedString(LocalizedStrings.ExceptionCouldNotConnectToRepository), new object[] { exceptionErrorMessage }));
                    }

                // The connection will be null if the connectionOptions are incorrect or they have insufficient security to OpenRepository
                // since this occurs during the activation process we can't do much else but fail silently since user is selecting the tree	
                if (null != repositoryConnection)
                    {
                    if (!string.IsNullOrEmpty (m_serializedQuery))
                        {
                        ecQuery = null;
                        
                        if (!string.IsNullOrEmpty (m_serializedQuery))
                            {
                            try
                                {
                                // On an exception the just opened connection is closed and an
                                // error naming the tree is fired, leaving the tree without a
                                // connection.
                                ecQuery = Bentley.EC.Controls.ManageTreesDialog.DeserializeQueryFromString(m_serializedQuery, repositoryConnection);
                                }
                            catch (Exception ex)
                                {
                                exceptionToValidate = ex;
                                repConnService.Close(repositoryConnection, null);
                                string errorMessage = string.Format (CultureInfo.CurrentCulture, Resources.GetLocalizedString(LocalizedStrings.ExceptionSearchNotValidForRepositoryWithErrorMessage), TreeName, exceptionToValidate.Message);
                                this.FireErrorEvent(errorMessage);
           
                                return;
                                }
                            }

                        // Removing any existing entry first makes room for Add when a search is
                        // already stored.
                        if (null != ecQuery)
                            {
                            if (this.ExtendedParameters.ContainsKey (CONFIGURABLE_NAVIGATION_PROVIDER_QUERY))
                                {
                                this.ExtendedParameters.Remove (CONFIGURABLE_NAVIGATION_PROVIDER_QUERY);
                                }

                            this.ExtendedParameters.Add(CONFIGURABLE_NAVIGATION_PROVIDER_QUERY, ecQuery);
                            }
                        else
                            {
                            // A null search also closes the connection and fires a not-valid error
                            // before returning.
                            repConnService.Close(repositoryConnection, null);
                            string errorMessage = string.Format (CultureInfo.CurrentCulture, Resources.GetLocalizedString(LocalizedStrings.ExceptionSearchNotValidForRepository), TreeName);
                            this.FireErrorEvent(errorMessage);

                            return;
                            }
                        }
                        
                    //defect 225055
                    SetDefaultInstanceChangeEventOptions(repositoryConnection);
                    // The failure paths above return before this point, so a connection is
                    // installed only when the saved search, if any, deserialized.
                    this.SetConnection(repositoryConnection);
                    // enable tooltips (currently not supported by configurable navigation plugin)
                    base.NavigationTreeControl.ShowToolTips = true;

                    // When Module1.HasDuplicateModel returns true, both node repopulation and
                    // clearing child nodes on collapse are turned off; otherwise both are on.
                    bool hasDuplicateModel = Module1.HasDuplicateModel (repositoryConnection);
                    
                    // currently most users won't be editing.
                    // based on feedback from customers they prefer not a full update on every refresh.
                    base.NavigationTreeControl.RepopulateTreeNodes = (hasDuplicateModel == false);
                    // currently most users won't be editing.
                    // this has better performance
                    base.NavigationTreeControl.ClearChildNodesOnCollapse = (hasDuplicateModel == false);

                    // populate the selection node with the current selection(s)
                    HandleGraphicalElementSelectionChange(false, true);
                    }

                // remove the adhoc query - if the tree is ever refreshed we want to open the tree with the built search as the tree
                // definition.
                if (this.ExtendedParameters.ContainsKey(CONFIGURABLE_NAVIGATION_PROVIDER_ADHOC_QUERY))
                    {
                    // Runs whenever activation found no open connection, even if the open then
                    // failed.
                    this.ExtendedParameters.Remove(CONFIGURABLE_NAVIGATION_PROVIDER_ADHOC_QUERY);
                    }
                }

            sw.Stop();
            // Milliseconds times 0.001 gives seconds; with the "#.00" format 2350 ms prints as
            // 2.35 and 350 ms as .35, because the # digit drops a leading zero.
            Log.info(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Activated tree {0} in {1:#.00} seconds", this.TreeName, sw.ElapsedMilliseconds * 0.001));
            } // ---------------------------------------------------------------------------------
        /// <summary>
        /// Activates the group panel and updates the selection node if the selection changed while the tree was inactive
        /// </summary>
        public override void ActivateGroupPanel()
        {
            // Base activation runs first; the selection node is refreshed only when a selection
            // change arrived while the tree was inactive and a connection is open.
            base.ActivateGroupPanel();

            if (m_updateSelectioNodeOnGroupPanelExpand && !IsConnectionNullOrClosed)
                HandleGraphicalElementSelectionChange(false, true);
        }
        /// <summary>
        /// Lets the user choose new connection settings for the tree.
        /// </summary>
        public override void EditConnection ()
            {
            // With no connection yet it only activates and returns, so no dialog is shown.
            // Otherwise any pending search edit is settled first, and the user may cancel there.
            // The open control is seeded with the current plugin id, location and connection info.
            RepositoryConnection newConnection = null;
            Exception exceptionThrown = null;
            string errorMessage = null;

            if (null == this.Connection)
                {
                Activate(this.Session);
                return;
                }

            if (!SaveDefinedSearch())
                return;

            OpenRepositoryControl openRepositoryControl = new OpenRepositoryControl();
            openRepositoryControl.Session = this.Session;
            newConnection = null;

            string location = m_repositoryIdentifier.Location;
            // A tree on the active model location may not change its assigned data source.
            bool allowChangeOfAssignedDataSource = (location != ECRepositoryConnectionHelper.ActiveModelLocation);
            
            try
                {
                newConnection = openRepositoryControl.Open(m_repositoryIdentifier.ECPluginID, false, location, this.Connection.ConnectionInfo, false, allowChangeOfAssignedDataSource);
                }
            catch(Exception ex)
                {
                // The exception goes through the handling policy, is reported through the error
                // event, and is rethrown; the tree keeps its current connection.
                exceptionThrown = ex;
                Bentley.Exceptions.HandlingPolicy.Apply (exceptionThrown);
                errorMessage = exceptionThrown.Message;
                Bentley.Exceptions.ExceptionPolicyConfiguration.AppendInnerExceptionMessage(ref errorMessage, exceptionThrown);
                this.FireErrorEvent(Resources.GetLocalizedString(LocalizedStrings.TreeSupplierCouldNotConnectToRepository) + errorMessage);
                throw;
                }
            
            // A null result leaves the current connection in place.
            if (null != newConnection)
                {
                // if the user switched repository instances check the defined search for validity            
                if (!DefinedSettingsStillValid(newConnection))
                    {

                    // The saved search cannot be deserialized on the new connection. Yes drops it
                    // from ExtendedParameters, the saved string and the edit controls; No returns
                    // and keeps the old connection.
                    string caption = Resources.GetLocalizedString(LocalizedStrings.OptionsFormIncompatibleSearchWarningMessageTitle);
                    string text = Resources.GetLocalizedString (LocalizedStrings.OptionsFormIncompatibleSearchWarningMessageText);

                    if (DialogResult.Yes == MessageBox.Show (text, caption, 
                        MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1))
                        {
                        if (this.ExtendedParameters.ContainsKey(CONFIGURABLE_NAVIGATION_PROVIDER_QUERY))
                            {
                            this.ExtendedParameters.Remove(CONFIGURABLE_NAVIGATION_PROVIDER_QUERY);
                            }

                        m_serializedQuery = null;
                        this.ClearSearchControl();
                        }
                    else
                        {
                        return;
                        }
                    }

                // Reached only when the saved search works on the new connection or has been
                // dropped.
                SetNewConnection(newConnection);
                }
            } // ---------------------------------------------------------------------------------
        /// <summary>
        /// Returns the applicationTypes sent to EventCallback
        /// </summary>
        public override string [] ApplicationTypes
            {
            get
                {
                // Built on first access: the base types are copied and four event keys appended.
                // For example, three base types give a seven-element array with the new keys at
                // indices 3 to 6, and the array is cached in m_appTypes.
                if (null == m_appTypes)
                    {
                    string [] templateTypes = base.ApplicationTypes;
                    m_appTypes = new string [templateTypes.Length + 4];
                
                    Array.Copy(templateTypes, m_appTypes, templateTypes.Length);

                    m_appTypes [templateTypes.Length] = InstanceChangedEvent.ApplicationKey;
                    m_appTypes [templateTypes.Length + 1] = RepositoryEvent.APPLICATION;
                    m_appTypes [templateTypes.Length + 2] = NavigationEvent.APPLICATION;
                    m_appTypes [templateTypes.Length + 3] = QueryFormFileEvent.APPLICATION;
                    }

                return m_appTypes;
                }
            }
        /// <summary>
        /// Handles search file, repository refresh and instance change events for this tree
        /// </summary>
        /// <param name="application">human readable event type</param>
        /// <param name="hookCode">application hookcode that is broadcasted when event occured</param>
        /// <param name="args">argument to event containing payload if needed</param>
        /// <param name="returnCode">return code for the event</param>
        /// <returns>true to halt the exectionchain of events to continue in other objects</returns>
        public override bool EventCallback (string application, int hookCode, object args, ref int returnCode)
            {
            // Base handling runs first, and its result is returned unless a branch below handles
            // the event. Without an open connection nothing more is done. Query form save and open
            // are taken over for this tree's connection, a post-refresh for this connection
            // refreshes the tree, and instance changes update nodes. Returning true halts other
            // listeners; other hook codes under the query form application fall through to the
            // instance-change checks, which return the base result.
            bool retVal;

            retVal = base.EventCallback (application, hookCode, args, ref returnCode);

            if (this.IsConnectionNullOrClosed)
                return retVal;

            if (application == QueryFormFileEvent.APPLICATION)
                {
                if (hookCode == QUERY_FORM_FILE_SAVE_HOOK_CODE)
                    {
                    QueryFormSaveFileEvent saveEventArgs = null;
                    string fileName = null;
                    Exception exceptionThrown = null;
                    
                    try
                        {
                        // The cast is inside the try, so an unexpected argument type is shown as a
                        // save error and returns false.
                        saveEventArgs = (QueryFormSaveFileEvent)args;

                        // A save from a query form on another connection is left to other
                        // listeners.
                        if (saveEventArgs.RepositoryConnection != this.Connection)
                            return false;

                        // Only the file name part of the chosen path is passed on; any directory
                        // is dropped.
                        fileName = Path.GetFileName(saveEventArgs.Name);
                        MSDocumentManagerIntegration.SaveQueryToFile(saveEventArgs.Query, fileName);

                        // Tell queryForm that the event handled it thus preventing host from doing the save code
                        saveEventArgs.Handled = true;
                        return true;
                        }
                    catch (Exception ex)
                        {
                        exceptionThrown = ex;
                        // Failures are shown to the user rather than rethrown, and false lets
                        // other listeners try.
                        RightToLeftAwareMessageBox.Show(Resources.GetLocalizedString(LocalizedStrings.CannotSaveSearch) + "\n\n" + exceptionThrown.Message, Resources.GetLocalizedString(LocalizedStrings.Error),
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    
                    return false;
                    } // if SAVE
                else if (hookCode == QUERY_FORM_FILE_OPEN_HOOK_CODE)
                    {
                    QueryFormOpenFileEvent openEventArgs = null;
                    string openFileName = string.Empty;
                    Exception exceptionThrown = null;

                    try
                        {
                        openEventArgs = (QueryFormOpenFileEvent)args;

                        // An open for another connection is left to other listeners.
                        if (openEventArgs.RepositoryConnection != this.Connection)
                            return false;

                        // tell queryForm that the event handled it thus preventing host from doing the open code
                        openEventArgs.Handled = true;

                        openFileName = string.Empty;
                        // Handled is already true before this read, so a failing read shows an
                        // error and returns false with the event still marked handled.
                        openEventArgs.Query = MSDocumentManagerIntegration.OpenQueryFromFile(openEventArgs.RepositoryConnection, out openFileName);

                        return true;
                        }
                    catch (Exception ex)
                        {
                        exceptionThrown = ex;
                        RightToLeftAwareMessageBox.Show(Resources.GetLocalizedString(LocalizedStrings.CannotOpenSavedSearch) + "\n\n" + exceptionThrown.Message, Resources.GetLocalizedString(LocalizedStrings.Error),
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }

                    return false;
                    } // IF OPEN
                } // if QUERYFROMFILE
            else if (application == RepositoryEvent.APPLICATION)
            {
                if (hookCode == REFRESH_CONNECTION_POST_HOOK_CODE)
                    {
                    RepositoryConnection repConnection = ((RefreshConnectionPostEvent)args).RepositoryConnection;
                    // Only a refresh of this tree's own connection triggers a refresh.
                    if (base.Connection != repConnection)
                        return retVal;

                    Log.info(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Refreshing {0} TreeDefinition, because we got RefreshConnectionPostEvent for connection: '{1}'", this.TreeName, base.Connection.ToString()));

                    // refresh the tree
                    this.Refresh();
                    // Unlike RefreshTree, this direct Refresh does not fire the error event when
                    // it fails.
                    return true;
                    }
            } // if repository event

            InstanceChangeEventOptionsValues values;
            
            // The listener options set by SetDefaultInstanceChangeEventOptions decide whether
            // instance change events are handled at all.
            values = InstanceChangeEventOptions.GetInstanceChangeEventOptions(this.Connection).GetInstanceChangeEventOptionsById(INSTANCE_CHANGE_EVENT_LISTENER_ID);

            if (!values.ListenToInstanceChangeEvents)
                return retVal;

            // All filters below return the base result, so only a matching event for this
            // connection is claimed.
            if (application != InstanceChangedEvent.ApplicationKey)
                return retVal;

            if (hookCode != INSTANCE_CHANGED_HOOK_CODE)
                return retVal;

            // The argument is cast only after the application key and hook code have matched.
            InstanceChangedEventArguments instanceEventArgs = ((InstanceChangedEvent)args).Arguments;

            if (instanceEventArgs.Connection != this.Connection)
                return retVal;

            // ignore resource sourced events
            if ((ChangeClassification.Resource) == instanceEventArgs.ChangeClassification)
                return retVal;
            
            // Events not classified as resource changes are passed with the tree control to
            // ConfigurableECPluginTreeUpdateHelper.UpdateTree and reported as handled.
            ConfigurableECPluginTreeUpdateHelper.UpdateTree(this.NavigationTreeControl, instanceEventArgs);
            return true;
            } // ---------------------------------------------------------------------------------   
        /// <summary>
        /// Notifies the tree definition that the graphical selection in microstation has changed
        /// </summary>
        /// <param name="dragEvent"></param>
        public virtual void GraphicalElementSelectionChanged(bool dragEvent)
        {
            // An active tree updates its selection node at once, while an inactive one only sets a
            // flag that ActivateGroupPanel acts on when the panel is next activated.
            if (IsActive)
            {
                HandleGraphicalElementSelectionChange(dragEvent, true);
            }
            else
            {
                // update the selection node once the group panel is activated
                m_updateSelectioNodeOnGroupPanelExpand = true;
            }
        }
        #endregion //TreeDefinition methods
        #region Properties        
        /// <summary> 
        /// Returns the log
        /// </summary>
        public static Bentley.Logging.ILogger Log { get { return s_log; } }
        /// <summary>
        /// Returns the relative priority of this tree definition
        /// </summary>
        public override int OrderPriority { get { return base.OrderPriority / 2; } }
        /// 
        /// Set/Get value that determines whether the tree definition should show an 
        /// indefinite progress wait form or provide its own.
        /// 
        public override bool ShowWaitFormDuringRefresh { get { return m_showWaitFormDuringRefresh; } set { m_showWaitFormDuringRefresh = value; } }

        /// <summary>
        /// if true selection node will be enabled.  If false selection node will be disabled.
        /// </summary>
        public bool SelectionNodeEnabled {get {return m_isSelectionNodeEnabled;} set {m_isSelectionNodeEnabled = value;}}
        /// <summary>
        /// Sets the DgnECConnectionOptions used to establish the repository connection
        /// </summary>
        internal DgnECConnectionOptions ConnectionOptions { set {m_connectionOptions = value; } }
        #endregion //Properties

        /// <summary>
        /// Acts only when an open connection targets the active model location: it refreshes the
        /// connection's active model wrapper, marks the tree content out of date and closes the
        /// panel.
        /// </summary>
        internal void OnActiveModelChanged ()
        {
            if (!IsConnectionNullOrClosed)
            {
                RepositoryConnection connection = base.Connection;
                if (connection.RepositoryIdentifier.Location == ECRepositoryConnectionHelper.ActiveModelLocation)
                {
                    // Utils.GetDgnRepositoryConnection gives the connection object that holds the
                    // active model wrapper.
                    DgnRepositoryConnection dgnConnection = Utils.GetDgnRepositoryConnection(connection);
                    dgnConnection.RefreshActiveModelRefWrapper();
                    this.ContentOutOfDate = true;
                    ClosePanel();
                }
            }
        }
        }
    }
