using System.Collections.Generic;

using Bentley.Collections;
using Bentley.EC.AbstractUI;
using Bentley.EC.Persistence.Query;

namespace Bentley.ECUISupport
{
    /// <summary>
    /// A class to encapsulate items and the grid-flag - and is transported as a single item.
    /// </summary>
    class SelectArguments
    {
        private IEnumerable<AUIDisplayItem> m_items;
        private bool m_isGrid;

        public IEnumerable<AUIDisplayItem> Items
        {
            get { return m_items; }
        }
        public bool IsGrid
        {
            get { return m_isGrid; }
        }
        /// <summary>
        /// The items are stored as given, not copied. A null sequence makes ExecuteCommand return
        /// false.
        /// </summary>
        public SelectArguments(IEnumerable<AUIDisplayItem> items, bool isGrid)
        {
            m_items = items;
            m_isGrid = isGrid;
        }
    }
}
