/*
 * Builds the tree definition's options control. A presentation panel holds check boxes and a
 * maximum-item count, read from the first presentation-options instance. A search panel holds a
 * read-only query label and build and clear buttons. Every check box and the count report changes
 * to CheckOptionsControlState, and the show-classes box also drives its own handler. Before the
 * control is returned, both change flags are reset and the apply button is disabled, so only later
 * edits by the user enable applying.
 */
using System;
using System.Windows.Forms;
using Bentley.ECObjects.Instance;

namespace Bentley.DGNECPlugin
{
    // The options control of DgnTreeDefinition (GetOptionsControl), which the definition looks its children up in:
    // the tree presentation options (check boxes and the maximum number of items) and the defined search.
    public partial class DgnTreeDefinition
    {
        /// <summary>
        /// The control of the tree's options, set from its presentation options and search; a change enables the apply
        /// button (AcceptOptions applies them).
        /// </summary>
        public override Control GetOptionsControl (Control applyButton)
        {
            // A throwaway Button stands in when no apply button is passed, so later code can set
            // Enabled without a null check.
            m_applyButton = applyButton ?? new Button ();
            // Reset first so a query from an earlier call does not survive when the extended
            // parameters no longer hold one.
            m_ecQueryToModify = null;
            if (this.ExtendedParameters.ContainsKey (CONFIGURABLE_NAVIGATION_PROVIDER_QUERY))
                m_ecQueryToModify = (Bentley.EC.Persistence.Query.ECQuery)this.ExtendedParameters[CONFIGURABLE_NAVIGATION_PROVIDER_QUERY];

            UserControl options = new UserControl ();
            options.Name = "dgnTreeOptions_Control";

            Panel presentation = new Panel ();
            presentation.Name = "treePresentationOptions_Control";
            presentation.Dock = DockStyle.Top;
            presentation.Height = 200;
            // Only the first options instance is read; with none, every IntOption call returns its
            // default.
            IECInstance presentationOptions = (null != PresentationOptions && PresentationOptions.Count > 0) ? (IECInstance)PresentationOptions[0] : null;

            // Unchecked only for the value 1: the default 2, or any other value, leaves classes
            // shown.
            CheckBox showClasses = AddCheckBox (presentation, "showClasses_CheckBox", "Show classes", 1 != IntOption (presentationOptions, PRESENTATION_OPTIONS_CLASS_SHOWING, 2));
            showClasses.CheckedChanged += ShowClasses_GroupBox_CheckedChanged;
            AddCheckBox (presentation, "showSchemas_CheckBox", "Show schemas", 2 == IntOption (presentationOptions, PRESENTATION_OPTIONS_SHCEMA_SHOWING, 1));
            // Filtering and hierarchy depend on showing classes, so both start disabled when that
            // box starts unchecked.
            AddCheckBox (presentation, "filterClasses_CheckBox", "Filter classes", 1 == IntOption (presentationOptions, PRESENTATION_OPTIONS_CLASS_FILTERING, 2)).Enabled = showClasses.Checked;
            // Reads the same property as show classes: a stored 2 checks both boxes, while 0 shows
            // classes flat.
            AddCheckBox (presentation, "hierarchicalOrganization_CheckBox", "Hierarchical organization", 2 == IntOption (presentationOptions, PRESENTATION_OPTIONS_CLASS_SHOWING, 2)).Enabled = showClasses.Checked;
            AddCheckBox (presentation, "showRelationshipClasses_CheckBox", "Show relationship classes", 2 == IntOption (presentationOptions, PRESENTATION_OPTIONS_RELATIONSHIP_CLASS_SHOWING, 1));
            AddCheckBox (presentation, "showHiddenClasses_CheckBox", "Show hidden classes", 2 == IntOption (presentationOptions, PRESENTATION_OPTIONS_HIDDEN_FILTERING, 1));
            // Checked only for hierarchy type 0; the default 1 leaves it unchecked.
            AddCheckBox (presentation, "showAllRelatedItemsInHierarchy_CheckBox", "Show all related items in hierarchy", 0 == IntOption (presentationOptions, PRESENTATION_OPTIONS_HIERARCHY_TYPE, 1));

            NumericUpDown maximumNumberOfItems = new NumericUpDown ();
            maximumNumberOfItems.Name = "maximumNumberOfItems_numericUpDown";
            // Raised before Value is assigned, because NumericUpDown's default maximum of 100
            // would make a larger stored count throw.
            maximumNumberOfItems.Maximum = int.MaxValue;
            maximumNumberOfItems.Value = IntOption (presentationOptions, PRESENTATION_OPTIONS_MAXIMUM_NUMBER_OF_ITEMS, MaximumNumberOfItemsDefaultValue);
            maximumNumberOfItems.ValueChanged += CheckOptionsControlState;
            maximumNumberOfItems.Dock = DockStyle.Top;
            presentation.Controls.Add (maximumNumberOfItems);

            Panel search = new Panel ();
            search.Name = "search_Control";
            search.Dock = DockStyle.Top;
            TextBox queryLabel = new TextBox ();
            queryLabel.Name = "queryLabel_TextBox";
            queryLabel.ReadOnly = true;
            queryLabel.Dock = DockStyle.Top;
            Button buildSearch = new Button ();
            buildSearch.Name = "buildSearch_Button";
            buildSearch.Text = "Build Search";
            buildSearch.Click += BuildSearch_Button_Click;
            Button clearSearch = new Button ();
            clearSearch.Name = "clearSearch_Button";
            clearSearch.Text = "Clear Search";
            clearSearch.Click += ClearSearch_Button_Click;
            search.Controls.Add (queryLabel);
            search.Controls.Add (buildSearch);
            search.Controls.Add (clearSearch);

            options.Controls.Add (search);
            options.Controls.Add (presentation);
            m_optionsControl = options;

            SetUIForDefinedSearch (null != m_ecQueryToModify);
            // Clearing is possible only when a query came in through the extended parameters.
            clearSearch.Enabled = null != m_ecQueryToModify;
            // Initial values were assigned before any handler was attached, so these flags only
            // carry over state from an earlier call.
            m_searchControlStateChanged = false;
            m_optionControlStateChanged = false;
            m_applyButton.Enabled = false;
            return options;
        }

        CheckBox AddCheckBox (Control parent, string name, string text, bool isChecked)
        {
            CheckBox checkBox = new CheckBox ();
            checkBox.Name = name;
            checkBox.Text = text;
            // Set before CheckedChanged is subscribed, so the initial value is not counted as a
            // user change.
            checkBox.Checked = isChecked;
            checkBox.Dock = DockStyle.Top;
            checkBox.CheckedChanged += CheckOptionsControlState;
            parent.Controls.Add (checkBox);
            return checkBox;
        }

        static int IntOption (IECInstance presentationOptions, string propertyName, int defaultValue)
        {
            // A class without the property yields the default instead of indexing an unknown
            // property; a missing or null value does too.
            if (null == presentationOptions || null == presentationOptions.ClassDefinition[propertyName])
                return defaultValue;
            IECPropertyValue value = presentationOptions[propertyName];
            return (null == value || value.IsNull) ? defaultValue : value.IntValue;
        }
    }
}
