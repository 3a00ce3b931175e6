/*
 * Orders tree nodes by name for non-generic sorting, ascending or descending as chosen at
 * construction.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace Bentley.MicroStation.Templates.Support
{
    class NodeNameSorter : IComparer
    {
        private bool m_Ascending;
        public NodeNameSorter(bool ascending)
        {
            m_Ascending = ascending;
        }

        #region IComparer Members

        public int Compare(object x, object y)
        {
            ECXDataTreeNode node1 = x as ECXDataTreeNode;
            ECXDataTreeNode node2 = y as ECXDataTreeNode;
            // Anything that is not an ECXDataTreeNode sorts after real nodes, and two such values
            // compare equal; descending order swaps the operands instead of negating the result.
            if (null == node1)
                return (null == node2) ? 0 : 1;

            if (null == node2)
                return -1;

            string name1 = node1.Name;
            string name2 = node2.Name;

            return m_Ascending ? name1.CompareTo(name2) : name2.CompareTo(name1);
        }

        #endregion
    }
}
