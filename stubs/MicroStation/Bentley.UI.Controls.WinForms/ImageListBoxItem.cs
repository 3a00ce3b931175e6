// Stand-in for Bentley.UI.Controls.WinForms.ImageListBoxItem (Bentley UI controls library): a list item with text,
// an image index into the owning list's ImageList, and user data.
namespace Bentley.UI.Controls.WinForms
{
    public class ImageListBoxItem
    {
        public string Text;
        public int ImageIndex;
        public object UserData;
        public System.Drawing.Color ForeColor = System.Drawing.SystemColors.WindowText;

        public ImageListBoxItem(string text) : this(text, -1) { }
        public ImageListBoxItem(string text, int imageIndex) { Text = text; ImageIndex = imageIndex; }

        public override string ToString() => Text;
    }
}
