/*
 * Provides a drop-down property editor for a template path. EditValue opens a
 * TemplateRefEditorControl through the Windows Forms editor service and, once the drop-down
 * closes, returns the control's SelectedElementTemplate as the new value. The control shows a tree
 * built by LoadTemplatesIntoTree from SimpleDataTreeNode data, with a Manage Templates button
 * docked below it. The node-click handler and the button handler both end by calling CloseDropDown
 * on the stored editor service, which lets the blocking DropDownControl call in EditValue return.
 * m_templatePath is the state the handlers share and the value handed back.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.ComponentModel;
using Bentley.ECObjects.UI;
using Bentley.Internal.MicroStation;
using Bentley.ECObjects.Instance;

namespace Bentley.MicroStation.Templates.Support
    {
    public partial class TemplateRefEditor : ECPropertyUITypeEditor
        {
    #region ECPropertyUITypeEditor
        /// <summary>
        /// The bool result is marshaled as a one-byte value. Returning false tells the property
        /// grid not to reserve a preview box beside the value, so the empty PaintValue below has
        /// nothing to draw.
        /// </summary>
        [return : System.Runtime.InteropServices.MarshalAs (System.Runtime.InteropServices.UnmanagedType.U1)]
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
                // The editor service is only looked up when the property value belongs to an
                // instance. With no instance, or when the provider offers no editor service, the
                // incoming value is returned unchanged.
                System.Windows.Forms.Design.IWindowsFormsEditorService edSvc = provider.GetService (typeof (System.Windows.Forms.Design.IWindowsFormsEditorService)) as System.Windows.Forms.Design.IWindowsFormsEditorService;

                if (null != edSvc)
                    {
                    // A value that is not a string becomes null here, so the control receives no
                    // path to match against.
                    string templatePath = value as string;
                    TemplateRefEditorControl control = new TemplateRefEditorControl (edSvc, templatePath);

                    // DropDownControl blocks until a handler in the control calls CloseDropDown or
                    // the user dismisses the drop-down. The property read on the next line
                    // therefore already reflects the click.
                    edSvc.DropDownControl (control);
                    // The control's path replaces the value even when the user closed the
                    // drop-down without choosing anything, so whatever m_templatePath holds at
                    // that moment is what the property receives.
                    value = control.SelectedElementTemplate;
                    }
                }

            return value;
            }

        //------------------------------------------------------------------
        //------------------------------------------------------------------
        public override UITypeEditorEditStyle GetEditStyle (System.ComponentModel.ITypeDescriptorContext context)
            {
            // DropDown style makes the grid show an arrow button that calls EditValue, instead of
            // a button for a modal dialog.
            return System.Drawing.Design.UITypeEditorEditStyle.DropDown;
            }
        #endregion

        //------------------------------------------------------------------
        //------------------------------------------------------------------
        public partial class TemplateRefEditorControl : System.Windows.Forms.UserControl
            {
            // Declare the treeview overall the control 
            System.Windows.Forms.TreeView m_tvTreeView;
            // Declare the editor service
            System.Windows.Forms.Design.IWindowsFormsEditorService m_edSvc;
            // variable for the TemplatePath
            string m_templatePath;
            // Declare the Controls for horizontal and vertical separation 
            System.Windows.Forms.GroupBox m_HorizontalGroupBox;
            /// <summary>
            /// m_treePanel holds the tree and fills the space left over. m_bottomDockPanel is a
            /// 40-pixel strip along the bottom that carries the separator line and the button.
            /// </summary>
            private System.Windows.Forms.Panel m_treePanel, m_bottomDockPanel;
            private System.Windows.Forms.Button m_ManageTemplateButton;

            //------------------------------------------------------------------
            //------------------------------------------------------------------
            public string SelectedElementTemplate
                {
                // EditValue reads this after the drop-down closes. TreeViewNodeSelect assigns it
                // when a leaf template, or a node without an ECX wrapper, is clicked.
                get { return m_templatePath; }
                }
            //------------------------------------------------------------------
            //------------------------------------------------------------------
            private void LoadTemplatesIntoTree (TreeNodeCollection treeNodes, SimpleDataTreeNodeCollection dataTreeNodes, ref TreeNode selectedNode)
                {
                // Walks one level of the data tree and recurses into children. A data node whose
                // Tag is not an ECXDataTreeNode is dropped together with its whole subtree.
                foreach (SimpleDataTreeNode simpleNode in dataTreeNodes)
                    {
                    ECXDataTreeNode data;

                    data = simpleNode.Tag as ECXDataTreeNode;

                    if (null != data)
                        {
                        // A node is kept if it is a leaf template (AllowChildren false) or a group
                        // whose ECX data has at least one child, so empty groups do not appear.
                        // The emptiness test uses data.Nodes, while the recursion below walks
                        // simpleNode.Nodes.
                        if ((data.AllowChildren && data.Nodes.Count != 0) || !data.AllowChildren)
                            {
                            // Image index 0 serves for both the normal and the selected image.
                            TreeNode newNode = new TreeNode (data.Name, 0, 0);

                            // The null check makes the first match in depth-first order win. The
                            // comparison ignores case, so a stored path that differs from FullPath
                            // only in letter case still preselects the node. The ref parameter
                            // carries the match out through every level of recursion.
                            if ((null == selectedNode) && (0 == string.Compare (data.FullPath, m_templatePath, true)))
                                selectedNode = newNode;

                            newNode.Tag = data;

                            // Children are built into newNode before it is attached, so each
                            // subtree is complete when it joins the collection.
                            if (simpleNode.Nodes.Count > 0)
                                LoadTemplatesIntoTree (newNode.Nodes, simpleNode.Nodes, ref selectedNode);

                            treeNodes.Add (newNode);
                            }
                        }
                    }
                }

            //------------------------------------------------------------------
            //------------------------------------------------------------------
            private void InitializeComponent ()
                {
                // initialize panels
                this.m_bottomDockPanel = new System.Windows.Forms.Panel ();
                this.m_treePanel = new Panel ();
                // intiialize controls
                this.m_ManageTemplateButton = new Button ();
                this.m_HorizontalGroupBox = new GroupBox ();
                this.m_tvTreeView = new TreeView ();

                // SuspendLayout for manual layout
                this.m_bottomDockPanel.SuspendLayout ();
                // Layout is suspended on both panels and on the control itself while properties
                // are set. It is resumed at the end, so docking and anchoring are worked out once
                // rather than after each assignment.
                this.m_treePanel.SuspendLayout ();                
                this.SuspendLayout ();

                // 
                // m_bottomDockPanel
                // 
                this.m_bottomDockPanel.BorderStyle = System.Windows.Forms.BorderStyle.None;
                this.m_bottomDockPanel.Controls.Add (this.m_HorizontalGroupBox);
                this.m_bottomDockPanel.Controls.Add (this.m_ManageTemplateButton);
                this.m_bottomDockPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
                this.m_bottomDockPanel.Name = "m_bottomDockPanel";
                // Height 40 leaves room for the 3-pixel separator at y 4 and the 23-pixel button
                // running from y 11 to y 34.
                this.m_bottomDockPanel.Height = 40;
                this.m_bottomDockPanel.TabIndex = 0;
                // 
                // m_ManageTemplateButton
                // 
                this.m_ManageTemplateButton.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                            | System.Windows.Forms.AnchorStyles.Right)));
                this.m_ManageTemplateButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
                // With the Bottom, Left and Right anchors set above, the button keeps its offsets
                // from those edges and stretches when the panel is resized.
                this.m_ManageTemplateButton.Location = new System.Drawing.Point (3, 11);
                this.m_ManageTemplateButton.Name = "m_ManageTemplateButton";
                this.m_ManageTemplateButton.Size = new System.Drawing.Size (288, 23);
                this.m_ManageTemplateButton.TabIndex = 0;
                this.m_ManageTemplateButton.Text = TemplateExtensionManager.GetLocalizedString ("LABEL_ManageTemplates", "Manage Templates...");
                this.m_ManageTemplateButton.TextAlign = ContentAlignment.MiddleLeft;
                this.m_ManageTemplateButton.UseVisualStyleBackColor = true;
                this.m_ManageTemplateButton.FlatAppearance.BorderSize = 0;
                // 
                // m_HorizontalGroupBox
                // 
                this.m_HorizontalGroupBox.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
                this.m_HorizontalGroupBox.Location = new System.Drawing.Point (4, 4);
                this.m_HorizontalGroupBox.Name = "m_HorizontalGroupBox";
                // A text-less group box only 3 pixels high draws as a thin horizontal rule between
                // the tree and the button. The Left and Right anchors set below let it widen with
                // the panel.
                this.m_HorizontalGroupBox.Size = new System.Drawing.Size (287, 3);
                this.m_HorizontalGroupBox.TabIndex = 1;
                this.m_HorizontalGroupBox.TabStop = false;
                this.m_HorizontalGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));               
                // 
                // m_tvTreeView
                // 
                this.m_tvTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
                this.m_tvTreeView.Location = new System.Drawing.Point (0, 0);
                this.m_tvTreeView.Name = "m_tvTreeView";
                this.m_tvTreeView.Size = new System.Drawing.Size (296, 163);
                this.m_tvTreeView.TabIndex = 0;
                this.m_tvTreeView.BorderStyle = BorderStyle.None;
                this.m_treePanel.Controls.Add (this.m_tvTreeView);
                this.m_treePanel.Dock = System.Windows.Forms.DockStyle.Fill;
                this.m_treePanel.Location = new System.Drawing.Point (0, 0);
                this.m_treePanel.Name = "m_treePanel";
                this.m_treePanel.TabIndex = 1;
                // 
                this.Controls.Add (this.m_bottomDockPanel);
                this.Controls.Add (this.m_treePanel);
                // ResumeLayout(false) re-enables layout without forcing an immediate pass. The
                // next layout applies all the settings above at once.
                this.m_bottomDockPanel.ResumeLayout (false);
                this.m_treePanel.ResumeLayout (false);
                this.ResumeLayout (false);

                }
            //------------------------------------------------------------------
            //------------------------------------------------------------------
            private void ManageTemplateButton_Click (object sender, EventArgs e)
                {
                // The key-in is handed to the session marked as coming from the application menu.
                // The drop-down is then closed so EditValue returns, and the property keeps
                // whatever path was current before the button was pressed.
                Session.Instance.EnqueueKeyinFrom ("TEMPLATE DIALOG", Session.InputSource.ApplicationMenu);
                m_edSvc.CloseDropDown ();
                }
            //------------------------------------------------------------------
            //------------------------------------------------------------------
            private void TreeViewNodeSelect (object sender, TreeNodeMouseClickEventArgs e)
                {
                // Only a node without child tree nodes counts as a pick. A click on a group that
                // shows children does nothing here, so the drop-down stays open for expanding it.
                TreeNode selectedNode = e.Node;

                if ((null != selectedNode) && (0 == selectedNode.Nodes.Count))
                    {
                    // Check if we have an ECX wrapper at node level
                    ECXDataTreeNode xtemplate = selectedNode.Tag as ECXDataTreeNode;
                    if (null != xtemplate)
                        {
                        // A wrapped node that allows children but shows none is not taken as a
                        // template. The drop-down still closes below, leaving the path unchanged.
                        if (!xtemplate.AllowChildren) //get only leafs selected
                            m_templatePath = xtemplate.FullPath;
                        }
                    else
                        {
                        // Without an ECX wrapper, the node's display text is used directly as the
                        // path.
                        m_templatePath = selectedNode.Text;
                        }

                    // Close the dropdown editor if we wish
                    m_edSvc.CloseDropDown ();
                    }
                }
            }
        }
    }
