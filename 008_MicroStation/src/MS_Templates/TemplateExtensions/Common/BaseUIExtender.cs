/*
 * Adds a context-menu entry to a template data grid that edits the EC instances behind the
 * selected tree nodes. On activation it does one of three things: it opens the tool that a stored
 * tool path points to, it removes the selected property values, or it adds one property with a
 * default value to each selected node. Activated chooses the action from the entry's Name; adds go
 * through AddSelectedProperty, which writes through SetStructureProperty or
 * AddItemDataArrayMember. All paths share the grid held in m_DataGridControl. Writes happen while
 * its refreshes are off, then InstanceDataChanged reports the changed value and RefreshData
 * redraws.
 */
using System;
using static Module1;
using System.Windows.Forms;

using Bentley.Internal.MicroStation;
using Bentley.MicroStation.WinForms;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.UI;

using Bentley.MicroStation.Templates.Support;

namespace Bentley.MicroStation.Templates.Support
{
    public partial class BaseUIExtender : IUIExtender
    {
        #region ToolSettingsMenuEntry Class
        private partial class ToolSettingsMenuEntry : ECContextMenuEntry
        {
            /// <summary>
            /// Runs when the menu entry is picked and chooses its action by the entry's Name.
            /// "ProcessingData_ToolPath" navigates, "Remove" deletes values, and any other name is
            /// treated as an add request for every selected node.
            /// </summary>
            public override void Activated()
            {
                IECInstance instance;
                IECStructValue itemDataStruct;

                // Reads the grid into a local so it is checked for null once. Without any selected
                // nodes there is nothing to act on, so the method returns before any branch
                // touches the selection.
                TemplateDataGrid dataGridControl = m_DataGridControl;
                if (null == dataGridControl || null == dataGridControl.SelectedDataTreeNodes)
                    return;

                // Navigation uses only the first selected node. It looks up that node's instance
                // of the extender's class and reads the tool path stored under
                // NamedToolRef.ToolPath.
                if (Name.Equals("ProcessingData_ToolPath"))
                {
                    instance = ((ECXDataTreeNode)m_DataGridControl.SelectedDataTreeNodes[0]).GetECInstanceByClassName(m_extender.ClassName);
                    if (null != instance)
                    {
                        string path = ECInstanceHelper.GetInstanceStringValue(instance, "NamedToolRef.ToolPath", null);
                        // A missing path ends the action quietly. Otherwise the path is resolved
                        // in the toolbox tree, and the resulting node is passed to every
                        // registered edit dialog, so each one can select it.
                        if (null != path)
                        {
                            ECXDataTreeNode node = TemplateExtensionManager.ToolBoxDataTree.FindNodeByPath(path, null);
                            foreach (IECXDataTreeEditDialogs dialogInterface in TemplateExtensionManager.ECXDataTreeEditDialogs)
                                dialogInterface.SelectNodeToEdit(node);
                        }
                    }
                }
                else if (Name.Equals("Remove"))
                {
                    // Walks the property values that belong to this menu entry. Each value is
                    // removed on its own, and each successful removal raises its own change
                    // notification.
                    foreach (IECPropertyValue selectedValue in m_propDescr)
                    {
                        IECPropertyValue propValue = selectedValue;

                        //do not try to remove the value of a read-only instance
                        if (propValue.Instance.IsReadOnly)
                            continue;

                        // Turns grid refreshes off before the removal, so the grid does not redraw
                        // while the instance is partly changed. They are turned back on right
                        // after the remove call.
                        m_DataGridControl.AllowRefreshes = false;

                        //Don't let the user break the ItemSettings array.
                        itemDataStruct = propValue.Container as IECStructValue;
                        // When the selected value sits inside a struct named ItemSettings, the
                        // whole struct becomes the target instead of the single member. This
                        // removes a complete item entry rather than leaving a struct with a
                        // missing field. If that struct is already null, the method returns
                        // without removing anything.
                        if (null != itemDataStruct && itemDataStruct.Property.Name.Equals("ItemSettings"))
                        {
                            propValue = itemDataStruct;
                            if (itemDataStruct.IsNull)
                                return;
                        }

                        // RemovePropertyValue reports whether the removal took effect. The change
                        // event is only raised on success, so listeners never hear of a removal
                        // that did not happen.
                        bool sucess = ECInstanceHelper.RemovePropertyValue(propValue);
                        m_DataGridControl.AllowRefreshes = true;
                        if (sucess)
                        {
                            // Passes the removed value to the grid's change handler with a null
                            // sender, so the grid can update whatever depends on that value.
                            ECPropertyValueChangedEventArgs eventArgs = new ECPropertyValueChangedEventArgs(propValue);
                            m_DataGridControl.InstanceDataChanged(null, eventArgs);
                        }
                   }
                    // A single full refresh after the loop redraws the grid once for all removals.
                    m_DataGridControl.RefreshData();
               }
                else
                {
                    // The add path runs once for each selected node. Read-only nodes are skipped,
                    // so only editable nodes get a new property.
                    foreach (ECXDataTreeNode dataTreeNode in m_DataGridControl.SelectedDataTreeNodes)
                    {
                        if (dataTreeNode.IsReadOnly)
                            continue;
                        instance = dataTreeNode.GetECInstanceByClassName(m_extender.ClassName);
                        // A node that has no instance of the extender's class gets a new one. It
                        // is created from the class named BaseClassName in the schema that
                        // TemplateExtensionManager returns for that name, and it is appended to
                        // the node's instance list before the property is set on it. If creation
                        // yields null, the node is skipped.
                        if (null == instance)
                        {
                            instance = TemplateExtensionManager.GetSchemaByClassName(BaseClassName).GetClass(BaseClassName).CreateInstance();
                            if (null == instance)
                                continue;
                                    
                            dataTreeNode.ECInstanceList.Add(instance);
                        }
                        AddSelectedProperty(Name, instance, dataTreeNode);
                    }
                }
            }


