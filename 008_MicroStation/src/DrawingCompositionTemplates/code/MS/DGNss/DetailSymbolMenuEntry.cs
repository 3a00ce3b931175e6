/*
 * Implements a context-menu entry that adds or removes detail-symbol marker data on the EC
 * instances shown in a style-template data grid. When the entry is activated, its Name picks one
 * of two actions. An add action finds or creates the extender's class instance in each instance
 * list and fills one marker structure with defaults taken from the active settings. A remove
 * action clears that marker structure recursively. After each change the grid is told through
 * InstanceDataChanged, with grid refreshes held off during the writes, and the parent list view's
 * property display is refreshed at the end.
 */
using System;

using Bentley.Internal.MicroStation;
using Bentley.Internal.MicroStation.Elements;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.UI;

namespace Bentley.MicroStation.Templates.Support
{
    /// <summary>
    /// A menu entry whose behaviour is chosen entirely by its Name string; the grid and extender it
    /// needs are given at construction and kept for Activated.
    /// </summary>
    internal class DetailSymbolMenuEntry : ECContextMenuEntry
    {
        #region Member Variables
        /// <summary>
        /// Supplies the class name used to find the instance in each list, and the schema used to
        /// create one when none is found.
        /// </summary>
        private IStyleTemplateExtender m_extender;
        private IECPropertyValue m_firstPropertyValue;
        private ECEnumerablePropertyDescriptor m_propDescr;
        /// <summary>
        /// Grid whose InstanceListSet is edited; Activated does nothing unless its Parent is a
        /// DetailSymbolStylesListView and the set holds at least one list.
        /// </summary>
        private StyleTemplateDataGrid m_DataGridControl;

        #endregion 

        #region Constructor
        /// <summary>
        /// The first seven arguments go to the base menu entry and the rest are stored without
        /// checks; add and remove actions read the extender's ClassName, so the extender must be
        /// non-null for them.
        /// </summary>
        public DetailSymbolMenuEntry(string name, string displayLabel, int priority, bool enabled, bool breakBefore, bool breakAfter,
            IECContextMenuEntry parentEntry,
            IECPropertyValue firstPropertyValue,
            ECEnumerablePropertyDescriptor propertyDescriptor,
            StyleTemplateDataGrid dataGridControl,
            IStyleTemplateExtender extender)
            : base(name, displayLabel, priority, enabled, breakBefore, breakAfter, parentEntry)
        {
            m_firstPropertyValue = firstPropertyValue;
            m_propDescr = propertyDescriptor;
            m_DataGridControl = dataGridControl;
            m_extender = extender;
        }
        #endregion

