// Stand-in for Bentley.UI.Controls.WinForms.ToolBoxToolStrip (Bentley UI controls): a tool strip laid out as a toolbox.
using System.Windows.Forms;

namespace Bentley.UI.Controls.WinForms
{
    public class ToolBoxToolStrip : ToolStrip
    {
    }
}