            /// <summary>
            /// Maps the entry's Name to an access string into the instance and a default value,
            /// writes it, and then notifies and refreshes the grid. The branch is chosen by Name.
            /// If no branch matches, nothing is written, but the grid is still refreshed.
            /// </summary>
            private void AddSelectedProperty(String menuName, IECInstance instance, ECXDataTreeNode dataNode)
            {
                unsafe
                {
                // Prepares the divisor used for the stream distances. It is the active model's
                // value from mdlModelRef_getUorPerMaster divided by the UORs for one meter. For
                // example, 10000 divided by 10000 gives 1.0, so the stream values are stored
                // unchanged.
                double unitLabels = TemplateExtensionManager.MetersToUORs(1.0, ModelReference.Active);
                double uorPerMaster = mdlModelRef_getUorPerMaster(mdlModelRef_getActive()) / unitLabels;

                IECPropertyValue propertyValue = null;

                // Refreshes stay off while the instance is written and are turned back on at the
                // end of the method.
                m_DataGridControl.AllowRefreshes = false;

                // Icon entries write three fields: the icon kind, the bitmap type and an empty
                // bitmap name. Only the last write is kept in propertyValue, so the change event
                // names the bitmap name alone.
                if (Name.Equals("AddMenuIcon"))
                {
                     SetStructureProperty(instance, "UserMenuItem.CmdMenuItem.Icon.NamedToolType", "BitMapIcon");
                    // The bitmap type is stored as the integer value of the enum member, because
                    // the property holds a plain integer.
                    SetStructureProperty(instance, "UserMenuItem.CmdMenuItem.Icon.BitMapIcon.BitMapType", (int)MDLDialogBitmapTypes.SystemFont);
                    propertyValue = SetStructureProperty(instance, "UserMenuItem.CmdMenuItem.Icon.BitMapIcon.BitMapName", String.Empty);
             }
                else if (Name.Equals("AddMenuShowHideCriteria"))
                    propertyValue = SetStructureProperty(instance, "UserMenu.ShowHideCriteria", String.Empty);
                else if (Name.Equals("AddMenuDisableCriteria"))
                    propertyValue = SetStructureProperty(instance, "UserMenu.EnableDisableCriteria", String.Empty);
                else if (Name.Equals("AddMenuItemShowHideCriteria"))
                    propertyValue = SetStructureProperty(instance, "UserMenuItem.ShowHideCriteria", String.Empty);
                else if (Name.Equals("AddMenuItemDisableCriteria"))
                    propertyValue = SetStructureProperty(instance, "UserMenuItem.EnableDisableCriteria", String.Empty);
                else if (Name.Equals("AddMenuItemMarkCriteria"))
                    propertyValue = SetStructureProperty(instance, "UserMenuItem.ShowMarkCriteria", String.Empty);
                else if (Name.Equals("AddContextLoadRule"))
                    propertyValue = SetStructureProperty(instance, "ContextContainer.ContextFolderLoadMode", 0);
                else if (Name.Equals("AddContextMenuIcon"))
                {
                     // Uses the same three-field icon setup as the menu icon above, but on the
                     // context menu item's structure. Again only the bitmap name is reported.
                     SetStructureProperty(instance, "ContextMenuItem.CmdMenuItem.Icon.NamedToolType", "BitMapIcon");
                    SetStructureProperty(instance, "ContextMenuItem.CmdMenuItem.Icon.BitMapIcon.BitMapType", (int)MDLDialogBitmapTypes.SystemFont);
                        propertyValue = SetStructureProperty(instance, "ContextMenuItem.CmdMenuItem.Icon.BitMapIcon.BitMapName", String.Empty);
                }
                else if (Name.Equals("AddContextMenuItemShowHideCriteria"))
                    propertyValue = SetStructureProperty(instance, "ContextMenuItem.ShowHideCriteria", String.Empty);
                else if (Name.Equals("AddContextMenuItemDisableCriteria"))
                    propertyValue = SetStructureProperty(instance, "ContextMenuItem.EnableDisableCriteria", String.Empty);
                else if (Name.Equals("AddContextMenuItemMarkExpression"))
                    propertyValue = SetStructureProperty(instance, "ContextMenuItem.MarkExpression", String.Empty);
                else if (Name.Equals("AddContextMenuShowHideCriteria"))
                    propertyValue = SetStructureProperty(instance, "ContextMenu.ShowHideCriteria", String.Empty);
                else if (Name.Equals("AddContextMenuDisableCriteria"))
                    propertyValue = SetStructureProperty(instance, "ContextMenu.EnableDisableCriteria", String.Empty);
                else if (Name.Equals("ApplicationToolRef_AddShowHideCriteria"))
                    propertyValue = SetStructureProperty(instance, "ApplicationToolRef.ShowHideCriteria", String.Empty);

                //Tool Default Settings
                else if (Name == "ToolSetting_KeyPoint")
                {
                    // Tool default settings start from the current session's Settings values. The
                    // new property therefore shows what is in effect now, not a fixed default.
                    int keyPoint = Settings.KeyPointDivisor;
                    propertyValue = SetStructureProperty(instance, "NamedTool.Tool_Settings.Settings.KeyPoint", keyPoint);
                }
                else if (Name == "ToolSetting_SnapOverride")
                {
                    // When the snap override is zero, the snap mode is used instead, and when both
                    // are zero, Keypoints is used. For example, override 0 and mode 4 store 4,
                    // while override 0 and mode 0 store the Keypoints value.
                    int snapOverride = (int)Settings.SnapOverride;
                    if (0 == snapOverride)
                    {
                        snapOverride = (int)Settings.SnapMode;
                        if (0 == snapOverride)
                            snapOverride = (int)SnapModes.Keypoints;
                    }
                    propertyValue = SetStructureProperty(instance, "NamedTool.Tool_Settings.Settings.SnapOverride", snapOverride);
                }
                else if (Name == "ToolSetting_SnapMode")
                {
                    // Mirrors the snap override branch with the two settings swapped. A zero snap
                    // mode falls back to the override, and then to Keypoints.
                    int snapMode = (int)Settings.SnapMode;
                    if (0 == snapMode)
                    {
                        snapMode = (int)Settings.SnapOverride;
                        if (0 == snapMode)
                            snapMode = (int)SnapModes.Keypoints;
                    }
                    propertyValue = SetStructureProperty(instance, "NamedTool.Tool_Settings.Settings.SnapMode", snapMode);
                }
                else if (Name == "ToolSetting_Angle")
                {
                    // The angle is copied from Settings.Angle as it is, with no unit change,
                    // unlike the stream angle further down.
                    double angle = Settings.Angle;
                    propertyValue = SetStructureProperty(instance, "NamedTool.Tool_Settings.Settings.Angle", angle);
                }
                else if (Name == "ToolSetting_GridUnit")
                {
                    double gridUnit = Settings.GridUnits;
                    propertyValue = SetStructureProperty(instance, "NamedTool.Tool_Settings.Settings.GridUnit", gridUnit);
                            }
                else if (Name == "ToolSetting_GridRef")
                {
                    int gridRef = Settings.GridReference;
                    propertyValue = SetStructureProperty(instance, "NamedTool.Tool_Settings.Settings.GridRef", gridRef);
                        }
                else if (Name == "ToolSetting_UnitRoundOff")
                {
                    double unitRoundOff = Settings.UnitRoundOff;
                    propertyValue = SetStructureProperty(instance, "NamedTool.Tool_Settings.Settings.UnitRoundOff", unitRoundOff);
                    }
                else if (Name == "ToolSetting_TagIncrement")
                {
                    int tagIncrement = Settings.TagIncrement;
                    propertyValue = SetStructureProperty(instance, "NamedTool.Tool_Settings.Settings.TagIncrement", tagIncrement);
                }
                else if (Name == "ToolSetting_Tab")
                {
                    int tab = Settings.Tab;
                    propertyValue = SetStructureProperty(instance, "NamedTool.Tool_Settings.Settings.Tab", tab);
                    }
                else if (Name == "ToolSetting_StreamDelta")
                {
                    // Stream delta is divided by the ratio computed at the top of the method, so
                    // its value follows the active model's units. With a ratio of 2.0, a delta of
                    // 100 is stored as 50.
                    double streamDelta = Settings.StreamDelta / uorPerMaster;
                    propertyValue = SetStructureProperty(instance, "NamedTool.Tool_Settings.Settings.StreamDelta", streamDelta);
                    }
                else if (Name == "ToolSetting_StreamTolerance")
                {
                    // Stream tolerance uses the same division as stream delta, so both distances
                    // share one unit scale.
                    double streamTolerance = Settings.StreamTolerance / uorPerMaster;
                    propertyValue = SetStructureProperty(instance, "NamedTool.Tool_Settings.Settings.StreamTolerance", streamTolerance);
                        }
                else if (Name == "ToolSetting_StreamAngle")
                {
                    // Multiplying by pi over 180 converts degrees to radians before storing. For
                    // example, 90 becomes about 1.5708.
                    double streamAngle = Settings.StreamAngle * (System.Math.PI / 180.0);
                    propertyValue = SetStructureProperty(instance, "NamedTool.Tool_Settings.Settings.StreamAngle", streamAngle);
                }
                else if (Name == "ToolSetting_StreamArea")
                {
                    double area = Settings.StreamArea;
                    propertyValue = SetStructureProperty(instance, "NamedTool.Tool_Settings.Settings.StreamArea", area);
                }
                else if (Name == "ToolSetting_AxisAngle")
                {
                    double angle = Settings.AxisAngle;
                    propertyValue = SetStructureProperty(instance, "NamedTool.Tool_Settings.Settings.AxisAngle", angle);
                    }
                else if (Name == "ToolSetting_GridMode")
                {
                    int gridMode = (int)Settings.GridMode;
                    propertyValue = SetStructureProperty(instance, "NamedTool.Tool_Settings.Settings.GridMode", gridMode);
                        }
                else if (Name == "ToolSetting_GridRatio")
                    propertyValue = SetStructureProperty(instance, "NamedTool.Tool_Settings.Settings.GridRatio", 1.0);
                else if (Name == "ToolSetting_GridAngle")
                {
                    double gridAngle = Settings.GridAngle;
                    propertyValue = SetStructureProperty(instance, "NamedTool.Tool_Settings.Settings.GridAngle", gridAngle);
                }
                else if (Name == "ToolSetting_GridOrientation")
                {
                    int orientation = (int)Settings.GridOrientation;
                    propertyValue = SetStructureProperty(instance, "NamedTool.Tool_Settings.Settings.GridOrientation", orientation);
                }
                else if (Name == "ToolSetting_AxisOrigin")
                {
                    double origin = Settings.AxisOrigin;
                    propertyValue = SetStructureProperty(instance, "NamedTool.Tool_Settings.Settings.AxisOrigin", origin);
                }
                else if (Name == "ToolSetting_CapMode")
                    propertyValue = SetStructureProperty(instance, "NamedTool.Tool_Settings.Settings.CapMode", 0);
                else if (Name == "ToolSetting_PatternTolerance")
                    propertyValue = SetStructureProperty(instance, "NamedTool.Tool_Settings.Settings.PatternTolerance", 0.0);
                else if (Name == "ToolSetting_CellLibrary")
                {
                    // The cell library starts as an empty string for the user to fill in.
                    String cellName = String.Empty;
                    propertyValue = SetStructureProperty(instance, "NamedTool.Tool_Settings.Settings.CellLibrary", cellName);
                }
                else if (Name == "ToolSetting_UnitRoundRatio")
                    propertyValue = SetStructureProperty(instance, "NamedTool.Tool_Settings.Settings.UnitRoundRatio", 1.0);
                else if (Name == "ToolSetting_IGDSCompatibleDimension")
                    propertyValue = SetStructureProperty(instance, "NamedTool.Tool_Settings.Settings.IGDSCompatibleDimension", false);
                else if (Name == "ToolSetting_IGDSCompatibleMline")
                    propertyValue = SetStructureProperty(instance, "NamedTool.Tool_Settings.Settings.IGDSCompatibleMline", false);
                else if (Name == "ToolSetting_IsoPlaneMode")
                {
                    int planeMode = (int)Settings.IsoPlaneMode;
                    propertyValue = SetStructureProperty(instance, "NamedTool.Tool_Settings.Settings.IsoPlaneMode", planeMode);
                    }
                    else if (Name == "ToolSetting_Association")
                    propertyValue = SetStructureProperty(instance, "NamedTool.Tool_Settings.Locks.Association", true);
                    else if (Name == "ToolSetting_Snap")
                    propertyValue = SetStructureProperty(instance, "NamedTool.Tool_Settings.Locks.Snap", true);
                    else if (Name == "ToolSetting_Grid")
                    propertyValue = SetStructureProperty(instance, "NamedTool.Tool_Settings.Locks.Grid", true);
                else if (Name == "ToolSetting_Unit")
                    propertyValue = SetStructureProperty(instance, "NamedTool.Tool_Settings.Locks.Unit", true);
                else if (Name == "ToolSetting_BoreSite")
                    propertyValue = SetStructureProperty(instance, "NamedTool.Tool_Settings.Locks.BoreSite", true);
                else if (Name == "ToolSetting_AngleLock")
                    propertyValue = SetStructureProperty(instance, "NamedTool.Tool_Settings.Locks.Angle", true);
                else if (Name == "ToolSetting_TextNode")
                    propertyValue = SetStructureProperty(instance, "NamedTool.Tool_Settings.Locks.TextNode", true);
                else if (Name == "ToolSetting_Axis")
                    propertyValue = SetStructureProperty(instance, "NamedTool.Tool_Settings.Locks.Axis", true);
                else if (Name == "ToolSetting_Scale")
                    propertyValue = SetStructureProperty(instance, "NamedTool.Tool_Settings.Locks.Scale", true);
                else if (Name == "ToolSetting_GraphicGroup")
                    propertyValue = SetStructureProperty(instance, "NamedTool.Tool_Settings.Locks.GraphicGroup", true);
                else if (Name == "ToolSetting_Level")
                    propertyValue = SetStructureProperty(instance, "NamedTool.Tool_Settings.Locks.Level", true);
                else if (Name == "ToolSetting_FenceOverlap")
                    propertyValue = SetStructureProperty(instance, "NamedTool.Tool_Settings.Locks.FenceOverlap", true);
                else if (Name == "ToolSetting_FenceClip")
                    propertyValue = SetStructureProperty(instance, "NamedTool.Tool_Settings.Locks.FenceClip", true);
                else if (Name == "ToolSetting_FenceVoid")
                    propertyValue = SetStructureProperty(instance, "NamedTool.Tool_Settings.Locks.FenceVoid", true);
                else if (Name == "ToolSetting_CellStretch")
                    propertyValue = SetStructureProperty(instance, "NamedTool.Tool_Settings.Locks.CellStretch", true);
                else if (Name == "ToolSetting_Construction")
                    propertyValue = SetStructureProperty(instance, "NamedTool.Tool_Settings.Locks.Construction", true);
                else if (Name == "ToolSetting_Isometric")
                    propertyValue = SetStructureProperty(instance, "NamedTool.Tool_Settings.Locks.Isometric", true);
                else if (Name == "ToolSetting_Depth")
                    propertyValue = SetStructureProperty(instance, "NamedTool.Tool_Settings.Locks.Depth", true);
                    else if (Name == "ToolSetting_UseAnnotationScale")
                    propertyValue = SetStructureProperty(instance, "NamedTool.Tool_Settings.Locks.UseAnnotationScale", true);
                else if (Name == "ToolSetting_SharedCells")
                    propertyValue = SetStructureProperty(instance, "NamedTool.Tool_Settings.Locks.SharedCells", true);
                else if (Name == "ToolSetting_TrueScaleCells")
                    propertyValue = SetStructureProperty(instance, "NamedTool.Tool_Settings.Locks.TrueScaleCells", true);
                else if (Name == "ToolSetting_ItemSettings")
                    propertyValue = AddItemDataArrayMember(instance, "ToolSettings.ItemName", "1", DialogItemTypeValue.Literal);
                //Tool definition data
                else if (Name == "ToolData_HelpID")
                    propertyValue = SetStructureProperty(instance, "NamedTool.HelpID", String.Empty);
                else if (Name == "ProcessingData_DefaultTemplate")
                    propertyValue = SetStructureProperty(instance, "NamedTool.ProcessingData.DefaultTemplate", TemplateExtensionManager.GetLocalizedString("LABEL_None"));
                else if (Name == "ProcessingData_TemplatePath")
                    propertyValue = SetStructureProperty(instance, "NamedTool.ProcessingData.TemplatePath", TemplateExtensionManager.GetLocalizedString("LABEL_None"));
                else if (Name == "ToolData_ToolDisplayLabel")
                    propertyValue = SetStructureProperty(instance, "NamedTool.ToolDisplay", (int)AttributeToolDisplayInHaloValue.NeverShowHaloLabel);
                else if (Name == "ToolData_ToolTypeLabel")
                    propertyValue = SetStructureProperty(instance, "NamedTool.ToolType", (int)ToolType.StandardSingleStep);
                else if (Name == "ToolData_Dimension")
                    propertyValue = SetStructureProperty(instance, "NamedTool.Dimension", (int)ToolTaskTypeFilter.NoFilter);
                else if (Name == "ToolData_ShowHideCriteria")
                    propertyValue = SetStructureProperty(instance, "NamedTool.ShowHideCriteria", String.Empty);
                else if (Name == "ToolData_EnableDisableCriteria")
                    propertyValue = SetStructureProperty(instance, "NamedTool.EnableDisableCriteria", String.Empty);
                else if (Name == "ToolData_ToggleStateCriteria")
                    propertyValue = SetStructureProperty(instance, "NamedTool.ToggleStateCriteria", String.Empty);

                //Tool container definition data
                else if (Name == "ToolContainerData_CmdString")
                    propertyValue = SetStructureProperty(instance, "ToolContainer.CmdString", "NULL");
                else if (Name == "ToolContainerData_ShowIcon")
                    propertyValue = SetStructureProperty(instance, "ToolContainer.ShowIcon", true);
                else if (Name == "ToolContainerData_VerboseTask")
                    propertyValue = SetStructureProperty(instance, "ToolContainer.VerboseTask", false);
                else if (Name == "ToolContainerData_ShowInToolBoxList")
                    propertyValue = SetStructureProperty(instance, "ToolContainer.ShowInToolBoxList", true);
                else if (Name == "ToolContainerData_TaskLayoutMode")
                    propertyValue = SetStructureProperty(instance, "ToolContainer.TaskLayoutMode", (int)TaskLayoutMode.TopToBottom);
                else if (Name == "ToolContainerData_TaskType")
                    propertyValue = SetStructureProperty(instance, "ToolContainer.TaskType", (int)ToolTaskTypeFilter.NoFilter);
                else if (Name == "ToolContainerData_HelpID")
                    propertyValue = SetStructureProperty(instance, "ToolContainer.HelpID", String.Empty);
                else if (Name == "ToolContainerData_MainTaskPath")
                    propertyValue = SetStructureProperty(instance, "ToolContainer.MainTaskPath", String.Empty);
                else if (Name == "ToolContainerData_Icon")
                {
                    // The container icon is written straight through the struct's own indexers,
                    // not through SetStructureProperty. Here propertyValue is the whole Icon
                    // struct, so the change event covers all three fields at once.
                    propertyValue = instance["ToolContainer.Icon"];
                    IECStructValue iconStruct = (IECStructValue)propertyValue;
                    iconStruct["NamedToolType"].StringValue = "BitMapIcon";
                    iconStruct["BitMapIcon.BitMapName"].StringValue = "Tool";
                    iconStruct["BitMapIcon.BitMapType"].IntValue = (int)MDLDialogBitmapTypes.SystemFont;
                }
                else if (Name == "ToolContainerData_ShowHideCriteria")
                    propertyValue = SetStructureProperty(instance, "ToolContainer.ShowHideCriteria", String.Empty);
                else if (Name == "ToolContainerData_EnableDisableCriteria")
                    propertyValue = SetStructureProperty(instance, "ToolContainer.EnableDisableCriteria", String.Empty);
                else if (Name == "ToolSeparatorData_ShowHideCriteria")
                    propertyValue = SetStructureProperty(instance, "ToolSeparator.ShowHideCriteria", String.Empty);

                // Refreshes come back on before the change event, so the grid can update in
                // response to it.
                m_DataGridControl.AllowRefreshes = true;
                // A name that matched no branch leaves propertyValue null, so no change event is
                // raised. The full refresh still runs.
                if (null != propertyValue)
                {
                    ECPropertyValueChangedEventArgs eventArgs = new ECPropertyValueChangedEventArgs(propertyValue);
                    m_DataGridControl.InstanceDataChanged(null, eventArgs);
                }
                m_DataGridControl.RefreshData();
            }
            }


