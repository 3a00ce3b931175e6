using System;
using System.Collections.Generic;
using System.Text;

using Bentley.MicroStation;
using Bentley.MicroStation.WinForms;
using Bentley.Internal.MicroStation;
using Bentley.Internal.MicroStation.Interop;

using System.Windows.Forms;
using System.Drawing;    // for Drawing.Icon, Drawing.Size
using System.Collections; // for ArrayList
using System.ComponentModel;
using System.IO;         // used by Directory class method
using System.Runtime.InteropServices;  // for DllImport & StructLayout
using Bentley.UI.Controls.WinForms;


using Bentley.MicroStation.WinForms.ECPropertyPane;
using Bentley.ECObjects.Instance;

namespace Bentley.MicroStation.Templates.Support
{
	/// <summary>
	/// Main dialog box.
	/// </summary>
	public class DetailSymbolDialog : Adapter, IECXDataTreeEditDialogs
	{
		private DetailSymbolDialogMenu	m_MenuStrip;
		private System.Windows.Forms.Panel		m_MainPanel;
		private System.Windows.Forms.SplitContainer m_SplitContainer;
		private System.Windows.Forms.Panel		m_PropertiesPanel;
		internal System.Windows.Forms.GroupBox	m_PropertiesGroupBox;
		internal DetailSymbolStylesListView		m_ImageListBox;
		internal DetailSymbolToolBar			m_ToolBar;
		internal AddIn							m_Addin;
		internal bool							m_AllowSaveOnDialogClose;
		private System.ComponentModel.Container	components;
		public AddIn	Addin {
			get { return m_Addin; }
		}

		private void OnClosing (object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (m_AllowSaveOnDialogClose && ! m_ImageListBox.AreAllItemsSaved ())
			{
				DialogResult res = MessageBox.Show 
										(this,
										 TemplateExtensionManager.GetLocalizedString ("MSG_SaveStyleChangesPrompt"),
										 TemplateExtensionManager.GetLocalizedString ("CAP_Alert"),
											 MessageBoxButtons.YesNoCancel, 
											 MessageBoxIcon.Asterisk);

				switch (res)
				{
					case DialogResult.Cancel:
					{
						e.Cancel = true;
						break;
					}
					case DialogResult.Yes: // save all?
					{
						m_ToolBar.Parent.SaveAllItems ();
						break;
					}
					case DialogResult.No:
					{
					    m_AllowSaveOnDialogClose = false;
						break;
					}
				}
			}
		}
		
		
		private void HandleDialogDestroyed (object sender, EventArgs e)
		{
		   m_ImageListBox.ClearPropertyGrid ();
		   DialogClosing ();
		}

		// Constructor
		public DetailSymbolDialog (AddIn addin)
		{
           bool Ok = false;
           try
           {
               m_Addin = addin;

               // by default let the System Save changes dialog come up
               // if the user clicked the detail styles settings tool
               m_AllowSaveOnDialogClose = true;

               // Initialize form
               InitializeComponent();

               // Disable maximize box
               MaximizeBox = false;

               m_ImageListBox.Initialize (m_ToolBar);

               // Load the current list
               m_ImageListBox.Load (false);

               //Load menubar.
               m_MenuStrip.Load();

              m_MenuStrip.LoadDgnLibMenuItems();

			   HandleDestroyed += new EventHandler(HandleDialogDestroyed);
               this.Closing += new System.ComponentModel.CancelEventHandler(OnClosing);
               AttachAsTopLevelForm (addin, true, "DetailingSymbol-StyleTemplates");
			   SetHelpInfo (MdlConfigVar.GetExpandedConfigVar ("_USTN_HELPNAMESPACE"),
							MdlConfigVar.GetExpandedConfigVar ("_USTN_HELPTAG_DETAILINGSTYLES"));

			   m_PropertiesGroupBox.Text = DetailSymbolExtender.GetString (m_PropertiesGroupBox.Text);
			   this.Text = DetailSymbolExtender.GetString ("Title_DefineDetailSymbolProperties");

			  TemplateExtensionManager.ECXDataTreeEditDialogs.Add (this);
               Ok = true;
           }
           finally
           {
               if (!Ok)
                   Dispose(true);
           }
		}
        

#region IECXDataTreeEditDialogs
	virtual public void DesignFileOpened ()
	{
		m_AllowSaveOnDialogClose = true;
        m_MenuStrip.LoadDgnLibMenuItems ();
		m_ImageListBox.SelectedItems.Clear ();
		this.Show ();
		m_ToolBar.EnableTools ();
	}

