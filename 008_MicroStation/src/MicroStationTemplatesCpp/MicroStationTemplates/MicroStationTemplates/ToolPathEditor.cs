/*
 * Edits a tool-path string in a property grid through a drop-down tree. EditValue opens a
 * ToolPathEditorControl seeded with the current path and the DgnFile pointer of the
 * ECXDataTreeNode behind the edited instance. It returns the control's SelectedToolPath once the
 * drop-down closes. The control copies ECXDataTreeNode collections into TreeNodes, matching the
 * current path to find a node to select; a mouse click on a childless tool node stores its
 * FullPath and closes the drop-down.
 */
#region Using directives

using System;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.ComponentModel;

using Bentley.MicroStation.Templates.Support;


#endregion

namespace Bentley.MicroStation.Templates.Support
{
    public partial class ToolPathEditor : ECObjects.UI.ECPropertyUITypeEditor
    {
        #region ECPropertyUITypeEditor Methods

        /// <summary>
        /// Returning false means the grid draws no value preview, which is why PaintValue does
        /// nothing.
        /// </summary>
        public override bool GetPaintValueSupported(ITypeDescriptorContext context, Bentley.ECObjects.Instance.IECPropertyValue propertyValue, Bentley.ECObjects.UI.ECEnumerablePropertyDescriptor propertyDescriptor)
        {
            return false;
        }

        public override void PaintValue(PaintValueEventArgs args, Bentley.ECObjects.Instance.IECPropertyValue propertyValue, Bentley.ECObjects.UI.ECEnumerablePropertyDescriptor propertyDescriptor)
        {
            return;
        }

        /// <summary>
        /// Returns value unchanged when there is no instance or no editor service. DropDownControl
        /// blocks until the drop-down closes, so SelectedToolPath is read only after the user has
        /// picked a node or dismissed the drop-down. The method is unsafe because it passes a raw
        /// DgnFile pointer, which stays null when ReferenceObject is not an ECXDataTreeNode.
        /// </summary>
        public override unsafe object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value, Bentley.ECObjects.Instance.IECPropertyValue propertyValue, Bentley.ECObjects.UI.ECEnumerablePropertyDescriptor propertyDescriptor)
        {
            Bentley.ECObjects.Instance.IECInstance instance = propertyValue.Instance;
            if (null != instance)
            {
                ECXDataTreeNode toolBoxTree = instance.ReferenceObject as ECXDataTreeNode;

                IWindowsFormsEditorService svc = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;

                if (null != svc)
                {
                    string toolPath = value as string;
                    Bentley.DgnFile* dgnFile = null;
                    if(null != toolBoxTree)
                        dgnFile = toolBoxTree.DgnFileP;
                    ToolPathEditorControl catToolBar = new ToolPathEditorControl(svc, toolPath, dgnFile);

                    svc.DropDownControl(catToolBar);
                    value = catToolBar.SelectedToolPath;
                }
            }

            return value;
        }

        /// <summary>
        /// DropDown makes the grid show an arrow button that leads to EditValue.
        /// </summary>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }
        #endregion

        //======================================================================================
        public partial class ToolPathEditorControl : System.Windows.Forms.UserControl
        {
            private System.Windows.Forms.TreeView tvTreeView;
            private System.Windows.Forms.Design.IWindowsFormsEditorService m_edSvc;
            /// <summary>
            /// Every tree node uses m_ToolIndex as both its normal and its selected image index.
            /// </summary>
            private int m_ToolIndex = 0;
            private int m_ToolBoxIndex = 0;
            /// <summary>
            /// LoadToolsIntoTree matches node paths against this field, and TreeViewNodeSelect
            /// overwrites it with the picked tool's path.
            /// </summary>
            private string m_toolPath = null;

            public string SelectedToolPath { get { return m_toolPath; } }

            //======================================================================================
            private void LoadToolsIntoTree(System.Windows.Forms.TreeNodeCollection treeNodes, ECXDataTreeNodeCollection dataTreeNodes, ref TreeNode selectedNode)
            {
                foreach (ECXDataTreeNode dataNode in dataTreeNodes)
                {
                    if ((null != dataNode && dataNode.AllowChildren && dataNode.Nodes.Count > 0) || !dataNode.AllowChildren)
                    {
                        int imageIndex = m_ToolIndex;

                        TreeNode treeNode = new TreeNode(dataNode.Name, imageIndex, imageIndex);

                        if (null == selectedNode)
                        {
                            if (0 == String.Compare(dataNode.FullPath, m_toolPath, true))
                                selectedNode = treeNode;
                        }

                        treeNode.Tag = dataNode;

                        if (dataNode.Nodes.Count > 0)
                            LoadToolsIntoTree(treeNode.Nodes, dataNode.Nodes, ref selectedNode);

                        treeNodes.Add(treeNode);
                    }
                }
            }

            private void InitializeComponent()
            {
            }

            //======================================================================================
            private void TreeViewNodeSelect(object sender, System.Windows.Forms.TreeNodeMouseClickEventArgs e)
            {
                TreeNode node = e.Node;
                if(null != node && 0 == node.Nodes.Count)
                {
                ECXDataTreeNode toolDataNode = node.Tag as ECXDataTreeNode;
                if(null != toolDataNode )
                {
                        if(!toolDataNode.AllowChildren)
                        {
                            m_toolPath = toolDataNode.FullPath;
                    }
                }

                    m_edSvc.CloseDropDown();
                }
            }
        }
    }
}
