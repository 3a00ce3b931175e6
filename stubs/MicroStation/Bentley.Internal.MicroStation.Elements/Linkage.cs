// Stand-in for Bentley.Internal.MicroStation.Elements.Linkage (MicroStation host API): the data of one linkage of an
// element, read in order; here the bytes of record property linkage<ID>_<N> (hex).
using System;
using System.IO;

namespace Bentley.Internal.MicroStation.Elements
{
    public class Linkage
    {
        readonly BinaryReader reader;

        public Linkage(byte[] data) { reader = new BinaryReader(new MemoryStream(data)); }

        public static byte[] FromHex(string hex)
        {
            var bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++) bytes[i] = Convert.ToByte(hex.Substring(2 * i, 2), 16);
            return bytes;
        }

        public short ReadInt16() => reader.ReadInt16();
        public int ReadInt32() => reader.ReadInt32();

        /// <summary>Reads that many bytes as characters (one byte each).</summary>
        public char[] ReadVariChars(int count)
        {
            var bytes = reader.ReadBytes(count);
            var chars = new char[bytes.Length];
            for (int i = 0; i < bytes.Length; i++) chars[i] = (char)bytes[i];
            return chars;
        }
    }
}
