using System.Windows.Forms;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.UI;
using Bentley.Internal.MicroStation;
using Bentley.MicroStation.WinForms.ECPropertyPane;

namespace Bentley.MicroStation.Templates.Support
    {
    /// <summary>
    /// DimensionStyleStructEditor
    /// </summary>
    public class DimensionStyleStructEditor : BasePropertyValuesListEditor
        {
        /// <summary>
        /// DimensionStyleStructEditor
        /// </summary>
        public DimensionStyleStructEditor ()
            : base ("Value")
            {
            }
        }
    }
