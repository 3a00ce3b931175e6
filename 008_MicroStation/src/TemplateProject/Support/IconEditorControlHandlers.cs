/*
 * Handles events in the icon editor, where each icon is a model of the active DGN file named after
 * the icon. Renaming and deleting act on that model through Mdl calls, then update the list entry
 * or reload the list. Importing an .ico file creates a model through VectorIconHelper. The
 * selected icon fills a summary list with one row per render size, and the shown image can be
 * exported as a BMP or PNG file.
 */
using System;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Bentley.Internal.MicroStation;

namespace Bentley.MicroStation.Templates.Support
{
    // The icon editor's handlers: icons are the active file's icon models (see VectorIconHelper).
    public partial class IconEditorControl
    {
        /// <summary>
        /// Finds the icon's model by name in the active model's file; returns null when there is
        /// none.
        /// </summary>
        private static unsafe Bentley.Ustn.DgnModelRef* IconModel (string iconName)
        {
            return Mdl.dgnFileObj_findModelByName (Mdl.mdlModelRef_getDgnFile (Mdl.mdlModelRef_getActive ()), iconName);
        }

        // Renames the icon's model; a taken or empty name is refused.
        private unsafe void IconListViewAfterLabelEdit (object sender, LabelEditEventArgs e)
        {
            IconListEntryData entry = IconListView.Items[e.Item].Tag as IconListEntryData;
            Bentley.Ustn.DgnModelRef* model = (null == entry) ? null : IconModel (entry.name);
            // The edit is cancelled and the old text kept in four cases: a null label (the edit
            // ended with no change), an empty label, a name another model already has, or an entry
            // with no model.
            if (null == model || string.IsNullOrEmpty (e.Label) || VectorIconHelper.ModelExistsInActiveFile (e.Label))
            {
                e.CancelEdit = true;
                return;
            }
            // The model is renamed before the entry, so later IconModel lookups by entry.name find
            // it under the new name.
            Mdl.mdlModel_setName (model, e.Label);
            entry.name = e.Label;
        }

        // The image menu: remove the picked size from the summary, or save the shown image as a bitmap or PNG file.
        private void ToolStripMenuItemClick (object sender, EventArgs e)
        {
            // Delete removes only the picked rows from the summary list and leaves the icon's
            // model untouched.
            if (sender == DeleteToolStripMenuItem)
            {
                foreach (ListViewItem item in IconSummaryListView.SelectedItems)
                    IconSummaryListView.Items.Remove (item);
                return;
            }
            if (null == SelectedPictureBox.Image)
                return;
            // Any sender other than the PNG item saves as a bitmap.
            bool png = (sender == ExportPngToolStripMenuItem);
            using (MSDocumentOpenDialogParams dialogParams = new MSDocumentOpenDialogParams ())
            {
                dialogParams.SetDefaultFilter (png ? ".png" : ".bmp");
                MSDocument document = MSDocumentManager.GetInstance ().CreateNewDocumentDialog (dialogParams, MSDocumentCreateOptions.MSDocumentCreateOption_WithAsk);
                // A null document, as when the dialog is closed without a name, saves nothing.
                if (null != document)
                    SelectedPictureBox.Image.Save (document.GetFileName (), png ? ImageFormat.Png : ImageFormat.Bmp);
            }
        }

        // Deletes the selected icons' models from the active file.
        private unsafe void HandleDeleteToolStripButtonClick (object sender, EventArgs e)
        {
            // Nothing is deleted while the active model is read-only.
            if (SessionSymbols.IsActiveModelReadOnly ())
                return;
            foreach (ListViewItem item in IconListView.SelectedItems)
            {
                IconListEntryData entry = item.Tag as IconListEntryData;
                Bentley.Ustn.DgnModelRef* model = (null == entry) ? null : IconModel (entry.name);
                if (null != model)
                    Mdl.mdlModel_delete (model);
            }
            // The list is rebuilt once, after all the deletions.
            RefreshListView ();
        }

        // The icon list's menu: delete, rename (edit the label), or open the vector icon's model.
        private void IconToolStripMenuItemClick (object sender, EventArgs e)
        {
            // Rename and edit act only when exactly one icon is selected. Edit queues the MODEL
            // ACTIVE key-in with the icon's name, marked as coming from tools.
            if (sender == DeleteIconToolStripMenuItem)
                HandleDeleteToolStripButtonClick (sender, e);
            else if (sender == RenameIconToolStripMenuItem && 1 == IconListView.SelectedItems.Count)
                IconListView.SelectedItems[0].BeginEdit ();
            else if (sender == EditVectorIconToolStripMenuItem && 1 == IconListView.SelectedItems.Count)
                Bentley.Internal.MicroStation.Session.Instance.EnqueueKeyinFrom ("MODEL ACTIVE " + IconListView.SelectedItems[0].Text, Bentley.Internal.MicroStation.Session.InputSource.Tools);
        }

        // An .ico file becomes the icon of its name.
        private void HandleImportIcoFilesMenuItemClick (object sender, EventArgs e)
        {
            using (MSDocumentOpenDialogParams dialogParams = new MSDocumentOpenDialogParams ())
            {
                dialogParams.SetDialogTitle (GetString ("TITLE_SelectFileToExtractIconsFrom"));
                dialogParams.SetFilterInfoString ("*.ico");
                MSDocument document = MSDocumentManager.GetInstance ().OpenDocumentDialog (dialogParams, FileListAttr.IsLocal, MSDocumentOpenMode.ReadOnly);
                if (null == document)
                    return;
                // Only the file name is used, so picking arrow.ico makes an icon named arrow.
                // GenerateIconModelFromSeed returns 1 for a name already in the file, so an
                // existing icon is left as it is and the list is not refreshed.
                string iconName = Path.GetFileNameWithoutExtension (document.GetFileName ());
                if (0 == VectorIconHelper.GenerateIconModelFromSeed (iconName) && 0 == VectorIconHelper.ImportPlaceHolderIcon (iconName))
                    RefreshListView ();
            }
        }

        // The sizes the selected icon is drawn in (name, width, height, index, colour depth).
        private void LoadIconSummaryListView ()
        {
            // The list is cleared first, so no selection or several selected icons leave the
            // summary empty.
            IconSummaryListView.Items.Clear ();
            if (1 != IconListView.SelectedItems.Count)
                return;
            string iconName = IconListView.SelectedItems[0].Text;
            IconSizeInfo[] sizes = VectorIconHelper.IconRenderSizes;
            if (null == sizes)
                return;
            // One row per render size. The index column is the size's position in IconRenderSizes,
            // and the colour depth column is always 32.
            for (int i = 0; i < sizes.Length; i++)
                IconSummaryListView.Items.Add (new ListViewItem (new string[] { iconName, sizes[i].Width.ToString (), sizes[i].Height.ToString (), i.ToString (), "32" }));
        }
    }
}
