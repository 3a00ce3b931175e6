// Stand-in for Bentley.ECObjects.XML.ECInstanceXmlWriter (EC framework: writes instances as XML).
using System.Xml;
using Bentley.ECObjects.Instance;

namespace Bentley.ECObjects.XML
{
    public class ECInstanceXmlWriter
    {
        public bool SerializeEmptyArrayProperties { get; set; }

        /// <summary>Writes the instance as an element named by its class, its instance id and its property values.</summary>
        public void Serialize(XmlWriter writer, IECInstance instance)
        {
            writer.WriteStartElement(instance.ClassDefinition.Name);
            if (instance.InstanceId != null) writer.WriteAttributeString("instanceID", instance.InstanceId);
            foreach (IECPropertyValue value in instance)
            {
                if (value.IsNull) continue;
                writer.WriteElementString(value.Property.Name, value.StringValue);
            }
            writer.WriteEndElement();
        }
    }
}
