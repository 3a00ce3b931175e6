/*
 * Builds the property-pane schema for a tool template and fills its right-click menus. Two
 * builders create EC properties. One is a struct of boolean lock flags. The other is an array of
 * Name/Type/Value item-setting rows whose Type and Value columns get extended types with their own
 * type converters. The nested ToolSettingsMenuProvider adds "add value" entries for three groups:
 * tool container values, processing data and tool settings. Each entry is enabled only when the
 * caller allows entries, a single tool is selected and the target value is not yet set on the
 * instance. Within a group, entry priorities count down by one from just below the caller's sort
 * value.
 */
using System;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.UI;
using Bentley.MicroStation.Templates.Support;
using System.Xml.Serialization;
using System.Resources;
using System.Windows.Forms;

namespace Bentley.MicroStation.Templates.Support
{
    using ECObjects = Bentley.ECObjects.ECObjects;

    public partial class BaseUIExtender : IUIExtender
    {
        #region IUIExtender

        /// <summary>
        /// Builds the Locks property, a struct of 22 boolean members in the locks category, and
        /// returns it to the caller to attach to a class. The member priorities step down by 1000,
        /// from 100000 for Association to 79000 for TrueScaleCells. These gaps leave room to insert
        /// a new lock between two existing ones without renumbering the rest.
        /// </summary>
        ECProperty CreateLocksProperty()
        {
            // The true argument creates LocksStruct as a struct class, which is what lets it serve
            // as the type of the single Locks property built below instead of as a standalone
            // class.
            ECClass structClass = new ECClass("LocksStruct", true);

            // Every lock member is added with the same boolean type and category and differs only
            // in name and priority, so a new lock needs one more line like these with an unused
            // priority value.
            structClass.Add(GeneratePropertyInCategory("Association", ECObjects.BooleanType, m_LocksCategory, 100000));
            structClass.Add(GeneratePropertyInCategory("Snap", ECObjects.BooleanType, m_LocksCategory, 99000));
            structClass.Add(GeneratePropertyInCategory("Grid", ECObjects.BooleanType, m_LocksCategory, 98000));
            structClass.Add(GeneratePropertyInCategory("Unit", ECObjects.BooleanType, m_LocksCategory, 97000));
            structClass.Add(GeneratePropertyInCategory("BoreSite", ECObjects.BooleanType, m_LocksCategory, 96000));
            structClass.Add(GeneratePropertyInCategory("Angle", ECObjects.BooleanType, m_LocksCategory, 95000));
            structClass.Add(GeneratePropertyInCategory("TextNode", ECObjects.BooleanType, m_LocksCategory, 94000));
            structClass.Add(GeneratePropertyInCategory("Axis", ECObjects.BooleanType, m_LocksCategory, 93000));
            structClass.Add(GeneratePropertyInCategory("Scale", ECObjects.BooleanType, m_LocksCategory, 92000));
            structClass.Add(GeneratePropertyInCategory("GraphicGroup", ECObjects.BooleanType, m_LocksCategory, 91000));
            structClass.Add(GeneratePropertyInCategory("Level", ECObjects.BooleanType, m_LocksCategory, 90000));
            structClass.Add(GeneratePropertyInCategory("FenceOverlap", ECObjects.BooleanType, m_LocksCategory, 89000));
            structClass.Add(GeneratePropertyInCategory("FenceClip", ECObjects.BooleanType, m_LocksCategory, 88000));
            structClass.Add(GeneratePropertyInCategory("FenceVoid", ECObjects.BooleanType, m_LocksCategory, 87000));
            structClass.Add(GeneratePropertyInCategory("CellStretch", ECObjects.BooleanType, m_LocksCategory, 86000));
            structClass.Add(GeneratePropertyInCategory("Selection", ECObjects.BooleanType, m_LocksCategory, 85000));
            structClass.Add(GeneratePropertyInCategory("Construction", ECObjects.BooleanType, m_LocksCategory, 84000));
            structClass.Add(GeneratePropertyInCategory("Isometric", ECObjects.BooleanType, m_LocksCategory, 83000));
            structClass.Add(GeneratePropertyInCategory("Depth", ECObjects.BooleanType, m_LocksCategory, 82000));
            structClass.Add(GeneratePropertyInCategory("UseAnnotationScale", ECObjects.BooleanType, m_LocksCategory, 81000));
            structClass.Add(GeneratePropertyInCategory("SharedCells", ECObjects.BooleanType, m_LocksCategory, 80000));
            structClass.Add(GeneratePropertyInCategory("TrueScaleCells", ECObjects.BooleanType, m_LocksCategory, 79000));


            // Wraps the whole struct in one property named Locks at priority 98000. The pane
            // therefore deals with a single Locks entry whose children are the boolean members.
            ECProperty propLocks = GenerateProperty("Locks", structClass, 98000);
            // Applied to the outer Locks property after all members are added, so the setting
            // covers the complete struct rather than any individual member.
            ECPropertyPane.SetMembersIndependent(propLocks);

            return propLocks;
        }

