/*
 * Builds the tool-settings context-menu entries for tool data. The general-data helper adds a
 * fixed list of entries under a parent, each enabled only when a single tool is selected and its
 * property is not yet set. The tool-container method works from the first selected node's
 * instance. In property-specific mode it offers Remove for a set ToolContainer value; otherwise it
 * finds or creates the Add parent and delegates to the container category.
 */
using System;
using System.ComponentModel;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.UI;

namespace Bentley.MicroStation.Templates.Support
{
    public partial class BaseUIExtender
    {
        private partial class ToolSettingsMenuProvider
        {
            /// <summary>
            /// Allow the user to add property values for the tool's general data using the context menu.
            /// </summary>
            private void AddMenuItemsForGeneralDataCategory(ContextMenuEntryArray menuEntries, string include, IECContextMenuEntry parent, IECPropertyValue firstValue, ECEnumerablePropertyDescriptor propDescr,
                TemplateDataGrid dataGridControl, bool enableEntries, bool multipleToolsSelected, IECInstance instance, string requestor, int sortValue)
            {
                // Priority starts one below sortValue and drops by one per row, so the entries
                // keep the table's order. For example, a sortValue of 500 gives priorities 499
                // down to 493.
                int priority = sortValue - 1;
                // Each row holds the entry name, the localized label key, and the access string
                // checked for an existing value.
                string[,] entries = {
                    { "ToolData_ToolDisplayLabel", "MENU_ToolDisplayLabel", "NamedTool.ToolDisplay" },
                    { "ToolData_ToolTypeLabel", "MENU_ToolTypeLabel", "NamedTool.ToolType" },
                    { "ToolData_Dimension", "MENU_Dimension", "NamedTool.Dimension" },
                    { "ToolData_ShowHideCriteria", "MENU_ShowHideCriteria", "NamedTool.ShowHideCriteria" },
                    { "ToolData_EnableDisableCriteria", "MENU_EnableDisableCriteria", "NamedTool.EnableDisableCriteria" },
                    { "ToolData_ToggleStateCriteria", "MENU_ToggleStateCriteria", "NamedTool.ToggleStateCriteria" },
                    { "ToolData_HelpID", "MENU_HelpID", "NamedTool.HelpID" },
                };
                // An entry is enabled only if enableEntries is true, one tool is selected, and its
                // property is not yet defined on the instance.
                for (int i = 0; i < entries.GetLength(0); i++, priority--)
                    AddMenuEntry(menuEntries, null, entries[i, 0], entries[i, 1], priority,
                        enableEntries && !multipleToolsSelected && !IsValueDefined(instance, entries[i, 2]), false, false, parent,
                        requestor, firstValue, propDescr, dataGridControl, m_extender);
            }

            /// <summary>
            /// The tool container's entries: remove a value, or add the values of the container's category.
            /// </summary>
            private void AddToolContainerMenuEntries(ContextMenuEntryArray menuEntries, ItemTypesToDisplay displayType, string requestor, string category,
                ICustomTypeDescriptor typeDescriptor, IECPropertyValue firstValue, ECEnumerablePropertyDescriptor propDescr,
                TemplateDataGrid dataGridControl, ContextMenuEntryArray menuCollection)
            {
                // With nothing selected, no entries are added.
                if (0 == dataGridControl.SelectedDataTreeNodes.Count)
                    return;
                ECXDataTreeNode node = dataGridControl.SelectedDataTreeNodes[0] as ECXDataTreeNode;
                // Nodes without an instance of the base class get no entries.
                IECInstance instance = node.GetECInstanceByClassName(BaseClassName);
                if (null == instance)
                    return;
                bool multipleToolsSelected = (dataGridControl.SelectedDataTreeNodes.Count > 1);
                // The handler minor id of the node's tree is passed on to the container category
                // entries.
                int handlerIdMinor = node.ParentTree.HandlerIdMinor;

                // In property-specific mode, the only possible entry is Remove, at priority
                // 100000. It appears only when the clicked value is a non-null ToolContainer
                // property.
                if (ItemTypesToDisplay.PropertySpecificEntries == displayType)
                {
                    if (null != firstValue && firstValue.AccessString.StartsWith("ToolContainer.") && !firstValue.IsNull)
                        menuEntries.Add(new ToolSettingsMenuEntry("Remove", TemplateExtensionManager.GetLocalizedString("MENU_Remove"), 1000 * 100, true, false, false, null, requestor, firstValue, propDescr, dataGridControl, this.m_extender));
                    return;
                }

                // Reuses an Add entry already present in the collection, so the menu holds one Add
                // parent; a new one is given priority 100999.
                IECContextMenuEntry parent = ECPropertyPane.FindContextMenuEntryByName(menuCollection, "Add");
                if (null == parent)
                {
                    parent = new ToolSettingsMenuEntry("Add", GetString("Add"), 100999, true, false, false, null, requestor, firstValue, propDescr, dataGridControl, this.m_extender);
                    menuEntries.Add(parent);
                }
                AddMenuItemsForToolContainerCategory(menuEntries, null, parent, firstValue, propDescr, dataGridControl, true, multipleToolsSelected, instance, requestor, handlerIdMinor, 99999);
            }
        }
    }
}
