using System.Drawing;
using System.Windows.Forms;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.UI;

namespace Bentley.Properties.PropertyForms
{
	/// <summary>
	/// A modal form showing the properties of an instance list set in a property pane, with OK and Cancel
	/// (the annotation-link editor edits a link's properties in it).
	/// </summary>
	public class GenericPropertyForm : Form
	{
		ECPropertyPane m_pane;

		public GenericPropertyForm(ECInstanceListSet instanceListSet, int width, int height)
		{
			ClientSize = new Size(width, height);
			FormBorderStyle = FormBorderStyle.SizableToolWindow;
			StartPosition = FormStartPosition.CenterParent;

			m_pane = new ECPropertyPane();
			m_pane.SetInstanceListSet(instanceListSet);
			m_pane.Dock = DockStyle.Fill;

			Button ok = new Button();
			ok.Text = PropertyManager.GetLocalizedString("OK") ?? "OK";
			ok.DialogResult = DialogResult.OK;
			Button cancel = new Button();
			cancel.Text = PropertyManager.GetLocalizedString("Cancel") ?? "Cancel";
			cancel.DialogResult = DialogResult.Cancel;

			FlowLayoutPanel buttons = new FlowLayoutPanel();
			buttons.Dock = DockStyle.Bottom;
			buttons.FlowDirection = FlowDirection.RightToLeft;
			buttons.AutoSize = true;
			buttons.Controls.Add(cancel);
			buttons.Controls.Add(ok);

			Controls.Add(m_pane);
			Controls.Add(buttons);
			AcceptButton = ok;
			CancelButton = cancel;
		}
	}
}
