// Stand-in for Bentley.MicroStation.WinForms.ECPropertyPane.PopupArrayEditor (MicroStation property pane): edits an
// array property; the stand-in leaves the value as it is (no drop-down).
using Bentley.ECObjects.UI;

namespace Bentley.MicroStation.WinForms.ECPropertyPane
{
    public class PopupArrayEditor : ECPropertyUITypeEditor
    {
    }
}
