/*
 * Provides a drop-down editor for a property that holds a detail symbol template path, shown as a
 * tree the user picks from. EditValue reads the Element behind the edited EC instance and derives
 * from it a property name that candidate templates must carry. It then opens
 * DetailSymbolRefEditorControl in the grid's drop-down. The control fills its tree from merged
 * template data of the active file and the DGN libraries named by two configuration variables. It
 * preselects the node matching the current path and closes the drop-down when a leaf is clicked.
 * EditValue then returns the control's path, which is still the starting one if nothing was
 * picked.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Bentley.ECObjects;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.UI;
using Bentley.Internal;
using Bentley.Internal.MicroStation;
using Bentley.Internal.MicroStation.Elements;
using Bentley.Ustn.Element;

namespace Bentley.MicroStation.Templates.Support
{
    public unsafe class DetailSymbolRefEditor : ECPropertyUITypeEditor
    {
        /// <summary>
        /// Returning false means the grid draws no preview, which is why PaintValue is empty.
        /// </summary>
        public override bool GetPaintValueSupported(ITypeDescriptorContext context, IECPropertyValue propertyValue, ECEnumerablePropertyDescriptor propertyDescriptor)
        {
            return false;
        }

        public override void PaintValue(PaintValueEventArgs args, IECPropertyValue propertyValue, ECEnumerablePropertyDescriptor propertyDescriptor)
        {
        }

        /// <summary>
        /// DropDownControl blocks until CloseDropDown is called or the user dismisses the
        /// drop-down, and only then is the control's path read. Without an
        /// IWindowsFormsEditorService, the value comes back unchanged. A value that is not a string
        /// reaches the control as null, so if nothing is picked, null is returned.
        /// </summary>
        public override Object EditValue( ITypeDescriptorContext context,
                                          IServiceProvider provider,
                                          Object value,
                                          IECPropertyValue propertyValue,
                                          ECEnumerablePropertyDescriptor propertyDescriptor)
        {  
            IWindowsFormsEditorService edSvc = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
            DetailSymbolRefEditorControl draftingMarkerSymbolControl;
            // The instance's ReferenceObject must be an Element. Its element ref and model ref go
            // to DetailSymbolExtender to get the property name that filters the tree.
            Element element = (propertyValue.Instance.ReferenceObject as Element);
            string path;

            // Building the type name for the required prop of the parent template to be used for comparison
            IntPtr mrefElement = element.ModelRef;
            string requiredPropName = DetailSymbolExtender.GetSymbolTypePropertyName(element.ElementRef, mrefElement);
                                    
            if (edSvc != null)
            {
                path = value as string;
                draftingMarkerSymbolControl = new DetailSymbolRefEditorControl(edSvc, path, requiredPropName);
                edSvc.DropDownControl(draftingMarkerSymbolControl);
                value = draftingMarkerSymbolControl.SelectedElementTemplate;
            }

            return value;
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            // DropDown makes the grid show an arrow button that calls EditValue.
            return UITypeEditorEditStyle.DropDown;
        }
    }

    /// <summary>
    /// SelectedElementTemplate starts as the path passed in and changes only when a selectable node
    /// is clicked.
    /// </summary>
    internal class DetailSymbolRefEditorControl : UserControl
    {
        TreeView tvTreeView;
        IWindowsFormsEditorService m_edSvc;
        String  m_templatePath;

        /// <summary>
        /// If any step throws, the control is disposed before the exception propagates. When the
        /// data tree has no current file, no templates are loaded and the tree stays empty.
        /// </summary>
        public DetailSymbolRefEditorControl(IWindowsFormsEditorService edSvc, String value, string requiredPropName)
        {
            FileNameList fileNameList;
            TreeNode foundNode = null;
            bool success = false;

            try
            {
                m_edSvc = edSvc;
            
                // Create a tree view
                TreeView tmp = new TreeView();
                tvTreeView = tmp;
                tvTreeView.BorderStyle = BorderStyle.None;
                tvTreeView.NodeMouseClick += new TreeNodeMouseClickEventHandler(TreeViewNodeSelect);
                Point loc = new Point(0, 0);
                tvTreeView.Location = loc;
                tvTreeView.Dock = DockStyle.Fill;
                SetStyle(ControlStyles.DoubleBuffer, true);
                this.Controls.Add(tvTreeView);

                // Copy the value to our class
                m_templatePath = value;

                // Setup our tree
                foundNode = null;
                if (null != DetailSymbolExtender.DataTree.CurrentFile)
                {
                    fileNameList = new FileNameList();
                    // Sources are the active design file first, then the files listed by
                    // MS_DGNLIBLIST and _USTN_SYSTEMDGNLIBLIST.
                    fileNameList.Add(new FileName(Bentley.Internal.MicroStation.Session.Instance.GetActiveFileName()));
                    fileNameList.LoadUsingCfgVariable("MS_DGNLIBLIST", true);
                    fileNameList.LoadUsingCfgVariable("_USTN_SYSTEMDGNLIBLIST", true);

                    LoadTemplatesIntoTree(tvTreeView.Nodes, ToolBoxManager.GenerateMergedListOfTreeNodes(DetailSymbolExtender.DataTree, false, true, fileNameList, null), ref foundNode, requiredPropName);
                }

                // foundNode stays null when no loaded node's path equals the starting value, and
                // then nothing is preselected.
                if (null != foundNode)
                {
                    // Expand the tree view to the selected node
                    foundNode.EnsureVisible();
                    tvTreeView.SelectedNode = foundNode;
                }
                success = true;
            }

            finally
            {
                if (!success)
                    Dispose(true);
            }
        }

        public String SelectedElementTemplate
        {
            get
            {
                return this.m_templatePath;
            }
        }

        /// <summary>
        /// Copies the data tree into TreeView nodes recursively, filtering as it goes. Nodes whose
        /// Tag is not an ECXDataTreeNode are skipped. A leaf is kept only when requiredPropName is
        /// empty, or when its DetailSymbolExtender.BaseClassName instance holds a primitive value
        /// under that name. A container is kept only if its data node reports a child. selectedNode
        /// is set once, by the first kept node whose FullPath equals m_templatePath ignoring case,
        /// so "Sym\A" matches "sym\a".
        /// </summary>
        void LoadTemplatesIntoTree(TreeNodeCollection treeNodes, SimpleDataTreeNodeCollection dataTreeNodes, ref TreeNode selectedNode, string requiredPropName)
        {
            ECXDataTreeNode dataNode;
            TreeNode node;
            IECInstance branchInstance;

            foreach (SimpleDataTreeNode childNode in dataTreeNodes)
            {   
                dataNode = childNode.Tag as ECXDataTreeNode;

                if (null == dataNode)
                    continue;

                // Check for required ecprops if the node has no children
                if (!dataNode.AllowChildren && !string.IsNullOrEmpty(requiredPropName))
                {
                    // The original instance list, when present, is searched instead of the node's
                    // own instances.
                    ECInstanceList ecInstanceList = dataNode.OriginalECInstanceList;
                    
                    if (null != ecInstanceList)
                        branchInstance = ECXDataTreeNode.GetECInstanceByClassName(ecInstanceList, DetailSymbolExtender.BaseClassName);
                    else
                        branchInstance = dataNode.GetECInstanceByClassName(DetailSymbolExtender.BaseClassName);

                    if (null == branchInstance || (null != requiredPropName && !ECInstanceHelper.ContainsPrimitiveValue(branchInstance, requiredPropName)))
                        continue;
                }
                
                // Check if dataNode is an actual symbol or is an empty folder/collection
                if ((dataNode.AllowChildren && 0 != dataNode.GetNodeCount(false)) || !dataNode.AllowChildren)
                {
                    node = new TreeNode(dataNode.Name, 0, 0);
                    if (null == selectedNode && 0 == String.Compare(dataNode.FullPath, m_templatePath, true))
                    {
                        // select the original selected template
                        selectedNode = node;
                    }

                    // The click handler reads this Tag to tell leaves from containers and to get
                    // FullPath.
                    node.Tag = dataNode;

                    // Add any children to the branch's node
                    if (childNode.Nodes.Count > 0)
                        LoadTemplatesIntoTree(node.Nodes, childNode.Nodes, ref selectedNode, requiredPropName);

                    // Add the branch to the parent's node
                    treeNodes.Add(node);
                }
            }
        }

        void InitializeComponent ()
        {
        }

        // Handle Click on the tree view
        private void TreeViewNodeSelect(object sender, TreeNodeMouseClickEventArgs e)
        {
            TreeNode node = e.Node;            

            if (null != node)
            {
                // Leaf node is selectable
                if (0 == node.Nodes.Count)
                {
                    ECXDataTreeNode dataNode = node.Tag as ECXDataTreeNode;

                    if (null != dataNode)
                    {
                        if (!dataNode.AllowChildren)
                        {
                            m_templatePath = dataNode.FullPath;
                            m_edSvc.CloseDropDown();
                        }
                    }
                    else
                    {
                        // A node without an ECXDataTreeNode tag clears the selection to an empty
                        // string.
                        m_templatePath = String.Empty;
                        m_edSvc.CloseDropDown();
                    }
                }
            }
        }
    }
}
