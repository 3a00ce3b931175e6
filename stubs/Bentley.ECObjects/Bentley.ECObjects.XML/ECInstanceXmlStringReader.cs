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

        /// <summary>A reader for XML whose namespace names its schema (found through the schema locaters).</summary>
        public ECInstanceXmlStringReader(string xml) : this(null, xml) { }

        public IECInstance Deserialize()
        {
            if (schema == null) return new ECInstanceXmlReader().Deserialize(xml);
            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(xml)))
                return new ECInstanceXmlStreamReader(schema, stream).Deserialize();
        }
    }
}
