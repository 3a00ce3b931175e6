// Stand-in for Bentley.ECObjects.XML.ECInstanceXmlStringReader (EC framework): reads an instance of a schema's class
// from its XML text (as ECInstanceXmlStringWriter writes it).
using System.IO;
using System.Text;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;

namespace Bentley.ECObjects.XML
{
    public class ECInstanceXmlStringReader
    {
        readonly IECSchema schema;
        readonly string xml;

        public ECInstanceXmlStringReader(IECSchema schema, string xml)
        {
            this.schema = schema;
            this.xml = xml;
        }

        public IECInstance Deserialize()
        {
            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(xml)))
                return new ECInstanceXmlStreamReader(schema, stream).Deserialize();
        }
    }
}
