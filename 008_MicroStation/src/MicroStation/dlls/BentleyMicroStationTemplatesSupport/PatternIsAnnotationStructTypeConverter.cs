/*
 * Handles a struct whose Value member is an integer with a sibling Criteria member, through
 * BaseListAndCriteriaStructTypeConverterInt. It takes its choice list from the struct editor, so
 * both show the same localized False and True entries with the same values.
 */
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.UI;

namespace Bentley.MicroStation.Templates.Support
    {
    /// <summary>
    /// PatternIsAnnotationStructTypeConverter
    /// </summary>
    public class PatternIsAnnotationStructTypeConverter : BaseListAndCriteriaStructTypeConverterInt
        {
        /// <summary>
        /// PatternIsAnnotationStructTypeConverter
        /// </summary>
        public PatternIsAnnotationStructTypeConverter () : base ("Value", "Criteria")
            {
            }

        /// <summary>
        /// GetStandardValueMemberArray
        /// </summary>
        /// <returns></returns>
        public override ECStandardValueMemberArray GetStandardValueMemberArray()
            {
            return PatternIsAnnotationStructTypeEditor.GetStandardValueMemberArray ();
            }
        }
    }
