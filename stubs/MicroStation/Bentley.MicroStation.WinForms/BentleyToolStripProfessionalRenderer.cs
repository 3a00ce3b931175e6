// Stand-in for Bentley.MicroStation.WinForms.BentleyToolStripProfessionalRenderer (MicroStation WinForms support): the
// tool strip renderer of MicroStation's dialogs, shared by every strip; here the WinForms professional renderer.
using System.Windows.Forms;

namespace Bentley.MicroStation.WinForms
{
    public class BentleyToolStripProfessionalRenderer : ToolStripProfessionalRenderer
    {
        public static BentleyToolStripProfessionalRenderer SharedInstance { get; } = new BentleyToolStripProfessionalRenderer();
    }
}
