// Stand-in for Bentley.UI.Controls.WinForms.GroupPanel.GroupPanel (Bentley UI control library): a panel that holds a
// group of controls inside a GroupPanelContainer.
using System.Windows.Forms;

namespace Bentley.UI.Controls.WinForms.GroupPanel
{
    public class GroupPanel : Panel
    {
    }
}
