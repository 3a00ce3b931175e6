// Stand-in for Bentley.MicroStation.WinForms.ECPropertyPane.LineStyleNameEditor (MicroStation property pane): edits an element's
// line style (the standard styles 0 to 7) with the range editor.
namespace Bentley.MicroStation.WinForms.ECPropertyPane
{
    public class LineStyleNameEditor : BaseRangePropertyValueEditor
    {
        public LineStyleNameEditor() : base(null, 0, 7, 1, 1) { }
    }
}
