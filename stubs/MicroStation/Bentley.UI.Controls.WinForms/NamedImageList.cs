// Stand-in for Bentley.UI.Controls.WinForms.NamedImageList (Bentley UI controls): an ImageList whose images are also
// found by name.
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Bentley.UI.Controls.WinForms
{
    public class NamedImageList
    {
        readonly Dictionary<string, int> indexes = new Dictionary<string, int>();

        public ImageList ImageList { get; } = new ImageList();

        public int AddNamedImage(string name, Image image)
        {
            ImageList.Images.Add(name, image);
            return indexes[name] = ImageList.Images.Count - 1;
        }

        public int AddNamedIcon(string name, Icon icon)
        {
            ImageList.Images.Add(name, icon);
            return indexes[name] = ImageList.Images.Count - 1;
        }

        /// <summary>The index of the image of that name, or -1.</summary>
        public int IndexOf(string name) => indexes.TryGetValue(name, out var index) ? index : -1;
    }
}
