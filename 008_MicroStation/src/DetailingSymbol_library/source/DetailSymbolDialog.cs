/*
 * Builds the toolbar and the menu strip for the detailing symbol styles dialog.
 * DetailSymbolToolBar creates seven buttons in its constructor, but their clicks are only wired
 * once Initialize runs. Every click goes to one handler, which passes the action to the owning
 * styles list view. The handler then asks that list view which buttons to enable.
 * DetailSymbolDialogMenu builds its File and Utilities menus in Load, and LoadDgnLibMenuItems
 * relies on that layout to rebuild the end of the File menu from the configured DGN library list.
 * Menu commands are not carried out here; each one queues a key-in string on the session.
 */
using System;
using System.Collections.Generic;

using Bentley.MicroStation;
using Bentley.MicroStation.WinForms;
using Bentley.Internal.MicroStation;
using Bentley.Internal.MicroStation.Interop;

using System.Windows.Forms;
using System.Drawing;    // for Drawing.Icon, Drawing.Size
using System.Collections; // for ArrayList
using System.IO;         // used by Directory class method
using System.Runtime.InteropServices;  // for DllImport & StructLayout
using Bentley.UI.Controls.WinForms;


using Bentley.MicroStation.WinForms.ECPropertyPane;
using Bentley.ECObjects.Instance;

namespace Bentley.MicroStation.Templates.Support
{
	/// <summary>
	/// Detailing symbol styles toolbar
	/// </summary>
	public class DetailSymbolToolBar : ToolBoxToolStrip
	{
		// ********************************************
		// * Detailing Symbol (template) style buttons
		// ********************************************
		private System.Windows.Forms.ToolStripButton
			m_ButtonNewStyleTemplate,
			m_ButtonDeleteStyleTemplate,
			m_ButtonSaveStyleTemplate,
			m_ButtonShowDeltaStyleTemplate,
			m_ButtonCopyStyleTemplate,
			m_ButtonUpdateFromLibStyleTemplate,
			m_ButtonActivateStyleTemplate;

		/// <summary>
		/// Gives the localized text for a resource key; LoadButtons passes it to
		/// CustomizeIcons.CreateToolStripButton as each button's label.
		/// </summary>
		string GetString (string key)
		{
		   return TemplateExtensionManager.GetLocalizedString (key);
		}
		/// <summary>
		/// The styles list view this toolbar acts on, set once by the constructor; every action and
		/// every enable state is delegated to it.
		/// </summary>
		private DetailSymbolStylesListView m_Parent;

		/// <summary>
		/// Respond to button press. 
		/// </summary>
		void HandleButtonClick (object sender, System.EventArgs e)
		{
			// Any label edit in progress on the list view is cancelled before the action runs.
			Parent.CancelLabelEdits ();

 			Parent.Select();   // shifting focus back to the listview

			// The button is identified by comparing references with sender. A sender that matches
			// none of the buttons runs no action; only EnableTools below runs.
			if (m_ButtonNewStyleTemplate == sender)
			{
				Parent.CreateStyleListViewItem ();
			}
			else if (m_ButtonSaveStyleTemplate == sender)
			{
				Parent.SaveSelectedItems ();
			}
			else if (m_ButtonDeleteStyleTemplate == sender)
			{
				Parent.DeleteSelectedItems ();
			}
			else if (m_ButtonShowDeltaStyleTemplate == sender)
			{
				Parent.ShowDifference ();
			}
			else if (m_ButtonUpdateFromLibStyleTemplate == sender)
			{
				Parent.UpdateFromLibrary();
			}
			else if (m_ButtonCopyStyleTemplate == sender)
			{
				Parent.CopySelectedItem ();
			}
			else if (m_ButtonActivateStyleTemplate == sender)
			{
				// Activate saves first whenever the list view reports "Save" as enabled. For
				// example, a selected style with unsaved edits is saved and then activated.
				if (Parent.GetEnableValue ("Save"))
				{
					Parent.SaveSelectedItems ();
				}

				Parent.ActivateStyle ();
			}

			// States are recomputed after every click, because an action such as delete or save
			// changes what the list view reports for each key.
			EnableTools ();
		}

