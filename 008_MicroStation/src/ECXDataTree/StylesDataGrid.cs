using System;
using System.Windows.Forms;
using System.Resources;
using System.Security.Cryptography;

using Bentley.MicroStation.WinForms;
using Bentley.MicroStation.InteropServices;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.UI;

namespace Bentley.MicroStation.Templates.Support
    {
    /// <summary>
    /// Adds the "Add" submenu entries for detail symbol callouts to the context menu of a
    /// StyleTemplateDataGrid in the detail symbol parameters editor.
    /// </summary>
    class DetailSymbolMenuProvider : IECContextMenuProvider
        {
        IStyleTemplateExtender m_extender;

        // Construct the menu provider, passing in the extender instance to use for handling selections.
        public DetailSymbolMenuProvider(IStyleTemplateExtender extender)
            {
            m_extender = extender;
            }

        // Provide some additional context-sensitive menu entries.  The way this callback works is simply
        // explained - when the user right-clicks on a cell in the parameters editor ECPropertyPane, the 
        // control will call GetMenuItems on all the registered IECContextMenuProvider classes to build the 
        // context menu for that control - every provider is given a chance to add entries into the menu.  
        // You can examine the requestor and other callback arguments to determine whether to add your
        // entries or not.
        public virtual IECContextMenuEntry[] GetMenuItems(string requestor, string controlType,
            bool isEditingValue, string category, System.ComponentModel.ICustomTypeDescriptor typeDescriptor,
            IECPropertyValue firstPropertyValue, ECEnumerablePropertyDescriptor propertyDescriptor,
            object control, ContextMenuEntryArray menuCollection)
            {
            // Other controls get null, which leaves their menus to the other registered providers.
            StyleTemplateDataGrid dataGridControl = control as StyleTemplateDataGrid;
            if (null == dataGridControl)
                return null;
            
            // The parent of our datagrid must be defined, otherwise there's nothing to do.
            if (null != dataGridControl.Parent)
                {
                // The parent of the datagrid is expected to be a DetailSymbolStylesListView.
                DetailSymbolStylesListView styleTemplateTree = dataGridControl.Parent as DetailSymbolStylesListView;
                // A parent of any other type, or an empty selection, adds nothing.
                if (null != styleTemplateTree && null != styleTemplateTree.SelectedItems && 0 != styleTemplateTree.SelectedItems.Count)
                    {
                    // We don't want any additional entries in edit mode, because they're not very useful anyway in edit mode, and
                    // we don't want to get in the way of the native context menu while editing the property value.
                    if (isEditingValue)
                        return null;
                    
                    // The ECPropertyPane control will specify its name in the requestor string when getting menus for its own 
                    // context menu.  Since we're only targetting for the parameters editor, make sure we don't
                    // stray into any other context menu.
                    if (!requestor.Equals("DetailSymbolParams_Editor"))
                        {
                        return null;
                        }

                    // Don't add these items for read-only instances.
                    if (styleTemplateTree.AnySelectedItemReadOnly())
                        return null;
                    
                    // We're allowed to add additional context menu entries at this point.
                    ContextMenuEntryArray entryList = new ContextMenuEntryArray();
                    // Entries are built only when both the type descriptor and the first property
                    // value are null; in every other case an empty array is returned rather than
                    // null, so the caller gets no entries from this provider.
                    if (null == typeDescriptor && null == firstPropertyValue)
                        {
                        AddAllMenuItems(entryList, firstPropertyValue, propertyDescriptor, dataGridControl, true, menuCollection);  
                        }
                    return entryList.ToArray();
                    }
                return null; // don't have a context menu to add to at all - this could be while initializing
                }
             else
                return null; // again - can't add to the context menu at all - this could be while initializing
            }

        private void AddAllMenuItems(ContextMenuEntryArray menuEntries, IECPropertyValue firstValue, ECEnumerablePropertyDescriptor propDescr,
            StyleTemplateDataGrid dataGridControl, bool enableEntries, ContextMenuEntryArray menuCollection)
            {
            // Get the data context.
            if (null != dataGridControl && null != dataGridControl.Parent && null != dataGridControl.InstanceListSet && 1 == dataGridControl.InstanceListSet.Count)
                {
                ECInstanceList dataContext = dataGridControl.InstanceListSet[0];
                if (null != dataContext)
                    {
                    // With no instance of the detail symbol base class in the data context, no
                    // entries are added, not even our own "MENU_Add" parent.
                    IECInstance detailSymbolXData = ECXDataTreeNode.GetECInstanceByClassName(dataContext, DetailSymbolExtender.BaseClassName);
                    if (null != detailSymbolXData)
                        {
                        // Get the 'Add' submenu entry, we want to add our submenu entries to this if it's defined.
                        IECContextMenuEntry addSubmenuEntry = ECPropertyPane.FindContextMenuEntryByName(menuCollection, "MENU_Add");
                        // If another provider has already put a "MENU_Add" entry into the shared
                        // menu collection, our entries attach to it. Otherwise we create our own,
                        // always enabled with no parent, and add it to our list so the callout
                        // entries below have a parent in the same menu.
                        if (null == addSubmenuEntry)
                            {
                            string menuText1 = TemplateExtensionManager.GetLocalizedString("MENU_Add");
                            addSubmenuEntry = new DetailSymbolMenuEntry("MENU_Add", menuText1, 100999, true/*enable*/, false, false, null, null, null, dataGridControl, m_extender);
                            menuEntries.Add(addSubmenuEntry);
                            }
                        // Each callout entry is disabled once its marker's Level property holds a
                        // non-null value, even an empty one, so a marker that is already assigned
                        // can't be added again.
                        bool isCalloutAssignmentEnabled = !IsPropertyDefined(detailSymbolXData, "DetailMarker.Level");
                        string menuText2 = TemplateExtensionManager.GetLocalizedString("MENU_DetailCallout");
                        menuEntries.Add(new DetailSymbolMenuEntry("ADD_DetailCallout", menuText2, 75000, isCalloutAssignmentEnabled, false, false,
                            addSubmenuEntry, firstValue, propDescr, dataGridControl, m_extender));
                        bool isSectionAssignmentEnabled = !IsPropertyDefined (detailSymbolXData, "SectionMarker.Level");
                        string menuText3 = TemplateExtensionManager.GetLocalizedString("MENU_SectionCallout");
                        menuEntries.Add(new DetailSymbolMenuEntry("ADD_SectionCallout", menuText3, 74000, isSectionAssignmentEnabled, false, false,
                            addSubmenuEntry, firstValue, propDescr, dataGridControl, m_extender));
                        bool isPlanAssignmentEnabled = !IsPropertyDefined (detailSymbolXData, "PlanMarker.Level");
                        string menuText4 = TemplateExtensionManager.GetLocalizedString("MENU_PlanCallout");
                        menuEntries.Add(new DetailSymbolMenuEntry("ADD_PlanCallout", menuText4, 73000, isPlanAssignmentEnabled, false, false,
                            addSubmenuEntry, firstValue, propDescr, dataGridControl, m_extender));
                        bool isElevationAssignmentEnabled = !IsPropertyDefined (detailSymbolXData, "ElevationMarker.Level");
                        string menuText5 = TemplateExtensionManager.GetLocalizedString("MENU_ElevationCallout");
                        // Several entries share the value 73000, so it does not give each of them
                        // a distinct value.
                        menuEntries.Add(new DetailSymbolMenuEntry("ADD_ElevationCallout", menuText5, 73000, isElevationAssignmentEnabled, false, false,
                            addSubmenuEntry, firstValue, propDescr, dataGridControl, m_extender));
                        bool isDrawingViewMarkAssignmentEnabled = !IsPropertyDefined (detailSymbolXData, "DrawingViewMarker.Level");
                        string menuText6 = TemplateExtensionManager.GetLocalizedString("MENU_DrawingTitle");
                        menuEntries.Add(new DetailSymbolMenuEntry("ADD_DrawingTitle", menuText6, 73000, isDrawingViewMarkAssignmentEnabled, false, false,
                            addSubmenuEntry, firstValue, propDescr, dataGridControl, m_extender));

                        bool isTitleTextAssignmentEnabled = !IsPropertyDefined(detailSymbolXData, "TitleText.Level");
                        string menuText7 = TemplateExtensionManager.GetLocalizedString("MENU_TitleText");
                        menuEntries.Add(new DetailSymbolMenuEntry("ADD_TitleText", menuText7, 73000, isTitleTextAssignmentEnabled, false, false,
                            addSubmenuEntry, firstValue, propDescr, dataGridControl, m_extender));

                        bool isInteriorElevationAssignmentEnabled = !IsPropertyDefined(detailSymbolXData, "InteriorElevationMarker.Level");
                        string menuText8 = TemplateExtensionManager.GetLocalizedString("MENU_InteriorElevation");
                        menuEntries.Add(new DetailSymbolMenuEntry("ADD_InteriorElevation", menuText8, 73000, isInteriorElevationAssignmentEnabled, false, false,
                            addSubmenuEntry, firstValue, propDescr,dataGridControl, m_extender));
                        }
                    }
                }
            }

        private string GetString(string key)
            {
            return TemplateExtensionManager.GetLocalizedString(key);
            }

        /// <summary>
        /// Returns false for a null instance or a missing or null value, and true for any non-null
        /// value, including an empty one.
        /// </summary>
        private bool IsPropertyDefined(IECInstance instance, string accessString)
            {
            if (null == instance)
                return false;

            IECPropertyValue val = instance.GetPropertyValue(accessString);
            if ((null != val) && (!val.IsNull))
                {
                //we found the value and it's not NULL (but maybe it's empty)
                return true;
                }
            return false;
            }
        }

    }
