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
                if (!value.IsNull)
                    element.Add(new XElement(ns + value.AccessString, value.StringValue));
            return element.ToString(Unformatted ? SaveOptions.DisableFormatting : SaveOptions.None);
        }
    }
}