	virtual public void DesignFileClosing ()
	{
		m_ImageListBox.SelectedItems.Clear ();
		this.Hide ();
		m_ImageListBox.ClearPropertyGrid (); 
		m_AllowSaveOnDialogClose = false;
	}

	virtual public void DialogClosing ()
	{
		TemplateExtensionManager.ECXDataTreeEditDialogs.Remove (this);
		DetailSymbolExtender.Instance.Dialog = null;
	}

	/// <summary>
	/// Turns off any grid data change event processing and really only for the tree we are editing
	/// </summary>
	virtual public void ClearPropertyGridInstanceChangeProcessing (ECXDataTree	dataTree)
	{
		if (dataTree == DetailSymbolExtender.DataTree)
		{
			m_ImageListBox.ClearPropertyGrid ();
		}
	}

// This event is sent when File has been modified by other sessions
	virtual public void RefreshTreeData (ECXDataTree	dataTree)
	{
		if (dataTree == DetailSymbolExtender.DataTree)
		{
			m_ImageListBox.Load (true);
		}
	}

// This event is sent when File has been modified by another session
	virtual public void RefreshPropertyGridData (ECXDataTree	dataTree)
	{
		if (dataTree == DetailSymbolExtender.DataTree)
		{
			// Refresh content from file
			m_ImageListBox.SyncyPropertyGridData ();
		}
	}

	virtual public void EnablePropertyGridInstanceChangeProcessing (ECXDataTree	dataTree, bool enable, IECPropertyValue changedProperty)
	{
		if (dataTree == DetailSymbolExtender.DataTree && null != m_ImageListBox.PropertyGrid)
		{
			m_ImageListBox.PropertyGrid.AllowRefreshes = enable;

			// if we're turning it on, then we need to post an explicit event
			if (enable && null != changedProperty)
			{
				ECPropertyValueChangedEventArgs args 
						= new ECPropertyValueChangedEventArgs (changedProperty);

				m_ImageListBox.PropertyGrid.InstanceDataChanged (null, args);
			}
		}
	}

	/// <summary>
	/// If called with a style selected item in the repertoire tree, then this is
	/// not a sufficient criteria to call this because they may have picked the
	/// wrong item to do this on.  Here, if someone invoked it from a right-click
	/// menu on the image item, then it's ok.  otherwise, we need to do
	/// more work.
	/// </summary>
	virtual public void SelectNodeToEdit (ECXDataTreeNode dataNode)
	{
		if (null != dataNode)
		{
			ECXDataTree dataTree1 = dataNode.ParentTree;
			ECXDataTree dataTree2 = DetailSymbolExtender.DataTree;
		}
	}
    #endregion
        
        // Dispose method
		protected override void Dispose (bool disposing) 
		{
			if (disposing) 
			{
				try 
				{
					if (components != null) 
					{
						components.Dispose ();
					}
				}
				finally 
				{
					base.Dispose (true);
				}
			}
            else
			    base.Dispose (false);
		}

		#region Windows Form Designer generated code

