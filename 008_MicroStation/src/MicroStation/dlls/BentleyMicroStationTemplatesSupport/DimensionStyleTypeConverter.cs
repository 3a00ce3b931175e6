using Bentley.ECObjects.Instance;
using Bentley.ECObjects.UI;
using Bentley.Internal.MicroStation;
using Bentley.MicroStation.WinForms.ECPropertyPane;

namespace Bentley.MicroStation.Templates.Support
    {
    /// <summary>
    /// DimensionStyleTypeConverter
    /// </summary>
    public class DimensionStyleTypeConverter : BaseStringArrayTypeConverter
        {
        /// <summary>
        /// DimensionStyleTypeConverter
        /// </summary>
        public DimensionStyleTypeConverter ()
            {
            }
        }
    }
