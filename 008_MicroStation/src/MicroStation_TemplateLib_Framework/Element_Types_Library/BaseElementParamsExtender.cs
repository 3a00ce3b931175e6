/*
 * Drives a context menu entry and an event hook for an EC property grid over element template
 * data. When the entry is activated, its Name picks the action: it removes property values or
 * whole instances, runs the item command, or appends the current active setting to a same-named
 * array property on each selected node's instance of the extender's class. Each edit runs with
 * grid refreshes turned off, then is reported through InstanceDataChanged, and one RefreshData
 * closes the call. As a hook handler it answers item type selector events: one code loads item
 * types from a file the user picks, and the other resets the list to the types available for the
 * selected node. Both paths share the grid control held in m_dataGridControl.
 */
namespace Bentley.MicroStation.Templates.Support
{
    public partial class BaseElementParamsExtender : IElementParamsExtender, IApplyElementParamsToHandle, IStandardCheckProperties
    {
        internal partial class ElementParamsMenuEntry : Bentley.ECObjects.UI.ECContextMenuEntry, Bentley.ECSystem.Extensibility.IEventHookHandler
        {
            /// <summary>
            /// Does nothing unless both a grid and its selection exist. "Remove" deletes values or
            /// instances, "Item" hands off to ExecuteItemCommand, and any other name is read as an
            /// array property to append to. For example, activating "Weights" with two writable
            /// nodes selected adds one "Value" entry holding the active line weight to each node's
            /// instance, then refreshes the grid once.
            /// </summary>
            public override void Activated()
            {
                if (null != m_dataGridControl && null != m_dataGridControl.SelectedDataTreeNodes)
                {
                    string name = Name;
                    if (name.Equals("Remove"))
                    {
                        // A property descriptor means the menu was opened on a specific enumerable
                        // property, so its values are removed one by one. Without one, the code
                        // falls back to removing the whole instance stored under m_category from
                        // each selected node.
                        Bentley.ECObjects.UI.ECEnumerablePropertyDescriptor propDescr = m_propDescr;
                        if (null != (object)propDescr)
                        {
                            using (global::System.Collections.Generic.IEnumerator<Bentley.ECObjects.Instance.IECPropertyValue> enumerator = propDescr.GetEnumerator())
                            {
                                while (enumerator.MoveNext())
                                {
                                    Bentley.ECObjects.Instance.IECPropertyValue current = enumerator.Current;
                                    // Null values have nothing to remove, and values whose
                                    // instance is read-only are left as they are.
                                    if (!current.IsNull && !current.Instance.IsReadOnly)
                                    {
                                        // Refreshes stay off only while the value is removed. They
                                        // are turned back on before the change is reported, so the
                                        // grid is not redrawn halfway through the removal.
                                        m_dataGridControl.AllowRefreshes = false;
                                        bool flag = Bentley.ECObjects.Instance.ECInstanceHelper.RemovePropertyValue(current);
                                        m_dataGridControl.AllowRefreshes = true;
                                        // Only a removal that succeeded is reported, and the
                                        // removed value itself serves as the changed property in
                                        // the event args.
                                        if (flag)
                                        {
                                            Bentley.ECObjects.Instance.ECPropertyValueChangedEventArgs args = new Bentley.ECObjects.Instance.ECPropertyValueChangedEventArgs(current);
                                            m_dataGridControl.InstanceDataChanged(null, args);
                                        }
                                    }
                                }
                            }
                        }
                        else if (null != m_category)
                        {
                            foreach (ECXDataTreeNode selectedDataTreeNode in m_dataGridControl.SelectedDataTreeNodes)
                            {
                                // Nodes with no instance under this category are skipped, and the
                                // others lose that one instance.
                                Bentley.ECObjects.Instance.IECInstance itemByCategoryName = selectedDataTreeNode.GetItemByCategoryName(m_category);
                                if (null != (object)itemByCategoryName)
                                {
                                    selectedDataTreeNode.RemoveInstance(itemByCategoryName);
                                }
                            }
                        }
                    }
                    else if (name.Equals("Item"))
                    {
                        ExecuteItemCommand();
                    }
                    else
                    {
                        // Any name other than "Remove" or "Item" is an append request, handled
                        // node by node.
                        foreach (ECXDataTreeNode selectedDataTreeNode2 in m_dataGridControl.SelectedDataTreeNodes)
                        {
                            Bentley.ECObjects.Instance.IECPropertyValue iECPropertyValue = null;
                            // Read-only nodes are skipped before refreshes are turned off, so
                            // AllowRefreshes is never left false for them.
                            if (selectedDataTreeNode2.IsReadOnly)
                            {
                                continue;
                            }
                            m_dataGridControl.AllowRefreshes = false;
                            // The node's instance of the extender's class is looked up by class
                            // name. When none exists, one is created from the extender's schema
                            // and added to the node's instance list, so the append below has a
                            // target even on a node that had no such instance before.
                            Bentley.ECObjects.Instance.IECInstance iECInstance = selectedDataTreeNode2.GetECInstanceByClassName(m_extender.ClassName);
                            if (null == (object)iECInstance)
                            {
                                iECInstance = m_extender.Schema.GetClass(m_extender.ClassName).CreateInstance();
                                selectedDataTreeNode2.ECInstanceList.Add(iECInstance);
                            }
                            if (null != (object)iECInstance)
                            {
                                // Each branch reads one active setting and appends it as a new
                                // member whose "Value" field holds that setting. AddArrayMember
                                // takes strings, and AddArrayNativeMember takes native values such
                                // as colors, doubles, ints and points. A name with no matching
                                // branch leaves iECPropertyValue null, so nothing is reported for
                                // that node.
                                if (name.Equals("Levels"))
                                {
                                    iECPropertyValue = AddArrayMember(iECInstance, "Levels", "Value", BaseElementParamsExtender.GetActiveLevelName());
                                }
                                else if (name.Equals("Colors"))
                                {
                                    // The color object is built with a fixed ColorSupport value
                                    // and then filled from the active settings before it is
                                    // stored.
                                    Bentley.Internal.MicroStation.Elements.ElementColor elementColor = new Bentley.Internal.MicroStation.Elements.ElementColor((Bentley.Internal.MicroStation.Elements.ColorSupport)0xE);
                                    elementColor.MatchActiveSettings();
                                    iECPropertyValue = AddArrayNativeMember(iECInstance, "Colors", "Value", elementColor);
                                }
                                else if (name.Equals("Weights"))
                                {
                                    // Integer settings go through the string overload as their
                                    // decimal text; an active line weight of 3 is stored as "3".
                                    int num = Bentley.Internal.MicroStation.Settings.LineWeight;
                                    iECPropertyValue = AddArrayMember(iECInstance, "Weights", "Value", num.ToString());
                                }
                                else if (name.Equals("LineStyles"))
                                {
                                    iECPropertyValue = AddArrayMember(iECInstance, "LineStyles", "Value", Bentley.Internal.MicroStation.Settings.LineStyleName);
                                }
                                else if (name.Equals("ElementClasses"))
                                {
                                    // The element class enum is cast to int and stored as its
                                    // number in text form.
                                    int num2 = (int)Bentley.Internal.MicroStation.Settings.ElementClass;
                                    iECPropertyValue = AddArrayMember(iECInstance, "ElementClasses", "Value", num2.ToString());
                                }
                                else if (name.Equals("CommonLineStyleParams"))
                                {
                                    iECPropertyValue = AddLineStyleParams(iECInstance, false);
                                }
                                else if (name.Equals("AllLineStyleParams"))
                                {
                                    iECPropertyValue = AddLineStyleParams(iECInstance, true);
                                }
                                else if (name.Equals("Transparencies"))
                                {
                                    double transparency = Bentley.Internal.MicroStation.Settings.Transparency;
                                    iECPropertyValue = AddArrayNativeMember(iECInstance, "Transparencies", "Value", transparency);
                                }
                                else if (name.Equals("Priorities"))
                                {
                                    int priority = Bentley.Internal.MicroStation.Settings.Priority;
                                    iECPropertyValue = AddArrayNativeMember(iECInstance, "Priorities", "Value", priority);
                                }
                                else if (name.Equals("AreaModes"))
                                {
                                    // Area mode becomes a flag: "1" when the active area mode is
                                    // hole, "0" otherwise.
                                    int num3 = Bentley.Internal.MicroStation.Settings.AreaModeHole ? 1 : 0;
                                    iECPropertyValue = AddArrayMember(iECInstance, "AreaModes", "Value", num3.ToString());
                                }
                                else if (name.Equals("FillColors"))
                                {
                                    // Fill color follows the color pattern: a fixed ColorSupport
                                    // value, then the active settings.
                                    Bentley.Internal.MicroStation.Elements.ElementFillColor elementFillColor = new Bentley.Internal.MicroStation.Elements.ElementFillColor((Bentley.Internal.MicroStation.Elements.ColorSupport)0x2E);
                                    elementFillColor.MatchActiveSettings();
                                    iECPropertyValue = AddArrayNativeMember(iECInstance, "FillColors", "Value", elementFillColor);
                                }
                                else if (name.Equals("FillModes"))
                                {
                                    int num4 = (int)Bentley.Internal.MicroStation.Settings.FillMode;
                                    iECPropertyValue = AddArrayMember(iECInstance, "FillModes", "Value", num4.ToString());
                                }
                                else if (name.Equals("TextStyles"))
                                {
                                    iECPropertyValue = AddArrayMember(iECInstance, "TextStyles", "Value", Bentley.Internal.MicroStation.Settings.TextStyleName);
                                }
                                else if (name.StartsWith("TextStyleOverrides_"))
                                {
                                    // Every name that starts with this prefix goes to
                                    // AddTextStyleOverrides, which receives the full menu name
                                    // unchanged.
                                    iECPropertyValue = AddTextStyleOverrides(iECInstance, name);
                                }
                                else if (name.Equals("CellNames"))
                                {
                                    iECPropertyValue = AddArrayMember(iECInstance, "CellNames", "Value", Bentley.Internal.MicroStation.Settings.CellName);
                                }
                                else if (name.Equals("Scales"))
                                {
                                    Bentley.Geometry.DPoint3d scale = Bentley.Internal.MicroStation.Settings.Scale;
                                    iECPropertyValue = AddArrayNativeMember(iECInstance, "Scales", "Value", scale);
                                }
                                else if (name.Equals("Terminators"))
                                {
                                    iECPropertyValue = AddArrayMember(iECInstance, "Terminators", "Value", Bentley.Internal.MicroStation.Settings.LineTerminator);
                                }
                                else if (name.Equals("TerminatorScales"))
                                {
                                    double terminatorScale = Bentley.Internal.MicroStation.Settings.TerminatorScale;
                                    iECPropertyValue = AddArrayNativeMember(iECInstance, "TerminatorScales", "Value", terminatorScale);
                                }
                                else if (name.Equals("ActivePoints_PointCell"))
                                {
                                    // The three active point entries share one helper and differ
                                    // only in the PointType they pass.
                                    iECPropertyValue = AddPointCellArrayEntry(iECInstance, Bentley.Internal.MicroStation.PointType.Cell);
                                }
                                else if (name.Equals("ActivePoints_PointChar"))
                                {
                                    iECPropertyValue = AddPointCellArrayEntry(iECInstance, Bentley.Internal.MicroStation.PointType.SymbolText);
                                }
                                else if (name.Equals("ActivePoints_PointLine"))
                                {
                                    iECPropertyValue = AddPointCellArrayEntry(iECInstance, Bentley.Internal.MicroStation.PointType.Symbol);
                                }
                                else if (name.Equals("PatternAngles"))
                                {
                                    iECPropertyValue = AddPatternAngles(iECInstance);
                                }
                                else if (name.Equals("PatternDeltas"))
                                {
                                    iECPropertyValue = AddPatternDeltas(iECInstance, "PatternDeltas");
                                }
                                else if (name.Equals("PatternScales"))
                                {
                                    double patternScale = Bentley.Internal.MicroStation.Settings.PatternScale;
                                    iECPropertyValue = AddArrayNativeMember(iECInstance, "PatternScales", "Value", patternScale);
                                }
                                else if (name.Equals("PatternCells"))
                                {
                                    iECPropertyValue = AddArrayMember(iECInstance, "PatternCells", "Value", Bentley.Internal.MicroStation.Settings.PatternCellName);
                                }
                                else if (name.Equals("AreaPatternDeltas"))
                                {
                                    iECPropertyValue = AddAreaPatternDeltas(iECInstance, "AreaPatternDeltas");
                                }
                                else if (name.Equals("AreaPatternAngles"))
                                {
                                    double areaPatternAngle = Bentley.Internal.MicroStation.Settings.AreaPatternAngle;
                                    iECPropertyValue = AddArrayNativeMember(iECInstance, "AreaPatternAngles", "Value", areaPatternAngle);
                                }
                                else if (name.Equals("PatternIsAnnotationArray"))
                                {
                                    int patternIsAnnotation;
                                    // UseAnnotationScale is stored through the int overload as 1
                                    // when set and 0 when not.
                                    if (!Bentley.Internal.MicroStation.Settings.UseAnnotationScale)
                                    {
                                        patternIsAnnotation = 0;
                                    }
                                    else
                                    {
                                        patternIsAnnotation = 1;
                                    }
                                    iECPropertyValue = AddArrayIntMember(iECInstance, "PatternIsAnnotationArray", "Value", patternIsAnnotation);
                                }
                                else if (name.Equals("AreaPatterningProps"))
                                {
                                    // The active settings are read first, and then one entry is
                                    // appended to each of five arrays: pattern cells, pattern
                                    // scales, area pattern angles, area pattern deltas and the
                                    // annotation flag. Only the last value, the annotation flag,
                                    // is reported to the grid. The other four arrays still change
                                    // and are shown by the final RefreshData.
                                    double patternScale2 = Bentley.Internal.MicroStation.Settings.PatternScale;
                                    double areaPatternAngle2 = Bentley.Internal.MicroStation.Settings.AreaPatternAngle;
                                    AddArrayMember(iECInstance, "PatternCells", "Value", Bentley.Internal.MicroStation.Settings.PatternCellName);
                                    AddArrayNativeMember(iECInstance, "PatternScales", "Value", patternScale2);
                                    AddArrayNativeMember(iECInstance, "AreaPatternAngles", "Value", areaPatternAngle2);
                                    AddAreaPatternDeltas(iECInstance, "AreaPatternDeltas");
                                    int patternIsAnnotation2;
                                    if (!Bentley.Internal.MicroStation.Settings.UseAnnotationScale)
                                    {
                                        patternIsAnnotation2 = 0;
                                    }
                                    else
                                    {
                                        patternIsAnnotation2 = 1;
                                    }
                                    iECPropertyValue = AddArrayIntMember(iECInstance, "PatternIsAnnotationArray", "Value", patternIsAnnotation2);
                                }
                                else if (name.Equals("HatchingProps"))
                                {
                                    // Like the area patterning case, this appends pattern angles
                                    // and deltas and then the annotation flag, and only the flag
                                    // is reported.
                                    AddPatternAngles(iECInstance);
                                    AddPatternDeltas(iECInstance, "PatternDeltas");
                                    int patternIsAnnotation3;
                                    if (!Bentley.Internal.MicroStation.Settings.UseAnnotationScale)
                                    {
                                        patternIsAnnotation3 = 0;
                                    }
                                    else
                                    {
                                        patternIsAnnotation3 = 1;
                                    }
                                    iECPropertyValue = AddArrayIntMember(iECInstance, "PatternIsAnnotationArray", "Value", patternIsAnnotation3);
                                }
                                else if (name.Equals("MlineStyles"))
                                {
                                    iECPropertyValue = AddArrayMember(iECInstance, "MlineStyles", "Value", Bentley.Internal.MicroStation.Settings.MlineStyleName);
                                }
                                else if (name.Equals("DimensionStyles"))
                                {
                                    iECPropertyValue = AddArrayMember(iECInstance, "DimensionStyles", "Value", Bentley.Internal.MicroStation.Settings.DimensionStyleName);
                                }
                                else if (name.Equals("Materials"))
                                {
                                    // Materials are added through their own helper rather than
                                    // from a single active setting read here.
                                    iECPropertyValue = AddMaterialEntry(iECInstance);
                                }
                                else if (name.Equals("TitleTextStyles"))
                                {
                                    iECPropertyValue = AddArrayMember(iECInstance, "TitleTextStyles", "Value", Bentley.Internal.MicroStation.Settings.TitleTextStylePath);
                                }
                                else if (name.Equals("DrawingTitleStyles"))
                                {
                                    iECPropertyValue = AddArrayMember(iECInstance, "DrawingTitleStyles", "Value", Bentley.Internal.MicroStation.Settings.DrawingTitleStylePath);
                                }
                                else if (name.Equals("DetailCalloutStyles"))
                                {
                                    iECPropertyValue = AddArrayMember(iECInstance, "DetailCalloutStyles", "Value", Bentley.Internal.MicroStation.Settings.DetailCalloutStylePath);
                                }
                                else if (name.Equals("ElevationCalloutStyles"))
                                {
                                    iECPropertyValue = AddArrayMember(iECInstance, "ElevationCalloutStyles", "Value", Bentley.Internal.MicroStation.Settings.ElevationCalloutStylePath);
                                }
                                else if (name.Equals("SectionCalloutStyles"))
                                {
                                    iECPropertyValue = AddArrayMember(iECInstance, "SectionCalloutStyles", "Value", Bentley.Internal.MicroStation.Settings.SectionCalloutStylePath);
                                }
                            }

                            // Refreshes come back on for every writable node, including one whose
                            // name matched no branch or whose instance could not be created.
                            m_dataGridControl.AllowRefreshes = true;
                            // A node is reported only when its branch returned a value.
                            if (null != (object)iECPropertyValue)
                            {
                                Bentley.ECObjects.Instance.ECPropertyValueChangedEventArgs args2 = new Bentley.ECObjects.Instance.ECPropertyValueChangedEventArgs(iECPropertyValue);
                                m_dataGridControl.InstanceDataChanged(null, args2);
                            }
                        }
                    }
                    // A single full refresh runs after all selected nodes are processed, whatever
                    // action the name picked, so changes that were not reported also show up.
                    m_dataGridControl.RefreshData();
                }
            }

