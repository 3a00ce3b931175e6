/*
 * Inherits all conversion from CriteriaStructTypeConverter and changes one answer: it reports that
 * text can be converted back into the struct, whatever the value or descriptor.
 */
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.UI;

namespace Bentley.MicroStation.Templates.Support
    {
    /// <summary>
    /// NonZeroPointStructTypeConverter
    /// </summary>
    public class NonZeroPointStructTypeConverter : CriteriaStructTypeConverter
        {
        /// <summary>
        /// NonZeroPointStructTypeConverter
        /// </summary>
        public NonZeroPointStructTypeConverter() : base()
            {
            }

        /// <summary>
        /// CanConvertFromString
        /// </summary>
        /// <param name="propVal"></param>
        /// <param name="propertyDescriptor"></param>
        /// <param name="unusedIndex"></param>
        /// <returns></returns>
        [return: System.Runtime.InteropServices.MarshalAs (
        System.Runtime.InteropServices.UnmanagedType.U1)]
        public override bool CanConvertFromString (
          IECPropertyValue? propVal,
          ECEnumerablePropertyDescriptor propertyDescriptor,
          int unusedIndex
        )
            {
            // No check is made on any argument, so every call answers true.
            return true;
            }
        }
    }
