using Bentley.ECObjects.Instance;
using Bentley.ECObjects.UI;

namespace Bentley.MicroStation.Templates.Support
    {
    /// <summary>
    /// PatternIsAnnotationTypeConverter
    /// </summary>
    public class PatternIsAnnotationTypeConverter : ECSimpleListTypeConverter
        {
        /// <summary>
        /// GetStandardValueMemberArray
        /// </summary>
        /// <param name="propVal"></param>
        /// <param name="propertyDescriptor"></param>
        /// <returns></returns>
        protected override ECStandardValueMemberArray GetStandardValueMemberArray (IECPropertyValue? propVal, ECEnumerablePropertyDescriptor propertyDescriptor)
            {
            // Members are copied into a separate array. The member objects themselves are shared,
            // not cloned.
            ECStandardValueMemberArray valueArray = PatternIsAnnotationStructTypeEditor.GetStandardValueMemberArray();  // THIS ALLOWS US TO USE BOTH THE _LISTSTRING FILE : LABEL_FALSE, LABEL_TRUE
            ECStandardValueMemberArray resultArray = new ECStandardValueMemberArray();

            foreach (ECStandardValueMember member in valueArray)
                resultArray.Add (member);

            return resultArray;
            }
        }
    }
