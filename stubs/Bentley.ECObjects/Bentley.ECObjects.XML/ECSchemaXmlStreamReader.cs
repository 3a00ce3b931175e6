// Stand-in for Bentley.ECObjects.XML.ECSchemaXmlStreamReader (EC framework): reads an ECSchema XML document (ECSchema
// with schemaName, version "MM.mm", nameSpacePrefix; ECClass with typeName, displayLabel, isStruct, BaseClass children;
// ECProperty with propertyName, typeName, displayLabel) into an in-memory schema. Malformed XML throws XmlException.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Bentley.ECObjects.Schema;

namespace Bentley.ECObjects.XML
{
    public class ECSchemaXmlStreamReader : IDisposable
    {
        readonly Stream stream;

        public ECSchemaXmlStreamReader(Stream stream)
        {
            this.stream = stream;
        }

        public IECSchema Deserialize()
        {
            var root = XDocument.Load(stream).Root;
            if (root == null || root.Name.LocalName != "ECSchema") throw new XmlException("not an ECSchema document");
            var version = ((string)root.Attribute("version") ?? "1.0").Split('.');
            var schema = new ECSchema((string)root.Attribute("schemaName"), int.Parse(version[0]),
                version.Length > 1 ? int.Parse(version[1]) : 0, (string)root.Attribute("nameSpacePrefix"));
            var bases = new List<KeyValuePair<ECClass, string[]>>();
            foreach (var classElement in root.Elements().Where(e => e.Name.LocalName == "ECClass"))
            {
                var ecClass = new ECClass((string)classElement.Attribute("typeName"), (string)classElement.Attribute("isStruct") == "True");
                var label = (string)classElement.Attribute("displayLabel");
                if (label != null) ecClass.DisplayLabel = label;
                foreach (var propertyElement in classElement.Elements().Where(e => e.Name.LocalName == "ECProperty"))
                {
                    var property = new ECProperty((string)propertyElement.Attribute("propertyName"), TypeOf((string)propertyElement.Attribute("typeName")));
                    label = (string)propertyElement.Attribute("displayLabel");
                    if (label != null) property.DisplayLabel = label;
                    ecClass.Add(property);
                }
                bases.Add(new KeyValuePair<ECClass, string[]>(ecClass, classElement.Elements().Where(e => e.Name.LocalName == "BaseClass").Select(e => e.Value.Trim()).ToArray()));
                schema.AddClass(ecClass);
            }
            foreach (var pair in bases)
                pair.Key.BaseClasses = pair.Value.Select(schema.GetClass).Where(c => c != null).ToArray();
            return schema;
        }

        static IECType TypeOf(string typeName)
        {
            switch (typeName)
            {
                case "int": case "long": return ECObjects.IntegerType;
                case "double": return ECObjects.DoubleType;
                case "boolean": return ECObjects.BooleanType;
                case "dateTime": return ECObjects.DateTimeType;
                case "point3d": return ECObjects.PointType;
                default: return ECObjects.StringType;
            }
        }

        public void Close() => stream.Close();

        public void Dispose() => Close();
    }
}
