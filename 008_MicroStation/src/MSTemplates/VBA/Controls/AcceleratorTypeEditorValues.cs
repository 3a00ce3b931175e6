using System;

namespace Bentley.MicroStation.Templates.Support
{
    public partial class AcceleratorTypeEditor
    {
        public partial class AcceleratorTypeEditorControl
        {
            // Shows the accelerator (key character in the low byte, Ctrl 0x0800, Alt 0x0400, Shift 0x1000) in the controls.
            private void InitValues (int value)
            {
                m_AcceleratorValue = value;
                CtrlToggle.Checked = 0 != (value & 0x0800);
                AltToggle.Checked = 0 != (value & 0x0400);
                ShiftToggle.Checked = 0 != (value & 0x1000);
                AccelTextBox.Text = 0 != (value & 0xFF) ? ((char)(value & 0xFF)).ToString () : string.Empty;
            }

            // Whether a listed assignment already uses the accelerator.
            private bool DuplicateAcceleratorValue (int accelerator)
            {
                string text = ToolBoxManager.ConvertAcceleratorToString (accelerator);
                foreach (System.Windows.Forms.ListViewItem item in AssignmentListView.Items)
                    if (item.Text == text)
                        return true;
                return false;
            }
        }
    }
}
