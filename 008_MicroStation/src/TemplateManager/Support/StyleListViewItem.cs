/*
 * Represents a style as a list-view row that can be backed by a local tree node, a library tree
 * node or an instance list passed in directly. EditInstanceList resolves its result in priority
 * order: a cached edit list first, then clones from the local node, then clones from the library
 * node. A cloned list is cached only when it is non-empty. Every instance it returns carries this
 * item as its ReferenceObject. Setting IsDirty restyles the row, making it bold when a local node
 * is present and blue while dirty.
 */
using System;
using System.Windows.Forms;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using System.Drawing;

namespace Bentley.MicroStation.Templates.Support
{
    public class StyleListViewItem : ListViewItem
    {
        /// <summary>
        /// Cached edit list. Once it is non-null it wins over both tree nodes, so assigning new
        /// nodes later has no effect on EditInstanceList until this is set back to null.
        /// </summary>
        private ECInstanceList m_editECInstanceList;

        private ECXDataTreeNode m_localDataTreeNode;
        private ECXDataTreeNode m_libraryDataTreeNode;

        private bool m_isDirty;

        /// <summary>
        /// A name-only item starts clean with no instances; its tree nodes are expected to arrive
        /// through the LocalDataTreeNode and LibraryDataTreeNode setters.
        /// </summary>
        public StyleListViewItem(String name)
        {
            m_isDirty = false;
        
            m_editECInstanceList = null;
        
            m_localDataTreeNode  = null;
            m_libraryDataTreeNode  = null;

            this.Text   = name;
        }

        /// <summary>
        /// An item built from a list starts dirty, and its tooltip is the name, a hyphen, then the
        /// localized local-style label.
        /// </summary>
        public StyleListViewItem(ECInstanceList ecInstanceList, String name)
        {
            m_isDirty = true;

            m_editECInstanceList = ecInstanceList;

            m_localDataTreeNode  = null;
            m_libraryDataTreeNode  = null;

            this.Text        = name;
            this.ToolTipText = String.Format ("{0}-{1}", name, GetString ("LABEL_LocalStyle"));
        }
        
        private String GetString (String key)
        {
            return TemplateExtensionManager.GetLocalizedString (key);
        }
        
        public ECXDataTreeNode LocalDataTreeNode
        {
            get
            {
                return m_localDataTreeNode;
            }

            set
            {
                m_localDataTreeNode = value;
            }
        }

        public ECXDataTreeNode LibraryDataTreeNode
        {
            get
            {
                return m_libraryDataTreeNode;
            }

            set
            {
                m_libraryDataTreeNode = value;
            }
        }


        public ECInstanceList EditInstanceList
        {
            get
            {
                // A cached list is returned as is, but its instances are re-pointed at this item
                // on every get.
                if (null != m_editECInstanceList)
                {
                    foreach (IECInstance ecInstance in m_editECInstanceList)
                    {
                        ecInstance.ReferenceObject = this;
                    }

                    return m_editECInstanceList;
                }

                if (null != m_localDataTreeNode)
                {
                    //
                    // Create copy so that when this instance list is used for editing it does not change the original
                    //
                    ECInstanceList editList = new ECInstanceList();

                    foreach (IECInstance ecInstance in m_localDataTreeNode.ECInstanceList)
                    {
                        // The source's read-only flag is cleared only around the Clone call and
                        // then restored, so the source ends as it started. The copy instead takes
                        // the node's read-only flag.
                        bool isInstanceReadOnly = ecInstance.IsReadOnly;
                        ecInstance.IsReadOnly = false;
                        IECInstance ecInstanceCopy = ecInstance.Clone () as IECInstance;
                        ecInstance.IsReadOnly = isInstanceReadOnly;

                        if (null != ecInstanceCopy)
                        {
                            ecInstanceCopy.ReferenceObject = this;
                            ecInstanceCopy.IsReadOnly = m_localDataTreeNode.IsReadOnly;
                            editList.Add (ecInstanceCopy);
                        }
                    }

                    // When the node yields no copies, the cache stays null and the getter returns
                    // null, so the next get clones again.
                    if (editList.Count > 0)
                    {
                        m_editECInstanceList = editList;
                    }

                    return m_editECInstanceList;
                }
                
                // The library node is consulted only when no local node is set, so a style with
                // both is edited from its local copy.
                if (null != m_libraryDataTreeNode)
                {
                    ECInstanceList editList = new ECInstanceList();

                    foreach (IECInstance ecInstance in m_libraryDataTreeNode.ECInstanceList)
                    {
                        bool isInstanceReadOnly = ecInstance.IsReadOnly;
                        ecInstance.IsReadOnly = false;
                        IECInstance ecInstanceCopy = ecInstance.Clone() as IECInstance;
                        ecInstance.IsReadOnly = isInstanceReadOnly;

                        if (null != ecInstanceCopy)
                        {
                            ecInstanceCopy.ReferenceObject = this;
                            ecInstanceCopy.IsReadOnly = m_libraryDataTreeNode.IsReadOnly;
                            editList.Add(ecInstanceCopy);
                        }
                    }

                    if (editList.Count > 0)
                    {
                        m_editECInstanceList = editList;
                    }

                    return m_editECInstanceList;
                }

                return null;
            }

            set
            {
                m_editECInstanceList = value;
            }
        }

        public bool IsDirty
        {
            get
            {
                return m_isDirty;
            }


            set
            {
                m_isDirty = value;

                // The weight depends on whether a local node is set when this runs, so assign
                // LocalDataTreeNode before IsDirty for the bold state to match.
                FontStyle fontStyle = null == m_localDataTreeNode ? FontStyle.Regular : FontStyle.Bold;
                this.Font = new Font (this.Font, fontStyle);

                // Dirty rows show blue text; clean rows fall back to the owning list view's text
                // colour.
                ForeColor = (value) ? Color.Blue : this.ListView.ForeColor;
            }
        }
    }
}
