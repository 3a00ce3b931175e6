/*
 * Builds the right-click menu entries that a TemplateDataGrid shows when the "ToolBox_Editor"
 * requestor asks for a menu over selected tree nodes. GetMenuItems first checks the selection: the
 * control must be a TemplateDataGrid, at least one node must be selected, no node may be
 * read-only, and every node must share one UIType read from its BaseClassName instance. It then
 * works out whether the menu is for a single property, a category or the whole node, and passes an
 * empty entry array to the helper for that UIType. The helpers shown here require exactly one
 * selected node and add Remove, Add and Add-submenu entries, some of whose enabled flags depend on
 * values already in the instance. Each entry is a ToolSettingsMenuEntry that carries the
 * requestor, the clicked property value, its descriptor, the grid and the extender given to the
 * provider, so that the entry has the context it needs when it is chosen.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;

using Microsoft.Win32;

using System.Windows.Forms;
using System.Windows.Forms.Design;

using Bentley.ECObjects;
using Bentley.ECObjects.UI;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.XML;

using Bentley.MicroStation;
using Bentley.MicroStation.Templates.Support; 


namespace Bentley.MicroStation.Templates.Support
{
    public partial class BaseUIExtender : IUIExtender
    {
        private partial class ToolSettingsMenuEntry : ECContextMenuEntry
        {
            /// <summary>
            /// Extender handed down from the provider that created this entry; every entry built in
            /// this provider receives the same m_extender.
            /// </summary>
            ICustomizeExtender m_extender;
            /// <summary>
            /// Requestor string passed to GetMenuItems; in the paths shown it is always
            /// "ToolBox_Editor", because no entries are built for any other requestor.
            /// </summary>
            string m_requestor;
            /// <summary>
            /// Property value the menu was opened on; it is null when the menu is for a category or
            /// for the whole node.
            /// </summary>
            IECPropertyValue m_firstPropertyValue;
            /// <summary>
            /// Descriptor of the property the menu was opened on, stored next to
            /// m_firstPropertyValue.
            /// </summary>
            ECEnumerablePropertyDescriptor m_propDescr;
            /// <summary>
            /// Grid whose selected nodes the menu was built for.
            /// </summary>
            TemplateDataGrid m_DataGridControl;

            /// <summary>
            /// The first seven parameters go straight to the ECContextMenuEntry base; the last five
            /// are only stored on this entry so they are available later when the entry is used.
            /// </summary>
            public ToolSettingsMenuEntry
            (
                string name,
                string displayLabel,
                int priority,
                bool enabled,
                bool breakBefore,
                bool breakAfter,
                IECContextMenuEntry parentEntry,
                string requestor,
                IECPropertyValue firstPropertyValue,
                ECEnumerablePropertyDescriptor propertyDescriptor,
                TemplateDataGrid dataGridControl,
                ICustomizeExtender extender
            ) :
                base (name, displayLabel, priority, enabled, breakBefore, breakAfter, parentEntry)
            {
                // These are plain assignments with no null checks, so a null argument is simply
                // stored as null.
                m_requestor = requestor;
                m_firstPropertyValue = firstPropertyValue;
                m_propDescr = propertyDescriptor;
                m_DataGridControl = dataGridControl;
                m_extender = extender;
            }


        }

        // An implementation of IECContextMenuProvider so that we can direct our own menus and 
        //  submenus
        private partial class ToolSettingsMenuProvider : IECContextMenuProvider
        {
            /// <summary>
            /// One provider serves every menu request for this extender; the extender is later
            /// copied into each ToolSettingsMenuEntry that the provider creates.
            /// </summary>
            public ToolSettingsMenuProvider (ICustomizeExtender extender)
            {
                // Keeps the extender so that each Add-helper can pass m_extender to the entries it
                // builds.
                m_extender = extender;
            }

            /// <summary>
            /// Returning null means this provider adds nothing. An empty array is also possible: a
            /// helper can return without adding entries, for example when more than one node is
            /// selected.
            /// </summary>
            public virtual IECContextMenuEntry[] GetMenuItems
            (
                string requestor,
                string controlType,
                bool isEditingValue,
                string category,
                ICustomTypeDescriptor typeDescriptor,
                IECPropertyValue firstPropertyValue,
                ECEnumerablePropertyDescriptor propertyDescriptor,
                object control,
                ContextMenuEntryArray menuCollection
            )
            {
                // The cast uses as, so a control of any other type becomes null and is rejected by
                // the next check without throwing.
                TemplateDataGrid dataGridControl = control as TemplateDataGrid;

                // Menus are built only for TemplateDataGrid controls, because the helpers read
                // SelectedDataTreeNodes from the grid.
                if (null == dataGridControl)
                    return null;

                // Both the null check and the count check are needed before iterating; with
                // nothing selected the method falls through to the final return null.
                if ((null != dataGridControl.SelectedDataTreeNodes) && (0 != dataGridControl.SelectedDataTreeNodes.Count))
                {
                    // The requestor is compared to "ToolBox_Editor" with ==, which is an ordinal
                    // comparison for strings. While a value is being edited in place, no menu is
                    // offered.
                    if (requestor == "ToolBox_Editor" && isEditingValue == false)
                    {
                        // Stays null until the first node is examined; after that it holds the
                        // UIType that every later node must match.
                        string uiType = null;

                        // ensure that all of the selected ECXDataTreeNodes are of the same type
                        foreach (ECXDataTreeNode selectedNode in dataGridControl.SelectedDataTreeNodes)
                        {
                            // A single read-only node cancels the menu for the whole selection,
                            // even if the other selected nodes are writable.
                            if (selectedNode.IsReadOnly)
                                return null;

                            // Each node is asked for its own instance, so mixed selections are
                            // checked node by node rather than judged by the first node alone.
                            IECInstance typeInstance = selectedNode.GetECInstanceByClassName (BaseClassName);

                            // if this instance doesn't have .UIType, it's not ready for us
                            if (null == typeInstance)
                                return null;

                            // String.Empty is passed as the fallback argument of
                            // GetInstanceStringValue for the UIType value.
                            string selectedNodeUIType = ECInstanceHelper.GetInstanceStringValue (typeInstance, "UIType", String.Empty);

                            // the first selected node determines the UIType
                            if (null == uiType)
                            {
                                // The first node only sets the reference value; continue skips the
                                // comparison, which would trivially succeed for it.
                                uiType = selectedNodeUIType;
                                // Without this continue, the first node would be compared against
                                // itself.
                                continue;
                            }

                            // The comparison is case-sensitive and ordinal. For example, a
                            // NamedTool node selected together with a UserMenu node stops the menu
                            // here, so no entries are shown for a mixed selection.
                            if (!uiType.Equals(selectedNodeUIType))
                                return null;
                        }

                        // create/extend a menu for this instance, according to uiType
                        ContextMenuEntryArray menuEntries = new ContextMenuEntryArray ();

                        // The default applies whenever a property value was clicked. Worked cases:
                        // property value present gives PropertySpecificEntries; no property value
                        // with a type descriptor gives CategorySpecificEntries; neither gives
                        // AllEntries.
                        ItemTypesToDisplay displayType = ItemTypesToDisplay.PropertySpecificEntries;

                        // Both branches leave PropertySpecificEntries in place when
                        // firstPropertyValue is non-null, so the type descriptor matters only when
                        // no property was clicked.
                        if (null == typeDescriptor)
                        {
                            // determine entries based on property
                            if (null == firstPropertyValue)
                                displayType = ItemTypesToDisplay.AllEntries;
                        }
                        else
                        {
                            // When a type descriptor is present but no property was clicked, the
                            // menu targets the category rather than the whole node.
                            if (null == firstPropertyValue)
                                displayType = ItemTypesToDisplay.CategorySpecificEntries;
                        }

                        // Each branch sends the same arguments to the helper for its UIType, and
                        // the helpers add to menuEntries. The comparisons are exact and
                        // case-sensitive.
                        if (uiType.Equals("NamedTool"))
                        {
                            // Fills menuEntries for NamedTool nodes.
                            AddNamedToolMenuEntries (menuEntries, displayType, requestor, category, typeDescriptor, firstPropertyValue, propertyDescriptor, dataGridControl, menuCollection);
                        }
                        else if (uiType.Equals("NamedToolRef"))
                        {
                            // Fills menuEntries for NamedToolRef nodes.
                            AddNamedToolRefMenuEntries (menuEntries, displayType, requestor, category, typeDescriptor, firstPropertyValue, propertyDescriptor, dataGridControl, menuCollection);
                        }
                        else if (uiType.Equals("ToolContainer"))
                        {
                            // Fills menuEntries for ToolContainer nodes.
                            AddToolContainerMenuEntries (menuEntries, displayType, requestor, category, typeDescriptor, firstPropertyValue, propertyDescriptor, dataGridControl, menuCollection);
                        }
                        else if (uiType.Equals("UserMenu"))
                        {
                            // Fills menuEntries for UserMenu nodes.
                            AddUserMenuMenuEntries (menuEntries, displayType, requestor, category, typeDescriptor, firstPropertyValue, propertyDescriptor, dataGridControl, menuCollection);
                        }
                        else if (uiType.Equals("UserMenuItem"))
                        {
                            // Call a function that will populate the menu
                            AddUserMenuItemMenuEntries (menuEntries, displayType, requestor, category, typeDescriptor, firstPropertyValue, propertyDescriptor, dataGridControl, menuCollection);
                        }
                        else if (uiType.Equals("ContextMenu"))
                        {
                            // Fills menuEntries for ContextMenu nodes.
                            AddContextMenuMenuEntries (menuEntries, displayType, requestor, category, typeDescriptor, firstPropertyValue, propertyDescriptor, dataGridControl, menuCollection);
                        }
                        else if (uiType.Equals("ContextMenuItem"))
                        {
                            // Call a function that will populate the menu
                            AddContextMenuItemMenuEntries (menuEntries, displayType, requestor, category, typeDescriptor, firstPropertyValue, propertyDescriptor, dataGridControl, menuCollection);
                        }
                        else if (uiType.Equals("ContextContainer"))
                        {
                            // Call a function that will populate the menu
                            AddContextContainerMenuEntries (menuEntries, displayType, requestor, category, typeDescriptor, firstPropertyValue, propertyDescriptor, dataGridControl, menuCollection);
                        }
                        else if (uiType.Equals("ToolSeparator"))
                        {
                            // Fills menuEntries for ToolSeparator nodes.
                            AddToolSeparatorMenuEntries (menuEntries, displayType, requestor, category, typeDescriptor, firstPropertyValue, propertyDescriptor, dataGridControl, menuCollection);
                        }
                        else if (uiType.Equals("ApplicationToolRef"))
                        {
                            // Call a function that will populate the menu
                            AddApplicationToolRefMenuEntries(menuEntries, displayType, requestor, category, typeDescriptor, firstPropertyValue, propertyDescriptor, dataGridControl, menuCollection);
                        }
                        else
                        {
                            // An unrecognised UIType gets no menu from this provider, rather than
                            // an empty one.
                            return null;
                        }

                        // Whatever the helper added is returned, even if that is nothing; an empty
                        // array is returned instead of null in that case.
                        return menuEntries.ToArray ();
                    }
                }

                // Reached when nothing is selected, or when the requestor or editing state does
                // not qualify.
                return null;
            }


            /// <summary>
            /// Handles UserMenuItem nodes. The type value read from the instance decides which Add
            /// entries appear, and the current values decide which of those entries are enabled.
            /// </summary>
            void AddUserMenuItemMenuEntries
            (
                ContextMenuEntryArray menuEntries,
                ItemTypesToDisplay displayType,
                string requestor,
                string category,
                ICustomTypeDescriptor typeDescriptor,
                IECPropertyValue firstValue,
                ECEnumerablePropertyDescriptor propDescr,
                TemplateDataGrid dataGridControl,
                ContextMenuEntryArray menuCollection
            )
            {
                // Only a single selected node gets entries here. With several UserMenuItem nodes
                // selected, GetMenuItems returns an empty array.
                if (1 != dataGridControl.SelectedDataTreeNodes.Count)
                    return;

                // The cast to ECXDataTreeNode matches the loop in GetMenuItems, which has already
                // read every selected node as that type.
                IECInstance instance = ((ECXDataTreeNode)(dataGridControl.SelectedDataTreeNodes[0])).GetECInstanceByClassName (BaseClassName);

                // GetMenuItems has already rejected nodes without this instance, so this check is
                // a second guard against a null instance.
                if (null == instance)
                    return;

                // Defaults to 0 when no value is supplied. In the branches below, 3 adds the icon
                // entries and any non-zero value adds the enable/disable and mark entries.
                int type = ECInstanceHelper.GetInstanceIntValue (instance, "UserMenuItem.Type", 0);

                // Stays null except in AllEntries mode. It is passed as the parent argument of
                // each AddMenuEntry call below.
                IECContextMenuEntry addMenu = null;

                // No case handles any other ItemTypesToDisplay value, so such a value would add
                // nothing.
                switch (displayType)
                {
                    // This case is reached only when GetMenuItems had a non-null
                    // firstPropertyValue, so reading firstValue.Property is safe here.
                    case ItemTypesToDisplay.PropertySpecificEntries:
                        {
                            // Only handle a single property for each Setting definition
                            if (firstValue.Property.Name.Equals("Icon") && 3 == type 
                                ||
                                (   firstValue.Property.Name.Equals ("ShowMarkCriteria") 
                                ||  firstValue.Property.Name.Equals ("ShowHideCriteria") 
                                ||  firstValue.Property.Name.Equals ("EnableDisableCriteria")
                                )
                            )                        
                            {
                                // Because && binds tighter than ||, Remove is offered for Icon
                                // only when type is 3. It is offered for ShowMarkCriteria,
                                // ShowHideCriteria and EnableDisableCriteria whatever the type.
                                // For example, Icon with type 1 gets no entry.
                                string localizedString = TemplateExtensionManager.GetLocalizedString ("MENU_Remove");
                                // The Remove entry has no parent, so it sits at the top level of
                                // the menu.
                                menuEntries.Add
                                (
                                    new ToolSettingsMenuEntry
                                    (
                                        "Remove",
                                        localizedString,
                                        999,
                                        true,
                                        false,
                                        false,
                                        null,
                                        requestor,
                                        firstValue,
                                        propDescr,
                                        dataGridControl,
                                        m_extender
                                    )
                                );
                            }
                            // No Add entries are offered when a single property was clicked.
                            break;
                        }

                    // Category and whole-node menus share the Add entries. They differ only in
                    // whether a top-level Add parent entry is created first.
                    case ItemTypesToDisplay.CategorySpecificEntries:
                    // The AllEntries value also falls into the shared block below.
                    case ItemTypesToDisplay.AllEntries:
                        {
                            // Only the whole-node menu gets the "Add" entry, and the later entries
                            // hang under it. In category mode addMenu stays null.
                            if (ItemTypesToDisplay.AllEntries == displayType)
                            {
                                // This entry is built directly, with priority 100999, and becomes
                                // the parent passed to each AddMenuEntry call below.
                                addMenu = new ToolSettingsMenuEntry
                                (
                                    "Add",
                                    GetString ("MENU_Add"),
                                    100999,
                                    true,
                                    false,
                                    false,
                                    null,
                                    requestor,
                                    firstValue,
                                    propDescr,
                                    dataGridControl,
                                    m_extender
                                ); 

                                // The parent entry is added to menuEntries itself; the later
                                // entries only receive it as their parent argument.
                                menuEntries.Add (addMenu);
                            }

                            // The icon entry is offered only for type 3, which is the same type
                            // that allows removing the Icon property above.
                            if (3 == type)
                            {
                                // enabled is the negation of the IsValueDefined result for the
                                // icon's NamedToolType path. The entry is still added when
                                // disabled, so it shows but cannot be chosen.
                                bool enabled = !IsValueDefined (instance, "UserMenuItem.CmdMenuItem.Icon.NamedToolType");

                                // null is passed as the second argument, and addMenu as the
                                // parent; the priorities run from 998 down to 995 in this method.
                                AddMenuEntry
                                (
                                    menuEntries,
                                    null,
                                    "AddMenuIcon",
                                    "MENU_MenuIcon",
                                    998,
                                    enabled,
                                    false,
                                    false,
                                    addMenu,
                                    requestor,
                                    firstValue,
                                    propDescr,
                                    dataGridControl,
                                    m_extender
                                );
                            }

                            {
                                // The ShowHideCriteria entry is added for every type value, with
                                // enabled derived in the same way from its own path.
                                bool enabled = !IsValueDefined (instance, "UserMenuItem.ShowHideCriteria");

                                // Priority 997 and the "MENU_ShowHideCriteria" key are passed
                                // along with the same context as the other entries.
                                AddMenuEntry
                                (
                                    menuEntries,
                                    null,
                                    "AddMenuItemShowHideCriteria",
                                    "MENU_ShowHideCriteria",
                                    997,
                                    enabled,
                                    false,
                                    false,
                                    addMenu,
                                    requestor,
                                    firstValue,
                                    propDescr,
                                    dataGridControl,
                                    m_extender
                                );
                            }

                            // With type 0, only the ShowHideCriteria entry, plus Add in whole-node
                            // mode, remains.
                            if ( 0 != type)      // only show these for Tools or Tool References
                            {
                                // enabled is reused for both entries in this block. Each value is
                                // computed just before the call that uses it.
                                bool enabled = !IsValueDefined (instance, "UserMenuItem.EnableDisableCriteria");

                                // The entry name is "AddMenuItemDisableCriteria", while its label
                                // key is "MENU_EnableDisableCriteria".
                                AddMenuEntry
                                (
                                    menuEntries,
                                    null,
                                    "AddMenuItemDisableCriteria",
                                    "MENU_EnableDisableCriteria",
                                    996,
                                    enabled,
                                    false,
                                    false,
                                    addMenu,
                                    requestor,
                                    firstValue,
                                    propDescr,
                                    dataGridControl,
                                    m_extender
                                );

                                // The flag is recomputed for the mark criteria path, so the second
                                // entry does not inherit the first entry's state.
                                enabled = !IsValueDefined (instance, "UserMenuItem.ShowMarkCriteria");

                                // Priority 995 is the lowest of the Add-submenu entries in this
                                // method.
                                AddMenuEntry
                                (
                                    menuEntries,
                                    null,
                                    "AddMenuItemMarkCriteria",
                                    "MENU_ShowMarkCriteria",
                                    995,
                                    enabled,
                                    false,
                                    false,
                                    addMenu,
                                    requestor,
                                    firstValue,
                                    propDescr,
                                    dataGridControl,
                                    m_extender
                                ); 
                            }
                            // Ends the shared category and whole-node block.
                            break;
                        }
                }
            }



            /// <summary>
            /// Handles ContextContainer nodes. It has no property case, so nothing is added when a
            /// single property was clicked.
            /// </summary>
            void AddContextContainerMenuEntries
            (
                ContextMenuEntryArray menuEntries,
                ItemTypesToDisplay displayType,
                string requestor,
                string category,
                ICustomTypeDescriptor typeDescriptor,
                IECPropertyValue firstValue,
                ECEnumerablePropertyDescriptor propDescr,
                TemplateDataGrid dataGridControl,
                ContextMenuEntryArray menuCollection
            )
            {
                // As in the other helpers, menus are built only for a single selected node.
                if (1 != dataGridControl.SelectedDataTreeNodes.Count)
                    return;

                // The instance is fetched again from the first and only selected node.
                IECInstance instance = ((ECXDataTreeNode)(dataGridControl.SelectedDataTreeNodes[0])).GetECInstanceByClassName (BaseClassName);

                // Returns without adding entries if the node has no such instance.
                if (null == instance)
                    return;

                // When ContainsPrimitiveValue is true for ContextFolderLoadMode, the method adds
                // nothing, so the load-rule entry is not offered. It is therefore always added as
                // enabled below.
                if (ECInstanceHelper.ContainsPrimitiveValue (instance, "ContextContainer.ContextFolderLoadMode"))
                    return;

                // Stays null unless the whole-node menu creates its Add parent.
                IECContextMenuEntry addMenu = null;

                // A PropertySpecificEntries value matches no case, which leaves menuEntries empty.
                switch (displayType)
                {
                    // Category and whole-node menus both reach the load-rule entry.
                    case ItemTypesToDisplay.CategorySpecificEntries:
                    // AllEntries shares the same block.
                    case ItemTypesToDisplay.AllEntries:
                        {
                            // Only the whole-node menu gets the top-level "Add" parent.
                            if (ItemTypesToDisplay.AllEntries == displayType)
                            {
                                // Priority 100999, enabled, and no parent of its own.
                                addMenu = new ToolSettingsMenuEntry
                                (
                                    "Add",
                                    GetString ("MENU_Add"),
                                    100999,
                                    true,
                                    false,
                                    false,
                                    null,
                                    requestor,
                                    firstValue,
                                    propDescr,
                                    dataGridControl,
                                    m_extender
                                ); 

                                // Added at the top level; the entry below receives it as its
                                // parent.
                                menuEntries.Add (addMenu);
                            }

                            // Enabled is hard-coded to true, because the early return above
                            // already covers the case where the load mode is present.
                            AddMenuEntry
                            (
                                menuEntries,
                                null,
                                "AddContextLoadRule",
                                "MENU_ContextFolderLoadMode",
                                998,
                                true,
                                false,
                                false,
                                addMenu,
                                requestor,
                                firstValue,
                                propDescr,
                                dataGridControl,
                                m_extender
                            );

                            // Ends the shared block for category and whole-node menus.
                            break;
                        }
                }
            }


            /// <summary>
            /// Handles ContextMenuItem nodes and follows the same pattern as the UserMenuItem
            /// helper. Here a mark expression takes the place of the mark criteria, and the
            /// enable/disable entry is not limited by type.
            /// </summary>
            void AddContextMenuItemMenuEntries
            (
                ContextMenuEntryArray menuEntries,
                ItemTypesToDisplay displayType,
                string requestor,
                string category,
                ICustomTypeDescriptor typeDescriptor,
                IECPropertyValue firstValue,
                ECEnumerablePropertyDescriptor propDescr,
                TemplateDataGrid dataGridControl,
                ContextMenuEntryArray menuCollection
            )
            {
                // With more than one node selected, nothing is added here.
                if (1 != dataGridControl.SelectedDataTreeNodes.Count)
                    return;

                // Reads the instance of the single selected node.
                IECInstance instance = ((ECXDataTreeNode)(dataGridControl.SelectedDataTreeNodes[0])).GetECInstanceByClassName (BaseClassName);

                // Returns if that instance is missing.
                if (null == instance)
                    return;

                // Defaults to 0. Only the value 3 changes the result here, by allowing the icon
                // entries.
                int type = ECInstanceHelper.GetInstanceIntValue (instance, "ContextMenuItem.Type", 0);

                // Stays null except in whole-node mode.
                IECContextMenuEntry addMenu = null;

                // Only the property, category and whole-node cases are handled.
                switch (displayType)
                {
                    // firstValue is non-null in this case, as GetMenuItems guarantees.
                    case ItemTypesToDisplay.PropertySpecificEntries:
                        {
                            // Only handle a single property for each Setting definition
                            if (firstValue.Property.Name.Equals("Icon") && 3 == type 
                                ||
                                (firstValue.Property.Name.Equals ("ShowHideCriteria") 
                                || firstValue.Property.Name.Equals ("MarkExpression") 
                                || firstValue.Property.Name.Equals ("EnableDisableCriteria"))
                            )                        {
                                // Because && binds tighter than ||, Icon needs type 3, while
                                // ShowHideCriteria, MarkExpression and EnableDisableCriteria get
                                // Remove for any type.
                                string localizedString = TemplateExtensionManager.GetLocalizedString ("MENU_Remove");
                                // The Remove entry is top-level with priority 999.
                                menuEntries.Add
                                (
                                    new ToolSettingsMenuEntry
                                    (
                                        "Remove",
                                        localizedString,
                                        999,
                                        true,
                                        false,
                                        false,
                                        null,
                                        requestor,
                                        firstValue,
                                        propDescr,
                                        dataGridControl,
                                        m_extender
                                    )
                                );
                            }
                            // No Add entries are offered for a single property.
                            break;
                        }

                    // Category and whole-node menus share the Add entries.
                    case ItemTypesToDisplay.CategorySpecificEntries:
                    // AllEntries falls into the same block.
                    case ItemTypesToDisplay.AllEntries:
                        {
                            // Only the whole-node menu gets the "Add" parent entry.
                            if (ItemTypesToDisplay.AllEntries == displayType)
                            {
                                // Priority 100999; this entry becomes the parent for the entries
                                // below.
                                addMenu = new ToolSettingsMenuEntry
                                (
                                    "Add",
                                    GetString ("MENU_Add"),
                                    100999,
                                    true,
                                    false,
                                    false,
                                    null,
                                    requestor,
                                    firstValue,
                                    propDescr,
                                    dataGridControl,
                                    m_extender
                                ); 

                                // The parent is itself added to menuEntries.
                                menuEntries.Add (addMenu);
                            }

                            // The icon entry is added only for type 3.
                            if (3 == type)
                            {
                                // The entry shows disabled when IsValueDefined reports the icon's
                                // NamedToolType path.
                                bool enabled = !IsValueDefined (instance, "ContextMenuItem.CmdMenuItem.Icon.NamedToolType");

                                // Priority 998, under addMenu.
                                AddMenuEntry
                                (
                                    menuEntries,
                                    null,
                                    "AddContextMenuIcon",
                                    "MENU_MenuIcon",
                                    998,
                                    enabled,
                                    false,
                                    false,
                                    addMenu,
                                    requestor,
                                    firstValue,
                                    propDescr,
                                    dataGridControl,
                                    m_extender
                                );
                            }

                            {
                                // Added for every type value; it is enabled unless IsValueDefined
                                // reports ShowHideCriteria.
                                bool enabled = !IsValueDefined (instance, "ContextMenuItem.ShowHideCriteria");

                                // Priority 997.
                                AddMenuEntry
                                (
                                    menuEntries,
                                    null,
                                    "AddContextMenuItemShowHideCriteria",
                                    "MENU_ShowHideCriteria",
                                    997,
                                    enabled,
                                    false,
                                    false,
                                    addMenu,
                                    requestor,
                                    firstValue,
                                    propDescr,
                                    dataGridControl,
                                    m_extender
                                );
                            }

                            {
                                // Unlike UserMenuItem, there is no type check here, so type 0 also
                                // gets these two entries.
                                bool enabled = !IsValueDefined (instance, "ContextMenuItem.EnableDisableCriteria");

                                // Priority 996, named "AddContextMenuItemDisableCriteria".
                                AddMenuEntry
                                (
                                    menuEntries,
                                    null,
                                    "AddContextMenuItemDisableCriteria",
                                    "MENU_EnableDisableCriteria",
                                    996,
                                    enabled,
                                    false,
                                    false,
                                    addMenu,
                                    requestor,
                                    firstValue,
                                    propDescr,
                                    dataGridControl,
                                    m_extender
                                );

                                // enabled is recomputed for the MarkExpression path before its
                                // entry is built.
                                enabled = !IsValueDefined (instance, "ContextMenuItem.MarkExpression");

                                // Priority 995, with the "MENU_MenuMarkExpression" label key.
                                AddMenuEntry
                                (
                                    menuEntries,
                                    null,
                                    "AddContextMenuItemMarkExpression",
                                    "MENU_MenuMarkExpression",
                                    995,
                                    enabled,
                                    false,
                                    false,
                                    addMenu,
                                    requestor,
                                    firstValue,
                                    propDescr,
                                    dataGridControl,
                                    m_extender
                                );
                            }
                            // Ends the shared block.
                            break;
                        }
                }
            }

            /// <summary>
            /// Handles ApplicationToolRef nodes: a Remove entry for any clicked property, and one
            /// ShowHideCriteria entry in the Add menus.
            /// </summary>
            void AddApplicationToolRefMenuEntries
            (
                ContextMenuEntryArray menuEntries,
                ItemTypesToDisplay displayType,
                string requestor,
                string category,
                ICustomTypeDescriptor typeDescriptor,
                IECPropertyValue firstValue,
                ECEnumerablePropertyDescriptor propDescr,
                TemplateDataGrid dataGridControl,
                ContextMenuEntryArray menuCollection
            )
            {
                // Requires exactly one selected node.
                if (1 != dataGridControl.SelectedDataTreeNodes.Count)
                    return;

                // Reads that node's instance, which is used only for the enabled check below.
                IECInstance instance = ((ECXDataTreeNode)(dataGridControl.SelectedDataTreeNodes[0])).GetECInstanceByClassName (BaseClassName);

                // Returns without entries if the instance is missing.
                if (null == instance)
                    return;

                // Stays null except in whole-node mode.
                IECContextMenuEntry addMenu = null;

                // Handles the three display types in two groups.
                switch (displayType)
                {
                    // Unlike the other helpers, this case does not check the property name, so any
                    // clicked property gets Remove.
                    case ItemTypesToDisplay.PropertySpecificEntries:
                        {
                            {
                                // The label comes from TemplateExtensionManager.GetLocalizedString
                                // rather than from GetString, which the Add label uses.
                                string localizedString = TemplateExtensionManager.GetLocalizedString ("MENU_Remove");
                                // The Remove entry is top-level with priority 100000, where the
                                // other helpers use 999.
                                menuEntries.Add
                                (
                                    new ToolSettingsMenuEntry
                                    (
                                        "Remove",
                                        localizedString,
                                        100000,
                                        true,
                                        false,
                                        false,
                                        null,
                                        requestor,
                                        firstValue,
                                        propDescr,
                                        dataGridControl,
                                        m_extender
                                    )
                                );
                            }
                            // Nothing else is offered for a single property.
                            break;
                        }

                    // Category and whole-node menus share the entry below.
                    case ItemTypesToDisplay.CategorySpecificEntries:
                    // AllEntries uses the same block.
                    case ItemTypesToDisplay.AllEntries:
                        {
                            // Only the whole-node menu builds the "Add" parent.
                            if (ItemTypesToDisplay.AllEntries == displayType)
                            {
                                // Priority 100999, enabled, and with no parent.
                                addMenu = new ToolSettingsMenuEntry
                                (
                                    "Add",
                                    GetString ("MENU_Add"),
                                    100999,
                                    true,
                                    false,
                                    false,
                                    null,
                                    requestor,
                                    firstValue,
                                    propDescr,
                                    dataGridControl,
                                    m_extender
                                ); 

                                // Added at the top level; the ShowHideCriteria entry below
                                // receives it as its parent.
                                menuEntries.Add (addMenu);
                            }

                            {
                                // The entry is enabled unless IsValueDefined reports
                                // ApplicationToolRef.ShowHideCriteria.
                                bool enabled = !IsValueDefined (instance, "ApplicationToolRef.ShowHideCriteria");

                                // Priority 100000 is passed here, and addMenu is the parent, which
                                // is null in category mode.
                                AddMenuEntry
                                (
                                    menuEntries,
                                    null,
                                    "ApplicationToolRef_AddShowHideCriteria",
                                    "MENU_ShowHideCriteria",
                                    100000,
                                    enabled,
                                    false,
                                    false,
                                    addMenu,
                                    requestor,
                                    firstValue,
                                    propDescr,
                                    dataGridControl,
                                    m_extender
                                );
                            }
                            // Ends the shared block for category and whole-node menus.
                            break;
                        }
                }
            }
        }
    }
}
