// Stand-in for Bentley.ECObjects.XML.ECSchemaXmlStreamReader (EC framework): reads an ECSchema XML document (ECSchema
// with schemaName, version "MM.mm", nameSpacePrefix; ECClass with typeName, displayLabel, isStruct, BaseClass children;
// ECProperty and ECArrayProperty with propertyName, typeName, displayLabel, extendedTypeName (the property pane's extended type); ECCustomAttributes of classes and properties, each child an
// attribute instance of the class of that name declared before (else of
// string properties, those whose elements hold elements string arrays, struct arrays where these hold elements), its child
// elements its values (a struct item's child elements its members, string arrays where declared so); a property whose typeName is a struct class declared
// before has that struct type; ECRelationshipClass
// with strength, strengthDirection and Source and Target holding Class class="...") into an in-memory schema. Malformed XML throws XmlException.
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
            var relationships = new List<KeyValuePair<ECRelationshipClass, XElement>>();
            // Only ECClass and ECRelationshipClass children are read. ECSchemaReference elements
            // are skipped, so unlike the framework's reader, no referenced schema is loaded and
            // names from one do not resolve.
            foreach (var classElement in root.Elements().Where(e => e.Name.LocalName == "ECClass" || e.Name.LocalName == "ECRelationshipClass"))
            {
                var isRelationship = classElement.Name.LocalName == "ECRelationshipClass";
                var ecClass = isRelationship ? new ECRelationshipClass((string)classElement.Attribute("typeName"))
                    : new ECClass((string)classElement.Attribute("typeName"), (string)classElement.Attribute("isStruct") == "True");
                if (isRelationship)
                {
                    var relationship = (ECRelationshipClass)ecClass;
                    if (Enum.TryParse((string)classElement.Attribute("strength"), true, out StrengthType strength)) relationship.Strength = strength;
                    if (Enum.TryParse((string)classElement.Attribute("strengthDirection"), true, out Bentley.EC.Persistence.Query.RelatedInstanceDirection direction))
                        relationship.StrengthDirection = direction;
                    relationships.Add(new KeyValuePair<ECRelationshipClass, XElement>(relationship, classElement));
                }
                ecClass.CustomAttributes.AddRange(CustomAttributes(classElement, schema));
                ecClass.IsCustomAttribute = (string)classElement.Attribute("isCustomAttributeClass") == "True";
                ecClass.IsDomainClass = (string)classElement.Attribute("isDomainClass") != "False" && !ecClass.IsStruct && !ecClass.IsCustomAttribute;
                var label = (string)classElement.Attribute("displayLabel");
                if (label != null) ecClass.DisplayLabel = label;
                foreach (var propertyElement in classElement.Elements().Where(e => e.Name.LocalName == "ECProperty" || e.Name.LocalName == "ECArrayProperty"))
                {
                    // A struct type is found only if its class comes earlier in the document; a
                    // later one gives a primitive type here, whereas the framework's reader
                    // resolves classes in any order.
                    var type = schema.GetClass((string)propertyElement.Attribute("typeName")) is IECClass structClass && structClass.IsStruct
                        ? structClass : TypeOf((string)propertyElement.Attribute("typeName"));
                    var property = new ECProperty((string)propertyElement.Attribute("propertyName"), propertyElement.Name.LocalName == "ECArrayProperty" ? new ECArrayType(type) : type);
                    property.IsReadOnly = (string)propertyElement.Attribute("readOnly") == "True";
                    label = (string)propertyElement.Attribute("displayLabel");
                    if (label != null) property.DisplayLabel = label;
                    property.CustomAttributes.AddRange(CustomAttributes(propertyElement, schema));
                    var extendedType = (string)propertyElement.Attribute("extendedTypeName");
                    if (extendedType != null) UI.ECPropertyPane.SetExtendedType(property, UI.ECPropertyPane.CreateExtendedType(extendedType));
                    ecClass.Add(property);
                }
                bases.Add(new KeyValuePair<ECClass, string[]>(ecClass, classElement.Elements().Where(e => e.Name.LocalName == "BaseClass").Select(e => e.Value.Trim()).ToArray()));
                schema.AddClass(ecClass);
            }
            foreach (var pair in bases)
                pair.Key.BaseClasses = pair.Value.Select(schema.GetClass).Where(c => c != null).ToArray();
            foreach (var pair in relationships)
                foreach (var end in pair.Value.Elements().Where(e => e.Name.LocalName == "Source" || e.Name.LocalName == "Target"))
                {
                    var cardinality = ((string)end.Attribute("cardinality") ?? "").Trim('(', ')').Split(',');
                    if (cardinality.Length == 2)
                        (end.Name.LocalName == "Source" ? pair.Key.Source : pair.Key.Target).UpperLimit = int.TryParse(cardinality[1].Trim(), out var upper) ? upper : int.MaxValue;
                    foreach (var constraintClass in end.Elements().Select(e => schema.GetClass((string)e.Attribute("class"))).Where(c => c != null))
                        (end.Name.LocalName == "Source" ? pair.Key.Source : pair.Key.Target).Add(constraintClass);
                }
            return schema;
        }

        /// <summary>Reads the schema document's classes into the given schema.</summary>
        public void Deserialize(ECSchema schema)
        {
            var read = Deserialize();
            foreach (var ecClass in read.GetClasses().ToList())
                if (schema.GetClass(ecClass.Name) == null)
                    schema.AddClass((ECClass)ecClass);
        }

        /// <summary>The custom attribute instances under the element's ECCustomAttributes: each child element is one,
        /// its child elements its string values (a string array where they hold elements).</summary>
        static List<Instance.IECInstance> CustomAttributes(XElement owner, IECSchema schema)
        {
            var attributes = new List<Instance.IECInstance>();
            foreach (var attributeElement in owner.Elements().Where(e => e.Name.LocalName == "ECCustomAttributes").SelectMany(e => e.Elements()))
            {
                // A custom attribute class the schema lacks is made up from the instance's own
                // elements, with string, string-array or struct-array members; the framework's
                // reader takes attribute classes from the schema or its references.
                var attributeClass = schema.GetClass(attributeElement.Name.LocalName);
                if (attributeClass == null)
                {
                    attributeClass = new ECClass(attributeElement.Name.LocalName);
                    foreach (var valueElement in attributeElement.Elements())
                        attributeClass.Add(new ECProperty(valueElement.Name.LocalName, !valueElement.HasElements ? ECObjects.StringType
                            : new ECArrayType(valueElement.Elements().Any(item => item.HasElements) ? StructOf(valueElement) : ECObjects.StringType)));
                }
                var attribute = attributeClass.CreateInstance();
                foreach (var valueElement in attributeElement.Elements())
                {
                    if (!(attribute[valueElement.Name.LocalName] is Instance.IECArrayValue)) { attribute[valueElement.Name.LocalName].StringValue = valueElement.Value; continue; }
                    var array = (Instance.IECArrayValue)attribute[valueElement.Name.LocalName];
                    var i = 0;
                    foreach (var item in valueElement.Elements())
                    {
                        if (!(array[i++] is Instance.IECStructValue member)) { array[i - 1].StringValue = item.Value; continue; }
                        foreach (var memberElement in item.Elements())
                            if (member[memberElement.Name.LocalName] is Instance.IECArrayValue strings)
                            {
                                var j = 0;
                                foreach (var text in memberElement.Elements()) strings[j++].StringValue = text.Value;
                            }
                            else member[memberElement.Name.LocalName].StringValue = memberElement.Value;
                    }
                }
                attributes.Add(attribute);
            }
            return attributes;
        }

        /// <summary>A struct class of string members, one for each member element of the array's items.</summary>
        static ECClass StructOf(XElement arrayElement)
        {
            var structClass = new ECClass(arrayElement.Elements().First(item => item.HasElements).Name.LocalName, true);
            foreach (var name in arrayElement.Elements().SelectMany(item => item.Elements()).Select(e => e.Name.LocalName).Distinct())
                structClass.Add(new ECProperty(name, ECObjects.StringType));
            return structClass;
        }

        static IECType TypeOf(string typeName)
        {
            switch (typeName)
            {
                // Here long becomes the integer type, and any name not listed, such as binary or
                // point2d, becomes the string type; the framework keeps each EC primitive type
                // distinct.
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
