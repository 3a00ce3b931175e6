/*
 * Provides a drop-down property editor for a task path, shown as a tree of task groups merged from
 * every file entry in TemplateExtensionManager.TaskDataTree. EditValue opens a
 * TaskPathEditorControl and returns its SelectedToolPath after the drop-down closes. The
 * constructor adds an Empty entry, merges each file's nodes into the tree through
 * LoadTasksIntoTree, and preselects the node matching the incoming path. Each tree node stores its
 * FullPath string in Tag. The AfterSelect handler copies that string, or the empty string for the
 * Empty entry, into m_taskPath, then closes the drop-down unless m_blockClose is set.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.ComponentModel;
using Bentley.ECObjects.UI;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.XML;
using Bentley.ECObjects;
using Bentley.ECSystem;

namespace Bentley.MicroStation.Templates.Support
    {
    //==========================================================================================
    // This subclass handles the edit of tasks (UISettings.MenuFunctions SubClass) 
    //==========================================================================================
    public class TaskPathEditor : Bentley.ECObjects.UI.ECPropertyUITypeEditor
        {
    #region ECPropertyUITypeEditor
        //------------------------------------------------------------------
        //------------------------------------------------------------------
        [return :System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public override bool GetPaintValueSupported(ITypeDescriptorContext context, IECPropertyValue propertyValue, ECEnumerablePropertyDescriptor propertyDescriptor)
            {
            return false;
            }
        //------------------------------------------------------------------
        //------------------------------------------------------------------
        public override void PaintValue(System.Drawing.Design.PaintValueEventArgs args, IECPropertyValue propertyValue, ECEnumerablePropertyDescriptor propertyDescriptor)
            {
            }
        //------------------------------------------------------------------
        //------------------------------------------------------------------
        public override System.Object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, System.Object value, IECPropertyValue propertyValue, ECEnumerablePropertyDescriptor propertyDescriptor)
            {
            // Don't bother if there's nothing to attach it to
            if (null != propertyValue.Instance)
                {
                // Without an instance or an editor service, the incoming value is returned as it
                // came.
                System.Windows.Forms.Design.IWindowsFormsEditorService edSvc = provider.GetService(typeof(System.Windows.Forms.Design.IWindowsFormsEditorService)) as System.Windows.Forms.Design.IWindowsFormsEditorService;

                if (null != edSvc)
                    {
                    string toolPath = value as string;
                    TaskPathEditorControl control = new TaskPathEditorControl(edSvc, toolPath);

                    // Blocks until CloseDropDown is called or the drop-down is dismissed. By then
                    // m_taskPath may be the empty string, if the Empty entry was selected.
                    edSvc.DropDownControl(control);
                    value = control.SelectedToolPath;
                    }
                }

            return value;
            }
        //------------------------------------------------------------------
        //------------------------------------------------------------------
        public override UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
            {
            return System.Drawing.Design.UITypeEditorEditStyle.DropDown;
            }
        #endregion
        //------------------------------------------------------------------
        //------------------------------------------------------------------
        public class TaskPathEditorControl : UserControl
            {
            System.Windows.Forms.TreeView tvTreeView;
            private System.Windows.Forms.Design.IWindowsFormsEditorService m_edSvc;
            private string m_taskPath;
            /// <summary>
            /// True only around the constructor's initial selection, so that TreeViewNodeSelect
            /// skips CloseDropDown during it.
            /// </summary>
            private bool m_blockClose = false;

            public TaskPathEditorControl(System.Windows.Forms.Design.IWindowsFormsEditorService edSvc, string value)
                {
                // disposeNeeded is set when construction reaches an end. An exception before that
                // makes the catch dispose the partly built control and rethrow it unchanged.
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
                m_taskPath = value;
                System.Windows.Forms.TreeNode emptyNode = null;
                // The Empty entry is the first top-level node and the fallback selection. Its null
                // Tag means that picking it clears the path.
                emptyNode = new System.Windows.Forms.TreeNode (TemplateExtensionManager.GetLocalizedString ("LABEL_Empty"));
                tvTreeView.Nodes.Add (emptyNode);

                // Unlike the main task editor, no file entry is filtered out here. Every entry is
                // merged in list order, so earlier entries win name clashes.
                foreach (DgnFileEntry fileEntry in TemplateExtensionManager.TaskDataTree.FileList)
                    {
                    // emptyNode acts as the selection slot. It is replaced by any group whose
                    // FullPath matches the incoming value.
                    LoadTasksIntoTree(this.tvTreeView.Nodes, fileEntry.Nodes, ref emptyNode);
                    }

                if (null == emptyNode)
                    {
                    disposeNeeded = true;
                    return;
                    }

                // EnsureVisible expands the chosen node's ancestors and scrolls it into view.
                emptyNode.EnsureVisible ();
                // m_blockClose brackets this assignment, so any AfterSelect it raises stores the
                // path without closing the drop-down, which is not open yet.
                m_blockClose = true;
                tvTreeView.SelectedNode = emptyNode;
                m_blockClose = false;
                disposeNeeded = true;
                }
                catch
                {
                    if (!disposeNeeded)
                    {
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
                // until a selection replaces it.
                get { return m_taskPath; }
                }
            //-------------------------------------------------------------------
            //-------------------------------------------------------------------
            private void LoadTasksIntoTree(TreeNodeCollection treeNodes, ECXDataTreeNodeCollection dataTreeNodes, ref TreeNode selectedNode)
                {
                foreach (ECXDataTreeNode toolNode in dataTreeNodes)
                    {
                        // Only groups that allow children and actually have some become nodes.
                        // Leaf tasks and empty groups are not listed.
                        if ((null != toolNode) && toolNode.AllowChildren && (0 != toolNode.Nodes.Count))
                        {
                        TreeNode handlerNode;
                            bool alreadyExists = false;
                            foreach (TreeNode existingHandler in treeNodes)
                            {
                                // Sibling names are matched with ordinal, case-sensitive Equals,
                                // so groups named Draw and DRAW appear as separate nodes. An exact
                                // duplicate is skipped along with its whole subtree.
                                if (existingHandler.Text.Equals (toolNode.Name))
                                {
                                    alreadyExists = true;
                                    break;
                                }
                            }

                            if (alreadyExists)
                                continue;

                        handlerNode = new System.Windows.Forms.TreeNode(toolNode.Name);

                        // The path test ignores case, unlike the name test above. It has no
                        // earlier-match check, so the last matching group in depth-first order
                        // becomes the selection.
                        if (0 == string.Compare(toolNode.FullPath, m_taskPath, true))
                                selectedNode = handlerNode;

                        // Only the FullPath string is kept in Tag. TreeViewNodeSelect reads it
                        // back with an as-string cast.
                        handlerNode.Tag = toolNode.FullPath;

                            if (toolNode.Nodes.Count > 0)
                                LoadTasksIntoTree (handlerNode.Nodes, toolNode.Nodes, ref selectedNode);

                            treeNodes.Add (handlerNode);
                        }
                    }
                }
            //------------------------------------------------------------
            //------------------------------------------------------------
            private void InitializeComponent()
                {
                }
            //------------------------------------------------------------------
            //------------------------------------------------------------------
            private void TreeViewNodeSelect(object sender, TreeViewEventArgs e)
                {
                TreeNode selectedNode = e.Node;

            if (null != selectedNode)
                {
                // The Empty entry has no Tag, so the cast gives null and the path is cleared to
                // the empty string.
                string xtool = selectedNode.Tag as string;

                if (null != xtool)
                    {
                    m_taskPath = xtool;
                    }
                else
                    {
                        m_taskPath = string.Empty;
                    }
                
                // Any selection change outside the constructor, made by mouse or keyboard, closes
                // the drop-down immediately.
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