        /// <summary>
        /// Builds the ItemSettings property, an array whose elements are ItemSetting structs
        /// holding Name (string), Type (integer) and Value (string). Type and Value each get their
        /// own extended type and converter, so the pane can show and edit them through those
        /// converters rather than as raw integers and strings.
        /// </summary>
        ECProperty CreateItemSettingsArrayProperty()
        {
            // The struct flag is needed because this class becomes the element type of the
            // ECArrayType created further down.
            ECClass structClassItemSettings = new ECClass("ItemSetting", true);

            // Name is built with the ECProperty constructor rather than the shared helpers. Its
            // priority and its localized display label are therefore set explicitly on the next
            // lines.
            ECProperty nameItemSetting = new ECProperty("Name", ECObjects.StringType);
            // Priority 100000 is the highest of the three members, above Type at 99000 and Value
            // at 98000, matching the order in which they are added.
            ECPropertyPane.SetPriority(nameItemSetting, 100000);
            nameItemSetting.DisplayLabel = TemplateExtensionManager.GetLocalizedString("PROPERTY_ItemName");

            structClassItemSettings.Add(nameItemSetting);

            // Type is stored as an integer; the extended type attached below is what gives it a
            // converter in the pane.
            ECProperty propDialogItemType = GenerateProperty("Type", ECObjects.IntegerType, 99000);
            structClassItemSettings.Add(propDialogItemType);

            IECInstance type;

            // The extended type instance is first given DialogItemValueTypeTypeConverter and then
            // attached to the Type property, so the pane converts the stored integer through that
            // converter.
            type = ECPropertyPane.CreateExtendedType("Ustn_UserInterface_DialogItemValueType");
            ECPropertyPane.SetExtendedTypeTypeConverter(type, typeof(DialogItemValueTypeTypeConverter));
            ECPropertyPane.SetExtendedType(propDialogItemType, type);

            // Value is stored as a string and is paired with a separate extended type below.
            ECProperty propValue = GenerateProperty("Value", ECObjects.StringType, 98000);
            structClassItemSettings.Add(propValue);

            // Value uses DialogItemValueTypeConverter. Its name is close to the Type column's
            // converter, but it is a different type, and swapping the two would attach the wrong
            // conversion to each column.
            IECInstance valueType = ECPropertyPane.CreateExtendedType("Ustn_UserInterface_DialogItemValue");
            ECPropertyPane.SetExtendedType(propValue, valueType);
            ECPropertyPane.SetExtendedTypeTypeConverter(valueType, typeof(DialogItemValueTypeConverter));

            // Each element of this array is one ItemSetting struct, so each added element is one
            // Name/Type/Value row.
            ECArrayType arrayType = new ECArrayType(structClassItemSettings);
            // The array property goes into the item settings category at priority 97000, one step
            // below Value's 98000 in the same numbering scheme.
            ECProperty propItemSettings = GeneratePropertyInCategory("ItemSettings", arrayType, m_ItemSettingsCategory, 97000);
            // Marks the array property with the PropertyCategory extended type, so the pane is
            // told to treat ItemSettings as a category.
            ECPropertyPane.SetExtendedType(propItemSettings, ECPropertyPane.PropertyExtendedType.PropertyCategory);

            return propItemSettings;
        }
        #endregion IUIExtender
    }

