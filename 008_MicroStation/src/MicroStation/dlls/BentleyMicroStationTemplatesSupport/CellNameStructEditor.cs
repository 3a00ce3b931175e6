using System.Windows.Forms;

using Bentley.Internal.MicroStation.Elements;
using Bentley.MicroStation.WinForms.ECPropertyPane;
using Bentley.Internal.MicroStation;

using Bentley.ECObjects.Instance;
using Bentley.ECObjects.UI;
using Bentley.Interop.MicroStationDGN;

namespace Bentley.MicroStation.Templates.Support
    {
    /// <summary>
    /// CellNameStructEditor
    /// </summary>
    public class CellNameStructEditor : BasePropertyValuesListEditor
        {
        /// <summary>
        /// CellNameStructEditor
        /// </summary>
        public CellNameStructEditor () : base ("Value")
            {
            }
        }
    }