        #region Activated
        /// <summary>
        /// Runs when the entry is chosen. Name must equal one of seven ADD_ names or seven Remove
        /// names exactly, and string.Equals here is case-sensitive. Any other name changes no data
        /// but still reaches the final refresh of the root control.
        /// </summary>
        public override void Activated()
        {
            IECInstance ecInstance;
            IECPropertyValue propertyValue;
            string propertyName;

            // Copied into a local for the null checks, though later code reads the field again;
            // both refer to the same grid.
            StyleTemplateDataGrid dataGridControl = m_DataGridControl;
            if (null != dataGridControl && null != dataGridControl.Parent)
            {
                DetailSymbolStylesListView rootControl = dataGridControl.Parent as DetailSymbolStylesListView;
                // A missing or empty list set means there is nothing to edit, and the final
                // refresh is skipped as well.
                if (null != rootControl && null != dataGridControl.InstanceListSet && 0 != m_DataGridControl.InstanceListSet.Count)
                {
                    IECPropertyValue absolutePropertyValue;

                    // Each instance list in the set is handled on its own, so a grid with three
                    // lists gets the marker defaults written three times, once per instance.
                    if (Name.Equals("ADD_DetailCallout") ||
                        Name.Equals("ADD_SectionCallout") ||
                        Name.Equals("ADD_PlanCallout") ||
                        Name.Equals("ADD_ElevationCallout") ||
                        Name.Equals("ADD_DrawingTitle") ||
                        Name.Equals("ADD_TitleText") ||
                        Name.Equals("ADD_InteriorElevation"))
                    {
                        foreach (ECInstanceList instanceList in m_DataGridControl.InstanceListSet)
                        {
                            // Looks the instance up by the extender's class name; a null result
                            // means this list has no such instance yet.
                            ecInstance = ECXDataTreeNode.GetECInstanceByClassName(instanceList, m_extender.ClassName);
                            absolutePropertyValue = null;

                            // Refreshes are turned off before any instance is created or written.
                            // They are turned back on in both the writable and the read-only
                            // branch, before the change notification is raised.
                            m_DataGridControl.AllowRefreshes = false;
                            if (null == ecInstance)
                            {
                                // A new instance is created from the schema class and appended to
                                // the list, so the add action also works on a list that held none.
                                ecInstance = m_extender.Schema.GetClass(m_extender.ClassName).CreateInstance();

                                if (null == ecInstance)
                                    return;

                                instanceList.Add(ecInstance);
                            }

                            // Read-only instances get no defaults and raise no notification; only
                            // the refresh flag is restored.
                            if (!ecInstance.IsReadOnly)
                            {
                                // Each name calls its matching default filler, which returns the
                                // top-level marker structure it filled, for example DetailMarker
                                // for ADD_DetailCallout.
                                if (Name.Equals("ADD_DetailCallout"))
                                {
                                    absolutePropertyValue = AddDefaultDetailCalloutData(ecInstance);
                                }
                                else if (Name.Equals("ADD_SectionCallout"))
                                {
                                    absolutePropertyValue = AddDefaultSectionCalloutData(ecInstance);
                                }
                                else if (Name.Equals("ADD_PlanCallout"))
                                {
                                    absolutePropertyValue = AddDefaultPlanCalloutData(ecInstance);
                                }
                                else if (Name.Equals("ADD_ElevationCallout"))
                                {
                                    absolutePropertyValue = AddDefaultElevationCalloutData(ecInstance);
                                }
                                else if (Name.Equals("ADD_DrawingTitle"))
                                {
                                    absolutePropertyValue = AddDefaultDrawingTitleData(ecInstance);
                                }
                                else if (Name.Equals("ADD_TitleText"))
                                {
                                    absolutePropertyValue = AddDefaultTitleTextData(ecInstance);
                                }
                                else if (Name.Equals("ADD_InteriorElevation"))
                                {
                                    absolutePropertyValue = AddDefaultInteriorElevationData(ecInstance);
                                }

                                m_DataGridControl.AllowRefreshes = true;
                                // necessary to ensure fidelity of all ancestor instances
                                if (null != absolutePropertyValue)
                                {
                                    // The notification carries the whole marker structure, not
                                    // each member written, and is raised with a null sender.
                                    ECPropertyValueChangedEventArgs m_args = new ECPropertyValueChangedEventArgs(absolutePropertyValue);
                                    m_DataGridControl.InstanceDataChanged(null, m_args);
                                }
                            }
                            else
                            {
                                m_DataGridControl.AllowRefreshes = true;
                            }
                        }
                    }
                    else if (Name.Equals("RemoveSectionCallout") ||
                             Name.Equals("RemoveElevationCallout") ||
                             Name.Equals("RemoveDetailCallout") ||
                             Name.Equals("RemoveDrawingTitle") ||
                             Name.Equals("RemoveTitleText") ||
                             Name.Equals("RemovePlanCallout") ||
                             Name.Equals("RemoveInteriorElevation"))
                    {
                        foreach (ECInstanceList instanceList in m_DataGridControl.InstanceListSet)
                        {
                            ecInstance = ECXDataTreeNode.GetECInstanceByClassName(instanceList, m_extender.ClassName);
                            if (null != ecInstance && !ecInstance.IsReadOnly)
                            {
                                // Reset for each list so a name cannot carry over from a previous
                                // iteration; the outer condition already matched one of these
                                // seven names, so one branch below always sets it.
                                propertyName = null;
                                if (Name.Equals("RemoveDetailCallout") )
                                {
                                    propertyName = "DetailMarker"; 
                                }
                                else if (Name.Equals("RemoveSectionCallout"))
                                {
                                    propertyName = "SectionMarker";
                                }
                                else if (Name.Equals("RemovePlanCallout"))
                                {
                                    propertyName = "PlanMarker";
                                }
                                else if (Name.Equals("RemoveElevationCallout"))
                                {
                                    propertyName = "ElevationMarker";
                                }
                                else if (Name.Equals("RemoveDrawingTitle"))
                                {
                                    propertyName = "DrawingViewMarker";
                                }
                                else if (Name.Equals("RemoveTitleText"))
                                {
                                    propertyName = "TitleText";
                                }
                                else if (Name.Equals("RemoveInteriorElevation"))
                                {
                                    propertyName = "InteriorElevationMarker";
                                }

                                if (!string.IsNullOrEmpty(propertyName))
                                {
                                    propertyValue = ecInstance.GetPropertyValue(propertyName);
                                    // A null property value is skipped, so no notification is
                                    // raised for that list.
                                    if (null != propertyValue)
                                    {
                                        // Refreshes are off only around the recursive clear, so
                                        // InstanceDataChanged below runs with them on again.
                                        m_DataGridControl.AllowRefreshes = false;
                                        RemovePropertyValue(propertyValue);
                                        m_DataGridControl.AllowRefreshes = true;
                                    
                                        // The same property value, now cleared, is passed as the
                                        // changed value.
                                        ECPropertyValueChangedEventArgs m_args = new ECPropertyValueChangedEventArgs(propertyValue);
                                        m_DataGridControl.InstanceDataChanged(null, m_args);
                                    }
                                }
                            }
                        }
                    }
                    // Runs after either branch, once per activation rather than once per instance
                    // list.
                    rootControl.RefreshPropertyGridDisplay();
                }

            }

        }
        #endregion

