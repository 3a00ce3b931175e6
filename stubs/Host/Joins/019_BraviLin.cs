// Joins 019_BraviLin to the host. 019's converters fill the property pane's drop-downs; 014's
// BMECInstanceManager.SetUpTypeConverters registers each for an extended type (SPEC_LIST, DIAMETER_LIST, ...) and the
// pane asks the one of a property for its standard values and display string. This key-in does what the pane does, for
// a new instance of a plant schema class (load the schema with "host plantschema", e.g. the
// OpenPlant_3D.TypeConverters.ecschema.xml beside the program):
//   host typeconverter CONVERTER CLASS PROPERTY [NAME=VALUE ...] [SET NAME=VALUE ...]   the values after SET are
//                                   changed once the list is filled; it prints the values the converter resets
//   host typeconverter CLASS PROPERTY [NAME=VALUE ...]   a class of the Building Mechanical schema (014's config
//                                   OPM_PRIMARY_SCHEMA): the converter or editor the pane finds by the property's extended type
// e.g. host typeconverter NominalDiameterTypeConverter PIPING_NETWORK_SYSTEM NOMINAL_DIAMETER SPECIFICATION=CS150
using System;
using System.ComponentModel;
using System.Linq;
using Bentley.Building.Mechanical.Api;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.UI;
using Bentley.Plant.TypeConverters;
using Bentley.Plant.Utilities;
using HostStandIn;

namespace Host.Joins
{
    public static class TypeConverterJoin
    {
        /// <summary>The property grid's context: its descriptor holds the value being edited.</summary>
        class Context : ITypeDescriptorContext
        {
            public Context(IECPropertyValue value) { PropertyDescriptor = new ECEnumerablePropertyDescriptor(value.Property.Name, new[] { value }); }
            public PropertyDescriptor PropertyDescriptor { get; }
            public IContainer Container => null;
            public object Instance => null;
            public void OnComponentChanged() { }
            public bool OnComponentChanging() => true;
            public object GetService(Type serviceType) => null;
        }

        [HostKeyin("host typeconverter")]
        public static void Show(string unparsed)
        {
            var words = unparsed.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            var type = words.Length == 0 ? null : typeof(SpecificationTypeConverter).Assembly.GetType("Bentley.Plant.TypeConverters." + words[0]);
            if (type == null && words.Length >= 2 && BMECInstanceManager.Instance.Schema?.GetClass(words[0]) != null) { ShowByExtendedType(words); return; }
            if (words.Length < 3) { Session.Out.WriteLine("host typeconverter [CONVERTER] CLASS PROPERTY [NAME=VALUE ...]"); return; }
            var ecClass = SchemaUtilities.PlantSchema.GetClass(words[1]);
            if (type == null || ecClass == null) { Session.Out.WriteLine("no converter " + words[0] + " or class " + words[1]); return; }
            _ = PlantUtilitiesJoin.Connection;   // the plant schema in the file before the converter asks, as OpenPlant has it
            var instance = ecClass.CreateInstance();
            var set = Array.IndexOf(words, "SET");
            PlantUtilitiesJoin.Set(instance, words.Skip(3).Take(set < 0 ? words.Length : set - 3));
            var converter = (TypeConverter)Activator.CreateInstance(type);
            var value = instance[words[2]];
            var context = new Context(value);
            if (converter.GetStandardValuesSupported(context))
                Session.Out.WriteLine("values: " + string.Join(", ", converter.GetStandardValues(context).Cast<object>()));
            Session.Out.WriteLine("shown: " + converter.ConvertTo(context, null, value.IsNull ? null : value.NativeValue, typeof(string)));
            if (set < 0) return;
            // the user changes values in the pane after the list is filled: the converter resets those that depend on them
            var before = instance.Where(v => v.IsPrimitive).ToDictionary(v => v.AccessString, v => v.IsNull ? "" : v.StringValue);
            PlantUtilitiesJoin.Set(instance, words.Skip(set + 1));
            var reset = instance.Where(v => v.IsPrimitive && !words.Skip(set + 1).Any(w => w.StartsWith(v.AccessString + "="))
                && before[v.AccessString] != (v.IsNull ? "" : v.StringValue)).Select(v => v.AccessString + ": " + before[v.AccessString] + " -> " + v.StringValue);
            Session.Out.WriteLine("reset: " + (reset.Any() ? string.Join(", ", reset) : "none"));
        }

        /// <summary>The pane's drop-down of a UI editor: prints the items offered and picks none.</summary>
        class EditorService : IServiceProvider, System.Windows.Forms.Design.IWindowsFormsEditorService
        {
            public object GetService(Type serviceType) => this;
            public void CloseDropDown() { }
            public void DropDownControl(System.Windows.Forms.Control control) =>
                Session.Out.WriteLine("values: " + string.Join(", ", ((System.Windows.Forms.ListBox)control).Items.Cast<object>()));
            public System.Windows.Forms.DialogResult ShowDialog(System.Windows.Forms.Form dialog) => System.Windows.Forms.DialogResult.Cancel;
        }

        /// <summary>As the pane does for a property of the Building Mechanical schema (014's BMECInstanceManager, which
        /// registers the converters): the converter or editor of the property's extended type.</summary>
        static void ShowByExtendedType(string[] words)
        {
            MechanicalJoin.ImportSchema();   // as OpenPlant on opening the design file: lists of its instances (SERVICE_LIST) read it
            var instance = BMECInstanceManager.Instance.CreateECInstance(words[0]);
            var value = instance[words[1]];
            if (value == null) { Session.Out.WriteLine("no property " + words[1]); return; }
            PlantUtilitiesJoin.Set(instance, words.Skip(2));
            var extendedType = ECPropertyPane.GetExtendedTypeName(value.Property);
            var info = ECPropertyPane.GetExtendedTypeInfo(extendedType);
            Session.Out.WriteLine("extended type " + (extendedType ?? "none") + ": " + (info?.TypeConverter ?? info?.UIEditor)?.Name);
            var context = new Context(value);
            if (info?.UIEditor != null)
            {
                var edited = ((System.Drawing.Design.UITypeEditor)Activator.CreateInstance(info.UIEditor)).EditValue(context, new EditorService(), value.IsNull ? null : value.NativeValue);
                Session.Out.WriteLine("shown: " + edited);
            }
            if (info?.TypeConverter == null) return;
            var converter = (TypeConverter)Activator.CreateInstance(info.TypeConverter);
            if (converter.GetStandardValuesSupported(context))
                Session.Out.WriteLine("values: " + string.Join(", ", converter.GetStandardValues(context).Cast<object>()));
            Session.Out.WriteLine("shown: " + (value.IsNull ? "" : converter.ConvertTo(context, null, value.NativeValue, typeof(string))));   // an empty cell
        }
    }
}
