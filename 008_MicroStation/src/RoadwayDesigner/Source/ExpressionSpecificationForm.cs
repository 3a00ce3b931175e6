/*
 * A drop-down editing control that lets the user choose no expression, an inline expression, or a
 * named expression, and turns that choice into a single specification string. The incoming string
 * is parsed as either "[set1,set2]expression" (inline with required symbol sets), the name of a
 * named expression, or a plain inline expression. The combo box always holds None at index 0 and
 * Inline at index 1, with named expressions after them. The parsed state lives in
 * m_expressionType, m_expressionString, m_symbolSetArray and m_namedExpression, and
 * SynchExpressionBuilderControl pushes that state into the embedded builder. The OK, Cancel and
 * browse buttons close the drop-down through the editor service, after which the caller reads
 * UserCanceled and ExpressionSpecification.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;

using Bentley.ECObjects.UI;
using Bentley.ECObjects.Expressions;
using Bentley.Internal.MicroStation;
using NamedExpressionManager = Bentley.Internal.MicroStation.NamedExpressionManager;
using Color = System.Drawing.Color;

using Bentley.MicroStation.WinForms.ECPropertyPane;
using Bentley.MicroStation.Templates;

namespace Bentley.MicroStation.Templates.Support
{
	//-----------------------------------------------------------------------------------------
	//! @ingroup RoadwayGroup
	//! ExpressionSpecificationForm
	//-----------------------------------------------------------------------------------------
	public class ExpressionSpecificationForm : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Panel buttonPanel;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Panel topComboPanel;
		private ExpressionBuilder expressionBuilderControl;
		private Label nameLabel;
		private ComboBox namedExpressionCombo;
		private Button openNamedExpressionButton;
		private System.Windows.Forms.Panel expressionBuilderPanel;
		/// <summary>
		/// While true, namedExpressionCombo_SelectedIndexChanged does nothing, so selections made
		/// during parsing do not overwrite the parsed state.
		/// </summary>
		private bool             m_initializing;
		private bool             m_formCanceled;
		private string           m_expressionString;
		private string[]         m_symbolSetArray;
		private NamedExpression  m_namedExpression;
		/// <summary>
		/// Editor service that hosts this control; every button handler calls CloseDropDown on it
		/// so the waiting caller resumes.
		/// </summary>
		private IWindowsFormsEditorService   m_edSvc;
		/// <summary>
		/// Combo indices whose items are drawn taller, with a gray line above them; filled by
		/// LoadNamedExpressionCombo and read by the measure and draw handlers.
		/// </summary>
		private List<int>        m_separatorIndices;
		private ECSymbolProviderManager m_symbolManager;
		private ExpressionTypes  m_expressionType;

        public void InitializeExpressionData(string expressionString)
        {
            // Selection changes below would otherwise run the handler and reset m_expressionType
            // before parsing finishes.
            m_initializing    = true;
            m_expressionType  = ExpressionTypes.None;

            // See if the expression is in the form of [symbolSet1,symbolSet2,...]Expression
            if (string.IsNullOrEmpty(expressionString.Trim())) // Default data or nothing
            {
                // Whitespace-only or empty input selects None, and the sync call clears the
                // builder and leaves it editable.
                namedExpressionCombo.SelectedIndex = 0;
                m_initializing = false;
                SynchExpressionBuilderControl();
                return;
            }

            // Is it a named or inline expression?
            
            int index1 = expressionString.IndexOf('[', 0) + 1;
            int index2 = expressionString.IndexOf(']', 0); // Find the end ']'

            // A bracket pair that is directly empty, such as "[]x", gives index2 of 1 and falls
            // through to the named lookup below.
            if (1 == index1 && index2 > 1) // We found an inline expression !
            {
                m_expressionType = ExpressionTypes.InLine;

                // For "[A,B]x+1", index1 is 1 and index2 is 4, so this yields "A,B", the next line
                // leaves "x+1", and the split gives {"A","B"}; empty entries such as those in
                // "A,,B" are dropped.
                string specifierString = expressionString.Substring(index1, (index2 - index1)) ;

                expressionString = expressionString.Substring((index2 + 1));

                m_symbolSetArray = specifierString.Split(new char[]{','}, StringSplitOptions.RemoveEmptyEntries);
                m_expressionString = expressionString;
                namedExpressionCombo.SelectedIndex = 1;
            }
            else  // Look for a name expression
            {
                NamedExpression expression  = NamedExpressionManager.GetExpressionByName(expressionString);

                if (null != expression) // Found a named expression
                {
                    m_expressionType = ExpressionTypes.Named;
                    m_namedExpression = expression;
                    // The named expression is selected by its label text rather than by index.
                    this.namedExpressionCombo.Text = expression.Label;
                }
                else // An inline expression with no required symbol sets
                {
                    m_expressionType = ExpressionTypes.InLine;
                    m_symbolSetArray = null;
                    m_expressionString = expressionString;
                    namedExpressionCombo.SelectedIndex = 1;
                }
            }
			m_initializing = false;
			// The sync call is explicit because the suppressed selection handler did not run.
			SynchExpressionBuilderControl();
			return;
        }

		//******************************************************************************************

		public void SynchExpressionBuilderControl()
		{
			// Inline shows the stored text and symbol sets as editable; Named shows the named
			// expression's text and sets as read-only; None, or Named with no expression found,
			// clears the builder and leaves it editable.
			switch (m_expressionType)
			{
			case ExpressionTypes.InLine:
				this.expressionBuilderControl.SetRequiredSymbolSets(m_symbolSetArray);
				this.expressionBuilderControl.DataIsReadOnly = false;
				this.expressionBuilderControl.Expression = m_expressionString;
				return;

			case ExpressionTypes.Named:
				NamedExpression namedExpression = this.m_namedExpression;
				if (null != namedExpression)
				{
					if (namedExpression.RequiredSymbolSets.Count > 0)
					{
						// The required symbol sets are copied into an array because
						// SetRequiredSymbolSets takes a string array; when there are none, null is
						// passed.
						string[] symbols = new string[this.m_namedExpression.RequiredSymbolSets.Count];
						this.m_namedExpression.RequiredSymbolSets.CopyTo(symbols, 0);
						this.expressionBuilderControl.SetRequiredSymbolSets(symbols);
					}
					else
					{
						this.expressionBuilderControl.SetRequiredSymbolSets(null);
					}
					this.expressionBuilderControl.DataIsReadOnly = true;
					this.expressionBuilderControl.Expression = this.m_namedExpression.Expression;
					return;
				}
				this.expressionBuilderControl.SetRequiredSymbolSets(null);
				this.expressionBuilderControl.DataIsReadOnly = false;
				this.expressionBuilderControl.Expression = string.Empty;
				return;

			default:
				this.expressionBuilderControl.SetRequiredSymbolSets(null);
				this.expressionBuilderControl.DataIsReadOnly = false;
				this.expressionBuilderControl.Expression = string.Empty;
				return;
			}
		}

		/// <summary>
		/// Produces the string that InitializeExpressionData parses, so the two must agree on the
		/// "[set,set]expression" and bare-name forms.
		/// </summary>
		public string ExpressionSpecification
		{
			get
			{
				switch (this.m_expressionType)
				{
				case ExpressionTypes.InLine:
				{
					string expressionString = string.Empty;

					// The bracket prefix is rebuilt from the builder's current symbol sets, so
					// sets the user changed are kept; for sets A and B with text x+1, the result
					// is "[A,B]x+1".
					if (this.expressionBuilderControl.RequiredSymbolSets.Count > 0) // There are hard symbol set requirements
					{
						bool first = true;
						expressionString = "[";

						foreach (string symbolSet in this.expressionBuilderControl.RequiredSymbolSets)
						{
							if (first)
							{
								first = false;
							}
							else
							{
								expressionString += ",";
							}
							expressionString += symbolSet;
						}
						expressionString += "]";
					}

					return expressionString + this.expressionBuilderControl.Expression;
				}
				case ExpressionTypes.Named:
				{
					// The value string of a named item is the expression's Name, set in
					// LoadNamedExpressionCombo, and InitializeExpressionData looks that name up
					// again.
					StandardStringPairMember name = this.namedExpressionCombo.Items[this.namedExpressionCombo.SelectedIndex] as StandardStringPairMember;
					if (null == name)
					{
						return string.Empty;
					}
					return name.ValueString;
				}
				default:
					return string.Empty;
				}
			}
		}

		public bool UserCanceled
		{
			get
			{
				return this.m_formCanceled;
			}
		}

		public string EvaluationFailedString
		{
			set
			{
				this.expressionBuilderControl.EvaluationFailedString = value;
			}
		}

		public bool DataIsReadOnly
		{
			set
			{
				this.expressionBuilderControl.DataIsReadOnly = value;
			}
		}
		//******************************************************************************************

		public ExpressionSpecificationForm (IWindowsFormsEditorService edSvc, ECSymbolProviderManager symbolManager , string expressionString)
		{
            // This flag is set only after every step has succeeded; if an exception leaves it
            // false, the finally block disposes the partly built control before the exception
            // propagates.
            bool disposeOfResources = false;
			try
			{
				m_edSvc = edSvc;
				m_formCanceled = false;
				// This must be assigned before InitializeComponent, which hands m_symbolManager to
				// the builder's SymbolManager.
				m_symbolManager = symbolManager;
				m_separatorIndices = new List<int>();
				m_expressionType = ExpressionTypes.None;
				m_expressionString = string.Empty;
				m_symbolSetArray = null;
				m_namedExpression = null;
	            InitializeComponent();

				this.SetStyle (ControlStyles.DoubleBuffer , true);

				Color bkgrdColor = System.Drawing.SystemColors.Control;
				this.BackColor = bkgrdColor;

				// Parsing needs the combo already filled, because it selects indices 0 and 1 or a
				// named item's label.
				this.InitializeExpressionData(expressionString);

                disposeOfResources = true;
			}
			finally
			{
				if (!disposeOfResources)
					base.Dispose (true);
			}
		}  // End of constructor

		/// <summary>
		/// Release resources
		/// </summary>
		private void ReleaseResourcers ()
		{
			if (components != null) 
				components.Dispose();
		}  // End of ReleaseResourcers

		/// <summary>
		/// Load the named expressions 
		/// </summary>
		private void LoadNamedExpressionCombo ()
		{
			int                   expressionIndex = 0;
			StringCollection	  namedExpressions;

			namedExpressions = NamedExpressionManager.LoadNamedExpressionsForListBox (true, true, "UserInterface" );

			this.namedExpressionCombo.Items.Add(new StandardStringPairMember(TemplateExtensionManager.GetLocalizedString("LABEL_None"), ""));
			// Index 1, the Inline item, and index 2, the first named item, always get separators.
			m_separatorIndices.Add(1);

			this.namedExpressionCombo.Items.Add(new StandardStringPairMember(TemplateExtensionManager.GetLocalizedString("LABEL_InlineExpression"), "__InPlaceExpression__")); // label, value
			m_separatorIndices.Add(2);

			foreach (string expressionName in namedExpressions)
			{
				if (String.Equals(expressionName, "-"))
				{
					// expressionIndex counts the named items added so far, so a "-" marks the next
					// item's combo index; with names A, -, B, item A sits at 2 and the "-" adds 3,
					// which is B's index. A leading "-" would give 2, which is already present and
					// is skipped.
					if (!this.m_separatorIndices.Contains(2 + expressionIndex))
					{
						this.m_separatorIndices.Add(2 + expressionIndex);
					}
					continue;
				}

				expressionIndex++;
				NamedExpression ne = NamedExpressionManager.GetExpressionByName (expressionName);
				namedExpressionCombo.Items.Add(new StandardStringPairMember(ne.Label, ne.Name));

			} // next foreach
		} // End of LoadNamedExpressionCombo
			

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExpressionSpecificationForm));
			this.buttonPanel = new System.Windows.Forms.Panel();
			this.cancelButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.topComboPanel = new System.Windows.Forms.Panel();
			this.nameLabel = new System.Windows.Forms.Label();
			this.namedExpressionCombo = new System.Windows.Forms.ComboBox();
			this.expressionBuilderPanel = new System.Windows.Forms.Panel();
			this.expressionBuilderControl = new Bentley.ECObjects.UI.ExpressionBuilder();
			this.openNamedExpressionButton = new System.Windows.Forms.Button();
			this.buttonPanel.SuspendLayout();
			this.topComboPanel.SuspendLayout();
			this.expressionBuilderPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// buttonPanel
			// 
			this.buttonPanel.Controls.Add(this.cancelButton);
			this.buttonPanel.Controls.Add(this.okButton);
			resources.ApplyResources(this.buttonPanel, "buttonPanel");
			this.buttonPanel.Name = "buttonPanel";
			// 
			// cancelButton
			// 
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.UseVisualStyleBackColor = true;
			this.cancelButton.Click += new System.EventHandler(this.HandleOkCancelButtonClick);
			// 
			// okButton
			// 
			resources.ApplyResources(this.okButton, "okButton");
			this.okButton.Name = "okButton";
			this.okButton.UseVisualStyleBackColor = true;
			this.okButton.Click += new System.EventHandler(this.HandleOkCancelButtonClick);
			// 
			// topComboPanel
			//
			this.topComboPanel.Controls.Add(this.openNamedExpressionButton);
			this.topComboPanel.Controls.Add(this.nameLabel);
			this.topComboPanel.Controls.Add(this.namedExpressionCombo);
			resources.ApplyResources(this.topComboPanel, "topComboPanel");
			this.topComboPanel.Name = "topComboPanel";
			// 
			// nameLabel
			// 
			resources.ApplyResources(this.nameLabel, "nameLabel");
			this.nameLabel.Name = "nameLabel";
			// 
			// namedExpressionCombo
			// 
			resources.ApplyResources(this.namedExpressionCombo, "namedExpressionCombo");
			this.namedExpressionCombo.FormattingEnabled = true;
			this.namedExpressionCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.namedExpressionCombo.Name = "namedExpressionCombo";
			this.namedExpressionCombo.Name = "namedExpressionCombo";
			this.namedExpressionCombo.MaxDropDownItems = 16;
			this.LoadNamedExpressionCombo();
			this.namedExpressionCombo.DrawMode = DrawMode.OwnerDrawVariable;
			this.namedExpressionCombo.DrawItem += new DrawItemEventHandler(this.namedExpressionCombo_DrawItem);
			this.namedExpressionCombo.MeasureItem += new MeasureItemEventHandler(this.namedExpressionCombo_MeasureItem);
			this.namedExpressionCombo.SelectedIndexChanged += new System.EventHandler(this.namedExpressionCombo_SelectedIndexChanged);
			// 
			// expressionBuilderPanel
			// 
			this.expressionBuilderPanel.Controls.Add(this.expressionBuilderControl);
			resources.ApplyResources(this.expressionBuilderPanel, "expressionBuilderPanel");
			this.expressionBuilderPanel.Name = "expressionBuilderPanel";
			// 
			// expressionBuilderControl
			// 
			this.expressionBuilderControl.ContextObject = null;
			this.expressionBuilderControl.DataIsReadOnly = false;
			resources.ApplyResources(this.expressionBuilderControl, "expressionBuilderControl");
			this.expressionBuilderControl.EvaluationFailedString = "Can not evaluate expression.";
			this.expressionBuilderControl.Expression = "";
			this.expressionBuilderControl.Name = "expressionBuilderControl";
			this.expressionBuilderControl.SymbolManager = m_symbolManager;
			//
			// openNamedExpressionButton
			//
			resources.ApplyResources(this.openNamedExpressionButton, "openNamedExpressionButton");
			this.openNamedExpressionButton.Name = "openNamedExpressionButton";
			this.openNamedExpressionButton.FlatAppearance.BorderSize = 0;
			this.openNamedExpressionButton.UseVisualStyleBackColor = true;
			Size iconSize = new Size (16, 16);
			openNamedExpressionButton.Image = IconUtils.GetIconBitmapByName ("Browse", iconSize);
			this.openNamedExpressionButton.Click += new System.EventHandler(this.HandleOpenNamedExpressionButtonClick);
			// 
			// ExpressionSpecificationForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.expressionBuilderPanel);
            this.Controls.Add(this.topComboPanel);
            this.Controls.Add(this.buttonPanel);
            this.Name = "ExpressionSpecificationForm";
			this.buttonPanel.ResumeLayout(false);
			this.topComboPanel.ResumeLayout(false);
			this.topComboPanel.PerformLayout();
			this.expressionBuilderPanel.ResumeLayout(false);
			this.ResumeLayout(false);

		} // End of InitializeComponent

		private void HandleOkCancelButtonClick (object sender, EventArgs e)
		{
			// Any sender other than OK counts as a cancel, and that flag is what makes the type
			// editor keep the original value.
			if (sender != okButton)
			{
				m_formCanceled = true;
			}
			m_edSvc.CloseDropDown();
		}

		private void HandleOpenNamedExpressionButtonClick(object sender, EventArgs e)
		{
			// The drop-down is closed before the named expression editor opens; m_formCanceled
			// stays false, so the caller still reads ExpressionSpecification.
			m_edSvc.CloseDropDown();
			TemplateExtensionManager.OpenNamedExpressionEditor();
		}

		#region Event Handlers
		private void namedExpressionCombo_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (!m_initializing)
			{ // Save the old in-line expression if there was one
				// The builder's current inline text and sets are stored before switching, so
				// choosing Inline again later restores what the user typed.
				if (m_expressionType == ExpressionTypes.InLine)
				{
					if (this.expressionBuilderControl.RequiredSymbolSets.Count > 0) // There are hard symbol set requirements
					{
						string[] symbolSets = new string[this.expressionBuilderControl.RequiredSymbolSets.Count];
						this.expressionBuilderControl.RequiredSymbolSets.CopyTo(symbolSets, 0);
						m_symbolSetArray = symbolSets;
					}

					m_expressionString = this.expressionBuilderControl.Expression;
				}

				// Index 0 (None), or -1 when nothing is selected, both map to None.
				if (this.namedExpressionCombo.SelectedIndex <= 0)
				{
					m_expressionType = ExpressionTypes.None;
				}
				else if (this.namedExpressionCombo.SelectedIndex == 1)
				{
					m_expressionType = ExpressionTypes.InLine;
				}
				else
				{
					// Items past index 1 are named expressions, and the value string is used to
					// fetch the current definition from the manager.
					StandardStringPairMember name = this.namedExpressionCombo.Items[this.namedExpressionCombo.SelectedIndex] as StandardStringPairMember;
					m_namedExpression = NamedExpressionManager.GetExpressionByName(name.ValueString);
					m_expressionType = ExpressionTypes.Named;
				}
				this.SynchExpressionBuilderControl();
			}
		}

		private void namedExpressionCombo_MeasureItem(object sender, MeasureItemEventArgs e)
		{
			if (m_separatorIndices.Contains(e.Index))
			{
				// The 8 extra pixels leave room for the separator line drawn 4 pixels below the
				// item's top in namedExpressionCombo_DrawItem.
				e.ItemHeight = namedExpressionCombo.ItemHeight + 8; // Add some line pixels for the separator
			}
			else
			{
				e.ItemHeight = namedExpressionCombo.ItemHeight; // Use default item height
			}
		}

		private void namedExpressionCombo_DrawItem(object sender, DrawItemEventArgs e)
		{

			// Make sure it's a valid item
			if (e.Index != -1)
			{

				// Create a Rectangle area to draw in
				RectangleF rectangleArea = e.Bounds;

				// Separators are drawn only in the open list; the closed edit portion is drawn
				// like any other item.
				if (namedExpressionCombo.DroppedDown && this.m_separatorIndices.Contains(e.Index) && e.State != DrawItemState.ComboBoxEdit)
				{
					// Shift the text down from the upper boundary of the rectangle drawing area         
					rectangleArea.Offset(0f, (float)8);

					// Reduce the rectangle height snuggly beneath this text
					rectangleArea.Height = rectangleArea.Height - (float)8;
	                 
					// Draw the highlighting if the item was selected, else draw its normal background
					if ((e.State & DrawItemState.Selected) == DrawItemState.Selected)
					{
						e.Graphics.FillRectangle(SystemBrushes.Highlight, rectangleArea);
					}
					else
					{
						e.DrawBackground();
					}

					// The line spans the item's width less 2 pixels on each side, 4 pixels below
					// its top, within the 8 pixels cut off above the text.
					System.Drawing.Point endPoint = new Point(e.Bounds.Right - 2, e.Bounds.Top + 4);
					Point location = new Point(e.Bounds.Left + 2, e.Bounds.Top + 4);
					e.Graphics.DrawLine(SystemPens.GrayText, location, endPoint);
				}
				else
				{

					// Draw the normal background for items without a separator
					e.DrawBackground();
				}

				// Draw the item's newly offset text
				SolidBrush foreBrush = new SolidBrush(e.ForeColor);
				// rectangleArea is shifted down for separator items, so the text sits under the
				// line.
				e.Graphics.DrawString(namedExpressionCombo.Items[e.Index].ToString(), e.Font, foreBrush, rectangleArea);
				foreBrush.Dispose();
			}
		}
		#endregion

		protected override void Dispose (bool disposing)
		{
            if (disposing)
            {
                try
                {
                    // The finally block lets the base class dispose even if releasing the
                    // components throws.
                    ReleaseResourcers ();
                }
                finally
                {
                    base.Dispose (true);
                }
            }
            else
            {
                base.Dispose (false);
            }
		}
	} // End of class ExpressionSpecificationForm

} // End of namespace
