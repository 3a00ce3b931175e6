/*
 * Provides property grid support for callout properties whose values come from named tool box
 * lists. There are four groups, one each for the DetailMarker, ElevationMarker, PlanMarker and
 * SectionMarker lists. Each group has a list editor that fills the grid's list box and a
 * string-array converter that returns the same list as standard values. It also has a struct
 * converter that returns that list for a struct with "Value" and "Criteria" members. Within a
 * group the classes differ only in base class; across groups they differ only in the list name.
 * Nothing is cached, so each call asks ToolBoxManager for the list again.
 */
using System;
using Bentley.ECObjects.UI;
using Bentley.ECObjects.Instance;
using Bentley.MicroStation.WinForms.ECPropertyPane;

namespace Bentley.MicroStation.Templates.Support
{
    /// <summary>
    /// The "Value" passed to the base is the same member name the struct converter below uses.
    /// </summary>
    public class
        DetailCalloutStructEditor : BasePropertyValuesListEditor
    {
        public
            DetailCalloutStructEditor()
                :
        base("Value")
        {
        }

        /// <summary>
        /// Ignores every argument except pListBox, so whatever is being edited, the list box is
        /// filled from the DetailMarker list.
        /// </summary>
        public override
            void
                LoadPropertyList(
                    System.ComponentModel.ITypeDescriptorContext context,
                    Object value,
                    IECPropertyValue propertyValue,
                    ECEnumerablePropertyDescriptor propertyDescriptor,
                    System.IServiceProvider provider,
                    System.Windows.Forms.ListBox pListBox
                )
        {
            ToolBoxManager.LoadListBoxItemsFromToolBoxListName(pListBox, "DetailMarker");
        }
    }

    /// <summary>
    /// The standard values are the name pairs ToolBoxManager collects from DetailMarker at the
    /// moment of each call.
    /// </summary>
    public class
        DetailCalloutTypeConverter : BaseStringArrayTypeConverter
    {
        public
            DetailCalloutTypeConverter ()
                :
        base()
        {

        }

        public override
            System.Collections.Generic.List<StandardStringPairMember>
                GetStandardValueMemberArray()
        {
            return ToolBoxManager.CollectToolBoxListItemsFromToolBoxListName("DetailMarker");
        }
    }

    /// <summary>
    /// The base gets the member names "Value" and "Criteria"; this class only fixes the selectable
    /// values, taken from the same DetailMarker list as the editor above.
    /// </summary>
    public class
        DetailCalloutStructTypeConverter : BaseListAndCriteriaStructTypeConverterString
    {
        public
            DetailCalloutStructTypeConverter ()
                :
        base("Value", "Criteria")
        {
        }
        
        public override
            System.Collections.Generic.List<StandardStringPairMember>
                GetStandardValueMemberArray()
        {
            return ToolBoxManager.CollectToolBoxListItemsFromToolBoxListName("DetailMarker");
        }
    }

    /// <summary>
    /// Same pattern as the detail group, but built on the ElevationMarker list.
    /// </summary>
    public class
        ElevationCalloutStructEditor : BasePropertyValuesListEditor
    {
        public
            ElevationCalloutStructEditor()
                :
        base("Value")
        {
        }

        public override
            void
                LoadPropertyList(
                    System.ComponentModel.ITypeDescriptorContext context,
                    Object value,
                    IECPropertyValue propertyValue,
                    ECEnumerablePropertyDescriptor propertyDescriptor,
                    System.IServiceProvider provider,
                    System.Windows.Forms.ListBox pListBox
                )
        {
            // A changed list name has to be changed in all three Elevation classes, or the list
            // box and the standard values would come from different lists.
            ToolBoxManager.LoadListBoxItemsFromToolBoxListName(pListBox, "ElevationMarker");
        }
    }

    public class
        ElevationCalloutTypeConverter : BaseStringArrayTypeConverter
    {
        public
            ElevationCalloutTypeConverter ()
                :
        base()
        {

        }

        public override
            System.Collections.Generic.List<StandardStringPairMember>
                GetStandardValueMemberArray()
        {
            return ToolBoxManager.CollectToolBoxListItemsFromToolBoxListName("ElevationMarker");
        }
    }