            /// <summary>
            /// Builds one entry in the tool's ItemSettings array and returns it, so
            /// AddSelectedProperty can report it as the changed value.
            /// </summary>
            private IECPropertyValue AddItemDataArrayMember(IECInstance instance, String itemName, String itemValue, DialogItemTypeValue valueType)
            {
                // The cast assumes this access string resolves to an array value on the instance.
                IECArrayValue itemDataArray = (IECArrayValue)instance["NamedTool.Tool_Settings.ItemSettings"];
                int itemDataCount = itemDataArray.Count;

                // Reads the slot at index Count, one past the last existing member. With 3
                // members, index 3 is used, and that slot is cast to a struct to receive the new
                // entry's fields.
                IECStructValue dataValues = (IECStructValue)itemDataArray[itemDataCount];

                // Fills the member's three fields, Name, Value and Type. Type holds the integer
                // value of the DialogItemTypeValue.
                dataValues["Name"].StringValue              = itemName;
                dataValues["Value"].StringValue             = itemValue;
                dataValues["Type"].IntValue                 = (int)valueType;

                return dataValues;
            }


            /// <summary>
            /// Writes one value by its dotted access string and returns the property value, so the
            /// caller can pass it to the grid's change event. Dots in the access string reach into
            /// nested structs, such as NamedTool.Tool_Settings.Settings.Angle.
            /// </summary>
            private IECPropertyValue SetStructureProperty(IECInstance instance, String accessString, Object value)
            {
                IECPropertyValue propertyValue = instance[accessString];
                // Assigns through NativeValue, so the same helper takes strings, integers, doubles
                // and booleans. The object passed must fit the property's type.
                propertyValue.NativeValue = value;
                return propertyValue;
            }


        } 
        #endregion



    }
}
