// Stand-in for BrightIdeasSoftware.TextMatchFilter (third-party ObjectListView control): shows the rows where a
// visible column's text contains the given text (case-insensitive).
using System.Linq;

namespace BrightIdeasSoftware
{
    public class TextMatchFilter : IModelFilter
    {
        readonly ObjectListView listView;

        TextMatchFilter(ObjectListView listView, string text) { this.listView = listView; Text = text; }

        public string Text { get; }

        /// <summary>
        /// ObjectListView's Contains takes many texts; this stub takes one.
        /// </summary>
        public static TextMatchFilter Contains(ObjectListView olv, string text) => new TextMatchFilter(olv, text);

        public bool Filter(object modelObject) =>
            listView.AllColumns.Where(c => c.IsVisible).Any(c => c.GetStringValue(modelObject).IndexOf(Text, System.StringComparison.OrdinalIgnoreCase) >= 0);
    }
}
