// Stand-in for Bentley.EC.Controls.ContentModelObserverGrid (EC framework): the EC browser's grid of content rows, a
// selection control.
using System.Collections.Generic;
using System.Linq;
using Bentley.EC.AbstractUI;
using Bentley.ECObjects.Instance;

namespace Bentley.EC.Controls
{
    public class ContentModelObserverGrid : IAUISelectionControl
    {
        readonly List<AUIDisplayItem> rows;
        List<AUIDisplayItem> selected;

        public ContentModelObserverGrid(IEnumerable<AUIDisplayItem> rows)
        {
            this.rows = rows.ToList();
            selected = this.rows.ToList();
        }

        public void SelectIECInstances(IEnumerable<IECInstance> instances) => selected = rows.Where(r => instances.Contains(r.IECInstance)).ToList();
        public IEnumerable<AUIDisplayItem> SelectedDisplayItems => selected;
        public int SelectedDisplayItemsCount => selected.Count;
    }
}
