/*
 * Stores and removes an element's ignore-error mark as a single XAttribute. Set serializes the
 * ignorer's name and the date into bytes and writes them through an XAttributeHandle. Remove
 * deletes that same XAttribute. Both address it by the same three ids, and both return 32768 for a
 * null element pointer instead of touching it.
 */
using System;
using System.IO;
using Bentley.Internal.MicroStation.XAttributes;

namespace Bentley.MicroStation.Templates.Support
    {
    // The standards checker's "ignore this error" mark on a template (or session element): an XAttribute holding who
    // ignored it and when (an OLE automation date).
    public unsafe partial class TemplateIgnoreErrorAttribute
        {
        /// <summary>
        /// Equal to CustomizeDataValues.MdlAppId, so the mark is stored under the customize-data
        /// application id.
        /// </summary>
        private const ushort HandlerMajorId = 22832;
        private const ushort HandlerMinorId = 10;
        private const uint   XAttrId        = 0;

        public static int Set (string isIgnoredBy, double ignoredWhen, IntPtr elemRefPtr)
            {
            if (IntPtr.Zero == elemRefPtr)
                return 32768;
            MemoryStream stream = new MemoryStream ();
            BinaryWriter writer = new BinaryWriter (stream);
            // BinaryWriter writes the string with a length prefix ahead of its bytes, and the
            // 8-byte double follows; a null name is stored as an empty string.
            writer.Write (isIgnoredBy ?? string.Empty);
            writer.Write (ignoredWhen);
            // Flushes the writer into the stream so that ToArray holds both values.
            writer.Flush ();
            return new XAttributeHandle ((Bentley.IElementRef*)elemRefPtr.ToPointer (), HandlerMajorId, HandlerMinorId, XAttrId).Write (stream.ToArray ());
            }

        public static int Remove (IntPtr elemRefPtr)
            {
            if (IntPtr.Zero == elemRefPtr)
                return 32768;
            return new XAttributeHandle ((Bentley.IElementRef*)elemRefPtr.ToPointer (), HandlerMajorId, HandlerMinorId, XAttrId).Delete ();
            }
        }
    }
