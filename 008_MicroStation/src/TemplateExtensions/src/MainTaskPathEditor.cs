/*
 * Provides a drop-down property editor for a main task path, shown as a tree of task groups taken
 * from the files named by two configuration variables. EditValue opens a MainTaskPathEditorControl
 * and returns its SelectedToolPath once the drop-down closes. The control's constructor builds the
 * file list and looks up each file's entry in TemplateExtensionManager.MainTaskDataTree. It then
 * merges those entries into one tree through LoadToolsIntoTree and preselects the node that
 * matches the incoming path. The AfterSelect handler keeps m_mainTaskPath in step with the
 * selected node and closes the drop-down, except while m_blockClose is set during the
 * constructor's own selection.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.ComponentModel;
using Bentley.ECObjects.UI;
using Bentley.ECObjects.Instance;

namespace Bentley.MicroStation.Templates.Support
    {
    //==========================================================================================
    // This subclass handles the edit of MainTaskPaths.
    //==========================================================================================
    public class MainTaskPathEditor : Bentley.ECObjects.UI.ECPropertyUITypeEditor
        {
    #region ECPropertyUITypeEditor
        [return :System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public override bool GetPaintValueSupported (ITypeDescriptorContext context, IECPropertyValue propertyValue, ECEnumerablePropertyDescriptor propertyDescriptor)
            {
            return false;
            }
        //------------------------------------------------------------------
        //------------------------------------------------------------------
        public override void PaintValue (System.Drawing.Design.PaintValueEventArgs args, IECPropertyValue propertyValue, ECEnumerablePropertyDescriptor propertyDescriptor)
            {
            }
        //------------------------------------------------------------------
        //------------------------------------------------------------------
        public override System.Object EditValue (System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, System.Object value, IECPropertyValue propertyValue, ECEnumerablePropertyDescriptor propertyDescriptor)
            {
            // Don't bother ifthere's nothing to attach it to
            if (null != propertyValue.Instance)
                {
                // With no instance, or when the provider offers no editor service, the value
                // passes through unchanged.
                System.Windows.Forms.Design.IWindowsFormsEditorService edSvc = provider.GetService (typeof (System.Windows.Forms.Design.IWindowsFormsEditorService)) as System.Windows.Forms.Design.IWindowsFormsEditorService;

                if (null != edSvc)
                    {
                    string toolPath = value as string;
                    MainTaskPathEditorControl control = new MainTaskPathEditorControl (edSvc, toolPath);

                    // Blocks until the AfterSelect handler closes the drop-down or the user
                    // dismisses it. By then the path may be the empty string, if the Empty entry
                    // is the selection.
                    edSvc.DropDownControl (control);
                    value = control.SelectedToolPath;
                    }
                }

            return value;
            }

        //------------------------------------------------------------------
        //------------------------------------------------------------------
        public override UITypeEditorEditStyle GetEditStyle (System.ComponentModel.ITypeDescriptorContext context)
            {
            return System.Drawing.Design.UITypeEditorEditStyle.DropDown;
            }
        #endregion
        //------------------------------------------------------------------
        //------------------------------------------------------------------
        public class MainTaskPathEditorControl : UserControl
            {
            System.Windows.Forms.TreeView tvTreeView;
            private System.Windows.Forms.Design.IWindowsFormsEditorService m_edSvc;
            private string m_mainTaskPath;
            /// <summary>
            /// True only while the constructor sets the initial selection. TreeViewNodeSelect reads
            /// it to decide whether to skip CloseDropDown.
            /// </summary>
            private bool m_blockClose = false;

            public MainTaskPathEditorControl (System.Windows.Forms.Design.IWindowsFormsEditorService edSvc, string value)
                {
                // disposeNeeded is set once construction has run to an end. If an exception
                // escapes before that, the catch below disposes the partly built control before
                // rethrowing.
                bool disposeNeeded = false;

                try{
                m_edSvc = edSvc;
                m_blockClose = false;
                tvTreeView = new TreeView ();
                tvTreeView.BorderStyle = BorderStyle.None;
                tvTreeView.AfterSelect += new TreeViewEventHandler (TreeViewNodeSelect);
                tvTreeView.Location = new System.Drawing.Point (0, 0);
                tvTreeView.Dock = System.Windows.Forms.DockStyle.Fill;                            
                SetStyle (ControlStyles.DoubleBuffer, true);
                this.Controls.Add (tvTreeView);
                System.Windows.Forms.TreeNode emptyNode = null;
                m_mainTaskPath = value;
                // The Empty entry is added first, so it sits at the top of the tree and serves as
                // the default selection. Choosing it sets the path to the empty string because it
                // has no Tag.
                emptyNode = new System.Windows.Forms.TreeNode (TemplateExtensionManager.GetLocalizedString ("LABEL_Empty"));
                tvTreeView.Nodes.Add (emptyNode);
                Bentley.Internal.MicroStation.FileNameList fileList = new Bentley.Internal.MicroStation.FileNameList ();

                // Cached dgnlib file entries will not contain unknown dgnlib and their UICustomization syntax, 
                // thus we grab data for the active file separately.
                if (TemplateExtensionManager.LoadUICustomizationsFromActiveFile && (null == fileList.FindByName (TemplateExtensionManager.Instance.GetActiveFileName ())))
                    {
                    // Inserting at index 0 puts the active file ahead of the configured lists.
                    // Because LoadToolsIntoTree keeps the first group of each name, the active
                    // file's groups claim their names first.
                    fileList.Insert (0, new Bentley.Internal.MicroStation.FileName (TemplateExtensionManager.Instance.GetActiveFileName ()));
                    }

                // Both configuration variables feed the same list, and files are merged in list
                // order, so earlier entries win name clashes.
                fileList.LoadUsingCfgVariable ("MS_GUIDGNLIBLIST", false);
                fileList.LoadUsingCfgVariable ("_USTN_SYSTEM_GUIDGNLIBLIST", false);

                foreach (Bentley.Internal.MicroStation.FileName _dgnLibFile in fileList)
                    {
                    DgnFileEntry fileEntry;

                    // Entries are looked up by stored name. A file with no entry in
                    // MainTaskDataTree, one not flagged for the customize dialog, or one with no
                    // nodes contributes nothing.
                    fileEntry = TemplateExtensionManager.MainTaskDataTree.FileList.GetEntryByName (_dgnLibFile.StoredName);

                    if (null != fileEntry && fileEntry.DisplayInCustomizeDialog && 0 != fileEntry.GetNodeCount (false))
                        {
                        // emptyNode is passed by ref as the selection slot. It starts as the Empty
                        // entry and is replaced by any group whose FullPath matches the incoming
                        // value.
                        LoadToolsIntoTree (this.tvTreeView.Nodes, fileEntry.Nodes, ref emptyNode);
                        }
                    }
               if (null == emptyNode)
                    {
                    disposeNeeded = true;
                    return;
                    }
                // EnsureVisible expands the ancestors of the chosen node and scrolls it into view,
                // so a preselected nested group is visible when the drop-down opens.
                emptyNode.EnsureVisible ();
                // m_blockClose is raised only for this assignment. If the assignment raises
                // AfterSelect, the handler records the path without calling CloseDropDown, since
                // the drop-down is not open yet.
                m_blockClose = true;
                tvTreeView.SelectedNode = emptyNode;
                m_blockClose = false;
                disposeNeeded = true;
                }
                catch
                {
                    if (!disposeNeeded)
                    {
                        // Dispose(true) releases the tree view and anything else created so far.
                        // The bare throw then rethrows the original exception with its stack
                        // intact, so the caller still sees the failure.
                        Dispose (true);
                    }

                    throw;
                }
                }
            //-------------------------------------------------------------------
            //-------------------------------------------------------------------
            public string SelectedToolPath
                {
                // EditValue reads this after the drop-down closes. It holds the incoming value
                // until a selection replaces it with a FullPath or with the empty string.
                get { return m_mainTaskPath; }
                }
            //-------------------------------------------------------------------
            //-------------------------------------------------------------------
            private void LoadToolsIntoTree (TreeNodeCollection treeNodes, ECXDataTreeNodeCollection dataTreeNodes, ref TreeNode selectedNode)
                {
                // Only containers that allow children and have at least one child become tree
                // nodes. Leaf tools and empty groups are therefore never listed, and the tree
                // shows groups alone.
                foreach (ECXDataTreeNode toolNode in dataTreeNodes)
                    {
                        if ((null != toolNode) && toolNode.AllowChildren && (0 != toolNode.Nodes.Count))
                        {
                        TreeNode handlerNode;
                            bool alreadyExists = false;
                            // Names are compared with the existing siblings at this level,
                            // ignoring case under the current culture. A duplicate is skipped
                            // along with its whole subtree, so the first file to supply a group
                            // name wins and later groups of that name are not merged. The top
                            // level also holds the Empty entry, so a group whose name equals its
                            // label is skipped as well.
                            foreach (TreeNode existingHandler in treeNodes)
                            {
                                if (string.Equals (existingHandler.Text, toolNode.Name, StringComparison.CurrentCultureIgnoreCase))
                                {
                                    alreadyExists = true;
                                    break;
                                }
                            }

                            if (alreadyExists)
                                continue;

                        handlerNode = new System.Windows.Forms.TreeNode (toolNode.Name);

                        // There is no check for an earlier match. When several groups share the
                        // incoming path, the last one visited in depth-first order becomes the
                        // selection.
                        if (string.Equals (toolNode.FullPath, m_mainTaskPath, StringComparison.CurrentCultureIgnoreCase))
                            selectedNode = handlerNode;

                        // The data node itself is kept in Tag, and TreeViewNodeSelect reads its
                        // FullPath from there.
                        handlerNode.Tag = toolNode;

                            if (toolNode.Nodes.Count > 0)
                                LoadToolsIntoTree (handlerNode.Nodes, toolNode.Nodes, ref selectedNode);

                            treeNodes.Add (handlerNode);
                        }
                    }
                }
            //------------------------------------------------------------
            //------------------------------------------------------------
            private void InitializeComponent ()
                {
                }
            //------------------------------------------------------------------
            //------------------------------------------------------------------
            private void TreeViewNodeSelect (object sender, TreeViewEventArgs e)
                {
                TreeNode selectedNode = e.Node;

                if (null != selectedNode)
                    {
                    // The Empty entry has no Tag and so maps to the empty string. Every group node
                    // maps to its FullPath.
                    ECXDataTreeNode data = selectedNode.Tag as ECXDataTreeNode;

                    if (null != data)
                        {
                            m_mainTaskPath = data.FullPath;
                        }
                   else
                        {
                        m_mainTaskPath = string.Empty;
                        }

                    // This is skipped during the constructor's selection. Otherwise any selection
                    // change, including one made with the keyboard, closes the drop-down at once.
                    if (!m_blockClose)
                        {
                        // Close the dropdown editor
                        m_edSvc.CloseDropDown ();
                        }
                    }
                }
            }
        }
    }