        #region Default Markers
        /// <summary>
        /// Fills the DetailMarker structure with defaults. Level, line weight and line style come
        /// from Settings, each Cell is set to an empty string, and each Color gets the active
        /// color. The structure is read before the writes and returned for the change notification.
        /// Its parts are a main terminator, a detail area and a leader, with no wing or tail
        /// members.
        /// </summary>
        internal static IECPropertyValue AddDefaultDetailCalloutData(IECInstance instance)
        {
            IECPropertyValue returnProperty = instance["DetailMarker"];

            // Built from ColorSupport.DisplayIndex and then matched to the active settings; this
            // one color object is assigned to every Color member below.
            ElementColor color = new ElementColor(ColorSupport.DisplayIndex);
            color.MatchActiveSettings();

            // Indexer paths use dots to reach nested members, so
            // DetailMarker.MainTerminator.Weight is the Weight member of the MainTerminator
            // structure inside DetailMarker.
            instance["DetailMarker.Level"].StringValue = Settings.Level;
            instance["DetailMarker.MainTerminator.Cell"].StringValue = string.Empty;
            instance["DetailMarker.MainTerminator.Weight"].IntValue = Settings.LineWeight;
            instance["DetailMarker.MainTerminator.Color"].NativeValue = color;
            instance["DetailMarker.MainTerminator.Style"].StringValue = Settings.LineStyleName;
            instance["DetailMarker.DetailArea.Weight"].IntValue = Settings.LineWeight;
            instance["DetailMarker.DetailArea.Color"].NativeValue = color;
            instance["DetailMarker.DetailArea.Style"].StringValue = Settings.LineStyleName;
            instance["DetailMarker.Leader.Weight"].IntValue = Settings.LineWeight;
            instance["DetailMarker.Leader.Color"].NativeValue = color;
            instance["DetailMarker.Leader.Style"].StringValue = Settings.LineStyleName;

            return returnProperty;
        }

