using System;
using System.Collections.Generic;

namespace Bentley.MicroStation.Templates.Support
{
    /// <summary>
    /// An ordered list (collection) of SimpleDataTreeNodes
    /// </summary>
    [System.Reflection.DefaultMember("Item")]
    public class SimpleDataTreeNodeCollection : System.Collections.Generic.List<SimpleDataTreeNode>, ITreeDataModel
    {
        #region Private data
        private SimpleDataTreeNode m_ParentNode;
        #endregion

        #region Construction
        /// <summary>
        /// Create a Node Collection parented by a specific node (or null)
        /// </summary>
        /// <param name="parentNode"></param>
        public SimpleDataTreeNodeCollection(SimpleDataTreeNode parentNode)
        {
            m_ParentNode = parentNode;
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Find a child node by its full path
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public SimpleDataTreeNode FindNodeByPath(string path)
        {
            if ((null == path) || (0 == path.Length))
                return null;

            // The path is split on backslashes and matched one level at a time, ignoring case; the
            // first match wins when names repeat. For example, "A\B" finds child B under top-level
            // node A.
            string[] nodeNameList = path.Split('\\');

            SimpleDataTreeNodeCollection nodes = this;

            if (0 == this.Count)
                return null;

            SimpleDataTreeNode targetNode = null;
            for (int iNodeTarget = 0; iNodeTarget < nodeNameList.Length; iNodeTarget++)
            {
                string targetNodeName = nodeNameList[iNodeTarget];
                targetNode = null;
                foreach (SimpleDataTreeNode node in nodes)
                {
                    if (0 == string.Compare(node.Name, targetNodeName, true))
                    {
                        targetNode = node;
                        break;
                    }
                }

                if (null == targetNode)
                    return null;

                // The search descends into the matched node's children for the next segment.
                nodes = targetNode.Nodes;
            }

            if (null != targetNode)
                return targetNode;

            return null;
        }

        /// <summary>
        /// Find a child node based on the tag path of its tag 
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public SimpleDataTreeNode FindNodeByTagPath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }

            foreach (SimpleDataTreeNode node in this)
            {
                // Every node's Tag must be an ECXDataTreeNode, or this cast throws.
                ECXDataTreeNode ecxNode = (ECXDataTreeNode)node.Tag;
                if (0 == string.Compare(path, ecxNode.FullPath, true))
                {
                    return node;
                }

                // The prefix check is case-sensitive, unlike the equality test above. For example,
                // tag path "Root\Sub" with path "Root\Sub\Leaf" searches Sub's children for
                // "Leaf".
                string lookFor = ecxNode.FullPath + "\\";
                if (path.StartsWith(lookFor))
                {
                    string subPath = path.Substring(lookFor.Length);
                    SimpleDataTreeNodeCollection subNodes = node.Nodes;
                    if (0 != subNodes.Count)
                    {
                        SimpleDataTreeNode found = subNodes.FindNodeByPath(subPath);
                        if (null != found)
                            return found;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Perform the parental relationship when adding a node
        /// </summary>
        /// <param name="node"></param>
        public new void Add(SimpleDataTreeNode node)
        {
            // The collection's owner becomes the node's parent, but the node is not removed from
            // any earlier collection. Insert, AddRange, or calls through a
            // List<SimpleDataTreeNode> reference bypass this method, since it hides rather than
            // overrides.
            node.ParentNode = m_ParentNode;
            base.Add(node);
        }
        #endregion

        #region Public properties
        /// <summary>
        /// Get the parent node of this collection (may be null)
        /// </summary>
        public SimpleDataTreeNode ParentNode { get { return m_ParentNode; } }
        #endregion
    }

    /// <summary>
    /// A simple node for generating simple trees
    /// </summary>
    public class SimpleDataTreeNode
    {
        private string m_Name;
        private SimpleDataTreeNode m_ParentNode;
        private object m_Tag;
        private SimpleDataTreeNodeCollection m_Nodes;

        /// <summary>
        /// Create a node in a tree
        /// </summary>
        /// <param name="name"></param>
        public SimpleDataTreeNode(string name)
        {
            m_Name = name;
            m_Tag = null;
            m_ParentNode = null;
            // Each node owns its child collection, so nodes added to it get this node as their
            // parent.
            m_Nodes = new SimpleDataTreeNodeCollection(this);
        }

        /// <summary>
        /// Get the full path of this node using a separator
        /// </summary>
        /// <param name="separator"></param>
        /// <returns></returns>
        public string FullPath(string separator)
        {
            // The walk climbs parents until it reaches null. For example, C under B under A with
            // separator "\" gives "A\B\C".
            string path = m_Name;
            SimpleDataTreeNode parentCheck = m_ParentNode;
            while (null != parentCheck)
            {
                string parentName = parentCheck.m_Name;
                path = string.Format("{0}{1}{2}", parentName, separator, path);
                parentCheck = parentCheck.m_ParentNode;
            }
            return path;
        }
        #region Public properties
        /// <summary>
        /// Get the name of this node
        /// </summary>
        public string Name 
        { 
            get { return m_Name; } 
            set { m_Name = value; } 
        }

        /// <summary>
        /// Get/set an "object tag" (the value the node refers to)
        /// </summary>
        public object Tag
        {
            get { return m_Tag; }
            set { m_Tag = value; }
        }

        /// <summary>
        /// Get/set parent of this node
        /// </summary>
        public SimpleDataTreeNode ParentNode
        {
            get { return m_ParentNode; }
            // Setting the parent does not move the node between collections.
            set { m_ParentNode = value; }
        }

        /// <summary>
        /// Get a (possibly empty) collection of child nodes
        /// </summary>
        public SimpleDataTreeNodeCollection Nodes 
        { 
            get { return m_Nodes; } 
        }
        #endregion
    }
}
