// Stand-in for Bentley.ECObjects.XML.ECSchemaXmlStreamWriter (EC framework): writes a schema (its classes and their
// properties) as ECSchemaXML to a stream.
using System.IO;
using System.Text;
using System.Xml.Linq;
using Bentley.ECObjects.Schema;

namespace Bentley.ECObjects.XML
{
    public class ECSchemaXmlStreamWriter
    {
        readonly Stream stream;

        public ECSchemaXmlStreamWriter(Stream stream) { this.stream = stream; }

        public void Serialize(IECSchema schema)
        {
            // Writes only class names and property names and types; the framework's writer also
            // writes base classes, custom attributes, labels and relationships.
            var root = new XElement("ECSchema", new XAttribute("schemaName", schema.Name),
                new XAttribute("version", schema.VersionMajor + "." + schema.VersionMinor.ToString("00")),
                new XAttribute("nameSpacePrefix", schema.NamespacePrefix ?? ""));
            foreach (var ecClass in schema.GetClasses())
            {
                var classElement = new XElement("ECClass", new XAttribute("typeName", ecClass.Name));
                foreach (var property in ecClass)
                    classElement.Add(new XElement("ECProperty", new XAttribute("propertyName", property.Name),
                        new XAttribute("typeName", property.Type?.Name ?? "")));
                root.Add(classElement);
            }
            var bytes = Encoding.UTF8.GetBytes(root.ToString() + "\n");
            stream.Write(bytes, 0, bytes.Length);
        }
    }
}
