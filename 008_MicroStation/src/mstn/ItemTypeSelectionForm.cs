/*
 * A modal picker that lists the display labels of the given EC classes; the caller reads
 * SelectedItemType after the dialog closes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Bentley.ECObjects.Schema;

namespace Bentley.MicroStation.Templates.Support
{
    /// <summary>
    /// Picks the item type (an EC class) to add to an element template.
    /// </summary>
    internal class ItemTypeSelectionForm : Bentley.MicroStation.WinForms.Adapter
    {
        private readonly ListBox m_itemTypeList = new ListBox ();
        private readonly Button m_okButton = new Button ();
        private readonly Button m_cancelButton = new Button ();
        private readonly List<IECClass> m_itemTypes;

        public ItemTypeSelectionForm (List<IECClass> itemTypes)
        {
            // A null list is treated as empty, so the form shows no choices instead of failing.
            m_itemTypes = itemTypes ?? new List<IECClass> ();
            Text = TemplateExtensionManager.GetLocalizedString ("TITLE_ItemTypeSelection", "Select Item Type");

            m_itemTypeList.Dock = DockStyle.Fill;
            // Labels are added in list order, so a list box index is also an index into
            // m_itemTypes.
            foreach (IECClass itemType in m_itemTypes)
                m_itemTypeList.Items.Add (itemType.DisplayLabel);
            // A double-click closes the form with OK only when an item is selected.
            m_itemTypeList.DoubleClick += (sender, e) => { if (null != SelectedItemType) { DialogResult = DialogResult.OK; Close (); } };

            m_okButton.Text = TemplateExtensionManager.GetLocalizedString ("LABEL_OK", "OK");
            // OK closes the form with OK even when nothing is picked, so SelectedItemType can
            // still be null afterwards.
            m_okButton.DialogResult = DialogResult.OK;
            m_okButton.Dock = DockStyle.Bottom;
            m_cancelButton.Text = TemplateExtensionManager.GetLocalizedString ("LABEL_Cancel", "Cancel");
            m_cancelButton.DialogResult = DialogResult.Cancel;
            m_cancelButton.Dock = DockStyle.Bottom;

            Controls.Add (m_itemTypeList);
            Controls.Add (m_okButton);
            Controls.Add (m_cancelButton);
            // Enter presses OK and Escape presses Cancel.
            AcceptButton = m_okButton;
            CancelButton = m_cancelButton;
        }

        /// <summary>The item type picked, or null.</summary>
        public IECClass SelectedItemType
        {
            // SelectedIndex is -1 when nothing is selected, which gives null.
            get { return m_itemTypeList.SelectedIndex >= 0 ? m_itemTypes[m_itemTypeList.SelectedIndex] : null; }
        }
    }
}
