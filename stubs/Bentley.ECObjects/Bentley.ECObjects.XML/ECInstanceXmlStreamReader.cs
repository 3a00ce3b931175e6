// Stand-in for Bentley.ECObjects.XML.ECInstanceXmlStreamReader (EC framework): reads one instance of a class of the
// given schema from EC instance XML (as ECInstanceXmlStringWriter writes it); malformed XML, an unknown class or an
// unknown property throws XmlException.
using System.IO;
using System.Xml;
using System.Xml.Linq;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;

namespace Bentley.ECObjects.XML
{
    public class ECInstanceXmlStreamReader
    {
        readonly IECSchema schema;
        readonly Stream stream;

        public ECInstanceXmlStreamReader(IECSchema schema, Stream stream)
        {
            this.schema = schema;
            this.stream = stream;
        }

        public IECInstance Deserialize()
        {
            var root = XDocument.Load(stream).Root;
            var ecClass = schema.GetClass(root.Name.LocalName) ?? throw new XmlException($"class {root.Name.LocalName} is not in schema {schema.FullName}");
            var instance = ecClass.CreateInstance();
            var id = (string)root.Attribute("instanceID");
            if (!string.IsNullOrEmpty(id)) instance.InstanceId = id;
            foreach (var child in root.Elements())
            {
                var value = instance.GetPropertyValue(child.Name.LocalName) ?? throw new XmlException($"class {ecClass.Name} has no property {child.Name.LocalName}");
                ReadValue(value, child);
            }
            return instance;
        }

        // As ECInstanceXmlStringWriter writes them: an array's members in order, a struct's members by name.
        static void ReadValue(IECPropertyValue value, XElement element)
        {
            if (value is IECArrayValue array)
            {
                int index = 0;
                foreach (var member in element.Elements())
                    ReadValue(array[index++], member);
            }
            else if (value is IECStructValue structValue)
            {
                foreach (var member in element.Elements())
                {
                    var memberValue = structValue.GetPropertyValue(member.Name.LocalName);
                    if (memberValue != null) ReadValue(memberValue, member);
                }
            }
            else
                value.StringValue = element.Value;
        }
    }
}
