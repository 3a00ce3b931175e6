using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Xml;

using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.XML;

using Bentley.MicroStation.WinForms;

namespace Bentley.MicroStation.Templates.Support
    {
    #region ToolBox
    /// <summary>
    /// This class provides the information for that will be placed on the System clipboard when the CopyToClipboard operation
    /// is invoked. This class fascilitates serialization of the underlying nodes in a format that can be serialized and deserialized
    /// into other tree views.
    /// </summary>
    [Serializable()]
    public class ClipBoardNodeData
        {
        string m_DataDescription;
        string m_SourceDgnLib;
        string m_XmlNodeData;
        bool   m_ContainsLeafNodes;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="dataDescription">Canonicalized description of the data being copied to the clipboard.</param>
        /// <param name="xmlNodeData">The data to be placed on the clipboard after the serialization process is complete.</param>
        public ClipBoardNodeData(string dataDescription, string xmlNodeData)
            {
            m_SourceDgnLib           = string.Empty;
            m_ContainsLeafNodes      = false;
            m_DataDescription        = dataDescription;
            this.m_XmlNodeData       = xmlNodeData;
            }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="dataDescription">the name of the data being copies to the clipboard</param>
        public ClipBoardNodeData(string dataDescription)
            {
            m_SourceDgnLib           = string.Empty;
            this.m_XmlNodeData       = string.Empty;
            m_ContainsLeafNodes      = false;
            m_DataDescription        = dataDescription;
            }

        /// <summary>
        /// The name of the data being copies to the clipboard.
        /// </summary>
        public string DataDescription
            {
            get { return m_DataDescription; }
            set { m_DataDescription = value; }
            }

        /// <summary>
        /// Gets and sets the source toolboxlib file name (not the path to the dgnlib)
        /// </summary>
        public string SourceDgnLib
            {
            get { return m_SourceDgnLib; }
            set { m_SourceDgnLib = value; }
            }

        /// <summary>
        /// Gets and sets the Xml string that is placed on the clipboard.
        /// </summary>
        public string XmlNodeData
            {
            get { return m_XmlNodeData; }
            set { m_XmlNodeData = value; }
            }

        /// <summary>
        /// Returns whether the DataTreenodes contained non container nodes - this is required to determine whether
        /// pasting them in place can occur and thus enabling the "Paste Into Root" command
        /// </summary>
        public bool    ContainsLeafNodes
            {
            get
                {
                return m_ContainsLeafNodes;
                }
            set
                {
                m_ContainsLeafNodes = value;
                }
            }

        /// <summary>
        /// Routine to take a list of treenodes and serialize them into their root container and ref file node (if present).
        /// </summary>
        /// <param name="dataTreeNodes">The nodes to be serialized.</param>
        public void LoadFromECXDataNodeNodes(System.Collections.IList dataTreeNodes)
            {
            System.IO.MemoryStream memStream    = new System.IO.MemoryStream();
            // UTF-16 output starts with a byte order mark. The StreamReader below detects that
            // mark, so the text decodes correctly even though its default is UTF-8.
            XmlTextWriter outputXML             = new XmlTextWriter(memStream, System.Text.Encoding.Unicode);
            outputXML.Formatting                = Formatting.None;
            // m_DataDescription becomes the root element name. It must be a valid XML name, or
            // WriteStartElement throws.
            outputXML.WriteStartElement(m_DataDescription);

            ECXDataTreeNode dataNode;
            // Every entry must be a TreeNode, or the foreach cast throws InvalidCastException.
            // Entries that are none of the handled kinds and have no Tag are skipped.
            foreach (System.Windows.Forms.TreeNode treeNode in dataTreeNodes)
                {
                dataNode = null;

                if (typeof(Support.ToolBoxEntryNode) == treeNode.GetType())
                    {
                    Support.ToolBoxEntryNode toolBoxEntryNode = treeNode as ToolBoxEntryNode;
                    // The leaf flag is computed only while still false, so one leaf node keeps it
                    // true for the rest of the list. It is never reset here, so a true from an
                    // earlier call carries over.
                    if (null != toolBoxEntryNode && false == m_ContainsLeafNodes)
                        {
                        m_ContainsLeafNodes = (toolBoxEntryNode.NodeType != ToolBoxEntryNodeType.ToolContainer &&
                                               toolBoxEntryNode.NodeType != ToolBoxEntryNodeType.DgnLib);
                        }
                    
                    // Some of the root nodes are already of the Container type, but others aren't so we need to ensure proper conversion
                    if (toolBoxEntryNode.NodeType == ToolBoxEntryNodeType.DgnLib)
                        {
                        IECClass nodeClass = TemplateExtensionManager.GetSchemaByClassName(BaseUIExtender.BaseClassName).GetClass(BaseUIExtender.BaseClassName);
                        IECInstance nodeInstance = nodeClass.CreateInstance();

                        nodeInstance["UIType"].StringValue = "ToolContainer";
                        nodeInstance["ToolContainer.Dimension"].IntValue = 0;

                        outputXML.WriteStartElement("NodeData");
                        outputXML.WriteAttributeString("name", treeNode.Text);
                        outputXML.WriteAttributeString("allowChildren", "true");

                        ECInstanceXmlStringWriter writer = new ECInstanceXmlStringWriter();

                        outputXML.WriteStartElement("ECXAttrData");
                        // WriteRaw inserts the serialized instance unescaped, so it must already
                        // be well-formed XML.
                        outputXML.WriteRaw(writer.Serialize(nodeInstance));
                        outputXML.WriteEndElement();

                        if (treeNode.GetNodeCount(false) > 0)
                            {
                            // Since we converted to a tool container, all the tool entries must be extracted into dataNode children entries
                            foreach (System.Windows.Forms.TreeNode childEntry in treeNode.Nodes)
                                {
                                // Children of a DgnLib node must be ToolBoxEntryNodes. Any other
                                // child makes the as-cast null and the property access throws.
                                dataNode = (childEntry as Support.ToolBoxEntryNode).DataTreeNode;

                                if (null != dataNode)
                                    dataNode.GenerateExportXML(outputXML, false, true);
                                }
                            }

                        // This closes NodeData only after the children are written, so they nest
                        // inside the synthesized container.
                        outputXML.WriteEndElement();
                        }
                    else
                        {
                        dataNode = toolBoxEntryNode.DataTreeNode;

                        if (null != dataNode)
                            dataNode.GenerateExportXML(outputXML, false, true);
                        }
                    }
                else if (null != treeNode.Tag)
                    {
                    dataNode = treeNode.Tag as ECXDataTreeNode;

                    if (null != dataNode)
                        {
                            if (false == m_ContainsLeafNodes)
                                m_ContainsLeafNodes = (true == dataNode.AllowChildren ? false : true);

                            dataNode.GenerateExportXML(outputXML, false, true);
                        }
                    }
                else if (typeof(Support.MenuEntryNode) == treeNode.GetType())
                    {
                    Support.MenuEntryNode menuEntryNode = treeNode as MenuEntryNode;
                    if (null != menuEntryNode && false == m_ContainsLeafNodes)
                        {
                        // For menu entries the flag becomes true when the node is a DgnLibMenu,
                        // AppMenu or SystemDgnLibMenu.
                        m_ContainsLeafNodes = (menuEntryNode.NodeType == MenuEntryNodeType.DgnLibMenu ||
                                               menuEntryNode.NodeType == MenuEntryNodeType.AppMenu ||
                                               menuEntryNode.NodeType == MenuEntryNodeType.SystemDgnLibMenu);
                        }
                    dataNode = menuEntryNode.DataTreeNode;

                    if (null != dataNode)
                        dataNode.GenerateExportXML(outputXML, false, true);
                    }
                }
            outputXML.WriteEndElement();
            // The writer must flush before the stream is rewound, or buffered XML would be missing
            // from the text read back.
            outputXML.Flush();

            memStream.Seek(0, SeekOrigin.Begin);
            StreamReader strReader = new StreamReader(memStream);
            this.m_XmlNodeData = strReader.ReadToEnd();
            // Closing the writer also closes memStream, so the text has to be read out first.
            outputXML.Close();
            }
        }

    /// <summary>
    /// This is a simple class to facilitate storing the various information contained in the IconSelectionList entries.
    /// </summary>
    public class IconSourceListEntry
        {
        #region Fields
        string           m_label;
        string           m_name;
        string           m_filter;
        IconSourceType   m_type;
        bool m_allowMultiSelect;
        #endregion

        #region Constructor
        /// <summary>
        /// Simple constructor.
        /// </summary>
        /// <param name="name">The name of the entry.</param>
        /// <param name="type">The type of entry, must be from the IconSourceType enumeration</param>
        /// <param name="filter">Right now it is used only by files</param>
        /// <param name="allowMultiSelect">Whether the entry supports multiple selections</param>
        public IconSourceListEntry(string name, IconSourceType type, string filter, bool allowMultiSelect)
            {
            // With no label set yet, ToString returns the name.
            this.m_label = null;
            this.m_name = name;
            this.m_type = type;
            this.m_filter = filter;
            this.m_allowMultiSelect = allowMultiSelect;
            }
        #endregion

        #region Properties

        /// <summary>
        /// Gets the type of the current source list entry being manaed.
        /// </summary>
        public IconSourceType SourceType
            {
            get { return m_type; }
            }

        /// <summary>
        /// Sets a label that will be used in ListBox controls instead of the name of the entry.
        /// </summary>
        public string Label
            {
            set { this.m_label = value; }
            }

        /// <summary>
        /// Gets the current source list entry filter.
        /// </summary>
        public string Filter
            {
            get { return m_filter; }
            }

        /// <summary>
        /// Gets the whether the current source list entry supports multiple selections.
        /// </summary>
        public bool AllowMultiSelect
            {
            get { return m_allowMultiSelect; }
            }

        /// <summary>
        /// Gets the name of the current source list entry being managed.
        /// </summary>
        public string Name
            {
            get { return m_name; }
            }
        #endregion
        
        #region Overrides
        /// <summary>
        /// Overrides that name/label is returned in the ToString() method call.
        /// </summary>
        /// <returns>Returns the name or label of the source list entry</returns>
        public override string ToString()
            {
            // A null or empty label falls back to the name, so ListBox controls show the label
            // only when one was set.
            if (null != this.m_label && this.m_label.Length > 0)
                return m_label;
            else
                return m_name;
            }
        #endregion
        }
    #endregion
    }