    partial class BaseUIExtender
    {
        /// <summary>
        /// Private static, so the nested ToolSettingsMenuProvider can read it without an instance
        /// of BaseUIExtender.
        /// </summary>
        private static string s_className = "Ustn_CustomTool";

        private partial class ToolSettingsMenuProvider : IECContextMenuProvider
        {
            /// <summary>
            /// Extender handed unchanged to every ToolSettingsMenuEntry that the category methods
            /// below create through AddMenuEntry.
            /// </summary>
            ICustomizeExtender m_extender;

            /// <summary>
            /// Check if the value.isnull == false.
            /// </summary>
            private bool IsValueDefined(IECInstance instance, string accessString)
            {
                // Resolves accessString directly against the instance, so nested paths such as
                // "ToolContainer.Icon.NamedToolType" are given in full. A missing property value
                // and a present but null value both count as not defined.
                IECPropertyValue propertyValue = instance.GetPropertyValue(accessString);
                if ((null != propertyValue) && (!propertyValue.IsNull))
                {
                    return true;
                }
                else
                {
                    return false;
                }

                

            }

            /// <summary>
            /// Check if the value.isnull == false.
            /// </summary>
            private bool IsPropertyDefined(IECInstance instance, string accessString)
            {
                // Resolves accessString relative to the NamedTool.Tool_Settings container. For
                // example, "Settings.KeyPoint" is looked up inside that container, not on the
                // instance itself. If the container is missing, or is not an IECValueContainer,
                // the as-cast yields null and the method reports false.
                IECValueContainer toolSettings = instance.GetPropertyValue("NamedTool.Tool_Settings") as IECValueContainer;
                if (null != toolSettings)
                {
                    IECPropertyValue propertyValue = toolSettings.GetPropertyValue(accessString);
                    if ((null != propertyValue) && (!propertyValue.IsNull))
                    {
                        return true;
                    }
                }
                return false;
            }

            /// <summary>
            /// Check if the value.isnull == false.
            /// </summary>
            private bool IsProcessingDataDefined(IECInstance instance, string accessString)
            {
                // Same lookup pattern as IsPropertyDefined, but rooted at
                // NamedTool.ProcessingData. "DefaultTemplate" is checked directly inside that
                // container, and a missing container reports false.
                IECValueContainer processingData = instance.GetPropertyValue("NamedTool.ProcessingData") as IECValueContainer;
                if (null != processingData)
                {
                    IECPropertyValue propertyValue = processingData.GetPropertyValue(accessString);
                    if ((null != propertyValue) && (!propertyValue.IsNull))
                    {
                        return true;
                    }
                }
                return false;
            }

            /// <summary>
            /// Check if the value.isnull == false.
            /// </summary>
            private bool IsGeneralDataDefined(IECInstance instance, string accessString)
            {
                // Same pattern rooted one level higher, at the NamedTool container itself, so
                // accessString is relative to NamedTool.
                IECValueContainer generalData = instance.GetPropertyValue("NamedTool") as IECValueContainer;
                if (null != generalData)
                {
                    IECPropertyValue propertyValue = generalData.GetPropertyValue(accessString);
                    if ((null != propertyValue) && (!propertyValue.IsNull))
                    {
                        return true;
                    }
                }
                return false;
            }

            /// <summary>
            /// Use the TemplateExtensionManager to get the localized string.
            /// </summary>
            private string GetString(string key)
            {
                // Every menu label in this provider goes through this wrapper, so keys such as
                // "MENU_KeyPoint" must exist in the extension's localized resources.
                return TemplateExtensionManager.GetLocalizedString (key);
            }

