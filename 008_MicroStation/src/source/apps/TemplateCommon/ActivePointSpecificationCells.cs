using System;
using System.IO;

namespace Bentley.MicroStation.Templates.Support
{
    public partial class ActivePointSpecificationForm
    {
        // The cells of the active cell library (its models) for the cell point.
        private unsafe void LoadCellNames ()
        {
            CellNameCombo.Items.Clear ();
            string library = Bentley.Internal.MicroStation.Settings.CellLibraryName;
            if (string.IsNullOrEmpty (library) || !File.Exists (library))
                return;
            foreach (string cell in Mdl.dgnFileObj_getModelNames (Mdl.mdlDgnFileObj_open (library)))
                CellNameCombo.Items.Add (cell);
        }
    }
}
