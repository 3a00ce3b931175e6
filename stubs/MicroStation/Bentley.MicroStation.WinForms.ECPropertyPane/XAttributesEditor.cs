// Stand-in for Bentley.MicroStation.WinForms.ECPropertyPane.XAttributesEditor (MicroStation property pane): shows an
// element's XAttributes; the stand-in leaves the value as it is.
using Bentley.ECObjects.UI;

namespace Bentley.MicroStation.WinForms.ECPropertyPane
{
    public class XAttributesEditor : ECPropertyUITypeEditor
    {
    }
}
