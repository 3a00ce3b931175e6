// Stand-in for Bentley.MicroStation.WinForms.ECPropertyPane.WeightEditor (MicroStation property pane): edits an element's
// line weight with the range editor.
namespace Bentley.MicroStation.WinForms.ECPropertyPane
{
    public class WeightEditor : BaseRangePropertyValueEditor
    {
        public WeightEditor() : base(null, 0, 31, 1, 1) { }
    }
}
