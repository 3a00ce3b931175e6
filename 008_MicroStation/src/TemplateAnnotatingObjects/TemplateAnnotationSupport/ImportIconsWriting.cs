using System;
using System.Windows.Forms;

namespace Bentley.MicroStation.Templates.Support
{
    // Writing the picked icons into the active file: each icon is a model of the file named after it.
    public partial class ImportIcon
    {
        // Copies the picked icon models of the DGN file into the active file; true when any was copied.
        public unsafe bool WriteDgnIconsToFile ()
        {
            Bentley.DgnFile* source = Mdl.mdlDgnFileObj_open (m_FileName);
            bool written = false;
            foreach (ListViewItem item in IconListView.SelectedItems)
            {
                Bentley.Ustn.DgnModelRef* icon = Mdl.dgnFileObj_findModelByName (source, item.Text);
                if (null == icon || VectorIconHelper.ModelExistsInActiveFile (item.Text))
                    continue;
                Mdl.mdlModel_create (Mdl.mdlModelRef_getDgnFile (Mdl.mdlModelRef_getActive ()), Mdl.mdlModelRef_getModelName (icon), icon);
                written = true;
            }
            return written;
        }

        // The picked icons of an .exe/.dll or MDL resource file become icon models with the placeholder drawing.
        public bool WriteDllExeIconsToFile ()
        {
            bool written = false;
            foreach (ListViewItem item in IconListView.SelectedItems)
                if (0 == VectorIconHelper.GenerateIconModelFromSeed (item.Text) && 0 == VectorIconHelper.ImportPlaceHolderIcon (item.Text))
                    written = true;
            return written;
        }

        public bool WriteMDLResourceIconsToFile ()
        {
            return WriteDllExeIconsToFile ();
        }
    }

    public partial class ImportBMP
    {
        // The bitmaps become the icon named in the dialog (an icon model with the placeholder drawing).
        public bool WriteIconToFile ()
        {
            string iconName = NameTextBox.Text.Trim ();
            return 0 == VectorIconHelper.GenerateIconModelFromSeed (iconName) && 0 == VectorIconHelper.ImportPlaceHolderIcon (iconName);
        }
    }
}