            /// <summary>
            /// Adds one ToolSettingsMenuEntry when the include filter admits it. A null filter
            /// admits every entry, and a non-null one admits only the entry whose name matches
            /// exactly. Every caller in this code passes null, so every entry they request is
            /// added. The label depends on whether the entry has a parent, and everything else is
            /// passed through unchanged to the entry.
            /// </summary>
            private void AddMenuEntry(ContextMenuEntryArray menuEntries, string include, string name, string labelKey, int priority,
                bool enabled, bool breakBefore, bool breakAfter, IECContextMenuEntry parent, string requestor, IECPropertyValue firstValue, ECEnumerablePropertyDescriptor propDescr, TemplateDataGrid control, ICustomizeExtender extender)
            {
                if ((null == include) || (include.Equals(name)))
                {
                    string templateLabel;
                    // A child entry already sits under a parent menu item, so it shows only its
                    // own label. A top-level entry needs the Add wording combined with the label.
                    if (null != parent)
                    {
                        templateLabel = GetString(labelKey);
                    }
                    else
                    {
                        // MENU_AddFormatString receives the localized Add text as argument {0} and
                        // the item label as {1}. A format string missing either placeholder drops
                        // that part of the label.
                        templateLabel = string.Format(GetString("MENU_AddFormatString"), GetString("MENU_AddString"), GetString(labelKey));
                    }

                    // The entry keeps the requestor, first value, descriptor, grid control and
                    // extender, so it can act on the right property when it is later chosen.
                    menuEntries.Add(new ToolSettingsMenuEntry(name, templateLabel, priority, enabled, breakBefore, breakAfter, parent, requestor, firstValue, propDescr, control, extender));
                }

            }

