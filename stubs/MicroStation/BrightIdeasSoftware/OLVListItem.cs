// Stand-in for BrightIdeasSoftware.OLVListItem (third-party ObjectListView control): a row showing one model object.
using System.Windows.Forms;

namespace BrightIdeasSoftware
{
    public class OLVListItem : ListViewItem
    {
        public OLVListItem(object rowObject) { RowObject = rowObject; }

        public object RowObject { get; set; }
    }
}
