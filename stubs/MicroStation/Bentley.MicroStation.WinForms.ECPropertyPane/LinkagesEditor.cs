// Stand-in for Bentley.MicroStation.WinForms.ECPropertyPane.LinkagesEditor (MicroStation property pane): shows an
// element's linkages; the stand-in leaves the value as it is.
using Bentley.ECObjects.UI;

namespace Bentley.MicroStation.WinForms.ECPropertyPane
{
    public class LinkagesEditor : ECPropertyUITypeEditor
    {
    }
}