		// Initialize dialog contents
		private void InitializeComponent()
		{
			this.m_MenuStrip = new DetailSymbolDialogMenu ();
            this.m_MainPanel = new System.Windows.Forms.Panel ();
			this.m_SplitContainer = new System.Windows.Forms.SplitContainer ();
            this.m_PropertiesPanel = new System.Windows.Forms.Panel ();
            this.m_PropertiesGroupBox = new System.Windows.Forms.GroupBox ();

			// Tools and lists for table text styles
			this.m_ImageListBox = new DetailSymbolStylesListView (this.m_PropertiesPanel);
			this.m_ToolBar = new DetailSymbolToolBar (this.m_ImageListBox);

			this.m_PropertiesPanel.SuspendLayout ();
			this.m_PropertiesGroupBox.SuspendLayout ();
            this.m_MainPanel.SuspendLayout ();
            this.m_SplitContainer.SuspendLayout ();
			this.SuspendLayout ();
			
			this.m_MenuStrip.BackColor = System.Drawing.SystemColors.MenuBar;
			this.m_MenuStrip.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
			this.m_MenuStrip.Location = new System.Drawing.Point (1, 1);
			this.m_MenuStrip.Location = new System.Drawing.Point(1, 1);
			this.m_MenuStrip.Name = "m_MenuStrip";
			this.m_MenuStrip.Size = new System.Drawing.Size (511, 24);
			this.m_MenuStrip.TabIndex = 0;
			this.m_MenuStrip.Text = "m_MenuStrip";

			this.m_MainPanel.Controls.Add (this.m_SplitContainer);
			this.m_MainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_MainPanel.Location = new System.Drawing.Point (1, 25);
			this.m_MainPanel.Name = "m_MainPanel";
			this.m_MainPanel.Padding = new System.Windows.Forms.Padding (3);
			this.m_MainPanel.Size = new System.Drawing.Size (511, 391);
			this.m_MainPanel.TabIndex = 1;

			this.m_SplitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_SplitContainer.Location = new System.Drawing.Point (3, 3);
			this.m_SplitContainer.Name = "m_SplitContainer";
			this.m_SplitContainer.Size = new System.Drawing.Size (505, 385);
			this.m_SplitContainer.SplitterDistance = 168;
			this.m_SplitContainer.TabIndex = 0;

			this.m_PropertiesGroupBox.Controls.Add (this.m_PropertiesPanel);
			this.m_PropertiesGroupBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_PropertiesGroupBox.Location = new System.Drawing.Point (6, 6);
			this.m_PropertiesGroupBox.Name = "m_PropertiesGroupBox";
			this.m_PropertiesGroupBox.Size = new System.Drawing.Size (438, 443);
			this.m_PropertiesGroupBox.TabIndex = 0;
			this.m_PropertiesGroupBox.TabStop = false;
			this.m_PropertiesGroupBox.Text = "LABEL_Properties";

			this.m_PropertiesPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_PropertiesPanel.DockPadding.All = 6;
			this.m_PropertiesPanel.Location = new System.Drawing.Point (3, 16);
			this.m_PropertiesPanel.Name = "m_PropertiesPanel";
			this.m_PropertiesPanel.Size = new System.Drawing.Size (432, 424);
			this.m_PropertiesPanel.TabIndex = 0;

			this.m_ImageListBox.Location = new System.Drawing.Point (0, 25);
			this.m_ImageListBox.Name = "m_ImageListBox";
			this.m_ImageListBox.Size = new System.Drawing.Size (218, 380);
			this.m_ImageListBox.TabIndex = 1;

			this.m_ToolBar.Location = new System.Drawing.Point (0, 0);
			this.m_ToolBar.Size = new System.Drawing.Size (215, 25);
			this.m_ToolBar.TabIndex = 0;

			this.m_SplitContainer.Panel1.Controls.Add (this.m_ImageListBox);
			this.m_SplitContainer.Panel1.Controls.Add (this.m_ToolBar);
			this.m_SplitContainer.Panel2.Controls.Add (this.m_PropertiesGroupBox);

			this.AutoScaleDimensions = new System.Drawing.SizeF (6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size (513, 417);
			this.Controls.Add (this.m_MainPanel);
			this.Controls.Add (this.m_MenuStrip);
			this.MainMenuStrip = m_MenuStrip;
			this.Name = "DetailSymbolDialog";
			this.Padding = new System.Windows.Forms.Padding (1);
			this.Text = "Define Detail Symbol Properties";

			this.m_PropertiesPanel.ResumeLayout (false);
			this.m_PropertiesGroupBox.ResumeLayout (false);
            this.m_MainPanel.ResumeLayout (false);
            this.m_SplitContainer.ResumeLayout (false);
			this.ResumeLayout (false);
			this.PerformLayout ();
			}
		#endregion
	}
}
