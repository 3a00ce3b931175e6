using System.Windows.Forms;

namespace Bentley.MicroStation.WinForms
{
    /// <summary>
    /// The Form that Adapter extends with the ability to attach to MicroStation.
    /// </summary>
    public class TraceForm : Form
    {
    }
}
