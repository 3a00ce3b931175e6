using System;
using System.IO;

namespace Bentley.MicroStation.Templates.Support
{
    public partial class ActivePointSpecificationForm
    {
        // The cells of the active cell library (its models) for the cell point.
        private void LoadCellNames ()
        {
            CellNameCombo.Items.Clear ();
            string library = Bentley.Internal.MicroStation.Settings.CellLibraryName;
            if (string.IsNullOrEmpty (library) || !File.Exists (library))
                return;
            foreach (HostStandIn.ModelRecord cell in HostStandIn.DesignFile.Open (library).Models)
                CellNameCombo.Items.Add (cell.Name);
        }
    }
}
