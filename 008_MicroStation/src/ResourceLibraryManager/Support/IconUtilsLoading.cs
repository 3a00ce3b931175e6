/*
 * Each loader appends list-view items tagged with IconListEntryData, recording the name and source
 * file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace Bentley.MicroStation.Templates.Support
{
    // Filling an icon list from a file: a DGN file's icons are its icon models; an .exe/.dll gives its icon; MDL
    // resource files (.rsc, .ma) are read by MicroStation's native resource manager.
    public partial class IconUtils
    {
        /// <summary>
        /// Passes the window handles of the list view and image list so the native side fills them
        /// directly.
        /// </summary>
        private static int mdlResource_loadIconsIntoList (string fileName, IntPtr listViewHandle, IntPtr imageListHandle, int mdlApplication)
        {
            return Mdl.mdlResource_loadIconsIntoList (fileName, listViewHandle, imageListHandle, mdlApplication);
        }

        public static unsafe void LoadListViewWithDgnIcons (string fileName, ListView listView, ImageList imageList)
        {
            if (string.IsNullOrEmpty (fileName) || !File.Exists (fileName))
                return;
            // Every model after the first becomes an item with no image and hasMatchingModel set.
            List<string> models = Mdl.dgnFileObj_getModelNames (Mdl.mdlDgnFileObj_open (fileName));
            foreach (string model in models)
            {
                if (models[0] == model)
                    continue;   // the default model holds the design, not an icon
                IconListEntryData data = new IconListEntryData ();
                data.name = model;
                data.file = fileName;
                data.hasMatchingModel = true;
                ListViewItem item = new ListViewItem (model);
                item.Tag = data;
                listView.Items.Add (item);
            }
        }

        public static void LoadIconsFromFile (string fileName, ListView listView, ImageList imageList)
        {
            if (!File.Exists (fileName))
                return;
            // Adds the single icon associated with the file. The item's image index is the last
            // image, so a list holding three images gives index 3.
            System.Drawing.Icon icon = System.Drawing.Icon.ExtractAssociatedIcon (fileName);
            if (null == icon)
                return;
            imageList.Images.Add (icon.ToBitmap ());
            IconListEntryData data = new IconListEntryData ();
            data.name = Path.GetFileNameWithoutExtension (fileName);
            data.file = fileName;
            ListViewItem item = new ListViewItem (data.name, imageList.Images.Count - 1);
            item.Tag = data;
            listView.Items.Add (item);
        }

        public static void LoadIconsFromResourceFile (string fileName, ListView listView, ImageList imageList)
        {
            mdlResource_loadIconsIntoList (fileName, listView.Handle, imageList.Handle, 0);
        }

        public static void LoadMdlconsFromFile (string fileName, ListView listView, ImageList imageList)
        {
            // Same native call as LoadIconsFromResourceFile, differing only in the final argument,
            // 1 instead of 0.
            mdlResource_loadIconsIntoList (fileName, listView.Handle, imageList.Handle, 1);
        }
    }
}
