// Stand-in for BrightIdeasSoftware.OLVColumn (third-party ObjectListView control): a column whose cell text comes
// from its aspect getter.
using System.Drawing;
using System.Windows.Forms;

namespace BrightIdeasSoftware
{
    /// <summary>
    /// Cell values come only from AspectGetter, and are null without one; the library's OLVColumn
    /// also reads AspectName and applies AspectToStringFormat.
    /// </summary>
    public class OLVColumn : ColumnHeader
    {
        public AspectGetterDelegate AspectGetter { get; set; }
        public GroupKeyGetterDelegate GroupKeyGetter { get; set; }
        public GroupKeyToTitleConverterDelegate GroupKeyToTitleConverter { get; set; }
        public bool Hideable { get; set; } = true;
        public bool Groupable { get; set; } = true;
        public bool IsVisible { get; set; } = true;
        public Color HeaderForeColor { get; set; }
        public Font HeaderFont { get; set; }
        public BaseRenderer Renderer { get; set; }

        public object GetValue(object rowObject) => AspectGetter?.Invoke(rowObject, this);

        public string GetStringValue(object rowObject) => GetValue(rowObject)?.ToString() ?? "";

        public object GetGroupKey(object rowObject) => GroupKeyGetter != null ? GroupKeyGetter(rowObject) : GetValue(rowObject);

        public string ConvertGroupKeyToTitle(object key) => GroupKeyToTitleConverter != null ? GroupKeyToTitleConverter(key) : key?.ToString() ?? "";
    }
}
