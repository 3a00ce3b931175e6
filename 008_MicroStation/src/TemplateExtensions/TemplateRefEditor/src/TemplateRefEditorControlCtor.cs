/*
 * Builds the template picker for the property editor. It is a tree of the element templates from
 * the active file and from the DGN libraries that MS_DGNLIBLIST lists, with the template at the
 * given path selected and scrolled into view.
 */
using System;
using System.Windows.Forms;
using Bentley.Internal.MicroStation;

namespace Bentley.MicroStation.Templates.Support
{
    public partial class TemplateRefEditor
    {
        public partial class TemplateRefEditorControl
        {
            // The drop-down: the element templates of the active file and its libraries, the given one selected.
            public TemplateRefEditorControl (System.Windows.Forms.Design.IWindowsFormsEditorService edSvc, string templatePath)
            {
                m_edSvc = edSvc;
                m_templatePath = templatePath;
                InitializeComponent ();
                m_tvTreeView.NodeMouseClick += new TreeNodeMouseClickEventHandler (TreeViewNodeSelect);
                m_ManageTemplateButton.Click += new EventHandler (ManageTemplateButton_Click);

                // Without a template data tree the control stays empty, though its click handlers
                // are already wired.
                if (null == TemplateExtensionManager.ElementTemplateDataTree)
                    return;
                FileNameList fileNameList = new FileNameList ();
                // The active file goes into the list first, ahead of the libraries added from
                // MS_DGNLIBLIST.
                fileNameList.Add (new FileName (Bentley.Internal.MicroStation.Session.Instance.GetActiveFileName ()));
                fileNameList.LoadUsingCfgVariable ("MS_DGNLIBLIST", true);

                TreeNode selectedNode = null;
                // LoadTemplatesIntoTree fills the tree from the merged node list and hands back,
                // through the ref, the node to select, if there is one.
                LoadTemplatesIntoTree (m_tvTreeView.Nodes, ToolBoxManager.GenerateMergedListOfTreeNodes (TemplateExtensionManager.ElementTemplateDataTree, false, true, fileNameList, null), ref selectedNode);
                if (null != selectedNode)
                {
                    // EnsureVisible expands the node's parents and scrolls to it before it becomes
                    // the selected node.
                    selectedNode.EnsureVisible ();
                    m_tvTreeView.SelectedNode = selectedNode;
                }
            }
        }
    }
}
