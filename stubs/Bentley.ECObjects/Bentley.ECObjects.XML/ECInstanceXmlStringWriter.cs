// Stand-in for Bentley.ECObjects.XML.ECInstanceXmlStringWriter (EC framework): writes an instance as EC instance XML:
// an element named after its class, in the schema's namespace, with one child element per non-null property value.
using System.Globalization;
using System.Xml.Linq;
using Bentley.ECObjects.Instance;

namespace Bentley.ECObjects.XML
{
    public class ECInstanceXmlStringWriter
    {
        /// <summary>Write the XML on one line, without indentation.</summary>
        public bool Unformatted { get; set; }
        /// <summary>Write for a report rather than to be read back.</summary>
        public bool UseReportFormat { get; set; }

        public string Serialize(IECInstance instance)
        {
            XNamespace ns = instance.ClassDefinition.Schema?.FullName ?? string.Empty;
            var element = new XElement(ns + instance.ClassDefinition.Name, new XAttribute("instanceID", instance.InstanceId ?? string.Empty));
            foreach (var value in instance)
                AddValue(element, ns, value.AccessString, value);
            return element.ToString(Unformatted ? SaveOptions.DisableFormatting : SaveOptions.None);
        }

        // A primitive value as its text; a struct as its members; an array as one element per member (named after the
        // struct class, or "value").
        static void AddValue(XElement parent, XNamespace ns, string name, IECPropertyValue value)
        {
            if (value is IECArrayValue array)
            {
                if (array.Count == 0) return;
                var arrayElement = new XElement(ns + name);
                for (int i = 0; i < array.Count; i++)
                {
                    var member = array[i];
                    AddValue(arrayElement, ns, member is ECStructValue structMember ? structMember.StructClass.Name : "value", member);
                }
                parent.Add(arrayElement);
            }
            else if (value is IECStructValue structValue)
            {
                var structElement = new XElement(ns + name);
                foreach (var member in structValue)
                    AddValue(structElement, ns, member.Property.Name, member);
                parent.Add(structElement);
            }
            else if (!value.IsNull)
                parent.Add(new XElement(ns + name, value.StringValue));
        }
    }
}
