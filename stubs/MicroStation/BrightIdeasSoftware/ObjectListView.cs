// Stand-in for BrightIdeasSoftware.ObjectListView (third-party ObjectListView control, which no registry serves): a
// ListView that shows a list of model objects, one row each, the cell texts coming from its columns' aspect getters;
// it filters, sorts, groups and checks rows and writes the shown rows as an HTML table.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows.Forms;

namespace BrightIdeasSoftware
{
    /// <summary>
    /// Keeps the model objects in a list and refills every row from them after each add, remove or
    /// filter change. Flags such as alternate colours, tinting and menu labels are only stored.
    /// </summary>
    public class ObjectListView : ListView
    {
        public enum ColumnSelectBehaviour { None, InlineMenu, Submenu, ModalDialog }

        readonly List<object> objects = new List<object>();
        readonly List<object> checkedObjects = new List<object>();

        public List<OLVColumn> AllColumns { get; } = new List<OLVColumn>();
        public List<OLVGroup> OLVGroups { get; private set; }
        public event EventHandler<FormatRowEventArgs> FormatRow;

        public Color AlternateRowBackColor { get; set; }
        public ColumnSelectBehaviour SelectColumnsOnRightClickBehaviour { get; set; }
        public bool ShowCommandMenuOnRightClick { get; set; }
        public bool ShowImagesOnSubItems { get; set; }
        public int SpaceBetweenGroups { get; set; }
        public bool TintSortColumn { get; set; }
        public bool UseAlternatingBackColors { get; set; }
        public bool UseFiltering { get; set; }
        /// <summary>
        /// Only a flag here: rows stay ordinary ListView items, whereas the library's
        /// FastObjectListView runs a virtual list.
        /// </summary>
        public new bool VirtualMode { get; set; }
        public bool CanShowGroups { get; set; }
        public bool ShowItemCountOnGroups { get; set; }
        public OLVColumn PrimarySortColumn { get; set; }
        public SortOrder PrimarySortOrder { get; set; }
        public OLVColumn AlwaysGroupByColumn { get; set; }
        public BaseRenderer DefaultRenderer { get; set; }
        /// <summary>
        /// The filter applies whether or not UseFiltering is set, whereas the library's
        /// ObjectListView ignores ModelFilter while UseFiltering is false.
        /// </summary>
        IModelFilter modelFilter;
        /// <summary>Shows only the objects it accepts: setting it rebuilds the list.</summary>
        public IModelFilter ModelFilter { get => modelFilter; set { modelFilter = value; BuildList(); } }
        public string MenuLabelSortAscending { get; set; }
        public string MenuLabelSortDescending { get; set; }
        public string MenuLabelGroupBy { get; set; }
        public string MenuLabelUnsort { get; set; }
        public string MenuLabelSelectColumns { get; set; }
        public string MenuLabelTurnOffGroups { get; set; }
        public string MenuLabelLockGroupingOn { get; set; }
        public string MenuLabelUnlockGroupingOn { get; set; }

        public IEnumerable Objects => objects;
        public IList CheckedObjects => new ArrayList(checkedObjects);
        public IList SelectedObjects => SelectedItems.Cast<OLVListItem>().Select(i => i.RowObject).ToList();

        public int SelectedIndex
        {
            get => SelectedIndices.Count > 0 ? SelectedIndices[0] : -1;
            set { SelectedItems.Clear(); if (value >= 0 && value < Items.Count) Items[value].Selected = true; }
        }

        public void SetObjects(IEnumerable collection)
        {
            objects.Clear();
            AddObjects(collection as ICollection ?? collection.Cast<object>().ToList());
        }

        public void AddObjects(ICollection modelObjects)
        {
            objects.AddRange(modelObjects.Cast<object>());
            BuildList();
        }

        public void RemoveObjects(ICollection modelObjects)
        {
            foreach (var o in modelObjects) { objects.Remove(o); checkedObjects.Remove(o); }
            BuildList();
        }