            /// <summary>
            /// Allow the user to add property values for ToolContainer values using the context menu.
            /// </summary>
            private void AddMenuItemsForToolContainerCategory(ContextMenuEntryArray menuEntries, string include, IECContextMenuEntry parent, IECPropertyValue firstPropertyValue, ECEnumerablePropertyDescriptor propertyDescriptor,
                TemplateDataGrid dataGridControl, bool enableEntries, bool multipleToolsSelected, IECInstance instance, string requestor, int handlerMinorId, int sortValue)
            {
                // Priorities start one below sortValue and drop by one per entry. With sortValue
                // 500, the non-delete branch gives Icon 499, ShowIcon 498, ShowHideCriteria 497,
                // VerboseTask 496, TaskType 495, TaskLayoutMode 494, HelpID 493 and MainTaskPath
                // 492.
                int priority = sortValue - 1;

                // When the request comes from the deleteRow handler, only the ShowInToolBoxList
                // entry is offered, at sortValue - 1. All other handler ids get the full set of
                // container entries.
                if (handlerMinorId == (int)HandlerMinorId.deleteRow)
                {
                    // Enabled only when the caller allows entries, exactly one tool is selected
                    // and ShowInToolBoxList has no value yet. A value that is already set is never
                    // offered for adding a second time.
                    AddMenuEntry(menuEntries, null, "ToolContainerData_ShowInToolBoxList", "MENU_ShowInToolBoxList", priority, 
                        enableEntries && !multipleToolsSelected && !IsValueDefined (instance, "ToolContainer.ShowInToolBoxList"), false, false, parent, 
                        requestor, firstPropertyValue, propertyDescriptor, dataGridControl, m_extender);
                    
                }
                else
                {
                    // Icon is tested at its nested NamedToolType member rather than at Icon
                    // itself, so Icon counts as defined only when that inner value is set.
                    AddMenuEntry(menuEntries, null, "ToolContainerData_Icon", "MENU_Icon", priority, 
                        enableEntries && !multipleToolsSelected && !IsValueDefined (instance, "ToolContainer.Icon.NamedToolType"), false, false, parent, 
                        requestor, firstPropertyValue, propertyDescriptor, dataGridControl, m_extender);
                    // Each decrement keeps the next entry one priority step below the previous
                    // one, so the menu order follows the order of these calls.
                    --priority;

                    AddMenuEntry(menuEntries, null, "ToolContainerData_ShowIcon", "MENU_ShowIcon", priority, 
                        enableEntries && !multipleToolsSelected && !IsValueDefined (instance, "ToolContainer.ShowIcon"), false, false, parent, 
                        requestor, firstPropertyValue, propertyDescriptor, dataGridControl, m_extender);
                    --priority;

                    AddMenuEntry(menuEntries, null, "ToolContainerData_ShowHideCriteria", "MENU_ShowHideCriteria", priority, 
                        enableEntries && !multipleToolsSelected && !IsValueDefined (instance, "ToolContainer.ShowHideCriteria"), false, false, parent, 
                        requestor, firstPropertyValue, propertyDescriptor, dataGridControl, m_extender);
                    --priority;

                    // Verbose Task
                    AddMenuEntry(menuEntries, null, "ToolContainerData_VerboseTask", "MENU_VerboseTask", priority, 
                        enableEntries && !multipleToolsSelected && !IsValueDefined (instance, "ToolContainer.VerboseTask"), false, false, parent, 
                        requestor, firstPropertyValue, propertyDescriptor, dataGridControl, m_extender);
                    --priority;

                    // Task Type
                    AddMenuEntry(menuEntries, null, "ToolContainerData_TaskType", "MENU_TaskType", priority, 
                        enableEntries && !multipleToolsSelected && !IsValueDefined (instance, "ToolContainer.TaskType"), false, false, parent, 
                        requestor, firstPropertyValue, propertyDescriptor, dataGridControl, m_extender);
                    --priority;

                    AddMenuEntry(menuEntries, null, "ToolContainerData_TaskLayoutMode", "MENU_TaskLayoutMode", priority, 
                        enableEntries && !multipleToolsSelected && !IsValueDefined (instance, "ToolContainer.TaskLayoutMode"), false, false, parent, 
                        requestor, firstPropertyValue, propertyDescriptor, dataGridControl, m_extender);
                    --priority;

                    // Help id
                    AddMenuEntry(menuEntries, null, "ToolContainerData_HelpID", "MENU_HelpID", priority, 
                        enableEntries && !multipleToolsSelected && !IsValueDefined (instance, "ToolContainer.HelpID"), false, false, parent,
                        requestor, firstPropertyValue, propertyDescriptor, dataGridControl, m_extender);
                    --priority;

                    // MainTaskPath has one extra condition beyond the usual ones: it is enabled
                    // only after VerboseTask has a value. For example, with VerboseTask unset it
                    // stays disabled even when MainTaskPath is empty.
                    AddMenuEntry(menuEntries, null, "ToolContainerData_MainTaskPath", "MENU_MainTask", priority, 
                        enableEntries && !multipleToolsSelected && !IsValueDefined (instance, "ToolContainer.MainTaskPath") && IsValueDefined (instance, "ToolContainer.VerboseTask"), false, false, parent, 
                        requestor, firstPropertyValue, propertyDescriptor, dataGridControl, m_extender);
                }
            }

