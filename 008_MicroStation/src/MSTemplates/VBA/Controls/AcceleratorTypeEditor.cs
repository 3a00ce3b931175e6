/*
 * Provides a drop-down property editor for an int keyboard accelerator, with a nested user control
 * that builds the value from Ctrl, Alt and Shift toggles plus one key character. The control's
 * constructor builds its widgets and localizes their labels. It then sets the OK button and toggle
 * states through SynchItems, and fills a list of accelerators already in use from the menu data
 * tree and a fixed set of system commands. Every toggle or key change reruns SynchItems, which
 * disables OK when DuplicateAcceleratorValue flags the combined value. OK stores the result in
 * AcceleratorValue and Cancel leaves it alone; both close the drop-down through the editor service
 * the control was given.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Design;
using Bentley.ECObjects;
using Bentley.ECObjects.XML;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.UI;
using System.Windows.Forms.Design;
using Bentley.Interop.MicroStationDGN;
using Bentley.Internal.MicroStation.Interop;

namespace Bentley.MicroStation.Templates.Support
    {
    public partial class AcceleratorTypeEditor : Bentley.ECObjects.UI.ECPropertyUITypeEditor
        {
        public partial class AcceleratorTypeEditorControl : UserControl
            {
#region Form Controls
            private System.Windows.Forms.CheckBox   CtrlToggle;
            private System.Windows.Forms.CheckBox   AltToggle;
            private System.Windows.Forms.CheckBox   ShiftToggle;
            private System.Windows.Forms.Button     OKButton;
            private System.Windows.Forms.Button     CancelButton;
            private System.Windows.Forms.Label      ListBoxLabel;
            private System.Windows.Forms.Label      AcceleratorLabel;
            private System.Windows.Forms.TextBox    AccelTextBox;
            private System.Windows.Forms.ColumnHeader KeyAssignmentCol;
            private System.Windows.Forms.ColumnHeader ItemCol;
            private System.Windows.Forms.ListView   AssignmentListView;
#endregion
            /// <summary>
            /// Editor service passed in by the creator; both buttons call CloseDropDown on it, so
            /// it must be the service that is hosting this control.
            /// </summary>
            private IWindowsFormsEditorService      m_edSvc;
            /// <summary>
            /// Result exposed through AcceleratorValue; OKButton_Click assigns it, as zero when no
            /// key or no Ctrl is chosen, otherwise the combined code.
            /// </summary>
            private int                             m_AcceleratorValue;

            /// <summary>
            /// Child controls must exist before InitValues and the label lookups touch them, so
            /// InitializeComponent runs first. SynchItems then sets the enabled states from the
            /// toggles and key box as they stand, and LoadKeyAssignments fills the list.
            /// </summary>
            public                                  AcceleratorTypeEditorControl    (IWindowsFormsEditorService edSvc, int value)
                 {
                 // Set only after every step succeeds; if anything throws first, the finally block
                 // disposes the half-built control and the exception still propagates to the
                 // caller.
                 bool    bCleanIt = false;

                 try
                    {
                    m_edSvc = edSvc;

                    InitializeComponent();                   

                    InitValues (value);

                    // The designer text holds lookup keys such as TOGGLE_Alt, which are replaced
                    // here with their localized strings.
                    AltToggle.Text          = TemplateExtensionManager.GetLocalizedString (AltToggle.Text);
                    ShiftToggle.Text        = TemplateExtensionManager.GetLocalizedString (ShiftToggle.Text);
                    CtrlToggle.Text         = TemplateExtensionManager.GetLocalizedString (CtrlToggle.Text);
                    OKButton.Text           = TemplateExtensionManager.GetLocalizedString (OKButton.Text);
                    CancelButton.Text       = TemplateExtensionManager.GetLocalizedString (CancelButton.Text);
                    ListBoxLabel.Text       = TemplateExtensionManager.GetLocalizedString (ListBoxLabel.Text);
                    KeyAssignmentCol.Text   = TemplateExtensionManager.GetLocalizedString (KeyAssignmentCol.Text);
                    ItemCol.Text            = TemplateExtensionManager.GetLocalizedString (ItemCol.Text);
                    AcceleratorLabel.Text   = TemplateExtensionManager.GetLocalizedString (AcceleratorLabel.Text);

                    SynchItems();
                    LoadKeyAssignments();
                    
                    bCleanIt = true;

                    } // END try
                    finally
                        {
                        if (!bCleanIt)
                            Dispose (true);
                        }
                    }
            
            /// <summary>
            /// Read-only; holds what the last OK press stored, because Cancel never changes it.
            /// </summary>
            public int                              AcceleratorValue
                {
                get
                    {
                    return m_AcceleratorValue;
                    }
                }
                
            /// <summary>
            /// Creates, positions and wires every child control. The Text values set here are
            /// lookup keys that the constructor localizes afterwards.
            /// </summary>
            private void            InitializeComponent ()
                {
                CtrlToggle          = new CheckBox();
                AltToggle           = new CheckBox();
                ShiftToggle         = new CheckBox();
                OKButton            = new Button();
                CancelButton        = new Button();
                ListBoxLabel        = new Label();
                AcceleratorLabel    = new Label();
                AccelTextBox        = new TextBox();
                AssignmentListView  = new ListView();
                KeyAssignmentCol    = new ColumnHeader();
                ItemCol             = new ColumnHeader();
                this.SuspendLayout ();

                //
                // CtrlToggle
                //
                CtrlToggle.Location = new Point(24, 8);
                CtrlToggle.Name     = "CtrlToggle";
                CtrlToggle.Size     = new Size(80, 24);
                CtrlToggle.TabIndex = 0;
                CtrlToggle.Text     = "TOGGLE_Ctrl";
                // Alt and Shift are wired to this same handler, so any toggle change reruns
                // SynchItems.
                CtrlToggle.CheckedChanged   += new EventHandler(this.CtrlToggle_CheckedChanged);
                //
                // AltToggle
                //
                AltToggle.Enabled   = false;
                // Alt and Shift start disabled and are enabled by SynchItems only while Ctrl is
                // checked.
                AltToggle.Location  = new System.Drawing.Point(88, 8);
                AltToggle.Name      = "AltToggle";
                AltToggle.Size      = new System.Drawing.Size(80, 24);
                AltToggle.TabIndex  = 1;
                AltToggle.Text      = "TOGGLE_Alt";
                AltToggle.CheckedChanged    += new System.EventHandler(this.CtrlToggle_CheckedChanged);
                //
                // ShiftToggle
                //
                ShiftToggle.Enabled     = false;
                ShiftToggle.Location    = new System.Drawing.Point(144, 8);
                ShiftToggle.Name        = "ShiftToggle";
                ShiftToggle.Size        = new System.Drawing.Size(80, 24);
                ShiftToggle.TabIndex    = 2;
                ShiftToggle.Text        = "TOGGLE_Shift";
                ShiftToggle.CheckedChanged  += new System.EventHandler(this.CtrlToggle_CheckedChanged);
                //
                // OKButton
                //
                OKButton.Location   = new System.Drawing.Point(60, 240);
                OKButton.Name       = "OKButton";
                OKButton.Size       = new System.Drawing.Size(64, 24);
                OKButton.TabIndex   = 4;
                OKButton.Text       = "LABEL_OK";
                OKButton.Click      += new System.EventHandler(this.OKButton_Click);
                //
                // CancelButton
                //
                CancelButton.Location   = new System.Drawing.Point(140, 240);
                CancelButton.Name       = "CancelButton";
                CancelButton.Size       = new System.Drawing.Size(64, 24);
                CancelButton.TabIndex   = 5;
                CancelButton.Text       = "LABEL_Cancel";
                CancelButton.Click      += new System.EventHandler(this.CancelButton_Click);
                //
                // ListBoxLabel
                //
                ListBoxLabel.Location   = new System.Drawing.Point(8, 43);
                ListBoxLabel.Name       = "ListBoxLabel";
                ListBoxLabel.Size       = new System.Drawing.Size(152, 16);
                ListBoxLabel.TabIndex   = 7;
                ListBoxLabel.Text       = "LABEL_Assigned";
                //
                // AcceleratorLabel
                //
                AcceleratorLabel.Location   = new System.Drawing.Point(200, 12);
                AcceleratorLabel.Name       = "AcceleratorLabel";
                AcceleratorLabel.Size       = new System.Drawing.Size(32, 16);
                AcceleratorLabel.TabIndex   = 10;
                AcceleratorLabel.Text       = "LABEL_KeyLabel";
                //
                // AccelTextBox
                //
                AccelTextBox.Location   = new System.Drawing.Point(230, 8);
                // The key box holds at most one character and upper-cases it as typed, so typing a
                // becomes A (code 0x41) before CalculateAcceleratorValue reads it.
                AccelTextBox.CharacterCasing= CharacterCasing.Upper;
                AccelTextBox.MaxLength  = 1;
                AccelTextBox.Name       = "AccelTextBox";
                AccelTextBox.Size       = new System.Drawing.Size(32, 20);
                AccelTextBox.TabIndex   = 8;
                AccelTextBox.Text       = "";
                AccelTextBox.TextChanged    += new System.EventHandler(this.AccelTextBox_TextChanged);
                //
                // AssignmentListView
                //
                AssignmentListView.HeaderStyle  = ColumnHeaderStyle.Nonclickable;
                AssignmentListView.Location     = new System.Drawing.Point(8, 64);
                AssignmentListView.MultiSelect  = false;
                AssignmentListView.Name         = "AssignmentListView";
                AssignmentListView.Size         = new System.Drawing.Size(248, 168);
                AssignmentListView.TabIndex     = 9;
                AssignmentListView.View         = System.Windows.Forms.View.Details;
                // Ascending sort orders the rows by the first column, the formatted key text, not
                // by the order in which they were added.
                AssignmentListView.Sorting      = System.Windows.Forms.SortOrder.Ascending;
                //
                // KeyAssignmentCol
                //
                KeyAssignmentCol.Text               = "LABEL_Key";
                KeyAssignmentCol.Width              = 89;
                //
                // ItemCol
                //
                ItemCol.Text                        = "LABEL_Item";
                ItemCol.Width                       = 300;
                //
                // AcceleratorTypeEditorControl
                //
                this.ClientSize     = new System.Drawing.Size(294, 270);
                this.BackColor      = System.Drawing.SystemColors.Control;
                this.Controls.Add       (this.AssignmentListView);
                this.Controls.Add       (this.AccelTextBox);
                this.Controls.Add       (this.ListBoxLabel);
                this.Controls.Add       (this.AcceleratorLabel);
                this.Controls.Add       (this.CancelButton);
                this.Controls.Add       (this.OKButton);
                this.Controls.Add       (this.ShiftToggle);
                this.Controls.Add       (this.AltToggle);
                this.Controls.Add       (this.CtrlToggle);
                this.ResumeLayout       (false);
                }
                
            /// <summary>
            /// Recomputes the accelerator and disables OK when the value is nonzero and
            /// DuplicateAcceleratorValue returns true for it. A zero value, meaning no accelerator,
            /// always leaves OK enabled. Unchecking Ctrl disables Alt and Shift without clearing
            /// their checks; CalculateAcceleratorValue ignores those checks anyway, because it
            /// returns zero without Ctrl.
            /// </summary>
            private void            SynchItems ()
                {
                int cooked = CalculateAcceleratorValue ();

                if ((0 != cooked) && DuplicateAcceleratorValue (cooked))
                    {
                    OKButton.Enabled = false;
                    }
                else
                    {
                    OKButton.Enabled = true;
                    }

                if (CtrlToggle.Checked)
                    {
                    ShiftToggle.Enabled     = true;
                    AltToggle.Enabled       = true;
                    }
                else
                    {
                    ShiftToggle.Enabled     = false;
                    AltToggle.Enabled       = false;
                    }
                }
                
            private void            CtrlToggle_CheckedChanged(object sender, System.EventArgs e)
                {
                SynchItems();
                }
            
            /// <summary>
            /// Closes without touching m_AcceleratorValue, so AcceleratorValue keeps its earlier
            /// value.
            /// </summary>
            private void            CancelButton_Click(object sender, System.EventArgs e)
                {
                m_edSvc.CloseDropDown ();
                }

            /// <summary>
            /// Combines the key's character code with modifier bits: Ctrl 0x0800, Alt 0x0400 and
            /// Shift 0x1000. It returns zero unless a key is typed and Ctrl is checked. Example: A
            /// (0x41) with Ctrl gives 0x0841, adding Shift gives 0x1841, and Ctrl+Alt+A gives
            /// 0x0C41.
            /// </summary>
            private int             CalculateAcceleratorValue ()
                {
                int     cooked = 0;
                if (AccelTextBox.Text.Length > 0 && CtrlToggle.Checked)
                    {
                    string      key = AccelTextBox.Text;
                     
                    if (key.Length < 1)
                        {
                        return 0;
                        }

                    // The first character's code is cast to a byte, so only its low eight bits
                    // enter the result.
                    cooked  = (System.Byte) key.ToCharArray(0, 1)[0];

                    if (CtrlToggle.Checked)
                        {
                        cooked |= 0x0800;
                        }
                        
                    if (AltToggle.Checked)
                        {
                        cooked |= 0x0400;
                        }

                    if (ShiftToggle.Checked)
                        {
                        cooked |= 0x1000;
                        }
                    }
                return cooked;
                }
                
            /// <summary>
            /// Uses the same key-and-Ctrl gate as CalculateAcceleratorValue, so pressing OK with no
            /// key or without Ctrl stores zero. The drop-down then closes and the result is
            /// available from AcceleratorValue.
            /// </summary>
            private void            OKButton_Click(object sender, System.EventArgs e)
                {
                if (AccelTextBox.Text.Length > 0 && CtrlToggle.Checked)
                    {
                    m_AcceleratorValue = CalculateAcceleratorValue();
                    }
                else
                    {
                    m_AcceleratorValue = 0;
                    }

                m_edSvc.CloseDropDown();
                }
                
            /// <summary>
            /// Each edit of the key box reruns SynchItems, so the OK button reflects the new
            /// combination at once.
            /// </summary>
            private void            AccelTextBox_TextChanged(object sender, System.EventArgs e)
                {
                SynchItems();
                }

            /// <summary>
            /// Adds a row for a command that has no menu node, skipping it when
            /// DuplicateAcceleratorValue returns true for its accelerator.
            /// </summary>
            private void            AddSystemEntry
                (
                int                             accelerator,
                string                          cmdString
                )
                {
                if (!DuplicateAcceleratorValue (accelerator))
                    {
                    String[]    parts = new String[2];

                    parts[0] = ToolBoxManager.ConvertAcceleratorToString (accelerator);
                    parts[1] = cmdString;

                    // The row's columns are the formatted key and the command text; 1 is the
                    // item's image index.
                    System.Windows.Forms.ListViewItem   item = new System.Windows.Forms.ListViewItem (parts, 1);

                    item.Tag = accelerator; // store the accelerator value for later

                    AssignmentListView.Items.Add (item);
                    }
                }
                    
            /// <summary>
            /// Read the menu data tree and find all accelerators assigned to menu items
            /// </summary>
            private void            LoadKeyAssignments
                (
                )
                {
                // The columns are attached here rather than in InitializeComponent; this method
                // runs once, from the constructor.
                AssignmentListView.Columns.Add (KeyAssignmentCol);
                AssignmentListView.Columns.Add (ItemCol);
                    
                // Only the file entry named __MicroStation__ is scanned for menu accelerators.
                DgnFileEntry    dgnFileEntry = TemplateExtensionManager.MenuDataTree.GetFileEntryByName ("__MicroStation__");
                // Menu accelerators are loaded before the fixed entries, so each fixed entry
                // passes through the duplicate check in AddSystemEntry after the menu rows are
                // already in the list.
                LoadMenuAccelerators (dgnFileEntry.Nodes);

                //
                // Manually add the stuff that doesn't appear in a DgnFile
                //

                AddSystemEntry (0x0841, "DMSG CURSOR SELECTALL"    );
                // Like the entry above, each value is Ctrl (0x0800) ORed with a key code, matching
                // what CalculateAcceleratorValue produces for that key.
                AddSystemEntry (0x0858, "DMSG CLIPBOARD CUT"       );
                AddSystemEntry (0x0843, "DMSG CLIPBOARD COPY"      );
                AddSystemEntry (0x0856, "DMSG CLIPBOARD PASTE"     );
                AddSystemEntry (0x085A, "DMSG CLIPBOARD UNDO"      );
                AddSystemEntry (0x0852, "DMSG CLIPBOARD REDO"      );
                
                // The group shortcuts below are added only when this configuration variable is
                // undefined (null) or exactly "0"; any other value suppresses them.
                String  disableValueSet = MdlConfigVar.GetUnexpandedConfigVar("_USTN_DISABLE_EXTENDED_KEY_ACCELERATION");
                
                // create command shortcuts for grouping
                if ((null == disableValueSet) || ("0" == disableValueSet))
                    {
                    // 0x0830 to 0x0839 are Ctrl with the digit codes 0x30 to 0x39. The CREATEQUICK
                    // block adds Shift (0x1000), giving 0x1830 to 0x1839.
                    AddSystemEntry (0x0830, "GROUP ACTIVATEQUICK 0");
                    AddSystemEntry (0x0831, "GROUP ACTIVATEQUICK 1");
                    AddSystemEntry (0x0832, "GROUP ACTIVATEQUICK 2");
                    AddSystemEntry (0x0833, "GROUP ACTIVATEQUICK 3");
                    AddSystemEntry (0x0834, "GROUP ACTIVATEQUICK 4");
                    AddSystemEntry (0x0835, "GROUP ACTIVATEQUICK 5");
                    AddSystemEntry (0x0836, "GROUP ACTIVATEQUICK 6");
                    AddSystemEntry (0x0837, "GROUP ACTIVATEQUICK 7");
                    AddSystemEntry (0x0838, "GROUP ACTIVATEQUICK 8");
                    AddSystemEntry (0x0839, "GROUP ACTIVATEQUICK 9");
                    AddSystemEntry (0x1830, "GROUP CREATEQUICK 0");
                    AddSystemEntry (0x1831, "GROUP CREATEQUICK 1");
                    AddSystemEntry (0x1832, "GROUP CREATEQUICK 2");
                    AddSystemEntry (0x1833, "GROUP CREATEQUICK 3");
                    AddSystemEntry (0x1834, "GROUP CREATEQUICK 4");
                    AddSystemEntry (0x1835, "GROUP CREATEQUICK 5");
                    AddSystemEntry (0x1836, "GROUP CREATEQUICK 6");
                    AddSystemEntry (0x1837, "GROUP CREATEQUICK 7");
                    AddSystemEntry (0x1838, "GROUP CREATEQUICK 8");
                    AddSystemEntry (0x1839, "GROUP CREATEQUICK 9");
                    }
                }

            /// <summary>
            /// Walks the node tree recursively: container nodes are descended only when they have
            /// children, and each leaf adds a row if it carries a nonzero accelerator that
            /// DuplicateAcceleratorValue does not report. Null entries and leaves without the
            /// BaseUIExtender instance are skipped.
            /// </summary>
            private void            LoadMenuAccelerators
                (
                ECXDataTreeNodeCollection       nodes
                )
                {
                foreach (ECXDataTreeNode curr in nodes)
                    {
                    if (null == curr)
                        continue;
                    
                    if (curr.AllowChildren)
                        {
                        if (curr.Nodes.Count > 0)
                            LoadMenuAccelerators (curr.Nodes);
                        }
                    else
                        {
                        IECInstance     uiItem = curr.GetECInstanceByClassName (BaseUIExtender.BaseClassName);

                        if (null == uiItem)
                            continue;

                        // UIType decides which property holds the accelerator. Any UIType other
                        // than AppMenuItem or UserMenuItem leaves the accelerator at zero, so the
                        // item is skipped.
                        IECPropertyValue    uiTypeProp = uiItem.GetPropertyValue ("UIType");

                        if ((null != uiTypeProp) && !uiTypeProp.IsNull)
                            {
                            int accelerator = 0;
                            
                            if (uiTypeProp.StringValue.Equals ("AppMenuItem"))
                                {
                                // skip the item if the node already contained the tag value (Tag = <accelerator>)
                                accelerator = ECInstanceHelper.GetInstanceIntValue (uiItem, "AppMenuItem.Accelerator", 0);
                                
                                if ((0 != accelerator) && (null != curr.Tag))
                                    continue;
                                }

                            if (uiTypeProp.StringValue.Equals ("UserMenuItem"))
                                {
                                accelerator = ECInstanceHelper.GetInstanceIntValue (uiItem, "UserMenuItem.Accelerator", 0);
                                }
                                
                            if (0 == accelerator)
                                continue;
                                
                            if (!DuplicateAcceleratorValue (accelerator))
                                {
                                String[]    parts = new String[2];

                                parts[0] = ToolBoxManager.ConvertAcceleratorToString (accelerator);
                                // The Item column shows the node's full path in the menu tree.
                                parts[1] = curr.FullPath;

                                System.Windows.Forms.ListViewItem   item = new System.Windows.Forms.ListViewItem (parts, 1);

                                item.Tag = accelerator; // store the accelerator value for later

                                AssignmentListView.Items.Add (item);
                                }
                            }
                        }
                    }
                }
            } // END AcceleratorTypeEditorControl
    
        /// <summary>
        /// Returning false reports that no custom value painting is offered, which matches the
        /// empty PaintValue below.
        /// </summary>
        public override bool                    GetPaintValueSupported
            (
            ITypeDescriptorContext          context,
            IECPropertyValue                propertyValue,
            ECEnumerablePropertyDescriptor  propertyDescriptor
            )
            {
            return false;
            }

        public override void                    PaintValue
            (
            PaintValueEventArgs             args,
            IECPropertyValue                propertyValue,
            ECEnumerablePropertyDescriptor  propertyDescriptor
            )
            {
            }
            
        /// <summary>
        /// DropDown style has the property grid host the editor in a drop-down, which the control's
        /// CloseDropDown calls then close.
        /// </summary>
        public override UITypeEditorEditStyle   GetEditStyle
            (
            ITypeDescriptorContext context
            )
            {
            return UITypeEditorEditStyle.DropDown;
            }            

        public AcceleratorTypeEditor
            (
            )
            {
            }
        }
    }
