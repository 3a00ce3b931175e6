// Joins 019_BraviLin to the host. 019's converters fill the property pane's drop-downs; 014's
// BMECInstanceManager.SetUpTypeConverters registers each for an extended type (SPEC_LIST, DIAMETER_LIST, ...) and the
// pane asks the one of a property for its standard values and display string. This key-in does what the pane does, for
// a new instance of a plant schema class (load the schema with "host plantschema", e.g. the
// OpenPlant_3D.TypeConverters.ecschema.xml beside the program):
//   host typeconverter CONVERTER CLASS PROPERTY [NAME=VALUE ...]
// e.g. host typeconverter NominalDiameterTypeConverter PIPING_NETWORK_SYSTEM NOMINAL_DIAMETER SPECIFICATION=CS150
using System;
using System.ComponentModel;
using System.Linq;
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
            if (words.Length < 3) { Session.Out.WriteLine("host typeconverter CONVERTER CLASS PROPERTY [NAME=VALUE ...]"); return; }
            var type = typeof(SpecificationTypeConverter).Assembly.GetType("Bentley.Plant.TypeConverters." + words[0]);
            var ecClass = SchemaUtilities.PlantSchema.GetClass(words[1]);
            if (type == null || ecClass == null) { Session.Out.WriteLine("no converter " + words[0] + " or class " + words[1]); return; }
            var instance = ecClass.CreateInstance();
            foreach (var pair in words.Skip(3).Where(w => w.Contains('=')))
                instance[pair.Substring(0, pair.IndexOf('='))].StringValue = pair.Substring(pair.IndexOf('=') + 1);
            var converter = (TypeConverter)Activator.CreateInstance(type);
            var value = instance[words[2]];
            var context = new Context(value);
            if (converter.GetStandardValuesSupported(context))
                Session.Out.WriteLine("values: " + string.Join(", ", converter.GetStandardValues(context).Cast<object>()));
            Session.Out.WriteLine("shown: " + converter.ConvertTo(context, null, value.IsNull ? null : value.NativeValue, typeof(string)));
        }
    }
}
