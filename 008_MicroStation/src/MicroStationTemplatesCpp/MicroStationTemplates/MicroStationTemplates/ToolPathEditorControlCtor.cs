/*
 * Builds the tool-path drop-down in code. It creates a borderless TreeView that fills the control
 * and routes node clicks to TreeViewNodeSelect. It then loads the tools of the tool-box data tree,
 * optionally from one file only, and finally selects and reveals the node that matches the current
 * path.
 */
using System;
using System.Windows.Forms;

namespace Bentley.MicroStation.Templates.Support
{
    public partial class ToolPathEditor
    {
        public partial class ToolPathEditorControl
        {
            // The drop-down: the tools of the tool boxes (of the file given, else of every file), the given one selected.
            public unsafe ToolPathEditorControl (System.Windows.Forms.Design.IWindowsFormsEditorService edSvc, string toolPath, Bentley.DgnFile* dgnFile)
            {
                // The editor service and starting path are kept before InitializeComponent and
                // before the tree is filled, so they are already set when loading and node clicks
                // run.
                m_edSvc = edSvc;
                m_toolPath = toolPath;
                InitializeComponent ();
                tvTreeView = new TreeView ();
                tvTreeView.BorderStyle = BorderStyle.None;
                tvTreeView.Dock = DockStyle.Fill;
                tvTreeView.NodeMouseClick += new TreeNodeMouseClickEventHandler (TreeViewNodeSelect);
                Controls.Add (tvTreeView);

                TreeNode selectedNode = null;
                // A null dgnFile loads every file entry; otherwise only entries whose DgnFileP
                // equals it are loaded. selectedNode goes by ref so the loader can report the node
                // to select.
                foreach (DgnFileEntry fileEntry in TemplateExtensionManager.ToolBoxDataTree.FileList)
                    if (null == dgnFile || fileEntry.DgnFileP == dgnFile)
                        LoadToolsIntoTree (tvTreeView.Nodes, fileEntry.Nodes, ref selectedNode);
                // Selection waits until all files are loaded. EnsureVisible expands the node's
                // ancestors and scrolls to it; with no match, nothing is selected.
                if (null != selectedNode)
                {
                    selectedNode.EnsureVisible ();
                    tvTreeView.SelectedNode = selectedNode;
                }
            }
        }
    }
}
