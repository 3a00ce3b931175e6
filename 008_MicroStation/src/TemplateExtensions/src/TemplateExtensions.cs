/*
 * Provides a drop-down property editor for an element template path. EditValue opens an
 * ElementTemplateEditorControl through the Windows Forms editor service and, once the drop-down
 * closes, returns the control's SelectedElementTemplate. The control lays out a template tree
 * above a Manage Templates button. LoadTemplatesIntoTree converts SimpleDataTreeNode data into
 * tree nodes tagged with their ECXDataTreeNode and finds the node matching the current path. The
 * click handlers store the chosen path in m_templatePath and call CloseDropDown on the stored
 * editor service, which ends the blocking DropDownControl call in EditValue.
 */
using System;
using System.Windows.Forms;

using System.Drawing;
using System.Drawing.Design;
using System.ComponentModel;

namespace Bentley.MicroStation.Templates.Support
    {
    //==========================================================================================
    // This subclass handles the edit of Element Templates.
    //==========================================================================================
    public partial class ElementTemplateEditor : Bentley.ECObjects.UI.ECPropertyUITypeEditor
        {
    #region ECPropertyUITypeEditor
        /// <summary>
        /// The bool is marshaled as one byte. Returning false means the grid reserves no preview
        /// box, so the empty PaintValue has nothing to draw.
        /// </summary>
        [return :System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public override bool GetPaintValueSupported (ITypeDescriptorContext context, Bentley.ECObjects.Instance.IECPropertyValue propertyValue, Bentley.ECObjects.UI.ECEnumerablePropertyDescriptor propertyDescriptor)
            {
            return false;
            }
        //------------------------------------------------------------------
        //------------------------------------------------------------------
        public override void PaintValue (System.Drawing.Design.PaintValueEventArgs args, Bentley.ECObjects.Instance.IECPropertyValue propertyValue, Bentley.ECObjects.UI.ECEnumerablePropertyDescriptor propertyDescriptor)
            {
            }
        //------------------------------------------------------------------
        //------------------------------------------------------------------
        public override System.Object EditValue (System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, System.Object value, Bentley.ECObjects.Instance.IECPropertyValue propertyValue, Bentley.ECObjects.UI.ECEnumerablePropertyDescriptor propertyDescriptor)
            {
            // Unlike the other editors in this document, no property instance is required. Only a
            // missing editor service makes the value pass through unchanged.
            System.Windows.Forms.Design.IWindowsFormsEditorService edSvc = provider.GetService (typeof (System.Windows.Forms.Design.IWindowsFormsEditorService)) as System.Windows.Forms.Design.IWindowsFormsEditorService;

            if (null != edSvc)
                {
                // Now we need to populate the listbox with the templates to Attach
                string templatePath = value as string;
                // A value that is not a string reaches the control as null.
                ElementTemplateEditorControl control = new ElementTemplateEditorControl (edSvc, templatePath);

                // Blocks until a handler in the control calls CloseDropDown or the user dismisses
                // the drop-down.
                edSvc.DropDownControl (control);
                // The control's path is returned even when the drop-down was dismissed without a
                // pick, so the property gets whatever m_templatePath holds at that moment.
                value = control.SelectedElementTemplate;
                }
            return value;
            }

        //------------------------------------------------------------------
        //------------------------------------------------------------------
        public override UITypeEditorEditStyle GetEditStyle (System.ComponentModel.ITypeDescriptorContext context)
            {
            // DropDown style gives the grid an arrow button that calls EditValue, instead of a
            // modal dialog button.
            return System.Drawing.Design.UITypeEditorEditStyle.DropDown;
            }
        #endregion

        //------------------------------------------------------------------
        //------------------------------------------------------------------
        public partial class ElementTemplateEditorControl : System.Windows.Forms.UserControl
            {
            // Declare the treeview overall the control 
            System.Windows.Forms.TreeView m_tvTreeView;

            // Declare the editor service
            System.Windows.Forms.Design.IWindowsFormsEditorService m_edSvc;

            //variable for the TemplatePath
            private string m_templatePath;

            // Declare the Controls for horizontal and vertical separation 
            System.Windows.Forms.GroupBox m_HorizontalGroupBox;
            /// <summary>
            /// m_treePanel hosts the tree and fills the remaining space. m_bottomDockPanel is the
            /// strip that holds the separator rule and the button.
            /// </summary>
            private System.Windows.Forms.Panel m_treePanel, m_bottomDockPanel;
            private System.Windows.Forms.Button m_ManageTemplateButton;

            //------------------------------------------------------------------
            //------------------------------------------------------------------
            public string SelectedElementTemplate
                {
                // EditValue reads this after the drop-down closes. TreeViewNodeSelect assigns it
                // on a leaf pick or on a node without an ECX wrapper.
                get { return m_templatePath; }
                }
            //------------------------------------------------------------------
            //------------------------------------------------------------------
            private void LoadTemplatesIntoTree (TreeNodeCollection treeNodes, SimpleDataTreeNodeCollection dataTreeNodes, ref TreeNode selectedNode)
                {
                foreach (SimpleDataTreeNode simpleNode in dataTreeNodes)
                    {
                    ECXDataTreeNode data;

                    // Data nodes whose Tag is not an ECXDataTreeNode are skipped together with all
                    // their children.
                    data = simpleNode.Tag as ECXDataTreeNode;

                    if (null != data)
                        {
                        // && binds tighter than ||, so the test reads as (group with ECX children)
                        // or (leaf template). Only groups whose ECX node list is empty are left
                        // out.
                        if (data.AllowChildren && data.Nodes.Count != 0 || !data.AllowChildren)
                            {
                            TreeNode newNode;
                            newNode = new TreeNode (data.Name, 0, 0);

                            // The null check keeps the first case-insensitive FullPath match in
                            // depth-first order, and later matches do not replace it. The ref
                            // parameter carries that match back up through the recursion.
                            if ((null == selectedNode) && (0 == string.Compare (data.FullPath, m_templatePath, true)))
                                selectedNode = newNode;

                            // The ECX node is kept in Tag so TreeViewNodeSelect can test
                            // AllowChildren and read FullPath.
                            newNode.Tag = data;

                            // Recursion follows the SimpleDataTreeNode children, not data.Nodes,
                            // and fills newNode before it is attached below.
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
                // The child controls are created first, and their properties are then set with
                // layout suspended. ResumeLayout(false) at the end lifts the suspension without
                // forcing an immediate layout pass.
                this.m_tvTreeView = new System.Windows.Forms.TreeView ();
                this.m_treePanel = new System.Windows.Forms.Panel ();
                this.m_bottomDockPanel = new System.Windows.Forms.Panel ();
                this.m_ManageTemplateButton = new System.Windows.Forms.Button ();
                this.m_HorizontalGroupBox = new System.Windows.Forms.GroupBox ();            
                this.m_bottomDockPanel.SuspendLayout ();
                this.m_treePanel.SuspendLayout ();
                this.SuspendLayout ();

                // 
                // m_bottomDOckPanel
                // 
                this.m_bottomDockPanel.BorderStyle = System.Windows.Forms.BorderStyle.None;
                this.m_bottomDockPanel.Controls.Add (this.m_HorizontalGroupBox);
                this.m_bottomDockPanel.Controls.Add (this.m_ManageTemplateButton);
                this.m_bottomDockPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
                // The bottom strip starts at y 163, directly under the 163-pixel tree panel,
                // giving a 296 by 203 layout before docking adjusts the sizes.
                this.m_bottomDockPanel.Location = new System.Drawing.Point (0, 163);
                this.m_bottomDockPanel.Name = "m_bottomDockPanel";
                // Height 40 holds the 3-pixel rule at y 4 and the 23-pixel button running from y
                // 11 to y 34.
                this.m_bottomDockPanel.Size = new System.Drawing.Size (296, 40);
                this.m_bottomDockPanel.TabIndex = 0;
                // 
                // m_ManageTemplateButton
                // 
                this.m_ManageTemplateButton.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                            | System.Windows.Forms.AnchorStyles.Right)));
                this.m_ManageTemplateButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
                // The Bottom, Left and Right anchors keep the button's offsets and widen it with
                // the panel.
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
                // A text-less group box 3 pixels high draws as a thin horizontal rule between the
                // tree and the button.
                this.m_HorizontalGroupBox.Size = new System.Drawing.Size (287, 3);
                this.m_HorizontalGroupBox.TabIndex = 1;
                this.m_HorizontalGroupBox.TabStop = false;                
                // 
                // m_tvTreeView
                // 
                this.m_tvTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
                this.m_tvTreeView.Location = new System.Drawing.Point (0, 0);
                this.m_tvTreeView.Name = "m_tvTreeView";
                this.m_tvTreeView.Size = new System.Drawing.Size (296, 163);
                this.m_tvTreeView.TabIndex = 0;
                this.m_tvTreeView.BorderStyle = BorderStyle.None;
                // The tree fills its panel, and the panel in turn fills whatever space the bottom
                // strip leaves.
                this.m_treePanel.Controls.Add (this.m_tvTreeView);
                this.m_treePanel.Dock = System.Windows.Forms.DockStyle.Fill;
                this.m_treePanel.Location = new System.Drawing.Point (0, 0);
                this.m_treePanel.Name = "m_treePanel";
                this.m_treePanel.Size = new System.Drawing.Size (296, 163);
                this.m_treePanel.TabIndex = 1;
             // 
                this.Controls.Add (this.m_treePanel);
                // The bottom panel is added after the Fill panel. Windows Forms docks controls in
                // reverse z-order, so the bottom strip claims its 40 pixels first and the tree
                // panel fills what remains.
                this.Controls.Add (this.m_bottomDockPanel);
                this.m_bottomDockPanel.ResumeLayout (false);
                this.m_treePanel.ResumeLayout (false);
                this.ResumeLayout (false);
                }
            //------------------------------------------------------------------
            //------------------------------------------------------------------
            private void TreeViewNodeSelect (object sender, TreeNodeMouseClickEventArgs e)
                {
                // Only a node without child tree nodes counts as a pick. Clicking a group that
                // shows children leaves the drop-down open.
                TreeNode selectedNode = e.Node;

                if ((null != selectedNode) && (0 == selectedNode.Nodes.Count))
                    {
                    ECXDataTreeNode templateData = selectedNode.Tag as ECXDataTreeNode;

                    if (null != templateData)
                        {
                        // A wrapped group with no visible children is ignored and the drop-down
                        // stays open. Only a leaf template sets the path and closes it.
                        if (!templateData.AllowChildren) //get only leafs selected
                            {
                            m_templatePath = templateData.FullPath;
                            m_edSvc.CloseDropDown ();
                            }
                        }
                    else
                        {
                        // A node without an ECX wrapper contributes its display text as the path.
                        m_templatePath = selectedNode.Text;

                        // Close the dropdown editor if we wish
                        m_edSvc.CloseDropDown ();
                        }
                    }
                }
            //---------------------------------------------------------------------------
            //---------------------------------------------------------------------------
            private void ManageTemplateButton_Click (object sender, EventArgs e)
                {
                // The key-in goes to the session marked as coming from the application menu.
                // Closing the drop-down then lets EditValue return, with the path left as it was
                // before the button was pressed.
                Bentley.Internal.MicroStation.Session.Instance.EnqueueKeyinFrom ("TEMPLATE DIALOG", Bentley.Internal.MicroStation.Session.InputSource.ApplicationMenu);
                m_edSvc.CloseDropDown ();
                }

            }
        }
    }