        /// <summary>
        /// Follows the detail marker pattern over five parts: main terminator, main wing, leader,
        /// tail terminator and tail wing. The leader is the only part with no Cell member written.
        /// </summary>
        internal static IECPropertyValue AddDefaultSectionCalloutData(IECInstance instance)
        {
            IECPropertyValue returnProperty = instance["SectionMarker"];

            ElementColor color = new ElementColor(ColorSupport.DisplayIndex);
            color.MatchActiveSettings();

            instance["SectionMarker.Level"].StringValue = Settings.Level;
            instance["SectionMarker.MainTerminator.Cell"].StringValue = string.Empty;
            instance["SectionMarker.MainTerminator.Weight"].IntValue = Settings.LineWeight;
            instance["SectionMarker.MainTerminator.Color"].NativeValue = color;
            instance["SectionMarker.MainTerminator.Style"].StringValue = Settings.LineStyleName;
            instance["SectionMarker.MainWing.Cell"].StringValue = string.Empty;
            instance["SectionMarker.MainWing.Weight"].IntValue = Settings.LineWeight;
            instance["SectionMarker.MainWing.Color"].NativeValue = color;
            instance["SectionMarker.MainWing.Style"].StringValue = Settings.LineStyleName;
            instance["SectionMarker.Leader.Weight"].IntValue = Settings.LineWeight;
            instance["SectionMarker.Leader.Color"].NativeValue = color;
            instance["SectionMarker.Leader.Style"].StringValue = Settings.LineStyleName;
            instance["SectionMarker.TailTerminator.Cell"].StringValue = string.Empty;
            instance["SectionMarker.TailTerminator.Weight"].IntValue = Settings.LineWeight;
            instance["SectionMarker.TailTerminator.Color"].NativeValue = color;
            instance["SectionMarker.TailTerminator.Style"].StringValue = Settings.LineStyleName;
            instance["SectionMarker.TailWing.Cell"].StringValue = string.Empty;
            instance["SectionMarker.TailWing.Weight"].IntValue = Settings.LineWeight;
            instance["SectionMarker.TailWing.Color"].NativeValue = color;
            instance["SectionMarker.TailWing.Style"].StringValue = Settings.LineStyleName;

            return returnProperty;
        }

        /// <summary>
        /// Writes the same five parts with the same values as the section marker, under the
        /// PlanMarker structure.
        /// </summary>
        internal static IECPropertyValue AddDefaultPlanCalloutData(IECInstance instance)
        {
            IECPropertyValue returnProperty = instance["PlanMarker"];

            ElementColor color = new ElementColor(ColorSupport.DisplayIndex);
            color.MatchActiveSettings();

            instance["PlanMarker.Level"].StringValue = Settings.Level;
            instance["PlanMarker.MainTerminator.Cell"].StringValue = string.Empty;
            instance["PlanMarker.MainTerminator.Weight"].IntValue = Settings.LineWeight;
            instance["PlanMarker.MainTerminator.Color"].NativeValue = color;
            instance["PlanMarker.MainTerminator.Style"].StringValue = Settings.LineStyleName;
            instance["PlanMarker.MainWing.Cell"].StringValue = string.Empty;
            instance["PlanMarker.MainWing.Weight"].IntValue = Settings.LineWeight;
            instance["PlanMarker.MainWing.Color"].NativeValue = color;
            instance["PlanMarker.MainWing.Style"].StringValue = Settings.LineStyleName;
            instance["PlanMarker.Leader.Weight"].IntValue = Settings.LineWeight;
            instance["PlanMarker.Leader.Color"].NativeValue = color;
            instance["PlanMarker.Leader.Style"].StringValue = Settings.LineStyleName;
            instance["PlanMarker.TailTerminator.Cell"].StringValue = string.Empty;
            instance["PlanMarker.TailTerminator.Weight"].IntValue = Settings.LineWeight;
            instance["PlanMarker.TailTerminator.Color"].NativeValue = color;
            instance["PlanMarker.TailTerminator.Style"].StringValue = Settings.LineStyleName;
            instance["PlanMarker.TailWing.Cell"].StringValue = string.Empty;
            instance["PlanMarker.TailWing.Weight"].IntValue = Settings.LineWeight;
            instance["PlanMarker.TailWing.Color"].NativeValue = color;
            instance["PlanMarker.TailWing.Style"].StringValue = Settings.LineStyleName;

            return returnProperty;
        }