            /// <summary>
            /// Allow the user to add property values for ToolContainer Processing Data(ProcessingData) using the context menu.
            /// </summary>
            private void AddMenuItemsForProcessingDataCategory(ContextMenuEntryArray menuEntries, string include, IECContextMenuEntry parent, IECPropertyValue firstValue, ECEnumerablePropertyDescriptor propDescr,
                TemplateDataGrid dataGridControl, bool enableEntries, bool multipleToolsSelected, IECInstance instance, string requestor, int sortValue)
            {
                // Adds two entries, DefaultTemplate at sortValue - 1 and TemplatePath at sortValue
                // - 2. Both are checked inside NamedTool.ProcessingData by
                // IsProcessingDataDefined, so their access strings carry no container prefix.
                int priority = sortValue - 1;
                
                // DefaultTemplate
                AddMenuEntry(menuEntries, null, "ProcessingData_DefaultTemplate", "MENU_DefaultTemplate", priority, 
                    enableEntries && !multipleToolsSelected && !IsProcessingDataDefined (instance, "DefaultTemplate"), false, false, parent,
                    requestor, firstValue, propDescr, dataGridControl, m_extender);
                // Moves TemplatePath one step below DefaultTemplate.
                --priority;

                // TemplatePath
                AddMenuEntry(menuEntries, null, "ProcessingData_TemplatePath", "MENU_TemplatePath", priority, 
                    enableEntries && !multipleToolsSelected && !IsProcessingDataDefined (instance, "TemplatePath"), false, false, parent,
                    requestor, firstValue, propDescr, dataGridControl, m_extender);
            }

