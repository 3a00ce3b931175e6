// Stand-in for Bentley.UI.Controls.WinForms.GroupPanel.GroupPanelContainer (Bentley UI control library): the control
// that hosts GroupPanels.
using System.Windows.Forms;

namespace Bentley.UI.Controls.WinForms.GroupPanel
{
    public class GroupPanelContainer : Panel
    {
    }
}
