// Stand-in for Bentley.ECObjects.XML.ECInstanceXmlReader (EC framework): reads an instance from EC instance XML
// whose namespace names its schema (as ECInstanceXmlStringWriter writes it); the schema is found through the
// registered schema locaters.
using System.Xml;
using System.Xml.Linq;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;

namespace Bentley.ECObjects.XML
{
    public class ECInstanceXmlReader
    {
        public IECInstance Deserialize(string xml)
        {
            var schemaName = XElement.Parse(xml).Name.NamespaceName;
            var schema = ECObjects.LocateSchema(schemaName, SchemaMatchType.Latest, null, null)
                ?? throw new XmlException($"schema {schemaName} not found");
            return new ECInstanceXmlStringReader(schema, xml).Deserialize();
        }
    }
}