        /// <summary>
        /// Writes only the main terminator and main wing of ElevationMarker, with no leader or tail
        /// parts.
        /// </summary>
        internal static IECPropertyValue AddDefaultElevationCalloutData(IECInstance instance)
        {
            IECPropertyValue returnProperty = instance["ElevationMarker"];

            ElementColor color = new ElementColor(ColorSupport.DisplayIndex);
            color.MatchActiveSettings();

            instance["ElevationMarker.Level"].StringValue = Settings.Level;
            instance["ElevationMarker.MainTerminator.Cell"].StringValue = string.Empty;
            instance["ElevationMarker.MainTerminator.Weight"].IntValue = Settings.LineWeight;
            instance["ElevationMarker.MainTerminator.Color"].NativeValue = color;
            instance["ElevationMarker.MainTerminator.Style"].StringValue = Settings.LineStyleName;
            instance["ElevationMarker.MainWing.Cell"].StringValue = string.Empty;
            instance["ElevationMarker.MainWing.Weight"].IntValue = Settings.LineWeight;
            instance["ElevationMarker.MainWing.Color"].NativeValue = color;
            instance["ElevationMarker.MainWing.Style"].StringValue = Settings.LineStyleName;

            return returnProperty;
        }

        /// <summary>
        /// Besides the main terminator and the Title part, sets four layout members of
        /// DrawingViewMarker to fixed values rather than values from Settings.
        /// </summary>
        internal static IECPropertyValue AddDefaultDrawingTitleData(IECInstance instance)
        {
            IECPropertyValue returnProperty = instance["DrawingViewMarker"];

            ElementColor color = new ElementColor(ColorSupport.DisplayIndex);
            color.MatchActiveSettings();

            instance["DrawingViewMarker.Level"].StringValue = Settings.Level;
            instance["DrawingViewMarker.MainTerminator.Cell"].StringValue = string.Empty;
            instance["DrawingViewMarker.MainTerminator.Weight"].IntValue = Settings.LineWeight;
            instance["DrawingViewMarker.MainTerminator.Color"].NativeValue = color;
            instance["DrawingViewMarker.MainTerminator.Style"].StringValue = Settings.LineStyleName;
            instance["DrawingViewMarker.Title.Cell"].StringValue = string.Empty;
            instance["DrawingViewMarker.Title.Weight"].IntValue = Settings.LineWeight;
            instance["DrawingViewMarker.Title.Color"].NativeValue = color;
            instance["DrawingViewMarker.Title.Style"].StringValue = Settings.LineStyleName;
            // BubbleSide and UnderlineType get 0, and the two underline distances get 1000,
            // whatever the active settings are.
            instance["DrawingViewMarker.BubbleSide"].IntValue = 0;
            instance["DrawingViewMarker.UnderlineType"].IntValue = 0;
            instance["DrawingViewMarker.UnderlineLength"].DoubleValue = 1000;
            instance["DrawingViewMarker.UnderlineMargin"].DoubleValue = 1000;

            return returnProperty;
        }