        public void ClearObjects()
        {
            objects.Clear();
            checkedObjects.Clear();
            BuildList();
        }

        public void RefreshObject(object modelObject) => BuildList();

        /// <summary>
        /// Only records the object and leaves the row's check box unset, unlike the library, which
        /// checks the shown item.
        /// </summary>
        public void CheckObject(object modelObject)
        {
            if (!checkedObjects.Contains(modelObject)) checkedObjects.Add(modelObject);
        }

        public OLVColumn GetColumn(string name) =>
            AllColumns.FirstOrDefault(c => c.Name == name) ?? AllColumns.FirstOrDefault(c => c.Text == name);

        public OLVColumn GetColumn(int index) => index >= 0 && index < Columns.Count ? Columns[index] as OLVColumn : null;

        public OLVListItem GetItem(int index) => Items[index] as OLVListItem;

        public IEnumerable<OLVColumn> GetFilteredColumns(View view) => AllColumns.Where(c => c.IsVisible);

        /// <summary>Shows the visible columns of AllColumns, in display order.</summary>
        public void RebuildColumns()
        {
            BeginUpdate();
            Columns.Clear();
            foreach (var column in AllColumns.Where(c => c.IsVisible)) Columns.Add(column);
            EndUpdate();
            BuildList();
        }

        /// <summary>Fills the rows from the objects: filtered, sorted on the primary sort column, grouped when shown.</summary>
        public void BuildList()
        {
            BeginUpdate();
            Items.Clear();
            IEnumerable<object> shown = objects.Where(o => ModelFilter == null || ModelFilter.Filter(o));
            // Sorts on the cells' text, where the library compares the aspect values themselves,
            // so numbers and dates may order differently here.
            if (PrimarySortColumn != null)
                shown = PrimarySortOrder == SortOrder.Descending
                    ? shown.OrderByDescending(o => PrimarySortColumn.GetStringValue(o), StringComparer.CurrentCulture)
                    : shown.OrderBy(o => PrimarySortColumn.GetStringValue(o), StringComparer.CurrentCulture);
            var groupColumn = AlwaysGroupByColumn ?? PrimarySortColumn;
            OLVGroups = null;
            // Groups here only order the rows and fill OLVGroups; no ListViewGroup headers are
            // made as in the library.
            if (ShowGroups && groupColumn != null)
            {
                OLVGroups = new List<OLVGroup>();
                foreach (var o in shown)
                {
                    var key = groupColumn.GetGroupKey(o);
                    var group = OLVGroups.FirstOrDefault(g => Equals(g.Key, key));
                    if (group == null) OLVGroups.Add(group = new OLVGroup(key, groupColumn.ConvertGroupKeyToTitle(key)));
                    group.Contents.Add(o);
                }
                shown = OLVGroups.SelectMany(g => g.Contents);
            }
            foreach (var o in shown.ToList())
            {
                var item = new OLVListItem(o);
                var columns = Columns.Cast<ColumnHeader>().OfType<OLVColumn>().ToList();
                item.Text = columns.Count > 0 ? columns[0].GetStringValue(o) : o.ToString();
                foreach (var column in columns.Skip(1)) item.SubItems.Add(column.GetStringValue(o));
                Items.Add(item);
                FormatRow?.Invoke(this, new FormatRowEventArgs(item));
            }
            EndUpdate();
        }

        /// <summary>An HTML table of the given objects in the visible columns.</summary>
        public string ObjectsToHtml(IList modelObjects)
        {
            var columns = GetFilteredColumns(View.Details).ToList();
            var html = new StringBuilder("<table>\n<tr>");
            foreach (var column in columns) html.Append("<th>" + WebUtility.HtmlEncode(column.Text) + "</th>");
            html.Append("</tr>\n");
            foreach (var o in modelObjects)
            {
                html.Append("<tr>");
                foreach (var column in columns) html.Append("<td>" + WebUtility.HtmlEncode(column.GetStringValue(o)) + "</td>");
                html.Append("</tr>\n");
            }
            return html.Append("</table>\n").ToString();
        }
    }
}
