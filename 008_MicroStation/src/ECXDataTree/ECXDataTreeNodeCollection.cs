using System;
using System.Collections;
using System.Text.RegularExpressions;

namespace Bentley.MicroStation.Templates.Support
    {
    /// <summary>
    /// Represents a collection of data nodes. Used in ECXDataTreeNode and
    /// ECXDataTree. Exposes the ArrayList collection of nodes and adds functionality to
    /// find base on certain criteria.
    /// </summary>
    public class ECXDataTreeNodeCollection : IEnumerable
        {
        #region Data Members

        // Stores the data nodes.
        protected ArrayList m_NodeList;

        // Store the owner of this data node.
        private IECXDataTreeNodeCollectionOwner m_Owner;

        #endregion

        #region Constructor/Destructor

        /// <summary>
        /// Constructor.
        /// </summary>
        public ECXDataTreeNodeCollection ()
            {
            m_Owner = null;
            }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner"></param>
        public ECXDataTreeNodeCollection (IECXDataTreeNodeCollectionOwner owner)
            {
            m_Owner = owner;
            }

        #endregion

        #region Public Methods

        public int Add (ECXDataTreeNode node)
            {
            if (null == m_NodeList)
                m_NodeList = new ArrayList ();
            node.Parent = m_Owner;
            return m_NodeList.Add (node);
            }

        /// <summary>
        /// Adds the node to the collection, but will not adopt the node. This should rarely
        /// be called except by the code that constructs a plotter tree.
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public int AddOrphan (ECXDataTreeNode node)
            {
            if (null == m_NodeList)
                m_NodeList = new ArrayList ();
            return m_NodeList.Add (node);
            }

        public void Insert (int index, ECXDataTreeNode node)
            {
            if (null == m_NodeList)
                m_NodeList = new ArrayList ();
            node.Parent = m_Owner;
            m_NodeList.Insert (index, node);
            }

        public void Remove (ECXDataTreeNode node)
            {
            ArrayList list = m_NodeList;
            if (null != list)
                list.Remove (node);
            }

        public void RemoveAt (int index)
            {
            ArrayList list = m_NodeList;
            if (null != list && list.Count > index)
                m_NodeList.RemoveAt (index);
            }

        /// <summary>
        /// Searches the collection for a node whose ElementID matches the caller's
        /// elementID value.
        /// </summary>
        /// <param name="elementID"></param>
        /// <returns>A ECXDataTreeNode instance whose ElementID value matches the searched
        /// elementID request. Null otherwise.</returns>
        public ECXDataTreeNode FindNodeByElementID (ulong elementID)
            {
            if (Count == 0)
                return null;

            // Start checking with this list.
            foreach (ECXDataTreeNode node in m_NodeList)
                {
                if (node.ElementID == elementID)
                    return node;
                else if (node.GetNodeCount (false) > 0)
                    {
                    // Drill down to see if child node has it.
                    ECXDataTreeNode childResult = node.Nodes.FindNodeByElementID (elementID);
                    if (null != childResult)
                        return childResult;
                    }
                }
            // Didn't find it.
            return null;
            }

        /// <summary>
        /// Searches the collection for a ECXDataTreeNode instance whose full path
        /// (with TemplatePath setter formatting) matches the incoming path.
        /// </summary>
        /// <param name="templatePath">
        /// eg "PlotSheetNodes\\Plotter\\Repository", "4.4 x 5.6 Sheet"
        /// </param>
        /// <returns>A ECXDataTreeNode instance whose path value matched the caller's path
        /// request. Null otherwise.</returns>
        public ECXDataTreeNode FindNodeByPath (string templatePath)
            {
            if (Count < 1 || null == templatePath || templatePath.Length < 1)
                return null;

            String pathSeparator = "\\"; // Default if not set in any members.

            // If our current collection is actually the Owner's list, then
            // compare to the owner's full path and trim that off of the
            // incoming string before continuing on.
            if (null != m_Owner)
                {
                ECXDataTreeNode ownerNode = m_Owner as ECXDataTreeNode;
                if (null != ownerNode)
                    {
                    if (templatePath.Equals (ownerNode.FullPath))
                        return ownerNode;
                    pathSeparator = m_Owner.ParentTree.PathSeparator;
                    string stringToTrim = ownerNode.FullPath + pathSeparator;
                    if (!templatePath.StartsWith (stringToTrim, StringComparison.CurrentCultureIgnoreCase))
                        return null;
                    templatePath = templatePath.Substring (stringToTrim.Length);
                    }
                }
            else
                {
                // Use path separator from first entry
                ECXDataTreeNode treeNode = this[0];
                if (null != treeNode.ParentTree)
                    pathSeparator = treeNode.ParentTree.PathSeparator;
                }
            // now parse out the parts separated by slash
            String[] parts = templatePath.Split (pathSeparator.ToCharArray (), 20);
            if (parts.Length < 1)
                return null;

            ECXDataTreeNode singleNode = null;
            ECXDataTreeNodeCollection curCollection = this;
            foreach (String part in parts)
                {
                singleNode = null;
                foreach (ECXDataTreeNode node in curCollection)
                    {
                    if (0 == String.Compare (node.Name, part, true))
                        {
                        singleNode = node;
                        break;
                        }
                    }

                // Huh? couldn't find the node with this name? get the hell out of here!
                if (null == singleNode)
                    return null;

                // set the collection to these children to search in the next loop
                curCollection = singleNode.Nodes;
                }

            // If we get here and singleNode is not null, we found it! return it!
            return singleNode;
            }

        /// <summary>
        /// Searches the collection for a ECXDataTreeNode instance whose relative path
        /// (with TemplatePath setter formatting) matches the incoming path.
        /// </summary>
        /// <param name="relativePath">
        /// eg "dir1\\dir2\\dir3".
        /// </param>
        /// <returns>A ECXDataTreeNode instance whose path value matched the caller's path
        /// request. Null otherwise.</returns>
        public ECXDataTreeNode FindNodeByRelativePath (string relativePath)
            {
            if (Count < 1 || null == relativePath || relativePath.Length < 1)
                return null;

            String pathSeparator = "\\"; // Default if not set in any members.

            // now parse out the parts separated by slash
            String[] parts = relativePath.Split (pathSeparator.ToCharArray (), 20);
            if (parts.Length < 1)
                return null;

            ECXDataTreeNode singleNode = null;
            ECXDataTreeNodeCollection curCollection = this;
            foreach (String part in parts)
                {
                singleNode = null;
                foreach (ECXDataTreeNode node in curCollection)
                    {
                    if (0 == String.Compare (node.Name, part, true))
                        {
                        singleNode = node;
                        break;
                        }
                    }

                // Huh? couldn't find the node with this name? get the hell out of here!
                if (null == singleNode)
                    return null;

                // set the collection to these children to search in the next loop
                curCollection = singleNode.Nodes;
                }

            // If we get here and singleNode is not null, we found it! return it!
            return singleNode;
            }

        /// <summary>
        /// Indicates if this node collection is owned by another node.
        /// </summary>
        public IECXDataTreeNodeCollectionOwner Owner
            {
            get
                {
                return m_Owner;
                }
            }

        public int Count
            {
            get
                {
                ArrayList items = m_NodeList;
                if (null == items)
                    return 0;
                return items.Count;
                }
            }

        public virtual ECXDataTreeNode this[int index]
            {
            get
                {
                ArrayList items = m_NodeList;
                if (null != items)
                    return items[index] as ECXDataTreeNode;
                return null;
                }
            set
                {
                ArrayList items = m_NodeList;
                if (null != items && items.Count > index)
                    m_NodeList[index] = value;
                }
            }

        #endregion

        #region Private Helper Methods

        /// <summary>
        /// Sorts the collection.
        /// </summary>
        public void SortDataNodes ()
            {
            if (Count > 1)
                {
                ECXDataTree parentTree = null != m_Owner ? m_Owner.ParentTree : this[0].ParentTree;
                if (null != parentTree)
                    {
                    if ((parentTree.SortType & 4) == 4)
                        SortNodesByName ();

                    if ((parentTree.SortType & 2) == 2)
                        SortNodesBySortValue ();
                    }
                }
            }

        public void Sort ()
            {
            if (Count > 1)
                m_NodeList.Sort ();
            }

        public void Sort (IComparer comparer)
            {
            if (Count > 1)
                m_NodeList.Sort (comparer);
            }

        public void SortNodesByName ()
            {
            if (null != m_NodeList)
                {
                IComparer comparer = new NodeCollectionSorter (DataCompareType.Name);
                m_NodeList.Sort (comparer);
                }
            }

        public void SortNodesBySortValue ()
            {
            if (null != m_NodeList)
                {
                IComparer comparer = new NodeCollectionSorter (DataCompareType.SortValue);
                m_NodeList.Sort (comparer);
                }
            }

        public void Clear ()
            {
            m_NodeList = null;
            }

        public void TrimToSize ()
            {
            ArrayList list = m_NodeList;
            if (null != list)
                list.TrimToSize ();
            }

        public int IndexOf (ECXDataTreeNode obj)
            {
            ArrayList list = m_NodeList;
            if (null != list)
                return list.IndexOf (obj);
            return -1;
            }

        public virtual IEnumerator GetEnumerator ()
            {
            return new DataTreeNodeCollectionEnumerator (this);
            }

        #endregion

        #region NodeCollectionSorter Class

        /// <summary>
        /// Support class for sorting specified by IComparer.
        /// </summary>
        public class NodeCollectionSorter : IComparer
            {
            private DataCompareType m_CompareType;

            public static int LogicalCompareW (string string1, string string2)
                {
                // First, split the two strings into alphabetic and numeric parts.
                string[] parts1 = Regex.Split (string1, @"([0-9]+)");
                string[] parts2 = Regex.Split (string2, @"([0-9]+)");

                // Next, compare each part.
                IEnumerator enumerator1, enumerator2;
                for (enumerator1 = parts1.GetEnumerator (), enumerator2 = parts2.GetEnumerator (); ; )
                    {
                    // Get the next part for both the strings.
                    bool moreInfo1 = enumerator1.MoveNext ();
                    bool moreInfo2 = enumerator2.MoveNext ();
                    // If either string is out of parts, the strings are equivalent to this point, but one string may be longer than the other. 
                    if (!moreInfo1)
                        {
                        if (moreInfo2)
                            {
                            return -1;  // string1 has fewer parts than string2
                            }

                        return 0;
                        }
                    if (!moreInfo2)
                        {
                        return 1;       // string1 has more parts than string2
                        }

                    // Compare each part using the as a string compare
                    int compareResult = string.Compare (enumerator1.Current as string, enumerator2.Current as string);
                    if (0 != compareResult)
                        return compareResult;   // We have found a part difference, so the strings are different and the difference, or the other string is null;
                    }
                }

            public NodeCollectionSorter (DataCompareType compareType)
                {
                m_CompareType = compareType;
                }

            /// <summary>
            /// Compares two objects.
            /// </summary>
            public virtual int Compare (object x, object y)
                {
                ECXDataTreeNode nodeX = x as ECXDataTreeNode;
                ECXDataTreeNode nodeY = y as ECXDataTreeNode;
                if (null == nodeX)
                    return null == nodeY ? 0 : 1;
                if (null == nodeY)
                    return -1;
                bool foldersOnTop = 0 != (nodeX.ParentTree.SortType & 1);
                if (DataCompareType.SortValue == m_CompareType)
                    {
                    // If folders on top, we have to decorate the SortValues of folders to make them appear first.
                    long valueX;
                    if (foldersOnTop && !nodeX.AllowChildren)
                        {
                        valueX = (long)nodeX.SortValue + 0x100000000;
                        }
                    else
                        {
                        valueX = (long)nodeX.SortValue;
                        }

                    long valueY;
                    if (foldersOnTop && !nodeY.AllowChildren)
                        {
                        valueY = (long)nodeY.SortValue + 0x100000000;
                        }
                    else
                        {
                        valueY = (long)nodeY.SortValue;
                        }

                    if (valueX < valueY)
                        return -1;
                    if (valueX > valueY)
                        return 1;
                    return 0;
                    }
                else
                    {
                    // If folders on top, decorate node names with a leading underscore to make them appear first.
                    string nameX;
                    if (foldersOnTop && nodeX.AllowChildren)
                        {
                        nameX = String.Format ("_{0}", nodeX.Name);
                        }
                    else
                        {
                        nameX = nodeX.Name;
                        }

                    string nameY;
                    if (foldersOnTop && nodeY.AllowChildren)
                        {
                        nameY = String.Format ("_{0}", nodeY.Name);
                        }
                    else
                        {
                        nameY = nodeY.Name;
                        }

                    return LogicalCompareW (nameX, nameY);
                    }
                }
            }
        #endregion

        #region DataTreeNodeCollectionEnumerator Class

        /// <summary>
        /// Custom enumerator, which lets you iterate through the collection. Required
        /// by the IEnumerator interface.
        /// </summary>
        public class DataTreeNodeCollectionEnumerator : IEnumerator
            {
            // This enumerator uses collection for underlying and position to maintain
            // position state within the collection.
            protected ECXDataTreeNodeCollection collection;
            protected int position;

            public DataTreeNodeCollectionEnumerator (ECXDataTreeNodeCollection collection)
                {
                this.collection = collection;
                this.position = -1;
                }

            /// <summary>
            /// Gets the next object in the collection. Doesn't actually do
            /// anything, except increment the position.
            /// </summary>
            /// <returns>Boolean that indicates whether it succeeded.</returns>
            public virtual bool MoveNext ()
                {
                position++;

                return (position < collection.Count);
                }

            /// <summary>
            /// Returns the current item in the collection that this enumerator is associated
            /// with.
            /// </summary>
            public virtual object Current
                {
                get
                    {
                    int pos = this.position;
                    if (0 <= pos && pos < collection.Count)
                        return collection[pos];
                    throw new InvalidOperationException ("Invalid DataTreeNodeCollectionEnumerator position.");
                    }
                }

            /// <summary>
            /// Resets the collection enumerator to its initial position,
            /// before the first element in the collection.
            /// </summary>
            public virtual void Reset ()
                {
                position = -1;
                }
            }
        #endregion
        }
    }
