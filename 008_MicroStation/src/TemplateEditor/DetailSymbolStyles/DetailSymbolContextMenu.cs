/*
 * Builds the right-click menu of the detail symbol style list view anew each time it opens, and
 * sends clicks back to that list view. The constructor only stores the list view and sets the
 * renderer; Initialize must be called afterwards to hook the Opening event, or the menu never gets
 * items. HandleOpening clears the items and adds Activate, any extension entries converted from
 * old-style MenuItems, then New, Copy, Delete, Rename and Save, each enabled by asking the list
 * view. HandleContextMenuClick compares the sender with the item fields from the latest opening to
 * choose the list view action.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Bentley.ECObjects;
using Bentley.ECObjects.Instance;
using Bentley.MicroStation.WinForms;
using Bentley.Internal.MicroStation.Elements;

namespace Bentley.MicroStation.Templates.Support
{
    public class DetailSymbolContextMenu : ContextMenuStrip
    {        
        /// <summary>
        /// Each of these six items is recreated on every opening and stays null until the first
        /// one; click dispatch compares senders against them by reference.
        /// </summary>
        private ToolStripMenuItem m_NewStyleTemplateMenuItem;
        private ToolStripMenuItem m_CopyStyleTemplateMenuItem;
        private ToolStripMenuItem m_DeleteStyleTemplateMenuItem;
        private ToolStripMenuItem m_RenameStyleTemplateMenuItem;
        private ToolStripMenuItem m_SaveStyleTemplateMenuItem;
        private ToolStripMenuItem m_ActivateStyleMenuItem;
        /// <summary>
        /// Owning list view, read through the Parent property; every enable state and every action
        /// goes through it.
        /// </summary>
        DetailSymbolStylesListView m_Parent;

        #region Initialization and Dispose
        
        /// <summary>
        /// The constructor does not call this, so without it HandleOpening never runs and the menu
        /// stays empty. Calling it twice runs HandleOpening twice per opening, and the Clear at its
        /// start leaves only the second build.
        /// </summary>
        public void Initialize ()
        {
            // Add new event handlers
            this.Opening += new CancelEventHandler( HandleOpening );
        }

        public DetailSymbolContextMenu (DetailSymbolStylesListView Parent)
        :
            base()
        {
            // Set only after every step has succeeded; if a step throws, the finally block
            // disposes the half-built menu before the exception propagates.
            bool success = false;
            try
            {
                this.m_Parent = Parent;

                this.m_NewStyleTemplateMenuItem      = null;
                this.m_CopyStyleTemplateMenuItem     = null;
                this.m_DeleteStyleTemplateMenuItem   = null;
                this.m_SaveStyleTemplateMenuItem     = null;
                this.m_RenameStyleTemplateMenuItem   = null;
                this.m_ActivateStyleMenuItem         = null;
                
                this.Renderer = BentleyToolStripProfessionalRenderer.SharedInstance;
                success = true;
            }

            finally
            {
                if (!success)
                    Dispose(true);
            }
        }
        #endregion Initialization and Dispose

        #region GUI Helpers

        /// <summary>
        /// Recursively turns an old-style MenuItem tree into ToolStrip items appended to
        /// toolStripItems. A parent becomes an item with the same text and enabled state, and its
        /// drop-down is filled by recursion. Text exactly "-" becomes a separator. Any other item
        /// becomes a leaf that keeps the old MenuItem in Tag and forwards clicks to it. An empty
        /// collection adds nothing.
        /// </summary>
        void AddPropertyGridMenuItems(ToolStripItemCollection toolStripItems, Menu.MenuItemCollection menuItems)
        {
            ToolStripMenuItem item = null;
            EventHandler genericHandler = new EventHandler( HandleOldMenuItemClick );
            
            foreach (MenuItem oldItem in menuItems)
            {
                item = null;
                if( oldItem.IsParent )  // create a submenu
                {
                    item = new ToolStripMenuItem( oldItem.Text );
                    item.Enabled = oldItem.Enabled;
                    AddPropertyGridMenuItems( item.DropDownItems, oldItem.MenuItems );
                    toolStripItems.Add( item );
                }
                else if (oldItem.Text.Equals("-"))  // just add a separator
                    toolStripItems.Add(new ToolStripSeparator());
                else // just add a simple menu item that will perform the old menu item's click handler if the new menu item is clicked
                {
                    item = new ToolStripMenuItem(oldItem.Text, null, genericHandler);
                    item.Tag = oldItem;
                    toolStripItems.Add(item);
                    item.Enabled = oldItem.Enabled;
                }
            }
        }
        #endregion GUI Helpers

        #region Event Handlers
        
        /// <summary>
        /// With no list items selected, the menu is cleared, left empty, and e.Cancel is not
        /// touched. Otherwise Activate always comes first. Extension entries registered under
        /// "DetailSymbolParams_Editor" for the list view's property grid follow, but only when no
        /// selected item is read-only. Then come New and Copy, Delete and Rename, and Save, grouped
        /// by separators.
        /// </summary>
        void HandleOpening(Object sender, CancelEventArgs e)
        {
            EventHandler clickHandler;
            Size contextMenuIconSize = new Size(16, 16);
            Image img;
            bool anySelectedItemReadOnly;

            // Clearing first drops the previous opening's items, so the item fields always refer
            // to what is on screen.
            this.Items.Clear();
            if (Parent.SelectedItems.Count >= 1)
            {
                anySelectedItemReadOnly = Parent.AnySelectedItemReadOnly();
            
                clickHandler = new EventHandler(HandleContextMenuClick);
                              
                // Activate Style
                img = IconUtils.GetImageByNameAndSize("ActiveStyle", contextMenuIconSize, IconStyle.Normal);
                m_ActivateStyleMenuItem = new ToolStripMenuItem(GetString("MENU_ActivateDetailingStyle"), img, clickHandler);
                m_ActivateStyleMenuItem.Enabled = Parent.GetEnableValue("Activate");
                this.Items.Add(m_ActivateStyleMenuItem);

                if (!anySelectedItemReadOnly)
                {
                    // Old-style context menu items
                    MenuItem tmp = new MenuItem();
                    // The throwaway MenuItem only acts as a container, so extensions can fill an
                    // old-style MenuItemCollection that is then converted.
                    TemplateExtensionManager.Instance.CollectMenuEntries(tmp.MenuItems, "DetailSymbolParams_Editor", Parent.PropertyGrid);
                    AddPropertyGridMenuItems(Items, tmp.MenuItems);
                    // Activate is always item 0, so a count above 1 means extension entries were
                    // added. Activate plus two entries gives 3, and a separator follows; Activate
                    // alone gives 1, and none is added.
                    if (Items.Count > 1)
                    {
                        this.Items.Add(new ToolStripSeparator());
                    }
                }

                // New Style
                img = IconUtils.GetImageByNameAndSize("New", contextMenuIconSize, IconStyle.Normal);
                m_NewStyleTemplateMenuItem = new ToolStripMenuItem(GetString("MENU_New"), img, clickHandler);
                m_NewStyleTemplateMenuItem.Enabled = Parent.GetEnableValue("New");
                this.Items.Add(m_NewStyleTemplateMenuItem);
        
                // Copy Style
                img = IconUtils.GetImageByNameAndSize("ClipboardCopy", contextMenuIconSize, IconStyle.Normal);
                m_CopyStyleTemplateMenuItem = new ToolStripMenuItem(GetString("MENU_Copy"), img, clickHandler);
                m_CopyStyleTemplateMenuItem.Enabled = Parent.GetEnableValue("Copy");
                this.Items.Add(m_CopyStyleTemplateMenuItem);

                // Separator
                this.Items.Add(new ToolStripSeparator());

                // Delete Style
                img = IconUtils.GetImageByNameAndSize("Delete", contextMenuIconSize, IconStyle.Normal);
                m_DeleteStyleTemplateMenuItem = new ToolStripMenuItem(GetString("MENU_Delete"), img, clickHandler);
                m_DeleteStyleTemplateMenuItem.Enabled = Parent.GetEnableValue("Delete");
                this.Items.Add(m_DeleteStyleTemplateMenuItem);

                // Rename Style
                m_RenameStyleTemplateMenuItem = new ToolStripMenuItem(GetString("MENU_Rename"), null, clickHandler);
                m_RenameStyleTemplateMenuItem.Enabled = Parent.GetEnableValue("Rename");
                this.Items.Add(m_RenameStyleTemplateMenuItem);

                // Separator 
                this.Items.Add(new ToolStripSeparator());

                // Save Style
                img = IconUtils.GetImageByNameAndSize("Save", contextMenuIconSize, IconStyle.Normal);
                m_SaveStyleTemplateMenuItem = new ToolStripMenuItem(GetString("MENU_Save"), img, clickHandler);
                m_SaveStyleTemplateMenuItem.Enabled = Parent.GetEnableValue("Save");
                this.Items.Add(m_SaveStyleTemplateMenuItem);

                this.ResumeLayout();

                e.Cancel = false;
            }
        }

        /// <summary>
        /// Runs the old MenuItem kept in Tag, so the extension's own Click handler fires; items
        /// without a Tag do nothing.
        /// </summary>
        void HandleOldMenuItemClick(object sender, EventArgs e)
        {
            ToolStripMenuItem item = sender as ToolStripMenuItem;
            if (null != item.Tag)
                (item.Tag as MenuItem).PerformClick();
        }
        
        /// <summary>
        /// At most one branch runs, and a sender that matches none does nothing. Activate first
        /// saves the selection, but only when the list view reports Save as enabled, and then
        /// activates.
        /// </summary>
        void HandleContextMenuClick (Object sender, EventArgs e)
        {
            if (sender == m_NewStyleTemplateMenuItem)
            {
                Parent.CreateStyleListViewItem();
                return;
            }

            if (sender == m_CopyStyleTemplateMenuItem)
            {
                Parent.CopySelectedItem();
                return;
            }

            if (sender == m_RenameStyleTemplateMenuItem)
            {
                Parent.BeginSelectedItemRename();
                return;
            }

            if (sender == m_DeleteStyleTemplateMenuItem)
            {
                Parent.DeleteSelectedItems();
                return;
            }

            if (sender == m_SaveStyleTemplateMenuItem)
            {
                Parent.SaveSelectedItems();
                return;       
            }

            if (sender == m_ActivateStyleMenuItem)
            {
                if (Parent.GetEnableValue("Save"))
                    Parent.SaveSelectedItems();

                Parent.ActivateStyle();
            }
        }
        #endregion Event Handlers
        
        #region Methods

        /// <summary>
        /// Menu text comes from TemplateExtensionManager by resource key.
        /// </summary>
        string GetString (string key)
        {
            return TemplateExtensionManager.GetLocalizedString(key);
        }
        #endregion Methods
        
        #region Properties

        /// <summary>
        /// This has the same name as the inherited Control.Parent, so inside this class Parent
        /// means the list view given to the constructor.
        /// </summary>
        DetailSymbolStylesListView Parent
        {
            get
            {
                return m_Parent;
            }
        }
        #endregion Properties
    }
}
