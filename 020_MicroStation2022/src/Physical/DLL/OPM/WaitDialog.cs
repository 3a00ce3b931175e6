/*
 * Shows one line of centered text in a small window at the middle of the screen.
 * SetInformationSting replaces the text and repaints it at once.
 */
using System.Windows.Forms;

namespace Bentley.Plant.Utilities
{
    /// <summary>
    /// Modeless window telling the user what a long operation is doing.
    /// </summary>
    public class WaitDialog : Form
    {
        private Label lbl_Information;

        public WaitDialog()
        {
            lbl_Information = new Label();
            lbl_Information.Dock = DockStyle.Fill;
            lbl_Information.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.Controls.Add(lbl_Information);
            this.ClientSize = new System.Drawing.Size(360, 80);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.StartPosition = FormStartPosition.CenterScreen;
            // Without a control box the user has no close button, so the caller closes the window.
            this.ControlBox = false;
        }

        public void SetInformationSting(string information)
        {
            lbl_Information.Text = information;
            // Refresh repaints the label at once, so the text appears even while the caller's work
            // keeps messages from being processed.
            lbl_Information.Refresh();
        }
    }
}
