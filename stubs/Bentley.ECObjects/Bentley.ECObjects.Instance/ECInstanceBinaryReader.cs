// Stand-in for Bentley.ECObjects.Instance.ECInstanceBinaryReader (EC framework): reads an instance that
// ECInstanceBinaryWriter wrote, as an instance of a class of the given schema.
using System.IO;
using System.Text;
using Bentley.ECObjects.Schema;

namespace Bentley.ECObjects.Instance
{
    public class ECInstanceBinaryReader
    {
        /// <summary>Same, from bytes written by ECInstanceBinaryWriter.SerializeInstance(instance, strings).</summary>
        public IECInstance DeserializeInstance(byte[] data, IECSchema schema, Bentley.ECObjects.XML.IStringTableAccessor strings)
        {
            using (var stream = new MemoryStream(data)) return DeserializeInstance(stream, schema);
        }

        public IECInstance DeserializeInstance(Stream stream, IECSchema schema)
        {
            var reader = new BinaryReader(stream, Encoding.UTF8);
            var className = reader.ReadString();
            var ecClass = schema.GetClass(className) ?? throw new InvalidDataException($"class {className} is not in schema {schema.FullName}");
            var instance = ecClass.CreateInstance();
            var id = reader.ReadString();
            if (id.Length > 0) instance.InstanceId = id;
            for (int count = reader.ReadInt32(); count > 0; count--)
            {
                var accessString = reader.ReadString();
                var value = instance.GetPropertyValue(accessString) ?? throw new InvalidDataException($"class {className} has no property {accessString}");
                value.StringValue = reader.ReadString();
            }
            return instance;
        }
    }
}
