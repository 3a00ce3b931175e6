using System.Globalization;
using Bentley.Ustn;

namespace Bentley.DGNECPlugin
    {
    // The member of ECDumperScanHelper that opens the XML element of a DGN element.
    partial class ECDumperScanHelper
        {
        /// <summary>
        /// Opens the Element element of a DGN element (closed by DumpElementEnd): its id and type, and with the full
        /// level of information its model and the number of ECInstances on it. Nothing is written at level None.
        /// </summary>
        private static unsafe void DumpElementStart (IElementRef* elementRef, DgnModelRef* modelRef, int instanceCount, Dumper.ElementInfoLevel elementInfoLevel)
            {
            // At None not even the start tag is written. DumpElementEnd must also write nothing at
            // None, or the end tag would be unmatched.
            if (Dumper.ElementInfoLevel.None == elementInfoLevel)
                return;

            // Attributes must follow WriteStartElement before any content; XmlTextWriter throws if
            // an attribute comes after content.
            System.Xml.XmlTextWriter writer = s_hSingleton.m_XmlTextWriter;
            writer.WriteStartElement ("Element");
            // A null element ref still opens the element, but without ElementID or ElementType.
            if (null != elementRef)
                {
                // The invariant culture keeps the dump the same under every locale.
                writer.WriteAttributeString ("ElementID", global::Module1.elementRef_getElemID (elementRef).ToString (CultureInfo.InvariantCulture));
                writer.WriteAttributeString ("ElementType", global::Module1.elementRef_getElemType (elementRef).ToString (CultureInfo.InvariantCulture));
                }
            if (Dumper.ElementInfoLevel.All == elementInfoLevel)
                {
                if (null != modelRef)
                    writer.WriteAttributeString ("Model", Utils.GetModelName (modelRef));
                writer.WriteAttributeString ("ECInstanceCount", instanceCount.ToString (CultureInfo.InvariantCulture));
                }
            }
        }
    }
