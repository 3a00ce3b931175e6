/*
 * Shows a modal dialog in which one pluggable IFieldEditor edits an ECField, and copies the edited
 * result back to the caller's field when the user presses OK. ShowEditor looks up the editor by
 * the field's EvaluatorID and records the field with SetDefaultField. It then runs PreEdit and has
 * ActivateFieldEditor dock the editor's control into the left panel; the editor may also dock a
 * format control on the right through AddEditorFormatPanel. After the dialog closes, PostEdit
 * reports success or failure, the editor is told it is closing, and its controls are removed. The
 * static s_formatWidth carries the format panel's width from one dialog to the next.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;
using Bentley.Geometry.Common;
using Bentley.MicroStation;
using Bentley.MicroStation.WinForms;
using Bentley.Windowing;
using Bentley.Internal.MicroStation.Elements;
using Bentley.Internal.MicroStation.Fields;
using Bentley.Internal.MicroStation.Interop;

namespace ObneVik
    {
    //--------------------------------------------------------------------------------------+
    /// <summary>
    /// ECFieldForm is the main dialog to activate and edit ECFields.
    /// It does not interact directly with the ECField itself; it uses
    /// a specialized IFieldEditor for the purpose.
    /// </summary>
    public class ECFieldForm : Bentley.MicroStation.WinForms.Adapter
        {
        /// <summary>
        /// Wraps an editor so that ToString returns the editor's display string, which is the text
        /// a list control would show for the entry.
        /// </summary>
        private class EditorTypeEntry
            {
            public  IFieldEditor m_editor;

            public EditorTypeEntry (IFieldEditor editor)
                {
                m_editor = editor;
                }

            public override string ToString()
                {
                return m_editor.EditorDisplayString;
                }
            }

        /// <summary>
        /// Nonzero status that ActivateFieldEditor returns when the editor yields no control or its
        /// Activating call fails; ShowEditor treats any nonzero status as a failure to open.
        /// </summary>
        private const int EditorFailed = 32768;

        /// <summary>
        /// Field being edited, passed to CreateEditorControl and Activating; SetDefaultField stores
        /// it with an "as" cast, so a Field that is not an ECField is stored as null.
        /// </summary>
        ECField     m_defaultField;
        /// <summary>
        /// Format panel width saved when each dialog closes and reapplied by InitializeComponent in
        /// later instances, because it is static; 0 means no width has been saved yet, and the
        /// default is kept.
        /// </summary>
        static int  s_formatWidth    = 0;


        Panel m_topPanel;
        Panel m_propertyPanel;
        Splitter m_splitter;
        Panel m_formatPanel;
        /// <summary>
        /// Format control supplied by the active editor and hosted in m_formatPanel; the form
        /// removes it but never disposes it.
        /// </summary>
        Control m_displayedEditorFormatPanel;

        Control m_displayedEditorControl;
        /// <summary>
        /// Active editor, assigned only after its control is created and Activating returns 0.
        /// </summary>
        IFieldEditor m_displayedEditor;
        /// <summary>
        /// Shared by FormattedField and ErrorMessage, so setting either one replaces the text shown
        /// by the other.
        /// </summary>
        Label m_formattedFieldLabel;
        Button m_okButton;
        Button m_cancelButton;
        Panel m_bottomPanel;

        //--------------------------------------------------------------------------------------+
        //--------------------------------------------------------------------------------------+
        private void InitializeComponent ()
            {
            //
            // ECFieldForm
            //
            this.m_okButton = new System.Windows.Forms.Button();
            this.m_cancelButton = new System.Windows.Forms.Button();
            this.m_formattedFieldLabel = new System.Windows.Forms.Label();

            ComponentResourceManager resources = new ComponentResourceManager (typeof(ECFieldForm));

            // Layout stays suspended while the panels are built, and is resumed once at the end
            // with ResumeLayout(false).
            this.SuspendLayout();

            m_topPanel = new Panel ();
            m_topPanel.Dock = DockStyle.Fill;

            m_propertyPanel = new Panel ();
            m_propertyPanel.DockPadding.All = 2;
            m_propertyPanel.Dock = DockStyle.Fill;

            m_formatPanel = new Panel ();
            m_formatPanel.DockPadding.All = 2;
            m_formatPanel.Dock = DockStyle.Right;

            m_splitter = new Splitter();
            m_splitter.Dock = DockStyle.Right;
            m_splitter.Width = 7;
            m_splitter.BorderStyle = BorderStyle.Fixed3D;

            // WinForms docks controls from the last-added backwards, so m_formatPanel takes the
            // right edge, the splitter sits just left of it, and m_propertyPanel fills the rest;
            // changing the order of these adds changes the layout.
            m_topPanel.Controls.Add (m_propertyPanel);
            m_topPanel.Controls.Add (m_splitter);
            m_topPanel.Controls.Add (m_formatPanel);

            // 
            // m_bottomPanel
            // 
            m_bottomPanel = new Panel ();
            m_bottomPanel.SuspendLayout ();
            m_bottomPanel.Size = new System.Drawing.Size (300, 88);
            m_bottomPanel.Dock = DockStyle.Bottom;

            // 
            // m_formattedFieldLabel
            // 
            this.m_formattedFieldLabel.Location = new System.Drawing.Point (16, 8);
            this.m_formattedFieldLabel.Size = new System.Drawing.Size (268, 16);
            this.m_formattedFieldLabel.BorderStyle = BorderStyle.Fixed3D;
            // Anchoring to both sides makes the label widen and narrow with the bottom panel as
            // the dialog is resized.
            this.m_formattedFieldLabel.Anchor = (AnchorStyles.Left | AnchorStyles.Right);
            this.m_formattedFieldLabel.TabIndex = 8;

            // 
            // OkButton
            // 
            resources.ApplyResources(this.m_okButton, "OkButton");
            this.m_okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.m_okButton.TabIndex = 10;
            // Overrides any text that ApplyResources set, so the caption comes from the localized
            // string table.
            this.m_okButton.Text = Utilities.GetLocalizedString ("Ok");
            

            // 
            // CancelButton
            // 
            resources.ApplyResources(this.m_cancelButton, "CancelButton");
            this.m_cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_cancelButton.TabIndex = 11;
            this.m_cancelButton.Text = Utilities.GetLocalizedString ("Cancel");
            
            this.m_bottomPanel.Controls.Add (this.m_formattedFieldLabel);
            this.m_bottomPanel.Controls.Add (this.m_okButton);
            this.m_bottomPanel.Controls.Add (this.m_cancelButton);
            this.m_bottomPanel.ResumeLayout ();

            //
            // ECFieldForm
            //
            this.AcceptButton = this.m_okButton;
            this.CancelButton = this.m_cancelButton;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(500, 550);
            // The bottom panel is added last, so it docks first and the Fill panel takes the space
            // left above it.
            this.Controls.Add (this.m_topPanel);
            this.Controls.Add (this.m_bottomPanel);
            // Restores the user's last format panel width, or keeps the default when none has been
            // saved.
            if (0 != s_formatWidth)
                this.m_formatPanel.Width = s_formatWidth;
            this.Location = new System.Drawing.Point(80, 320);
            this.Name = "ECFieldForm";
            this.Text = Utilities.GetLocalizedString ("FieldsEditor");
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.FormBorderStyle = FormBorderStyle.Sizable;

            this.ResumeLayout (false);
            }

        //--------------------------------------------------------------------------------------+
        //--------------------------------------------------------------------------------------+
        public ECFieldForm ():base()
            {
            // If InitializeComponent throws, the finally block disposes the half-built form, and
            // the exception still propagates to the caller.
            bool initializeComponentCompleted = false;

            try
                {
                InitializeComponent ();

                initializeComponentCompleted = true;
                }
            finally
                {
                if (!initializeComponentCompleted)
                    Dispose (true);
                }
            }



        //--------------------------------------------------------------------------------------+
        //--------------------------------------------------------------------------------------+
        public DialogResult ShowEditor (ECField field)
            {
            IFieldEditor fieldEditor = null;
            // Clears the label left over from a previous use of the same form instance.
            FormattedField = string.Empty;


            if (null != field)
                {
                // When the field is null or no editor is registered for its EvaluatorID, the
                // dialog is still shown, only without an editor control, and no PreEdit or
                // PostEdit is made.
                fieldEditor = ECFieldManager.Instance.GetFieldEditor (field.EvaluatorID);
                if (null != fieldEditor)
                    {
                    //  We must set the form field even if PreEdit fails, because sometimes the PreEdit method
                    //  allows the user to choose a different evaluator type.
                    SetDefaultField (field);
                    int status = fieldEditor.PreEdit (field);
                    // A status of 0 means success; activation is skipped when PreEdit fails, and
                    // the same error path handles both cases.
                    if (0 == status)
                        status = ActivateFieldEditor (fieldEditor);

                    if (0 != status)
                        {
                        Utilities.ShowMessage (ECMessagingStatus.Error, "CantOpenFieldEditor");
                        // Returns before the dialog is attached or shown, so no PostEdit is made
                        // and the close-down at the end is not run.
                        return System.Windows.Forms.DialogResult.Abort;
                        }
                    }
                }

            this. Modal = true;
            AttachAsTopLevelForm (SystemAddIn.Instance, true, "StandardFieldEditorForm");

            SetHelpInfo (MdlConfigVar.GetExpandedConfigVar ("_USTN_HELPNAMESPACE"),
                         MdlConfigVar.GetExpandedConfigVar ("_USTN_HELPTAG_FIELDEDITOR"));

            DialogResult    dialogResult;

            // Blocks until OK, Cancel or a close; the panel width is saved whatever the result.
            dialogResult = base.ShowDialog ();
            s_formatWidth = m_formatPanel.Width;
            if (DialogResult.OK == dialogResult)
                {
                // With OK, changes reach the caller only when the active editor returns a field;
                // otherwise PostEdit(field, false) is called, as it is for Cancel.
                if (null != field && null != ActiveFieldEditor)
                    {
                    ECField  testField = ActiveFieldEditor.GetCurrentEditorField ();
                    if (null != testField)
                        {
                        //  This transfers the edited information back to the caller.
                        field.CopyContents (testField);
                        // PostEdit is called on the editor found by EvaluatorID, while the edited
                        // contents come from ActiveFieldEditor.
                        fieldEditor.PostEdit (field, true);
                        }
                    else
                        fieldEditor.PostEdit (field, false);
                    }
                else if (null != fieldEditor)
                    fieldEditor.PostEdit (field, false);
                }
            else if (null != fieldEditor)
                fieldEditor.PostEdit (field, false);

            // The editor is told it is closing before its controls are removed. Resetting
            // m_displayedEditor means the next ShowEditor fully reactivates even the same editor,
            // because ActivateFieldEditor skips an editor that is already displayed.
            if (null != ActiveFieldEditor)
                ActiveFieldEditor.OnClosingEditor();
            ClearEditorFormatPanel ();
            ClearEditorControl ();
            m_displayedEditor = null;
            Modal = false;
            DetachFromMicroStation ();

            return dialogResult;
            }



        //  Enables or disables the OK button.
        public void SetOKButtonState ([MarshalAs (UnmanagedType.U1)] bool enabled)
            {
            if (null != m_okButton)
                m_okButton.Enabled = enabled;
            }


        //----------------------------------------------------------------------
        // let the editor clear it's control panel
        //----------------------------------------------------------------------
        internal void ClearEditorFormatPanel ()
            {
            // Removes the control from the panel without disposing it; does nothing if no format
            // control is shown.
            if (null != m_displayedEditorFormatPanel)
                {
                m_formatPanel.Controls.Remove (m_displayedEditorFormatPanel);
                m_displayedEditorFormatPanel = null;
                }
            }

        //----------------------------------------------------------------------
        // let an editor set it's control panel
        //----------------------------------------------------------------------
        internal void AddEditorFormatPanel (Control  newControl)
            {
            // Adding the same control again does nothing. ActivateFieldEditor clears the previous
            // control before a new editor is created, so only one format control is normally
            // hosted.
            if (m_displayedEditorFormatPanel != newControl)
                {
                m_displayedEditorFormatPanel = newControl;
                newControl.Dock = DockStyle.Fill;
                m_formatPanel.Controls.Add (m_displayedEditorFormatPanel);
                }
            }

        //--------------------------------------------------------------------------------------+
        //--------------------------------------------------------------------------------------+
        private void ClearEditorControl ()
            {
            if (null != m_displayedEditorControl)
                {
                m_propertyPanel.Controls.Remove (m_displayedEditorControl);
                m_displayedEditorControl = null;
                }
            }

        //--------------------------------------------------------------------------------------+
        //--------------------------------------------------------------------------------------+
        private void AddEditorControl (Control  newControl)
            {
            // Docks the editor control to fill m_propertyPanel; passing the control already shown
            // does nothing.
            if (m_displayedEditorControl != newControl)
                {
                m_displayedEditorControl = newControl;
                newControl.Dock = DockStyle.Fill;
                m_propertyPanel.Controls.Add (newControl);
                }
            }

        //--------------------------------------------------------------------------------------+
        //--------------------------------------------------------------------------------------+
        private IFieldEditor ActiveFieldEditor
            {
            get {return m_displayedEditor;}
            }

        //--------------------------------------------------------------------------------------+
        //--------------------------------------------------------------------------------------+
        private int ActivateFieldEditor (IFieldEditor fieldEditor)
            {
            IFieldEditor    oldEditor = m_displayedEditor;

            // Reactivating the displayed editor succeeds at once, keeping its control and state.
            if (fieldEditor == oldEditor)
                return 0;

            // The outgoing editor is told which editor replaces it before its controls are
            // removed.
            if (null != oldEditor)
                oldEditor.Deactivating (fieldEditor);
            ClearEditorControl ();
            ClearEditorFormatPanel ();
            
            // m_displayedEditor still holds the previous editor here, so the new editor receives
            // the editor it replaces along with the form and the default field.
            Control     newControl = fieldEditor.CreateEditorControl (m_displayedEditor, this, m_defaultField);

            if (null == newControl)
                return EditorFailed;

            AddEditorControl(newControl);

            // If Activating fails, both panels are cleared, and m_displayedEditor is left as it
            // was.
            int status = fieldEditor.Activating (m_defaultField);
            if (0 != status)
                {
                ClearEditorControl ();
                ClearEditorFormatPanel ();
                return EditorFailed;
                }

            m_displayedEditor = fieldEditor;
            return 0;
            }

        //--------------------------------------------------------------------------------------+
        //--------------------------------------------------------------------------------------+
        internal string FormattedField
            {
            get
                {                
                return  m_formattedFieldLabel.Text;
                }
            set
                {
                m_formattedFieldLabel.Text = value;
                }
            }

        //--------------------------------------------------------------------------------------+
        // let an editor set it's error message
        //--------------------------------------------------------------------------------------+
        internal string ErrorMessage
            {
            set 
                {
                m_formattedFieldLabel.Text = value;
                }
            }

        //--------------------------------------------------------------------------------------+
        // return what the current editor is representing
        //--------------------------------------------------------------------------------------+
        internal Bentley.Internal.MicroStation.Fields.Field GetCurrentEditorField ()
            {
            // Returns null when there is no active editor or when its field is not a Field.
            IFieldEditor fieldEditor = this.ActiveFieldEditor;
            if (null != fieldEditor)
                return fieldEditor.GetCurrentEditorField () as Bentley.Internal.MicroStation.Fields.Field;
            return null;
            }

        //--------------------------------------------------------------------------------------+
        //--------------------------------------------------------------------------------------+
        internal void SetDefaultField (Bentley.Internal.MicroStation.Fields.Field field)
            {
            m_defaultField = field as ECField;
            }

        }
    }
