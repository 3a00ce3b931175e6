// Stand-in for Bentley.ECObjects.XML.ECSchemaXmlWriter (EC framework): writes a schema as ECSchemaXML to an XmlWriter
// (its classes and their properties, as ECSchemaXmlStreamWriter does).
using System.IO;
using System.Xml;

namespace Bentley.ECObjects.XML
{
    public class ECSchemaXmlWriter
    {
        public void Serialize(XmlWriter writer, Bentley.ECObjects.Schema.IECSchema schema)
        {
            using (var stream = new MemoryStream())
            {
                new ECSchemaXmlStreamWriter(stream).Serialize(schema);
                stream.Position = 0;
                using (var reader = XmlReader.Create(stream))
                    writer.WriteNode(reader, true);
            }
        }
    }
}