            /// <summary>
            /// Allow the user to add property values for Settings using the context menu.
            /// </summary>
            private void AddMenuItemsForSettingsCategory(ContextMenuEntryArray menuEntries, string include, IECContextMenuEntry parent, IECPropertyValue firstValue, ECEnumerablePropertyDescriptor propDescr,
                TemplateDataGrid dataGridControl, bool enableEntries, bool multipleToolsSelected, IECInstance instance, string requestor, int sortValue)
            {
                // Adds 26 tool-setting entries, from KeyPoint at sortValue - 1 down to
                // IsoPlaneMode at sortValue - 26. The caller's sort values should leave that much
                // room before the next group's priorities. Each entry's access string "Settings.X"
                // is resolved inside NamedTool.Tool_Settings by IsPropertyDefined.
                int priority = sortValue - 1;

                // KeyPoint.
                AddMenuEntry(menuEntries,  null, "ToolSetting_KeyPoint", "MENU_KeyPoint", priority, 
                    enableEntries && !multipleToolsSelected && !IsPropertyDefined (instance, "Settings.KeyPoint"), false, false, parent,
                    requestor, firstValue, propDescr, dataGridControl, m_extender);
                // Without these decrements, entries would share a priority and their relative
                // order would no longer follow these calls.
                --priority;

                // AxisAngle.
                AddMenuEntry(menuEntries, null, "ToolSetting_AxisAngle", "MENU_AxisAngle", priority, 
                    enableEntries && !multipleToolsSelected && !IsPropertyDefined (instance, "Settings.AxisAngle"), false, false, parent, 
                    requestor, firstValue, propDescr, dataGridControl, m_extender);
                --priority;
                
                // AxisOrigin.
                AddMenuEntry(menuEntries, null, "ToolSetting_AxisOrigin", "MENU_AxisOrigin", priority, 
                    enableEntries && !multipleToolsSelected && !IsPropertyDefined (instance, "Settings.AxisOrigin"), false, false, parent, 
                    requestor, firstValue, propDescr, dataGridControl, m_extender);
                --priority;

                // Angle.
                AddMenuEntry(menuEntries, null, "ToolSetting_Angle", "MENU_Angle", priority, 
                    enableEntries && !multipleToolsSelected && !IsPropertyDefined (instance, "Settings.Angle"), false, false, parent, 
                    requestor, firstValue, propDescr, dataGridControl, m_extender);
                --priority;

                // SnapOverride.
                AddMenuEntry(menuEntries, null, "ToolSetting_SnapOverride", "MENU_SnapOverride", priority, 
                    enableEntries && !multipleToolsSelected && !IsPropertyDefined (instance, "Settings.SnapOverride"), false, false, parent, 
                    requestor, firstValue, propDescr, dataGridControl, m_extender);
                --priority;

                // SnapMode.
                AddMenuEntry(menuEntries, null, "ToolSetting_SnapMode", "MENU_SnapMode", priority, 
                    enableEntries && !multipleToolsSelected && !IsPropertyDefined (instance, "Settings.SnapMode"), false, false, parent, 
                    requestor, firstValue, propDescr, dataGridControl, m_extender);
                --priority;

                // GridUnit.
                AddMenuEntry(menuEntries, null, "ToolSetting_GridUnit", "MENU_GridUnit", priority, 
                    enableEntries && !multipleToolsSelected && !IsPropertyDefined (instance, "Settings.GridUnit"), false, false, parent, 
                    requestor, firstValue, propDescr, dataGridControl, m_extender);
                --priority;

                // GridRef.
                AddMenuEntry(menuEntries, null, "ToolSetting_GridRef", "MENU_GridRef", priority, 
                    enableEntries && !multipleToolsSelected && !IsPropertyDefined (instance, "Settings.GridRef"), false, false, parent, 
                    requestor, firstValue, propDescr, dataGridControl, m_extender);
                --priority;

                // UnitRoundOff.
                AddMenuEntry(menuEntries, null, "ToolSetting_UnitRoundOff", "MENU_UnitRoundOff", priority, 
                    enableEntries && !multipleToolsSelected && !IsPropertyDefined (instance, "Settings.UnitRoundOff"), false, false, parent, 
                    requestor, firstValue, propDescr, dataGridControl, m_extender);
                --priority;

                // TagIncrement.
                AddMenuEntry(menuEntries, null, "ToolSetting_TagIncrement", "MENU_TagIncrement", priority, 
                    enableEntries && !multipleToolsSelected && !IsPropertyDefined (instance, "Settings.TagIncrement"), false, false, parent, 
                    requestor, firstValue, propDescr, dataGridControl, m_extender);
                --priority;

                // Tab.
                AddMenuEntry(menuEntries, null, "ToolSetting_Tab", "MENU_Tab", priority, 
                    enableEntries && !multipleToolsSelected && !IsPropertyDefined (instance, "Settings.Tab"), false, false, parent, 
                    requestor, firstValue, propDescr, dataGridControl, m_extender);
                --priority;

                // StreamDelta.
                AddMenuEntry(menuEntries, null, "ToolSetting_StreamDelta", "MENU_StreamDelta", priority, 
                    enableEntries && !multipleToolsSelected && !IsPropertyDefined (instance, "Settings.StreamDelta"), false, false, parent, 
                    requestor, firstValue, propDescr, dataGridControl, m_extender);
                --priority;

                // StreamTolerance.
                AddMenuEntry(menuEntries, null, "ToolSetting_StreamTolerance", "MENU_StreamTolerance", priority, 
                    enableEntries && !multipleToolsSelected && !IsPropertyDefined (instance, "Settings.StreamTolerance"), false, false, parent, 
                    requestor, firstValue, propDescr, dataGridControl, m_extender);
                --priority;

                // StreamAngle.
                AddMenuEntry(menuEntries, null, "ToolSetting_StreamAngle", "MENU_StreamAngle", priority, 
                    enableEntries && !multipleToolsSelected && !IsPropertyDefined (instance, "Settings.StreamAngle"), false, false, parent, 
                    requestor, firstValue, propDescr, dataGridControl, m_extender);
                --priority;

                // StreamArea.
                AddMenuEntry(menuEntries, null, "ToolSetting_StreamArea", "MENU_StreamArea", priority, 
                    enableEntries && !multipleToolsSelected && !IsPropertyDefined (instance, "Settings.StreamArea"), false, false, parent, 
                    requestor, firstValue, propDescr, dataGridControl, m_extender);
                --priority;

                // GridMode.
                AddMenuEntry(menuEntries, null, "ToolSetting_GridMode", "MENU_GridMode", priority, 
                    enableEntries && !multipleToolsSelected && !IsPropertyDefined (instance, "Settings.GridMode"), false, false, parent, 
                    requestor, firstValue, propDescr, dataGridControl, m_extender);
                --priority;

                // GridRatio.
                AddMenuEntry(menuEntries, null, "ToolSetting_GridRatio", "MENU_GridRatio", priority, 
                    enableEntries && !multipleToolsSelected && !IsPropertyDefined (instance, "Settings.GridRatio"), false, false, parent, 
                    requestor, firstValue, propDescr, dataGridControl, m_extender);
                --priority;

                // GridAngle.
                AddMenuEntry(menuEntries, null, "ToolSetting_GridAngle", "MENU_GridAngle", priority, 
                    enableEntries && !multipleToolsSelected && !IsPropertyDefined (instance, "Settings.GridAngle"), false, false, parent, 
                    requestor, firstValue, propDescr, dataGridControl, m_extender);
                --priority;

                // GridOrientation.
                AddMenuEntry(menuEntries, null, "ToolSetting_GridOrientation", "MENU_GridOrientation", priority, 
                    enableEntries && !multipleToolsSelected && !IsPropertyDefined (instance, "Settings.GridOrientation"), false, false, parent, 
                    requestor, firstValue, propDescr, dataGridControl, m_extender);
                --priority;

                // CapMode.
                AddMenuEntry(menuEntries, null, "ToolSetting_CapMode", "MENU_CapMode", priority, 
                    enableEntries && !multipleToolsSelected && !IsPropertyDefined (instance, "Settings.CapMode"), false, false, parent, 
                    requestor, firstValue, propDescr, dataGridControl, m_extender);
                --priority;

                // PatternTolerance.
                AddMenuEntry(menuEntries, null, "ToolSetting_PatternTolerance", "MENU_PatternTolerance", priority, 
                    enableEntries && !multipleToolsSelected && !IsPropertyDefined (instance, "Settings.PatternTolerance"), false, false, parent, 
                    requestor, firstValue, propDescr, dataGridControl, m_extender);
                --priority;

                // CellLibrary.
                AddMenuEntry(menuEntries, null, "ToolSetting_CellLibrary", "MENU_CellLibrary", priority, 
                    enableEntries && !multipleToolsSelected && !IsPropertyDefined (instance, "Settings.CellLibrary"), false, false, parent, 
                    requestor, firstValue, propDescr, dataGridControl, m_extender);
                --priority;

                // UnitRoundRatio.
                AddMenuEntry(menuEntries, null, "ToolSetting_UnitRoundRatio", "MENU_UnitRoundRatio", priority, 
                    enableEntries && !multipleToolsSelected && !IsPropertyDefined (instance, "Settings.UnitRoundRatio"), false, false, parent, 
                    requestor, firstValue, propDescr, dataGridControl, m_extender);
                --priority;

                // IGDSCompatibleDimension.
                AddMenuEntry(menuEntries, null, "ToolSetting_IGDSCompatibleDimension", "MENU_IGDSCompatibleDimension", priority, 
                    enableEntries && !multipleToolsSelected && !IsPropertyDefined (instance, "Settings.IGDSCompatibleDimension"), false, false, parent, 
                    requestor, firstValue, propDescr, dataGridControl, m_extender);
                --priority;

                // IGDSCompatibleMline.
                AddMenuEntry(menuEntries, null, "ToolSetting_IGDSCompatibleMline", "MENU_IGDSCompatibleMline", priority, 
                    enableEntries && !multipleToolsSelected && !IsPropertyDefined (instance, "Settings.IGDSCompatibleMline"), false, false, parent, 
                    requestor, firstValue, propDescr, dataGridControl, m_extender);
                --priority;

                // IsoPlaneMode.
                AddMenuEntry(menuEntries, null, "ToolSetting_IsoPlaneMode", "MENU_IsoPlaneMode", priority, 
                    enableEntries && !multipleToolsSelected && !IsPropertyDefined (instance, "Settings.IsoPlaneMode"), false, false, parent, 
                    requestor, firstValue, propDescr, dataGridControl, m_extender);
                
            }

        }


    }
}