		void DisableTools()
		{
			m_ButtonNewStyleTemplate.Enabled	     = false;
			m_ButtonCopyStyleTemplate.Enabled		 = false;
			m_ButtonSaveStyleTemplate.Enabled	     = false;
			m_ButtonDeleteStyleTemplate.Enabled      = false;

			m_ButtonShowDeltaStyleTemplate.Enabled   = false;
			m_ButtonUpdateFromLibStyleTemplate.Enabled   = false;
			m_ButtonActivateStyleTemplate.Enabled    = false;
		}

		// Enable or disable buttons depending on current state
		internal void EnableTools()
		{
			// The toolbar keeps no state of its own. Each button's Enabled value comes from
			// GetEnableValue with a key naming the action, so the list view alone decides; the
			// dialog also calls this when a design file opens.
			m_ButtonNewStyleTemplate.Enabled	     = this.Parent.GetEnableValue ("New");
			m_ButtonDeleteStyleTemplate.Enabled	     = this.Parent.GetEnableValue ("Delete");
			m_ButtonCopyStyleTemplate.Enabled	     = this.Parent.GetEnableValue ("Copy");
			m_ButtonSaveStyleTemplate.Enabled	     = this.Parent.GetEnableValue ("Save");

			m_ButtonShowDeltaStyleTemplate.Enabled   = this.Parent.GetEnableValue ("Difference");
			m_ButtonUpdateFromLibStyleTemplate.Enabled   = this.Parent.GetEnableValue ("UpdateFromLib");
			m_ButtonActivateStyleTemplate.Enabled    = this.Parent.GetEnableValue ("Activate");
		}


		/// <summary>
		/// Only creates the buttons and leaves their Click events unhooked until Initialize. If
		/// LoadButtons throws, Ok stays false and the finally block disposes the partly built
		/// toolbar before the exception propagates.
		/// </summary>
		public DetailSymbolToolBar (DetailSymbolStylesListView parent)
		{
           bool Ok = false;
           try
           {
               m_Parent = parent;
               LoadButtons (); // toolbar for repertoire items
               Ok = true;
           }
           finally
           {
               if (!Ok)
                   Dispose(true);
           }
		}

		/// <summary>
		/// Call once after construction: each call adds HandleButtonClick again to every button,
		/// and each added subscription runs the action once more per click.
		/// </summary>
		public void Initialize ()
		{
			// hook button-click events to handler method
			m_ButtonNewStyleTemplate.Click        += new EventHandler(HandleButtonClick);
			m_ButtonCopyStyleTemplate.Click		  += new EventHandler(HandleButtonClick);
			m_ButtonSaveStyleTemplate.Click       += new EventHandler(HandleButtonClick);
			m_ButtonShowDeltaStyleTemplate.Click  += new EventHandler(HandleButtonClick);
			m_ButtonDeleteStyleTemplate.Click     += new EventHandler(HandleButtonClick);
			m_ButtonUpdateFromLibStyleTemplate.Click += new EventHandler(HandleButtonClick);
			m_ButtonActivateStyleTemplate.Click	  += new EventHandler(HandleButtonClick);

			EnableTools ();
		}

