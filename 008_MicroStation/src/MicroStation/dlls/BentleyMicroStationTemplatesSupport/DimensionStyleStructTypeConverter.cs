using Bentley.ECObjects.Instance;
using Bentley.ECObjects.UI;
using Bentley.Internal.MicroStation;
using Bentley.MicroStation.WinForms.ECPropertyPane;

namespace Bentley.MicroStation.Templates.Support
    {
    /// <summary>
    /// DimensionStyleStructTypeConverter
    /// </summary>
    public class DimensionStyleStructTypeConverter : BaseListAndCriteriaStructTypeConverterString
        {
        /// <summary>
        /// DimensionStyleStructTypeConverter
        /// </summary>
        public DimensionStyleStructTypeConverter ()
            : base ("Value", "Criteria")
            {
            }
        }
    }