            /// <summary>
            /// Builds the application names this hook listens for on first read and keeps them in
            /// m_appTypes, so later reads return the same array.
            /// </summary>
            public virtual string[] ApplicationTypes
            {
                get
                {
                    if (null == m_appTypes)
                    {
                        m_appTypes = new string[2]
                        {
                            "Bentley.EC.Controls.ItemTypeSelectorEvent",
                            "Bentley.EC.Controls.ItemTypeSelectorEvent"
                        };
                    }
                    return m_appTypes;
                }
            }

            /// <summary>
            /// Handles item type selector hooks. With code 0 the user picks a schema source file
            /// and the event's item types are loaded from it. With code 1 the list is reset to the
            /// types available for the selected node. It returns false for other applications or
            /// codes, for args of the wrong event type, and when the event carries a repository
            /// connection, which leaves those cases unhandled here. Otherwise it returns true, even
            /// when no file is chosen or no tree node is selected.
            /// </summary>
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            public virtual bool EventCallback(string application, int hookCode, object args, ref int returnCode)
            {
                if (application == "Bentley.EC.Controls.ItemTypeSelectorEvent" && hookCode == 0)
                {
                    Bentley.MicroStation.WinForms.ItemTypeSelectorOpenFileEvent itemTypeSelectorOpenFileEvent = args as Bentley.MicroStation.WinForms.ItemTypeSelectorOpenFileEvent;
                    if (null == (object)itemTypeSelectorOpenFileEvent)
                    {
                        return false;
                    }
                    if (null != (object)((Bentley.MicroStation.WinForms.ItemTypeSelectorEvent)itemTypeSelectorOpenFileEvent).RepositoryConnection)
                    {
                        return false;
                    }
                    string text = null;
                    Bentley.Internal.MicroStation.MSDocumentOpenDialogParams mSDocumentOpenDialogParams = new Bentley.Internal.MicroStation.MSDocumentOpenDialogParams();
                    if (null != (object)mSDocumentOpenDialogParams)
                    {
                        // The dialog gets a title and a filter for design files, design libraries
                        // and schema XML files. Filter entries the CAD file dialog would otherwise
                        // add before and after it are turned off.
                        mSDocumentOpenDialogParams.SetDialogTitle("Select Schema Source");
                        mSDocumentOpenDialogParams.SetOpenCreate((Bentley.Internal.MicroStation.FileListAttr)0x40010);
                        mSDocumentOpenDialogParams.SetFilterInfoString("*.dgn;*.dgnlib;*.ecschema.xml,[*.dgn;*.dgnlib;*.ecschema.xml]");
                        mSDocumentOpenDialogParams.SetPreIncludeCADFileOpenFilters(false);
                        mSDocumentOpenDialogParams.SetPostIncludeCADFileOpenFilters(false);
                        mSDocumentOpenDialogParams.SetDefFileId(-325);
                        // The opened document is used only for its file name and is disposed right
                        // away. When no document comes back, text stays null, the event's list is
                        // left unchanged and Handled stays unset.
                        Bentley.Internal.MicroStation.MSDocument mSDocument = Bentley.Internal.MicroStation.MSDocumentManager.GetInstance().OpenDocumentDialog(mSDocumentOpenDialogParams, (Bentley.Internal.MicroStation.FileListAttr)0x10, (Bentley.Internal.MicroStation.MSDocumentOpenMode)1);
                        if (null != (object)mSDocument)
                        {
                            text = mSDocument.GetFileName();
                            mSDocument.Dispose();
                        }
                        mSDocumentOpenDialogParams.Dispose();
                    }
                    if (!string.IsNullOrEmpty(text))
                    {
                        // With a data tree node as the first selection, libraries are read in that
                        // node's context and the last argument is true. Otherwise they are read
                        // with no node and false.
                        ECXDataTreeNode eCXDataTreeNode = m_dataGridControl.SelectedDataTreeNodes[0] as ECXDataTreeNode;
                        global::System.Collections.Generic.IList<Bentley.ECObjects.Schema.IECSchema> itemTypeLibrariesFromFile;
                        if (null != eCXDataTreeNode)
                        {
                            itemTypeLibrariesFromFile = GetItemTypeLibrariesFromFile(eCXDataTreeNode, text, true);
                        }
                        else
                        {
                            itemTypeLibrariesFromFile = GetItemTypeLibrariesFromFile(null, text, false);
                        }
                        // The item types gathered from those libraries replace the event's list,
                        // and Handled is set to true.
                        global::System.Collections.Generic.IList<Bentley.ECObjects.Schema.IECClass> itemTypesFromLibraries = GetItemTypesFromLibraries(itemTypeLibrariesFromFile, false, true);
                        ((Bentley.MicroStation.WinForms.ItemTypeSelectorEvent)itemTypeSelectorOpenFileEvent).ItemTypes = itemTypesFromLibraries;
                        ((Bentley.MicroStation.WinForms.ItemTypeSelectorEvent)itemTypeSelectorOpenFileEvent).Handled = true;
                    }
                    return true;
                }
                if (application == "Bentley.EC.Controls.ItemTypeSelectorEvent" && hookCode == 1)
                {
                    Bentley.MicroStation.WinForms.ItemTypeSelectorResetFormEvent itemTypeSelectorResetFormEvent = args as Bentley.MicroStation.WinForms.ItemTypeSelectorResetFormEvent;
                    if (null == (object)itemTypeSelectorResetFormEvent)
                    {
                        return false;
                    }
                    if (null != (object)((Bentley.MicroStation.WinForms.ItemTypeSelectorEvent)itemTypeSelectorResetFormEvent).RepositoryConnection)
                    {
                        return false;
                    }
                    // The reset only happens when the first selection is a data tree node. The
                    // list then becomes that node's available item types and the event is marked
                    // handled.
                    ECXDataTreeNode eCXDataTreeNode2 = m_dataGridControl.SelectedDataTreeNodes[0] as ECXDataTreeNode;
                    if (null != eCXDataTreeNode2)
                    {
                        global::System.Collections.Generic.List<Bentley.ECObjects.Schema.IECClass> availableItemTypes = GetAvailableItemTypes(eCXDataTreeNode2);
                        ((Bentley.MicroStation.WinForms.ItemTypeSelectorEvent)itemTypeSelectorResetFormEvent).ItemTypes = availableItemTypes;
                        ((Bentley.MicroStation.WinForms.ItemTypeSelectorEvent)itemTypeSelectorResetFormEvent).Handled = true;
                    }
                    return true;
                }
                return false;
            }
        }
    }
}
