// Stand-in for Bentley.ECObjects.UI.MultiPropertyGrid (EC framework UI): its context-menu helper that turns collected
// menu entries into menu items (children under their parent entry, highest priority first; picking one activates it).
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Bentley.ECObjects.UI
{
    public static class MultiPropertyGrid
    {
        public static class ContextMenuUtils
        {
            public static void CreateCollectedMenuEntries(ContextMenuEntryArray menuEntries, Menu.MenuItemCollection menuItems)
            {
                var items = new Dictionary<IECContextMenuEntry, MenuItem>();
                foreach (var entry in menuEntries.OfType<ECContextMenuEntry>().OrderByDescending(e => e.Priority))
                {
                    var item = new MenuItem(entry.Text) { Enabled = entry.Enabled, BarBreak = false };
                    item.Click += (sender, args) => entry.Activated();
                    items[entry] = item;
                }
                foreach (var pair in items)
                {
                    var parent = ((ECContextMenuEntry)pair.Key).Parent;
                    if (parent != null && items.TryGetValue(parent, out var parentItem)) parentItem.MenuItems.Add(pair.Value);
                    else menuItems.Add(pair.Value);
                }
            }
        }
    }
}