		/// <summary>
		/// Load buttons into toolbar
		/// </summary>
		public void LoadButtons()
		{
			// ********************************************
			// * Detailing Symbol (template) style buttons
			// ********************************************
			m_ButtonNewStyleTemplate
				= CustomizeIcons.CreateToolStripButton (
						"m_ButtonNewStyleTemplate",
						"New",
						GetString ("LABEL_New"));

			m_ButtonCopyStyleTemplate
				= CustomizeIcons.CreateToolStripButton (
						"m_ButtonCopyStyleTemplate",
						"ClipboardCopy",
						GetString ("LABEL_Copy"));

			m_ButtonSaveStyleTemplate
				= CustomizeIcons.CreateToolStripButton (
						"m_ButtonSaveStyleTemplate",
						"Save",
						GetString ("LABEL_Save"));

			m_ButtonDeleteStyleTemplate
				= CustomizeIcons.CreateToolStripButton (
						"m_ButtonDeleteStyleTemplate",
						"Delete",
						GetString ("LABEL_Delete"));

			m_ButtonShowDeltaStyleTemplate
				= CustomizeIcons.CreateToolStripButton (
						"m_ButtonShowDeltaStyleTemplate",
						"LibraryDifferent",
						GetString ("LABEL_ShowDifferences"));

			m_ButtonUpdateFromLibStyleTemplate
				= CustomizeIcons.CreateToolStripButton (
						"m_ButtonUpdateFromLibStyleTemplate",
						"UpdateFromLibrary",
						GetString ("LABEL_UpdateFromLib"));

			// The creation order does not set the display order. AddRange below sets it: New,
			// Save, Copy, separator, Show Differences, Update From Library, separator, Delete,
			// Activate.
			m_ButtonActivateStyleTemplate
				= CustomizeIcons.CreateToolStripButton (
						"m_ButtonActivateStyleTemplate",
						"ActiveStyle",
						GetString ("LABEL_ActivateDetailingStyle"));

			
			// Add all the buttons to the toolbar
			this.Items.AddRange
			(new System.Windows.Forms.ToolStripItem[] { 
														this.m_ButtonNewStyleTemplate,
														this.m_ButtonSaveStyleTemplate,
														this.m_ButtonCopyStyleTemplate,
														new System.Windows.Forms.ToolStripSeparator(),
														this.m_ButtonShowDeltaStyleTemplate,
														this.m_ButtonUpdateFromLibStyleTemplate,
														new System.Windows.Forms.ToolStripSeparator(),
														this.m_ButtonDeleteStyleTemplate,
														this.m_ButtonActivateStyleTemplate
													  }
			);

		}

		/// <summary>
		/// The dialog adds the toolbar to a split container panel, so the inherited Control.Parent
		/// would return that panel. This property hides it, so through a DetailSymbolToolBar
		/// reference Parent gives the list view; the dialog's m_ToolBar.Parent.SaveAllItems relies
		/// on that.
		/// </summary>
		public DetailSymbolStylesListView Parent 
		{ 
			get { return m_Parent; } 
		}


		// Return whether or not saving on close is enabled
		public bool GetSaveStyleTemplateEnabled() 
		{ 
			// Uses the separate "SaveOnClose" key rather than "Save", so the answer can differ
			// from the Save button's state.
			return this.Parent.GetEnableValue ("SaveOnClose");
		}

	}

	/// <summary>
	/// Menus
	/// </summary>
	public class DetailSymbolDialogMenu : MenuStrip
	{
        /// <summary>
        /// Sets only the shared renderer; no menu items exist until Load runs. If the assignment
        /// throws, the menu is disposed in the finally block.
        /// </summary>
        internal DetailSymbolDialogMenu ()
        {
           bool Ok = false;
           try
           {
		      Renderer = BentleyToolStripProfessionalRenderer.SharedInstance;
              Ok = true;
           }
           finally
           {
               if (!Ok)
                   Dispose(true);
           }
        }

		// ********************************************
		// Menus
		// ********************************************
		private ToolStripMenuItem FileMenuItem;
		/// <summary>
		/// HandleMenuClick compares these item fields by reference to choose which key-in to queue.
		/// </summary>
		private ToolStripMenuItem FileImportXMLMenu;
		private ToolStripMenuItem FileExportXMLMenu;
		private ToolStripMenuItem FileImportSettingMenu;
		private ToolStripMenuItem GenerateHTMLReportMenuItem;
		private ToolStripMenuItem ToolsRefreshElementsMenuItem;
		private ToolStripMenuItem ToolsRefreshTemplatesMenuItem;
		private ToolStripMenuItem OpenNamedExpressionEditorMenuItem;
		private ToolStripMenuItem OpenTemplateEditorMenuItem;

