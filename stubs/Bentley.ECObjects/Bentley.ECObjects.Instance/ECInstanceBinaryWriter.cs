// Stand-in for Bentley.ECObjects.Instance.ECInstanceBinaryWriter (EC framework): writes an instance to a stream in a
// binary form: class name, instance id, then the non-null property values as access string / string value pairs.
using System.IO;
using System.Linq;
using System.Text;

namespace Bentley.ECObjects.Instance
{
    public class ECInstanceBinaryWriter
    {
        /// <summary>The instance as bytes (the stand-in writes names in full, so the string table is not needed).</summary>
        public byte[] SerializeInstance(IECInstance instance, Bentley.ECObjects.XML.IStringTableAccessor strings)
        {
            using (var stream = new MemoryStream())
            {
                SerializeInstance(stream, instance);
                return stream.ToArray();
            }
        }

        public void SerializeInstance(Stream stream, IECInstance instance)
        {
            var writer = new BinaryWriter(stream, Encoding.UTF8);
            writer.Write(instance.ClassDefinition.Name);
            writer.Write(instance.InstanceId ?? string.Empty);
            var values = instance.Where(v => !v.IsNull).ToList();
            writer.Write(values.Count);
            foreach (var value in values)
            {
                writer.Write(value.AccessString);
                writer.Write(value.StringValue);
            }
            writer.Flush();
        }
    }
}