    public class
        ElevationCalloutStructTypeConverter : BaseListAndCriteriaStructTypeConverterString
    {
        public
            ElevationCalloutStructTypeConverter ()
                :
        base("Value", "Criteria")
        {
        }
        
        public override
            System.Collections.Generic.List<StandardStringPairMember>
                GetStandardValueMemberArray()
        {
            return ToolBoxManager.CollectToolBoxListItemsFromToolBoxListName("ElevationMarker");
        }
    }

    /// <summary>
    /// Same pattern again, built on the PlanMarker list.
    /// </summary>
    public class
        PlanCalloutStructEditor : BasePropertyValuesListEditor
    {
        public
            PlanCalloutStructEditor()
                :
        base("Value")
        {
        }

        public override
            void
                LoadPropertyList(
                    System.ComponentModel.ITypeDescriptorContext context,
                    Object value,
                    IECPropertyValue propertyValue,
                    ECEnumerablePropertyDescriptor propertyDescriptor,
                    System.IServiceProvider provider,
                    System.Windows.Forms.ListBox pListBox
                )
        {
            // Like the other editors, every argument except pListBox is ignored.
            ToolBoxManager.LoadListBoxItemsFromToolBoxListName(pListBox, "PlanMarker");
        }
    }

    public class
        PlanCalloutTypeConverter : BaseStringArrayTypeConverter
    {
        public
            PlanCalloutTypeConverter ()
                :
        base()
        {

        }

        public override
            System.Collections.Generic.List<StandardStringPairMember>
                GetStandardValueMemberArray()
        {
            return ToolBoxManager.CollectToolBoxListItemsFromToolBoxListName("PlanMarker");
        }
    }

    public class
        PlanCalloutStructTypeConverter : BaseListAndCriteriaStructTypeConverterString
    {
        public
            PlanCalloutStructTypeConverter ()
                :
        base("Value", "Criteria")
        {
        }
        
        public override
            System.Collections.Generic.List<StandardStringPairMember>
                GetStandardValueMemberArray()
        {
            return ToolBoxManager.CollectToolBoxListItemsFromToolBoxListName("PlanMarker");
        }
    }

    /// <summary>
    /// Same pattern, built on the SectionMarker list.
    /// </summary>
    public class
        SectionCalloutStructEditor : BasePropertyValuesListEditor
    {
        public
            SectionCalloutStructEditor()
                :
        base("Value")
        {
        }

        public override
            void
                LoadPropertyList(
                    System.ComponentModel.ITypeDescriptorContext context,
                    Object value,
                    IECPropertyValue propertyValue,
                    ECEnumerablePropertyDescriptor propertyDescriptor,
                    System.IServiceProvider provider,
                    System.Windows.Forms.ListBox pListBox
                )
        {
            ToolBoxManager.LoadListBoxItemsFromToolBoxListName(pListBox, "SectionMarker");
        }
    }

    public class
        SectionCalloutTypeConverter : BaseStringArrayTypeConverter
    {
        public
            SectionCalloutTypeConverter ()
                :
        base()
        {

        }

        public override
            System.Collections.Generic.List<StandardStringPairMember>
                GetStandardValueMemberArray()
        {
            return ToolBoxManager.CollectToolBoxListItemsFromToolBoxListName("SectionMarker");
        }
    }

    /// <summary>
    /// The Section struct converter, like the other three, pairs "Value" with "Criteria" and draws
    /// its values from the same list as its editor.
    /// </summary>
    public class
        SectionCalloutStructTypeConverter : BaseListAndCriteriaStructTypeConverterString
    {
        public
            SectionCalloutStructTypeConverter ()
                :
        base("Value", "Criteria")
        {
        }
        
        public override
            System.Collections.Generic.List<StandardStringPairMember>
                GetStandardValueMemberArray()
        {
            return ToolBoxManager.CollectToolBoxListItemsFromToolBoxListName("SectionMarker");
        }
    }
}
