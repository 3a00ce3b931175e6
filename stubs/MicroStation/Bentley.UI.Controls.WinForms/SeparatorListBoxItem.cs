// Stand-in for Bentley.UI.Controls.WinForms.SeparatorListBoxItem (Bentley UI controls library): a separator line
// between the items of a list or combo box.
namespace Bentley.UI.Controls.WinForms
{
    public class SeparatorListBoxItem
    {
        public override string ToString() => string.Empty;

        /// <summary>Whether the separator is drawn highlighted under the mouse.</summary>
        public bool DrawHotOnMouseOver { get; set; } = true;
    }
}