        /// <summary>
        /// The smallest default set: the level and one Title part, with no terminator.
        /// </summary>
        internal static IECPropertyValue AddDefaultTitleTextData(IECInstance instance)
        {
            IECPropertyValue returnProperty = instance["TitleText"];

            ElementColor color = new ElementColor(ColorSupport.DisplayIndex);
            color.MatchActiveSettings();

            instance["TitleText.Level"].StringValue = Settings.Level;
            instance["TitleText.Title.Cell"].StringValue = string.Empty;
            instance["TitleText.Title.Weight"].IntValue = Settings.LineWeight;
            instance["TitleText.Title.Color"].NativeValue = color;
            instance["TitleText.Title.Style"].StringValue = Settings.LineStyleName;

            return returnProperty;
        }

        /// <summary>
        /// Writes the same members as the elevation marker, under InteriorElevationMarker.
        /// </summary>
        internal static IECPropertyValue AddDefaultInteriorElevationData(IECInstance instance)
        {
            IECPropertyValue returnProperty = instance["InteriorElevationMarker"];

            ElementColor color = new ElementColor(ColorSupport.DisplayIndex);
            color.MatchActiveSettings();

            instance["InteriorElevationMarker.Level"].StringValue = Settings.Level;
            instance["InteriorElevationMarker.MainTerminator.Cell"].StringValue = string.Empty;
            instance["InteriorElevationMarker.MainTerminator.Weight"].IntValue = Settings.LineWeight;
            instance["InteriorElevationMarker.MainTerminator.Color"].NativeValue = color;
            instance["InteriorElevationMarker.MainTerminator.Style"].StringValue = Settings.LineStyleName;
            instance["InteriorElevationMarker.MainWing.Cell"].StringValue = string.Empty;
            instance["InteriorElevationMarker.MainWing.Weight"].IntValue = Settings.LineWeight;
            instance["InteriorElevationMarker.MainWing.Color"].NativeValue = color;
            instance["InteriorElevationMarker.MainWing.Style"].StringValue = Settings.LineStyleName;

            return returnProperty;
        }
        #endregion

        #region RemovePropertyValue
        /// <summary>
        /// Clears a property value recursively, in place. A primitive is set to null, an array
        /// element is removed from its containing array, a whole array is emptied, and a structure
        /// has each member cleared in turn. The structure itself stays, so removing DetailMarker
        /// leaves it present with Level and every nested Weight, Color, Style and Cell set to null.
        /// A null argument does nothing.
        /// </summary>
        private void RemovePropertyValue(IECPropertyValue propertyValue)
        {
            if (null != propertyValue)
            {
                if (propertyValue.IsPrimitive)
                {
                    propertyValue.SetToNull();
                }
                else
                {
                    // An ArrayIndex of zero or more marks this value as an element of an array;
                    // its Container is cast to that array and the element is removed by its index.
                    if (propertyValue.ArrayIndex >= 0)
                    {
                        IECArrayValue arrayValue = (IECArrayValue)propertyValue.Container;
                        arrayValue.RemoveAt(propertyValue.ArrayIndex);
                    }
                    else
                    {
                        if (propertyValue.IsArray)
                        {
                            IECArrayValue arrayValue = (IECArrayValue)propertyValue;
                            int i;

                            // Counting down means every index used is still inside the array as it
                            // shrinks: for a count of 3 it removes index 2, then 1, then 0.
                            for (i = arrayValue.Count - 1; i >= 0; i--)
                            {
                                arrayValue.RemoveAt(i);
                            }
                        }
                        else
                        {
                            // A value that is neither primitive, array element, array nor
                            // container is left as it is.
                            IECValueContainer valueContainer = propertyValue as IECValueContainer;
                            if (null != valueContainer)
                            {
                                foreach (IECPropertyValue childPropValue in valueContainer)
                                {
                                    // Each member goes through the same rules, so nested
                                    // structures and arrays inside the marker are cleared to any
                                    // depth.
                                    RemovePropertyValue(childPropValue);
                                }
                            }
                        }// if it is not array
                    }// if the array index is not a component of the properties structure
                }
            }
        }
        #endregion
    }
}
