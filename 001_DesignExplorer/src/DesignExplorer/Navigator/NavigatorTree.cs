/*
 * Compares navigator nodes for hashed collections. The node's AbstractTreeProvider decides hashing
 * and equality, and the node's own methods are the fallback when it has none.
 */
using System;
using System.Collections.Generic;
using Bentley.DesignExplorer;

internal class NavigatorNodeEqualityComparer : IEqualityComparer<NavigatorNode>
    {
    public int GetHashCode (NavigatorNode node)
        {
        AbstractTreeProvider provider = node.Provider as AbstractTreeProvider;
        if (null == provider)
            return node.GetHashCode ();

        return provider.GetHashCode (node);
        }

    public bool Equals (NavigatorNode left, NavigatorNode right)
        {
        AbstractTreeProvider provider = left.Provider as AbstractTreeProvider;
        // The provider comparison is used only when both nodes have an AbstractTreeProvider, and
        // the left node's provider then judges both.
        if (null != provider && null != (right.Provider as AbstractTreeProvider))
            return provider.IsEqual (left, right);

        return left.Equals (right);
        }
    }
