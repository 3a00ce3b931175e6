// Stand-in for Bentley.ECObjects.XML.ECInstanceXmlStreamWriter (EC framework): writes instances as XML to a stream.
using System.IO;
using System.Text;
using Bentley.ECObjects.Instance;

namespace Bentley.ECObjects.XML
{
    public class ECInstanceXmlStreamWriter
    {
        readonly Stream stream;

        public ECInstanceXmlStreamWriter(Stream stream) { this.stream = stream; }

        public void Serialize(IECInstance instance)
        {
            var bytes = Encoding.UTF8.GetBytes(new ECInstanceXmlStringWriter().Serialize(instance) + "\n");
            stream.Write(bytes, 0, bytes.Length);
        }
    }
}
