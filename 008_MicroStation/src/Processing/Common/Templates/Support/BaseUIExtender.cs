/*
 * Builds the right-click menu entries that a template data grid shows for its selected rows. Each
 * Add...MenuEntries method serves one kind of item (named tool, tool separator, named tool
 * reference, user menu, context menu). Most of them first read the ECInstance of BaseClassName
 * from the first selected tree node, then branch on ItemTypesToDisplay. Property-specific requests
 * add Remove or navigation entries, category-specific requests add entries at top level, and
 * all-entries requests nest them under an "Add" parent. Each entry carries the requestor, the
 * clicked value, the descriptor, the grid and the shared m_extender, and groups use separate
 * numeric sort bands.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.UI;
using Bentley.Windowing;
using Bentley.MicroStation.WinForms.ECPropertyPane;

namespace Bentley.MicroStation.Templates.Support
    {
    /// <summary>
    /// Base class for data grid user interface extensions.
    /// </summary>    
    public partial class BaseUIExtender : IUIExtender
        {
        private partial class ToolSettingsMenuProvider : IECContextMenuProvider
            {
            /// <summary>
            /// Adds one entry per lock setting, 19 in all, under parent, or at top level when
            /// parent is null. An entry is enabled only when enableEntries holds and either several
            /// tools are selected or the instance does not yet define that lock. For a single tool,
            /// locks it already has therefore show as disabled.
            /// </summary>
            private void AddMenuItemsForLocksCategory(ContextMenuEntryArray menuEntries, string include, IECContextMenuEntry parent, IECPropertyValue firstValue, ECEnumerablePropertyDescriptor propDescr, TemplateDataGrid dataGridControl, bool enableEntries, bool multipleToolsSelected, IECInstance instance, string requestor, int sortValue)
                {  
                // sortValue is pre-decremented before every call, so the entries get consecutive
                // values just below the base. From the base of 98999 they run from 98998 for
                // Association down to 98980 for TrueScaleCells. Reordering these calls changes
                // each entry's sort value, because each value depends on how many calls come
                // before it.
                AddMenuEntry(menuEntries, null, "ToolSetting_Association", "MENU_Association", --sortValue, enableEntries && (multipleToolsSelected || !IsPropertyDefined(instance, "Locks.Association")), false, false, parent, requestor, firstValue, propDescr, dataGridControl, this.m_extender);
                AddMenuEntry(menuEntries, null, "ToolSetting_Snap", "MENU_Snap", --sortValue, enableEntries && (multipleToolsSelected || !IsPropertyDefined(instance, "Locks.Snap")), false, false, parent, requestor, firstValue, propDescr, dataGridControl, this.m_extender);
                AddMenuEntry(menuEntries, null, "ToolSetting_Grid", "MENU_Grid", --sortValue, enableEntries && (multipleToolsSelected || !IsPropertyDefined(instance, "Locks.Grid")), false, false, parent, requestor, firstValue, propDescr, dataGridControl, this.m_extender);
                AddMenuEntry(menuEntries, null, "ToolSetting_Unit", "MENU_Unit", --sortValue, enableEntries && (multipleToolsSelected || !IsPropertyDefined(instance, "Locks.Unit")), false, false, parent, requestor, firstValue, propDescr, dataGridControl, this.m_extender);
                AddMenuEntry(menuEntries, null, "ToolSetting_AngleLock", "MENU_LockAngle", --sortValue, enableEntries && (multipleToolsSelected || !IsPropertyDefined(instance, "Locks.Angle")), false, false, parent, requestor, firstValue, propDescr, dataGridControl, this.m_extender);
                AddMenuEntry(menuEntries, null, "ToolSetting_TextNode", "MENU_TextNode", --sortValue, enableEntries && (multipleToolsSelected || !IsPropertyDefined(instance, "Locks.TextNode")), false, false, parent, requestor, firstValue, propDescr, dataGridControl, this.m_extender);
                AddMenuEntry(menuEntries, null, "ToolSetting_Axis", "MENU_Axis", --sortValue, enableEntries && (multipleToolsSelected || !IsPropertyDefined(instance, "Locks.Axis")), false, false, parent, requestor, firstValue, propDescr, dataGridControl, this.m_extender);
                AddMenuEntry(menuEntries, null, "ToolSetting_Scale", "MENU_Scale", --sortValue, enableEntries && (multipleToolsSelected || !IsPropertyDefined(instance, "Locks.Scale")), false, false, parent, requestor, firstValue, propDescr, dataGridControl, this.m_extender);
                AddMenuEntry(menuEntries, null, "ToolSetting_GraphicGroup", "MENU_GraphicGroup", --sortValue, enableEntries && (multipleToolsSelected || !IsPropertyDefined(instance, "Locks.GraphicGroup")), false, false, parent, requestor, firstValue, propDescr, dataGridControl, this.m_extender);
                AddMenuEntry(menuEntries, null, "ToolSetting_Level", "MENU_Level", --sortValue, enableEntries && (multipleToolsSelected || !IsPropertyDefined(instance, "Locks.Level")), false, false, parent, requestor, firstValue, propDescr, dataGridControl, this.m_extender);
                AddMenuEntry(menuEntries, null, "ToolSetting_FenceOverlap", "MENU_FenceOverlap", --sortValue, enableEntries && (multipleToolsSelected || !IsPropertyDefined(instance, "Locks.FenceOverlap")), false, false, parent, requestor, firstValue, propDescr, dataGridControl, this.m_extender);
                AddMenuEntry(menuEntries, null, "ToolSetting_FenceClip", "MENU_FenceClip", --sortValue, enableEntries && (multipleToolsSelected || !IsPropertyDefined(instance, "Locks.FenceClip")), false, false, parent, requestor, firstValue, propDescr, dataGridControl, this.m_extender);
                AddMenuEntry(menuEntries, null, "ToolSetting_FenceVoid", "MENU_FenceVoid", --sortValue, enableEntries && (multipleToolsSelected || !IsPropertyDefined(instance, "Locks.FenceVoid")), false, false, parent, requestor, firstValue, propDescr, dataGridControl, this.m_extender);
                AddMenuEntry(menuEntries, null, "ToolSetting_CellStretch", "MENU_CellStretch", --sortValue, enableEntries && (multipleToolsSelected || !IsPropertyDefined(instance, "Locks.CellStretch")), false, false, parent, requestor, firstValue, propDescr, dataGridControl, this.m_extender);
                AddMenuEntry(menuEntries, null, "ToolSetting_Construction", "MENU_Construction", --sortValue, enableEntries && (multipleToolsSelected || !IsPropertyDefined(instance, "Locks.Construction")), false, false, parent, requestor, firstValue, propDescr, dataGridControl, this.m_extender);
                AddMenuEntry(menuEntries, null, "ToolSetting_Isometric", "MENU_Isometric", --sortValue, enableEntries && (multipleToolsSelected || !IsPropertyDefined(instance, "Locks.Isometric")), false, false, parent, requestor, firstValue, propDescr, dataGridControl, this.m_extender);
                AddMenuEntry(menuEntries, null, "ToolSetting_UseAnnotationScale", "MENU_UseAnnotationScale", --sortValue, enableEntries && (multipleToolsSelected || !IsPropertyDefined(instance, "Locks.UseAnnotationScale")), false, false, parent, requestor, firstValue, propDescr, dataGridControl, this.m_extender);
                AddMenuEntry(menuEntries, null, "ToolSetting_SharedCells", "MENU_SharedCells", --sortValue, enableEntries && (multipleToolsSelected || !IsPropertyDefined(instance, "Locks.SharedCells")), false, false, parent, requestor, firstValue, propDescr, dataGridControl, this.m_extender);
                // This last call gives the group its lowest value, base minus 19. Any entry added
                // here takes the next lower value, and the band has room for under 1000 entries
                // before it reaches the next group's base.
                AddMenuEntry(menuEntries, null, "ToolSetting_TrueScaleCells", "MENU_TrueScaleCells", --sortValue, enableEntries && (multipleToolsSelected || !IsPropertyDefined(instance, "Locks.TrueScaleCells")), false, false, parent, requestor, firstValue, propDescr, dataGridControl, this.m_extender);
                }
            
            /// <summary>
            /// Dispatches on the exact, case-sensitive category name and adds that category's
            /// entries at top level (parent null). Each group starts from its own base: Settings
            /// 99999, Locks 98999, ProcessingData 97999, General 96999, ItemSettings 95999. An
            /// unknown category adds nothing. includeProperty is forwarded unchanged to the four
            /// group helpers.
            /// </summary>
            private void AddMenuItemsForCategory(ContextMenuEntryArray menuEntries, string category, string includeProperty, IECPropertyValue firstValue, ECEnumerablePropertyDescriptor propDescr, TemplateDataGrid control, bool enableEntries, bool multipleToolsSelected, IECInstance instance, string requestor)
                {
                // The separate if statements act as exclusive branches, because one string can
                // equal only one of these names.
                if (category.Equals("Settings"))
                    AddMenuItemsForSettingsCategory(menuEntries, includeProperty, null, firstValue, propDescr, control, enableEntries, multipleToolsSelected, instance, requestor, 99999);

                if (category.Equals("Locks"))
                    AddMenuItemsForLocksCategory(menuEntries, includeProperty, null, firstValue, propDescr, control, enableEntries, multipleToolsSelected, instance, requestor, 98999);

                if (category.Equals("ProcessingData"))
                    AddMenuItemsForProcessingDataCategory(menuEntries, includeProperty, null, firstValue, propDescr, control, enableEntries, multipleToolsSelected, instance, requestor, 97999);

                if (category.Equals("General"))
                    AddMenuItemsForGeneralDataCategory(menuEntries, includeProperty, null, firstValue, propDescr, control, enableEntries, multipleToolsSelected, instance, requestor, 96999);
					
                // ItemSettings is a single entry rather than a group. It is disabled whenever more
                // than one tool is selected, unlike the lock entries, which stay enabled for
                // multiple selections.
                if (category.Equals("ItemSettings"))            
                    AddMenuEntry(menuEntries, null, "ToolSetting_ItemSettings", "MENU_ToolSetting_ItemSettings", 95999, enableEntries && !multipleToolsSelected, false, false, null, requestor, firstValue, propDescr, control, this.m_extender);
                }

            /// <summary>
            /// Builds the full nested Add menu: four submenus (settings, locks, general data,
            /// command data), each filled by its category helper, followed by an ItemSettings
            /// entry. All of them hang under one Add parent. Each submenu is added to menuEntries
            /// before its children, and the children receive the submenu as their parent so they
            /// nest under it.
            /// </summary>
            private void AddAllMenuItems(ContextMenuEntryArray menuEntries, IECPropertyValue firstValue, ECEnumerablePropertyDescriptor propDescr, TemplateDataGrid control, bool enableEntries, bool multipleToolsSelected, IECInstance instance, string requestor, ContextMenuEntryArray menuCollection)
                {
                // If menuCollection already holds an entry named Add, these items nest into it
                // instead of creating a second Add menu. A found entry is not added to menuEntries
                // again.
                IECContextMenuEntry parent = ECPropertyPane.FindContextMenuEntryByName(menuCollection, "Add");
                // Only when no Add entry exists is a new one made, with sort value 100999,
                // numerically above every band used beneath it.
                if (null == parent)
                    {
                    // We need to create our parent
                    parent = new ToolSettingsMenuEntry("Add", GetString("Add"), 100999, true, false, false, null, requestor, firstValue, propDescr, control, this.m_extender);
                    menuEntries.Add(parent);
                    }

                // Each submenu's sort value equals the base its children count down from. In this
                // method general data gets the 97xxx band and command data the 96xxx band, the
                // reverse of the bases AddMenuItemsForCategory passes for General and
                // ProcessingData.
                IECContextMenuEntry settings = new ToolSettingsMenuEntry("ToolSetting_Settings", GetString("MENU_ToolSetting_Settings"), 99999, true, false, false, parent, requestor, firstValue, propDescr, control, this.m_extender);
                menuEntries.Add(settings);
                AddMenuItemsForSettingsCategory(menuEntries, null, settings, firstValue, propDescr, control, enableEntries, multipleToolsSelected, instance, requestor, 99999);
                    
                IECContextMenuEntry locks = new ToolSettingsMenuEntry("ToolSetting_Locks", GetString("MENU_ToolSetting_Locks"), 98999, true, false, false, parent, requestor, firstValue, propDescr, control, this.m_extender);
                menuEntries.Add(locks);
                AddMenuItemsForLocksCategory(menuEntries, null, locks, firstValue, propDescr, control, enableEntries, multipleToolsSelected, instance, requestor, 98999);
                
                IECContextMenuEntry tool = new ToolSettingsMenuEntry("Tool_GeneralData", GetString("MENU_Tool_GeneralData"), 97999, true, false, false, parent, requestor, firstValue, propDescr, control, this.m_extender);
                menuEntries.Add(tool);
                AddMenuItemsForGeneralDataCategory(menuEntries, null, tool, firstValue, propDescr, control, enableEntries, multipleToolsSelected, instance, requestor, 97999);

                IECContextMenuEntry command = new ToolSettingsMenuEntry("Tool_CommandData", GetString("MENU_Tool_CommandData"), 96999, true, false, false, parent, requestor, firstValue, propDescr, control, this.m_extender);
                menuEntries.Add(command);
                AddMenuItemsForProcessingDataCategory(menuEntries, null, command, firstValue, propDescr, control, enableEntries, multipleToolsSelected, instance, requestor, 96999);
                
                string menuStr = TemplateExtensionManager.GetLocalizedString("MENU_ToolSetting_ItemSettings");
                
                // Here ItemSettings is enabled by enableEntries alone, so unlike the category path
                // it stays enabled when several tools are selected. Its value of 95999 lies below
                // the command-data band.
                menuEntries.Add(new ToolSettingsMenuEntry("ToolSetting_ItemSettings", menuStr, 95999, enableEntries, false, false, parent, requestor, firstValue, propDescr, control, this.m_extender));
                
                }

            /// <summary>
            /// Produces the entries for a named tool. Nothing is added when no row is selected or
            /// when the first selected node has no instance of BaseClassName. Only the first node's
            /// instance is consulted, while the total selection count decides
            /// multipleToolsSelected.
            /// </summary>
            private void AddNamedToolMenuEntries(ContextMenuEntryArray menuEntries, ItemTypesToDisplay displayType, string requestor, string category,
                ICustomTypeDescriptor typeDescriptor, IECPropertyValue firstValue, ECEnumerablePropertyDescriptor propDescr,
                TemplateDataGrid dataGridControl, ContextMenuEntryArray menuCollection
                )
                {
                // With more than one selected node, lock entries stay enabled even if the first
                // tool defines them, and the category-path ItemSettings entry is disabled.
                bool multipleToolsSelected = (dataGridControl.SelectedDataTreeNodes.Count > 1);
                if (0 != dataGridControl.SelectedDataTreeNodes.Count)
                    {
                    IECInstance instance = (dataGridControl.SelectedDataTreeNodes[0] as ECXDataTreeNode).GetECInstanceByClassName(BaseClassName);
                    
                    if (null != instance)
                        {
                        switch (displayType)
                            {
                            case ItemTypesToDisplay.PropertySpecificEntries:
                                {
                                // Remove is offered for the listed optional NamedTool properties,
                                // for anything in the Settings or Locks categories, and for the
                                // ItemSettings property. For example, right-clicking
                                // NamedTool.HelpID gets Remove, while other NamedTool properties
                                // outside these categories get no entry. The comparisons are exact
                                // and case-sensitive.
                                if (firstValue.AccessString.Equals("NamedTool.ToolDisplay")
                                    || firstValue.AccessString.Equals("NamedTool.Dimension")
                                    || firstValue.AccessString.Equals("NamedTool.ToolType")
                                    || firstValue.AccessString.Equals("NamedTool.ShowHideCriteria")
                                    || firstValue.AccessString.Equals("NamedTool.HelpID")
                                    || firstValue.AccessString.Equals("NamedTool.HideCriteria")
                                    || firstValue.AccessString.Equals("NamedTool.EnableDisableCriteria")
                                    || firstValue.AccessString.Equals("NamedTool.ToggleStateCriteria")
                                    || firstValue.AccessString.Equals("NamedTool.ProcessingData.DefaultTemplate")
                                    || firstValue.AccessString.Equals("NamedTool.ProcessingData.TemplatePath")
                                    || category.Equals("Settings")
                                    || category.Equals("Locks")
                                    || firstValue.Property.Name.Equals("ItemSettings"))
                                    {
                                    // The sort value 1000*100 is 100000, which lies between the
                                    // settings band top of 99999 and the Add parent's 100999.
                                    string menuStr = TemplateExtensionManager.GetLocalizedString("MENU_Remove");
                                    menuEntries.Add(
                                        new ToolSettingsMenuEntry("Remove", menuStr, 1000*100, true, false, false, null, requestor, firstValue, propDescr, dataGridControl, this.m_extender)
                                        );
                                    }

                                break;
                                } 
                            case ItemTypesToDisplay.CategorySpecificEntries:
                                {
                                // Category entries are built with enableEntries forced to true.
                                // Each entry's enable state then depends only on the selection
                                // count and on what the instance already defines.
                                AddMenuItemsForCategory(menuEntries, category, null, firstValue, propDescr, dataGridControl, true /*always*/, multipleToolsSelected, instance, requestor);
                                break;
                                }
                            case ItemTypesToDisplay.AllEntries:
                                {
                                // The whole Add tree is built with the same forced flag.
                                // menuCollection is passed along so that an existing Add entry can
                                // be reused.
                                AddAllMenuItems(menuEntries, firstValue, propDescr, dataGridControl, true, multipleToolsSelected, instance, requestor, menuCollection);
                                break;
                                }
                            }
                        }
                    }
                }

            /// <summary>
            /// Produces the entries for a tool separator. It requires at least one selected node
            /// and reads both the instance and the handler minor id from the first node. Nothing is
            /// added when that node has no instance of BaseClassName.
            /// </summary>
            private void AddToolSeparatorMenuEntries(ContextMenuEntryArray menuEntries, ItemTypesToDisplay displayType, string requestor, string category,
                ICustomTypeDescriptor typeDescriptor, IECPropertyValue firstValue, ECEnumerablePropertyDescriptor propDescr,
                TemplateDataGrid dataGridControl, ContextMenuEntryArray menuCollection
                )
                {

                if (dataGridControl.SelectedDataTreeNodes.Count >= 1)
                    {
                    ECXDataTreeNode node = (dataGridControl.SelectedDataTreeNodes[0] as ECXDataTreeNode);
                    IECInstance instance = node.GetECInstanceByClassName(BaseClassName);
                    
                    if (null != instance)
                        {
                        // handlerIdMinor comes from the node's parent tree and is used only by the
                        // tool-container helper below.
                        int handlerIdMinor = node.ParentTree.HandlerIdMinor;
                        bool multipleToolsSelected = (dataGridControl.SelectedDataTreeNodes.Count > 1);
                        
                        switch (displayType)
                            {
                            case ItemTypesToDisplay.PropertySpecificEntries:
                                {
                                // The clicked property's name serves as the category for the
                                // container entries, using base 94999, below all of the named-tool
                                // bands. These entries are added for every property, and Remove is
                                // added as well only for the show/hide criteria.
                                AddMenuItemsForToolContainerCategory(menuEntries, firstValue.Property.Name, null, firstValue, propDescr, dataGridControl, true /*always*/, multipleToolsSelected, instance, requestor, handlerIdMinor, 94999);
                                if (firstValue.AccessString.Equals("ToolSeparator.ShowHideCriteria"))
                                    {
                                    // Remove here has sort value 999, far below the 100000 that
                                    // named tools use for the same entry.
                                    string menuStr = TemplateExtensionManager.GetLocalizedString("MENU_Remove");
                                    menuEntries.Add(
                                        new ToolSettingsMenuEntry("Remove", menuStr, 999, true, false, false, null, requestor, firstValue, propDescr, dataGridControl, this.m_extender)
                                        );
                                    }
                                break;
                                }
                            case ItemTypesToDisplay.CategorySpecificEntries:
                                {
                                // This single top-level entry is enabled only for a single
                                // selection whose instance has no ShowHideCriteria value yet.
                                // Criteria therefore cannot be added twice, or added to several
                                // separators at once, from this menu.
                                AddMenuEntry(menuEntries, null, "ToolSeparatorData_ShowHideCriteria", "MENU_ShowHideCriteria", 99999, !multipleToolsSelected && !IsValueDefined(instance, "ToolSeparator.ShowHideCriteria"), false, false, null, requestor, firstValue, propDescr, dataGridControl, this.m_extender);
                                break;
                                }
                            case ItemTypesToDisplay.AllEntries:
                                {
                                // Unlike AddAllMenuItems, this always creates a fresh Add parent
                                // at 100999 and does not look in menuCollection for an existing
                                // one.
                                IECContextMenuEntry addMenu = new ToolSettingsMenuEntry("Add", GetString("MENU_Add"), 100999, true, false, false, null, requestor, firstValue, propDescr, dataGridControl, this.m_extender);
                                menuEntries.Add(addMenu);

                                // This uses the same entry and enable rule as the category case,
                                // nested under the new Add parent.
                                AddMenuEntry(menuEntries, null, "ToolSeparatorData_ShowHideCriteria", "MENU_ShowHideCriteria", 99999, !multipleToolsSelected && !IsValueDefined(instance, "ToolSeparator.ShowHideCriteria"), false, false, addMenu, requestor, firstValue, propDescr, dataGridControl, this.m_extender);
                                break;
                                }
                            }
                        }
                    }
                }

            /// <summary>
            /// Offers navigation to a referenced tool. It needs exactly one selected node, a
            /// displayType whose underlying integer value is zero, and a clicked property named
            /// ToolPath. No instance lookup is made, so the entry depends only on the clicked
            /// value.
            /// </summary>
            private void AddNamedToolRefMenuEntries(ContextMenuEntryArray menuEntries, ItemTypesToDisplay displayType, string requestor, string category, 
                ICustomTypeDescriptor typeDescriptor, IECPropertyValue firstValue, ECEnumerablePropertyDescriptor propDescr, 
                TemplateDataGrid dataGridControl, ContextMenuEntryArray menuCollection)
                {
                if (1 == dataGridControl.SelectedDataTreeNodes.Count)
                    {
                    if (0 == (int)displayType)
                        {
                        if (firstValue.Property.Name.Equals("ToolPath"))
                            {
                            // The entry gets id ProcessingData_ToolPath and sort value 1999, and
                            // it is always enabled at top level.
                            string menuStr = TemplateExtensionManager.GetLocalizedString("MENU_NavigateToTool");
                            menuEntries.Add(
                                new ToolSettingsMenuEntry("ProcessingData_ToolPath", menuStr, 1999, true, false, false, null, requestor, firstValue, propDescr, dataGridControl, this.m_extender)
                                );
                            }
                        }
                    }
                }
                        
            /// <summary>
            /// Produces the user-menu entries and requires exactly one selected node with an
            /// instance of BaseClassName. Property requests may add Remove and then stop. Category
            /// requests add the two criteria entries at top level, and all-entries requests nest
            /// them under a new Add parent. Any other displayType adds nothing.
            /// </summary>
            private void AddUserMenuMenuEntries(ContextMenuEntryArray menuEntries, ItemTypesToDisplay displayType, string requestor, string category, ICustomTypeDescriptor typeDescriptor, IECPropertyValue firstValue, ECEnumerablePropertyDescriptor propDescr, TemplateDataGrid dataGridControl, ContextMenuEntryArray menuCollection)
                {
                if (dataGridControl.SelectedDataTreeNodes.Count == 1)
                    {
                    IECInstance instance = (dataGridControl.SelectedDataTreeNodes[0] as ECXDataTreeNode).GetECInstanceByClassName(BaseClassName);
                    if (null != instance)
                        {
                        // On the category path parent stays null, which is what places the two
                        // criteria entries at top level.
                        IECContextMenuEntry parent = null;
                        switch (displayType)
                            {
                            case ItemTypesToDisplay.PropertySpecificEntries:
                                {
                                // Remove appears only when the clicked property is one of the two
                                // criteria properties.
                                if (firstValue.Property.Name.Equals("EnableDisableCriteria") || firstValue.Property.Name.Equals("ShowHideCriteria"))
                                    {
                                    string menuStr = TemplateExtensionManager.GetLocalizedString("MENU_Remove");
                                    menuEntries.Add(
                                        new ToolSettingsMenuEntry("Remove", menuStr, 999, true, false, false, null, requestor, firstValue, propDescr, dataGridControl, this.m_extender)
                                        );
                                    }

                                // Returning rather than breaking keeps the add-criteria entries
                                // out of the property-level menu, whichever property was clicked.
                                return;
                                } 
                            case ItemTypesToDisplay.CategorySpecificEntries:
                                {
                                // Adding parents menu
                                break;
                                }
                            case ItemTypesToDisplay.AllEntries:
                                {
                                // Adding child menu
                                parent = new ToolSettingsMenuEntry("Add", GetString("MENU_Add"), 100999, true, false, false, null, requestor, firstValue, propDescr, dataGridControl, this.m_extender);
                                menuEntries.Add(parent);
                                break;
                                }
                            default:
                                // A displayType outside the three handled cases leaves without
                                // adding anything.
                                return;
                            }
                        // Each criteria entry is enabled only while the instance has no value for
                        // it; for example, once UserMenu.ShowHideCriteria is set, this entry shows
                        // as disabled. Sort values 998 and 997 put show/hide numerically above
                        // enable/disable, and both below Remove at 999.
                        AddMenuEntry(menuEntries, null, "AddMenuShowHideCriteria", "MENU_ShowHideCriteria", 998, !IsValueDefined(instance, "UserMenu.ShowHideCriteria"), false, false, parent, requestor, firstValue, propDescr, dataGridControl, this.m_extender);
                        AddMenuEntry(menuEntries, null, "AddMenuDisableCriteria", "MENU_EnableDisableCriteria", 997, !IsValueDefined(instance, "UserMenu.EnableDisableCriteria"), false, false, parent, requestor, firstValue, propDescr, dataGridControl, this.m_extender);
                        }
                    }
                }

            /// <summary>
            /// Follows the same structure as the user-menu method but tests the ContextMenu
            /// criteria properties. Its entries carry AddContextMenu ids that are distinct from the
            /// user-menu ids.
            /// </summary>
            private void AddContextMenuMenuEntries(ContextMenuEntryArray menuEntries, ItemTypesToDisplay displayType, string requestor, string category, ICustomTypeDescriptor typeDescriptor, IECPropertyValue firstValue, ECEnumerablePropertyDescriptor propDescr, TemplateDataGrid dataGridControl, ContextMenuEntryArray menuCollection)
                {
                if (dataGridControl.SelectedDataTreeNodes.Count == 1)
                    {
                    IECInstance instance = (dataGridControl.SelectedDataTreeNodes[0] as ECXDataTreeNode).GetECInstanceByClassName(BaseClassName);
                    if (null != instance)
                        {
                        IECContextMenuEntry parent = null;
                        switch (displayType)
                            {
                            case ItemTypesToDisplay.PropertySpecificEntries:
                                {
                                if (firstValue.Property.Name.Equals("EnableDisableCriteria") || firstValue.Property.Name.Equals("ShowHideCriteria"))
                                    {
                                    string menuStr = TemplateExtensionManager.GetLocalizedString("MENU_Remove");
                                    menuEntries.Add(
                                        new ToolSettingsMenuEntry("Remove", menuStr, 999, true, false, false, null, requestor, firstValue, propDescr, dataGridControl, this.m_extender)
                                        );
                                    }

                                // Returning here keeps the add-criteria entries out of the
                                // property-level menu, matching the user-menu method.
                                return;
                                } 
                            case ItemTypesToDisplay.CategorySpecificEntries:
                                {
                                // Adding parents menu
                                break;
                                }
                            case ItemTypesToDisplay.AllEntries:
                                {
                                // Adding child menu
                                parent = new ToolSettingsMenuEntry("Add", GetString("MENU_Add"), 100999, true, false, false, null, requestor, firstValue, propDescr, dataGridControl, this.m_extender);
                                menuEntries.Add(parent);
                                break;
                                }
                            default:
                                // A displayType outside the three handled cases adds nothing.
                                return;
                            }
                        // Each entry is enabled only while the corresponding ContextMenu criteria
                        // value is absent from the instance, and its sort values match those of
                        // the user-menu entries.
                        AddMenuEntry(menuEntries, null, "AddContextMenuShowHideCriteria", "MENU_ShowHideCriteria", 998, !IsValueDefined(instance, "ContextMenu.ShowHideCriteria"), false, false, parent, requestor, firstValue, propDescr, dataGridControl, this.m_extender);
                        AddMenuEntry(menuEntries, null, "AddContextMenuDisableCriteria", "MENU_EnableDisableCriteria", 997, !IsValueDefined(instance, "ContextMenu.EnableDisableCriteria"), false, false, parent, requestor, firstValue, propDescr, dataGridControl, this.m_extender);
                        }
                    }
                }
            }
        }
    }
