// Stand-in for Bentley.MicroStation.WinForms.ECPropertyPane.ElementPropertyPane (MicroStation property pane): lists
// the properties (class, property, value) the property manager gives for the elements of an element-list provider,
// without those its presentation filters hide, and prints its rows (as the host shows them); reloads when the list
// changes. A value shows as the pane's row shows it: through the type converter, else the value formatter, registered
// for the property's extended type. Built into 010's assembly (see 010_PropertyManager.csproj) because it takes the
// part's IElementListProvider.
using System;
using System.Globalization;
using System.Windows.Forms;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.UI;
using Bentley.Internal.MicroStation.Elements;
using Bentley.MicroStation;
using Bentley.Properties;
using PropertyManager = Bentley.Properties.PropertyManager;

namespace Bentley.MicroStation.WinForms.ECPropertyPane
{
    public class ElementPropertyPane : UserControl
    {
        readonly IElementListProvider provider;

        /// <summary>
        /// The showCategories and addIn arguments are ignored, so rows here are never grouped by
        /// category, unlike the real pane, which groups its properties by category when
        /// showCategories is true.
        /// </summary>
        public ElementPropertyPane(IElementListProvider elementListProvider, string stateName, bool showCategories, AddIn addIn)
        {
            provider = elementListProvider;
            StateName = stateName;
            List = new ListView { View = System.Windows.Forms.View.Details, Dock = DockStyle.Fill };
            List.Columns.Add("Class");
            List.Columns.Add("Property");
            List.Columns.Add("Value");
            Controls.Add(List);
            provider.ElementListChanged += (sender, args) => Reload();
            Reload();
        }

        public string StateName { get; }
        public ListView List { get; }

        public void Reload()
        {
            List.Items.Clear();
            var filters = PropertyManager.Instance.PropertyFilters;
            foreach (object item in provider.GetElementList())
            {
                var element = item as Element;
                if (element == null) continue;
                var instances = PropertyManager.Instance.GetElementProperties(element, Bentley.ECObjects.UI.ECPropertyPane.PropertyCategory.All, true);
                var set = new ECInstanceListSet { instances };
                foreach (IECInstance instance in instances)
                    foreach (IECPropertyValue value in instance)
                    {
                        if (filters != null && filters.FilterProperty("ElementPropertyPane", "ListView", instance.Enabler?.Name, null, StateName, value, set)
                                == PresentationFilterReturnValue.HiddenProperty)
                            continue;
                        List.Items.Add(new ListViewItem(new[] { instance.ClassDefinition.Name, value.AccessString, DisplayText(value) }));
                    }
            }
            // the host shows the pane: its rows are printed
            HostStandIn.Session.Out.WriteLine($"property pane {StateName}: {List.Items.Count} rows");
            foreach (ListViewItem row in List.Items)
                HostStandIn.Session.Out.WriteLine($"  {row.SubItems[0].Text}.{row.SubItems[1].Text} = {row.SubItems[2].Text}");
        }

        /// <summary>A value as a row of the pane shows it: empty when null, through the type converter registered for
        /// the property (for a member of an array, for its members) unless it has no text for the value (a coordinate
        /// converter takes single numbers, not points), else its On/Off strings, else the name of its standard value,
        /// else its value formatter, else its string; a getter or converter that fails shows its error.</summary>
        public static string DisplayText(IECPropertyValue value)
        {
            try
            {
                if (value.IsNull) return "";
                var native = value.NativeValue;
                var member = native is object[] members && value.ArrayIndex >= 0;
                if (member) native = ((object[])native)[value.ArrayIndex];
                var converter = TypeInfo(value)?.TypeConverter;
                var text = converter == null ? null : ((System.ComponentModel.TypeConverter)Activator.CreateInstance(converter, true))
                    .ConvertToString(new PaneContext(value), CultureInfo.CurrentCulture, native);
                if (text != null) return text;
                var settings = Bentley.ECObjects.UI.ECPropertyPane.GetSettings(value.Property);
                if (native is bool flag && settings.TrueString != null) return flag ? settings.TrueString : settings.FalseString;
                var choice = native is int number && settings.StandardValues != null ? Array.IndexOf(settings.StandardValues, number) : -1;
                if (choice >= 0) return settings.StandardNames[choice];
                var formatter = Bentley.ECObjects.UI.ECPropertyPane.GetPropertyValueFormatter(value.Property);
                if (formatter != null && !member) return formatter.GetFormattedString(value, formatter.GetFormatControl(0, true));
                return member ? Convert.ToString(native, CultureInfo.CurrentCulture) : value.StringValue;
            }
            catch (Exception e)
            {
                var error = e is System.Reflection.TargetInvocationException && e.InnerException != null ? e.InnerException : e;
                return "<" + error.GetType().Name + ": " + error.Message + ">";
            }
        }

        // The extended type of the row: for a member of an array, the property's member extended type when it has one.
        static Bentley.ECObjects.UI.ECPropertyPane.ExtendedTypeInfo TypeInfo(IECPropertyValue value)
        {
            var settings = Bentley.ECObjects.UI.ECPropertyPane.GetSettings(value.Property);
            return Bentley.ECObjects.UI.ECPropertyPane.GetExtendedTypeInfo(value.ArrayIndex >= 0 && settings.MemberExtendedType != null
                ? settings.MemberExtendedType : settings.ExtendedType);
        }

        /// <summary>A value typed into a row: read by the type converter registered for the property, else as its On/Off
        /// strings or the name of a standard value, else by the standard converter of its value's type, else set as text.</summary>
        public static void SetText(IECPropertyValue value, string text)
        {
            var registered = TypeInfo(value)?.TypeConverter;
            var native = value.IsNull ? null : value.NativeValue;
            var converter = registered != null ? (System.ComponentModel.TypeConverter)Activator.CreateInstance(registered, true)
                : native == null ? null : System.ComponentModel.TypeDescriptor.GetConverter(native.GetType());
            var settings = Bentley.ECObjects.UI.ECPropertyPane.GetSettings(value.Property);
            if (native is bool && registered == null && settings.TrueString != null && (text == settings.TrueString || text == settings.FalseString))
                value.NativeValue = text == settings.TrueString;
            else if (registered == null && settings.StandardValues != null && Array.IndexOf(settings.StandardNames, text) >= 0)
                value.NativeValue = settings.StandardValues[Array.IndexOf(settings.StandardNames, text)];
            else if (converter == null) value.StringValue = text;
            else value.NativeValue = converter.ConvertFrom(new PaneContext(value), CultureInfo.CurrentCulture, text);
        }

        /// <summary>What the pane's "..." or drop-down button of a row does: runs the UI editor registered for the
        /// property and sets the value it returns (a struct row's editor writes the members). False when the property has no editor.</summary>
        public static bool EditValue(IECPropertyValue value)
        {
            var editor = TypeInfo(value)?.UIEditor;
            if (editor == null) return false;
            var context = new PaneContext(value);
            var before = value.IsNull ? null : value.NativeValue ?? value as IECStructValue; // a struct row: its struct value
            System.Drawing.Design.UITypeEditor created;
            try { created = (System.Drawing.Design.UITypeEditor)Activator.CreateInstance(editor, true); }
            catch (System.Reflection.TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
            var after = created.EditValue(context, context, before);
            if (!Equals(before, after) && !(value is IECStructValue)) value.NativeValue = after; // a struct's editor writes its members
            return true;
        }
    }
}
