using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Bentley.Internal.MicroStation;

namespace Bentley.MicroStation.Templates.Support
{
    // The icon dialog's handlers: browsing for an icon file, picking an icon (OK, double click, Enter).
    public partial class IconSpecificationEditorDialog
    {
        void ChgIcon_Browse (object sender, EventArgs e)
        {
            using (MSDocumentOpenDialogParams dialogParams = new MSDocumentOpenDialogParams ())
            {
                dialogParams.SetDialogTitle (TemplateExtensionManager.GetLocalizedString ("TITLE_SelectFileToExtractIconsFrom"));
                MSDocument document = MSDocumentManager.GetInstance ().OpenDocumentDialog (dialogParams, FileListAttr.IsLocal, MSDocumentOpenMode.ReadOnly);
                if (null != document)
                    LoadIconsFromFile (document.GetFileName (), m_iconSource);
            }
        }

        // The icon picked: the selected list entry (a named icon), else the selected tool's resource icon.
        void ChgIcon_OkClicked (object sender, EventArgs e)
        {
            if (IconListView.SelectedItems.Count > 0)
            {
                IconListEntryData data = IconListView.SelectedItems[0].Tag as IconListEntryData;
                m_newIconName = (null != data) ? data.name : IconListView.SelectedItems[0].Text;
                m_NamedIconRef = new NamedIconRef ();
                m_NamedIconRef.Name = m_newIconName;
            }
            else if (IconNameTextBox.Text.Length > 0)
            {
                m_newIconName = IconNameTextBox.Text;
            }
            DialogResult = DialogResult.OK;
            Close ();
        }

        void IconListView_KeyDown (object sender, KeyEventArgs e)
        {
            if (Keys.Enter == e.KeyCode && IconListView.SelectedItems.Count > 0)
            {
                OkButton.DialogResult = DialogResult.OK;
                ChgIcon_OkClicked (sender, e);
            }
        }

        // Adds the icons of an .ico or bitmap file to the list (named by the file), or the icons of the current file (its
        // icon models, as the icon editor and its imports write them); other sources are native resources.
        void LoadImageListFromFile (string fileName, IconSourceType sourceType, ImageList imageList)
        {
            if (IconSourceType.ICONSOURCE_CurrentFile == sourceType)
                IconUtils.LoadListViewWithDgnIcons (fileName, IconListView, imageList);
            if (!File.Exists (fileName))
                return;
            Image image;
            if (IconSourceType.ICONSOURCE_ICO == sourceType || IconSourceType.ICONSOURCE_UnknownIco == sourceType)
                image = new Icon (fileName, imageList.ImageSize).ToBitmap ();
            else if (IconSourceType.ICONSOURCE_BMP == sourceType || IconSourceType.ICONSOURCE_UnknownBmp == sourceType)
                image = Image.FromFile (fileName);
            else
                return;
            imageList.Images.Add (image);
            IconListEntryData data = new IconListEntryData ();
            data.name = Path.GetFileNameWithoutExtension (fileName);
            data.file = fileName;
            ListViewItem item = new ListViewItem (data.name, imageList.Images.Count - 1);
            item.Tag = data;
            IconListView.Items.Add (item);
        }
    }
}