		// load initial menu items
		internal void Load()
		{
			// File must stay the first top-level item, with Import and Export as its first two
			// drop-down entries. LoadDgnLibMenuItems keeps indices 0 and 1 and treats everything
			// after them as library entries. Calling Load a second time would add a second File
			// and a second Utilities menu.
			FileMenuItem = new ToolStripMenuItem
				(GetString("MENU_File"));

			Items.Add(FileMenuItem);
            
			ToolStripMenuItem importMenu = new ToolStripMenuItem(GetString ("MENU_Import"));
			FileMenuItem.DropDownItems.Add(importMenu);

			FileImportXMLMenu = new ToolStripMenuItem(GetString ("MENU_Import_XML"), null, HandleMenuClick);
			importMenu.DropDownItems.Add (FileImportXMLMenu);

			ToolStripMenuItem exportMenu = new ToolStripMenuItem(GetString ("MENU_Export"));
			FileMenuItem.DropDownItems.Add(exportMenu);

			FileExportXMLMenu = new ToolStripMenuItem(GetString ("MENU_Export_XML"), null, HandleMenuClick);
			exportMenu.DropDownItems.Add (FileExportXMLMenu);

			ToolStripMenuItem utilitiesMenu = new ToolStripMenuItem(GetString ("MENU_Utilities"));
			utilitiesMenu.DropDownOpening += new EventHandler(HandleUtilitiesMenuOpening);
			Items.Add (utilitiesMenu);

			GenerateHTMLReportMenuItem = new ToolStripMenuItem (GetString ("MENU_GenerateHTMLReport"), null, HandleMenuClick);
			utilitiesMenu.DropDownItems.Add (GenerateHTMLReportMenuItem);
			utilitiesMenu.DropDownItems.Add (new ToolStripSeparator());
			
			OpenTemplateEditorMenuItem = new ToolStripMenuItem (GetString ("MENU_OpenTemplateEditor"), null, HandleMenuClick);
			utilitiesMenu.DropDownItems.Add (OpenTemplateEditorMenuItem);

			OpenNamedExpressionEditorMenuItem = new ToolStripMenuItem (GetString ("MENU_OpenNamedExpressionEditor"), null, HandleMenuClick);
			utilitiesMenu.DropDownItems.Add (OpenNamedExpressionEditorMenuItem);

		}

		// Synch contents with current file port state
		internal void Synch()
		{
			// With no current file, every item is disabled. With a file, export and the HTML
			// report stay enabled, while import and the two editors follow the read-only flag; a
			// read-only file leaves export on and import off. The two items that may be null are
			// checked before use.
			if (null == TemplateExtensionManager.ElementTemplateDataTree.CurrentFile)
			{
				FileImportXMLMenu.Enabled = false;
				FileExportXMLMenu.Enabled = false;
				if (null != FileImportSettingMenu)
					FileImportSettingMenu.Enabled = false;
				GenerateHTMLReportMenuItem.Enabled = false;
				OpenNamedExpressionEditorMenuItem.Enabled = false;
				OpenTemplateEditorMenuItem.Enabled = false;
				
				if (null != ToolsRefreshTemplatesMenuItem)
					ToolsRefreshTemplatesMenuItem.Enabled = false;
			}
			else
			{
				FileExportXMLMenu.Enabled = true;
				GenerateHTMLReportMenuItem.Enabled = true;

				FileImportXMLMenu.Enabled = ! TemplateExtensionManager.ElementTemplateDataTree.CurrentFile.IsReadOnly;
				if (null != FileImportSettingMenu)
					FileImportSettingMenu.Enabled = ! TemplateExtensionManager.ElementTemplateDataTree.CurrentFile.IsReadOnly;
				if (null != ToolsRefreshTemplatesMenuItem)
					ToolsRefreshTemplatesMenuItem.Enabled = ! TemplateExtensionManager.ElementTemplateDataTree.CurrentFile.IsReadOnly;
				OpenTemplateEditorMenuItem.Enabled = ! TemplateExtensionManager.ElementTemplateDataTree.CurrentFile.IsReadOnly;
				OpenNamedExpressionEditorMenuItem.Enabled = ! TemplateExtensionManager.ElementTemplateDataTree.CurrentFile.IsReadOnly;
			}
		}

