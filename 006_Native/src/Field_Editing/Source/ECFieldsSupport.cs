/*
 * Reads and writes a little-endian binary record in a growable byte array through one shared
 * cursor, m_nextCopy, which both the Read and Write methods advance. Reads are limited by
 * m_endOfData, which SetReadBuffer sets to the full length of the array it is given, and the Size
 * setter sets to any value up to the array's length. Strings begin with a marker byte and then a
 * character count, arrays begin with an Int16 count, and ReadValue reads a type byte before the
 * value it selects. Writers such as WriteString and the Write...Array methods emit the same
 * prefixes their readers expect.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;
using Bentley.Geometry.Common;
using Bentley.MicroStation;
using Bentley.MicroStation.WinForms;
using Bentley.Windowing;
using Bentley.Internal.MicroStation.Elements;
using Bentley.Internal.MicroStation.Fields;
using Bentley.Internal.MicroStation.Interop;

namespace ObneVik
    {
    //--------------------------------------------------------------------------------------+
    //--------------------------------------------------------------------------------------+
	public partial class MemoryBlock
		{
        /// <summary>
        /// End of readable data; reads compare against this, not against m_buffer.Length.
        /// </summary>
        private int m_endOfData;
        /// <summary>
        /// Cursor shared by reads and writes: the index of the next byte to read or write.
        /// </summary>
        private int m_nextCopy;
        /// <summary>
        /// Growth step recorded by Initialize.
        /// </summary>
        private int m_increment;
        private byte[]  m_buffer;
		/// <summary>
		/// Marker byte for one byte per character with an Int16 count; String16Marker means two
		/// bytes per character with an Int32 count.
		/// </summary>
		private static readonly int String8Marker  = 1;
		private static readonly int String16Marker = 0;

        /// <summary>
        /// Type codes read by ReadValue; each code selects which reader decodes the value that
        /// follows.
        /// </summary>
        private const int TypeIndexEmpty    = 0;
        private const int TypeIndexString   = 1;
        private const int TypeIndexLong32   = 2;
        private const int TypeIndexLong64   = 3;
        private const int TypeIndexDouble   = 4;
        private const int TypeIndexDateTime = 5;

        //-----------------------------------------------------------------------------------+
        //-----------------------------------------------------------------------------------+
		private void Initialize (int initialSize, int increment)
			{
            // Values below 10 are replaced, so MemoryBlock(5, 3) gets a 100-byte buffer and an
            // increment of 1000.
            if (increment < 10)
			    increment = 1000;
            if (initialSize < 10)
                initialSize = 100;
			m_increment = increment;
			m_buffer = new byte[initialSize];
			}
        //-----------------------------------------------------------------------------------+
        //-----------------------------------------------------------------------------------+
        public MemoryBlock (int initialSize, int increment)
			{
			Initialize (initialSize, increment);
			}
        //-----------------------------------------------------------------------------------+
        //-----------------------------------------------------------------------------------+
        public MemoryBlock (int initialSize)
			{
			Initialize (initialSize, 500);
			}
        //-----------------------------------------------------------------------------------+
        //-----------------------------------------------------------------------------------+
        public MemoryBlock ()
			{
			Initialize (500, 500);
			}
        //-----------------------------------------------------------------------------------+
        //-----------------------------------------------------------------------------------+
        public  void EnsureSpaceToRead (int sizeIncrement)
            {
            // Example: with m_endOfData 10 and m_nextCopy 8, reading an Int32 needs 12 bytes,
            // which is more than 10, so the read throws and the cursor does not move.
            int required = (m_nextCopy + sizeIncrement);
            if (required > m_endOfData)
                {
                throw new System.ApplicationException ("Unexpected end-of-buffer");
                }
            }
        //-----------------------------------------------------------------------------------+
        //-----------------------------------------------------------------------------------+
        public byte ReadByte ()
            {
            this.EnsureSpaceToRead (1);
            int next = m_nextCopy;
            byte value = m_buffer[next];
            m_nextCopy = next + 1;
            return value;
            }
        //-----------------------------------------------------------------------------------+
        //-----------------------------------------------------------------------------------+
        public void WriteByte (byte value)
			{
			this.EnsureSpaceToWrite (1);
			m_buffer[m_nextCopy] = value;
			// Writing does not update m_endOfData, so written bytes become readable only after
			// Size or SetReadBuffer is set.
			m_nextCopy++;
			}
        //-----------------------------------------------------------------------------------+
        //-----------------------------------------------------------------------------------+
        public short ReadInt16 ()
            {
            this.EnsureSpaceToRead (2);
            int next = m_nextCopy;
            byte[] b = m_buffer;

            // Low byte first: bytes 0x34, 0x12 give 0x1234. The short cast wraps, so a high byte
            // of 0x80 or more yields a negative value.
            short value = (short)(b[next+1]  * 256 + b[next]);
            m_nextCopy = next + 2;
            return value;
            }
        //-----------------------------------------------------------------------------------+
        //-----------------------------------------------------------------------------------+
        [return: MarshalAs (UnmanagedType.U2)]
        public char ReadChar ()
            {
            this.EnsureSpaceToRead (2);
            int next = m_nextCopy;
            byte[] b = m_buffer;

            char value = (char)(b[next+1]  * 256 + b[next]);
            m_nextCopy = next + 2;
            return value;
            }
        //-----------------------------------------------------------------------------------+
        //-----------------------------------------------------------------------------------+
        public int ReadInt32 ()
            {
            this.EnsureSpaceToRead (4);
            int next = m_nextCopy;
            byte[] b = m_buffer;

            // Bytes 0x78, 0x56, 0x34, 0x12 give 0x12345678; a top byte of 0x80 or more wraps to a
            // negative int.
            int value = ((((b[next+3] * 256 + b[next+2]) * 256 + b[next+1]) * 256) + b[next]);
            m_nextCopy = next + 4;
            return value;
            }
        //-----------------------------------------------------------------------------------+
        //-----------------------------------------------------------------------------------+
        public int GetArrayLength ()
            {
            // Reads the same Int16 count that prefixes every array in this format.
            return ReadInt16 ();
            }
        //-----------------------------------------------------------------------------------+
        //-----------------------------------------------------------------------------------+
        public string ReadString ()
            {
            int charCount;
            // Any marker other than String8Marker is read as the 16-bit form with a 4-byte count.
            int typeIndex = this.ReadByte ();
            if (typeIndex == String8Marker)
                charCount = ReadInt16 ();
            else
                charCount = ReadInt32 ();

            if (typeIndex == String8Marker)
                {
                this.EnsureSpaceToRead (charCount);
                char[] chars = new char [charCount];
                int i;
                for (i = 0; i < charCount; i++)
                    {
                    // Each byte is widened directly to a char, so byte values 0 to 255 map to the
                    // same code points, which matches the check in NeedString16.
                    chars[i] = (char)m_buffer[this.m_nextCopy];
                    this.m_nextCopy++;
                    }
                // Example: bytes 01, 03 00, 61 62 63 decode to "abc" and advance the cursor by 6.
                return new string (chars, 0, charCount);
                }

            // Two bytes per character are checked before the loop, so a short buffer throws before
            // any character is read.
            this.EnsureSpaceToRead (charCount << 1);
            char[] unicodeChars = new char[charCount];
            int j;
            for (j = 0; j < charCount; j++)
                {
                int next = m_nextCopy;
                byte[] b = m_buffer;
                unicodeChars[j] = (char)(b[next+1] * 256 + b[next]);
                m_nextCopy += 2;
                }

            return new string (unicodeChars, 0, charCount);
            }
        //-----------------------------------------------------------------------------------+
        //-----------------------------------------------------------------------------------+
        [return: MarshalAs (UnmanagedType.U1)]
        bool NeedString16 (string value)
            {
            int i;
            int length = value.Length;
            // Counts above Int16.MaxValue cannot fit the 8-bit form's Int16 count, so they force
            // the 16-bit form even for plain text.
            if (length > Int16.MaxValue)
                return true;
            for (i = 0; i < length; i++)
                {
                // Any character above 0xFF would be truncated by the byte cast in WriteString8, so
                // it forces the 16-bit form; "é" (0xE9) stays 8-bit, while "€" (0x20AC) does not.
                if (value[i] > 0xff)
                    return true;
                }
            return false;
            }
        //-----------------------------------------------------------------------------------+
        //-----------------------------------------------------------------------------------+
        public void WriteString16 (string value)
            {
            int length = value.Length;
            WriteByte ((byte)String16Marker);
            WriteInt32 (length);
            int i;
            for (i = 0; i < length; i++)
                {
                WriteChar (value[i]);
                }
            }
        //-----------------------------------------------------------------------------------+
        //-----------------------------------------------------------------------------------+
        public void WriteString8 (string value)
            {
            int length = value.Length;
            WriteByte ((byte)String8Marker);
            WriteInt16 ((short)length);
            int i;
            for (i = 0; i < length; i++)
                {
                // The byte cast is lossless only because WriteString routes any character above
                // 0xFF to WriteString16.
                WriteByte ((byte)value[i]);
                }
            }

        //-----------------------------------------------------------------------------------+
        //-----------------------------------------------------------------------------------+
        public void WriteString (string value)
            {
            // Null is written as an 8-bit string of length 0, so ReadString returns an empty
            // string, not null.
            if (null == value)
                {
                // Passing a null string: write an empty string
                WriteByte ((byte)String8Marker);
                WriteInt16 (0);
                }
            else if (NeedString16 (value))
                WriteString16 (value);
            else
                WriteString8 (value);
            }
        //-----------------------------------------------------------------------------------+
        //-----------------------------------------------------------------------------------+
        public byte[] ReadByteArray ()
            {
            // The Int16 count limits these arrays to 32767 elements, and the count-then-elements
            // layout matches WriteByteArray.
            int i, n = ReadInt16 ();
            byte[] retVal = new byte[n];
            for (i = 0; i < n; i++)
                retVal[i] = this.ReadByte ();
            return retVal;
            }
        //-----------------------------------------------------------------------------------+
        //-----------------------------------------------------------------------------------+
        public void WriteByteArray (byte[] value)
            {
            WriteInt16 ((short)value.Length);
            int i;
            for (i = 0; i < value.Length; i++)
                WriteByte (value[i]);
            }
        //-----------------------------------------------------------------------------------+
        //-----------------------------------------------------------------------------------+
        public void WriteRawByteArray (byte[] value)
            {
            int i;
            for (i = 0; i < value.Length; i++)
                WriteByte (value[i]);
            }

        //-----------------------------------------------------------------------------------+
        //-----------------------------------------------------------------------------------+
        public void SetReadBuffer (byte[] buffer)
            {
            // Switches the block to reading the given array from its start, and makes all of its
            // bytes readable.
            this.m_endOfData = buffer.Length;
            this.m_nextCopy = 0;
            this.m_buffer = buffer;
            }

        //-----------------------------------------------------------------------------------+
        //-----------------------------------------------------------------------------------+
        public short[] ReadInt16Array ()
            {
            int i, n = ReadInt16 ();
            short[] retVal = new short[n];
            for (i = 0; i < n; i++)
                retVal[i] = this.ReadInt16 ();
            return retVal;
            }
        //-----------------------------------------------------------------------------------+
        //-----------------------------------------------------------------------------------+
        public void WriteInt16Array (short[] value)
            {
            WriteInt16 ((short)value.Length);
            int i;
            for (i = 0; i < value.Length; i++)
                WriteInt16 (value[i]);
            }

        //-----------------------------------------------------------------------------------+
        //-----------------------------------------------------------------------------------+
        public int[] ReadInt32Array ()
            {
            int i, n = ReadInt16 ();
            int[] retVal = new int[n];
            for (i = 0; i < n; i++)
                retVal[i] = ReadInt32 ();
            return retVal;
            }
        //-----------------------------------------------------------------------------------+
        //-----------------------------------------------------------------------------------+
        public void WriteInt32Array (int[] value)
            {
            WriteInt16 ((short)value.Length);
            int i;
            for (i = 0; i < value.Length; i++)
                WriteInt32 (value[i]);
            }
        //-----------------------------------------------------------------------------------+
        //-----------------------------------------------------------------------------------+
        public double[] ReadDoubleArray ()
            {
            int i, n = ReadInt16 ();
            double [] values = new double[n];
            for (i = 0; i < n; i++)
                values[i] = this.ReadDouble ();
            return values;
            }
        //-----------------------------------------------------------------------------------+
        //-----------------------------------------------------------------------------------+
        public void WriteDoubleArray (double[] value)
            {
            WriteInt16 ((short)value.Length);
            int i;
            for (i = 0; i < value.Length; i++)
                WriteDouble (value[i]);
            }
        //-----------------------------------------------------------------------------------+
        //-----------------------------------------------------------------------------------+
        public long[] ReadInt64Array ()
            {
            int i, n = ReadInt16 ();
            long[] retVal = new long[n];
            for (i = 0; i < n; i++)
                retVal[i] = ReadInt64 ();
            return retVal;
            }
        //-----------------------------------------------------------------------------------+
        //-----------------------------------------------------------------------------------+
        public void WriteInt64Array (long[] value)
            {
            WriteInt16 ((short)value.Length);
            int i;
            for (i = 0; i < value.Length; i++)
                WriteInt64 (value[i]);
            }

        //-----------------------------------------------------------------------------------+
        // Purpose: Reads a SimpleValue
        //-----------------------------------------------------------------------------------+
        public object ReadValue ()
            {
            // A type byte selects the decoder; codes outside 0 to 5 throw after the type byte has
            // been consumed.
            int typeIndex = this.ReadByte ();
            switch (typeIndex)
                {
                case TypeIndexEmpty:
                    // Code 0 carries no payload and returns null.
                    return null;
                case TypeIndexString:
                    return ReadString ();
                case TypeIndexLong32:
                    return ReadInt32 ();
                case TypeIndexLong64:
                    return ReadInt64 ();
                case TypeIndexDouble:
                    return ReadDouble ();
                case TypeIndexDateTime:
                    // The Int64 is read as a Windows file time and converted to local time by
                    // DateTime.FromFileTime.
                    return DateTime.FromFileTime (ReadInt64 ());
                }
            throw new System.ApplicationException ("Did not recognize value type code ");
            }

        //-----------------------------------------------------------------------------------+
        //-----------------------------------------------------------------------------------+
		public int Size
			{
            get
			    { 
                return m_endOfData;
			    }
            set
                {
                // Keeps the readable end within the array, so the bounds check in
                // EnsureSpaceToRead stays inside m_buffer.
                if (value > m_buffer.Length)
                    throw new System.Exception ("Exceeding the end of the data.");
                m_endOfData = value;
                }
			}
        //-----------------------------------------------------------------------------------+
        //-----------------------------------------------------------------------------------+
		public int Offset
			{
            get
			    { 
                return m_nextCopy;
			    }
            set
            {
                // Moving the cursor lets callers re-read or skip data; later reads are still
                // checked against m_endOfData.
                m_nextCopy = value;
            }
            }

        }
    }
