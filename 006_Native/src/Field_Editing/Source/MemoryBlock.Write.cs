/*
 * Writes values low byte first by splitting them in halves: an Int64 becomes two Int32s, each
 * Int32 two Int16s, and each Int16 two bytes, the low part first each time. ReadInt64 and
 * ReadDouble rebuild values from the reading half's ReadInt32. Doubles are stored as their 64-bit
 * bit pattern.
 */
using System;
using System.Runtime.InteropServices;

namespace ObneVik
    {
    //--------------------------------------------------------------------------------------+
    // The writing half of MemoryBlock: values are written low byte first, as the reading
    // half reads them; the buffer grows by the increment as needed.
    //--------------------------------------------------------------------------------------+
	public partial class MemoryBlock
		{
        //-----------------------------------------------------------------------------------+
        //-----------------------------------------------------------------------------------+
        public void EnsureSpaceToWrite (int sizeIncrement)
            {
            // m_nextCopy is the write position. For example, with a 16-byte buffer, an increment
            // of 64, m_nextCopy 14 and a size of 4, required is 18, so the new length is max(18,
            // 80) = 80. Only the first m_endOfData bytes are copied.
            int required = (m_nextCopy + sizeIncrement);
            if (required > m_buffer.Length)
                {
                byte[] buffer = new byte[Math.Max (required, m_buffer.Length + m_increment)];
                Array.Copy (m_buffer, buffer, m_endOfData);
                m_buffer = buffer;
                }
            // The reserved bytes count as data from here on, even before they are written.
            if (required > m_endOfData)
                m_endOfData = required;
            }
        //-----------------------------------------------------------------------------------+
        //-----------------------------------------------------------------------------------+
        public void WriteInt16 (short value)
            {
            // For 0x1234 this writes 0x34, then 0x12.
            WriteByte ((byte)value);
            WriteByte ((byte)(value >> 8));
            }
        //-----------------------------------------------------------------------------------+
        //-----------------------------------------------------------------------------------+
        public void WriteChar ([MarshalAs (UnmanagedType.U2)] char value)
            {
            // A char is stored as its two-byte UTF-16 code unit.
            WriteInt16 ((short)value);
            }
        //-----------------------------------------------------------------------------------+
        //-----------------------------------------------------------------------------------+
        public void WriteInt32 (int value)
            {
            // (short)value keeps the low 16 bits, so 0x12345678 writes the bytes 78 56 34 12.
            WriteInt16 ((short)value);
            WriteInt16 ((short)(value >> 16));
            }
        //-----------------------------------------------------------------------------------+
        //-----------------------------------------------------------------------------------+
        public void WriteInt64 (long value)
            {
            WriteInt32 ((int)value);
            WriteInt32 ((int)(value >> 32));
            }
        //-----------------------------------------------------------------------------------+
        //-----------------------------------------------------------------------------------+
        public long ReadInt64 ()
            {
            // The low half goes through uint so that it is not sign-extended. A low half of -1
            // kept as int would become all ones in 64 bits and overwrite the high half in the OR.
            uint low = (uint)ReadInt32 ();
            long high = ReadInt32 ();
            return (high << 32) | low;
            }
        //-----------------------------------------------------------------------------------+
        //-----------------------------------------------------------------------------------+
        public void WriteDouble (double value)
            {
            // Storing the bit pattern rather than a converted value makes the round trip through
            // ReadDouble exact.
            WriteInt64 (BitConverter.DoubleToInt64Bits (value));
            }
        //-----------------------------------------------------------------------------------+
        //-----------------------------------------------------------------------------------+
        public double ReadDouble ()
            {
            return BitConverter.Int64BitsToDouble (ReadInt64 ());
            }
        }
    }