		// load menu items from _USTN_DGNLIBLIST to the File menu
		internal void LoadDgnLibMenuItems()
		{
			int i; // index into list
			// Removes entries from the end down to index 2, so indices not yet visited stay valid.
			// With five entries it removes 4, 3 and 2, leaving Import and Export; with two or
			// fewer it removes nothing.
			for (i = FileMenuItem.DropDownItems.Count - 1; i > 1; --i)
			{
				FileMenuItem.DropDownItems.RemoveAt (i);
			}

			FileNameList list = new FileNameList ();
			// Starts from the libraries listed in MS_DGNLIBLIST, drops any also listed in
			// _USTN_SYSTEMDGNLIBLIST, and sorts the rest.
			list.LoadUsingCfgVariable ("MS_DGNLIBLIST", true);
			list.RemoveFromListUsingCfgVariable
				("_USTN_SYSTEMDGNLIBLIST", true);
			list.Sort (true);

			foreach (FileName fName in list)
			{
				// The active file is skipped using a case-insensitive comparison, so a path
				// differing only in letter case is still left out. The item text is the full path,
				// which the click handler reads back.
				if (0 != String.Compare (fName.FullName, Session.Instance.GetActiveFileName (), true))
				{
					FileMenuItem.DropDownItems.Add (
						new ToolStripMenuItem (fName.FullName, null, HandleFileOpenDgnlibMenuClick));
				}
			}
		}

        void HandleUtilitiesMenuOpening(object sender, EventArgs e)
        {
            /* no-op */
        }

		void HandleMenuClick(object sender, EventArgs e)
		{
			if (sender == this.FileImportXMLMenu)
			{
				// Each command is sent as a key-in string with Tools as the input source, queued
				// on the session instead of being performed in this handler. A click from any
				// other item does nothing.
				Session.Instance.EnqueueKeyinFrom ("CUSTOMIZE IMPORT DATATREEXML DetailSymbols", Session.InputSource.Tools);
			}
			else if (sender == this.FileExportXMLMenu)
			{
				Session.Instance.EnqueueKeyinFrom ("CUSTOMIZE EXPORT DATATREEXML DetailSymbols", Session.InputSource.Tools);
			}
			else if (sender == this.GenerateHTMLReportMenuItem)
			{
				Session.Instance.EnqueueKeyinFrom ("CUSTOMIZE GENERATEDATATREEREPORT DetailSymbols", Session.InputSource.Tools);
			}
			else if (sender == this.OpenNamedExpressionEditorMenuItem)
			{
				Session.Instance.EnqueueKeyinFrom ("NAMEDEXPRESSION EDIT", Session.InputSource.Tools);
			}
			else if (sender == this.OpenTemplateEditorMenuItem)
			{
				Session.Instance.EnqueueKeyinFrom ("TEMPLATE DIALOG", Session.InputSource.Tools);
			}
		}
        
		void HandleFileOpenDgnlibMenuClick (object sender, EventArgs e)
		{
			// The text of the clicked item is the full library path set in LoadDgnLibMenuItems; it
			// is passed unchanged to Session.NewDesignFile.
			ToolStripMenuItem currentItem=sender as ToolStripMenuItem;

			Session.Instance.NewDesignFile (currentItem.Text);
		}
        
		/// <summary>
		/// Same lookup as the toolbar's helper; every menu caption passes through it.
		/// </summary>
		string GetString (string key)
		{
		   return TemplateExtensionManager.GetLocalizedString (key);
		}
	}
}
