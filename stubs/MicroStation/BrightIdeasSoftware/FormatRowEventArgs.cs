// Stand-in for BrightIdeasSoftware.FormatRowEventArgs (third-party ObjectListView control): lets the owner colour a row.
using System;

namespace BrightIdeasSoftware
{
    /// <summary>
    /// Only the row item here; ObjectListView's also gives model, indexes.
    /// </summary>
    public class FormatRowEventArgs : EventArgs
    {
        public FormatRowEventArgs(OLVListItem item) { Item = item; }

        public OLVListItem Item { get; }
    }
}
