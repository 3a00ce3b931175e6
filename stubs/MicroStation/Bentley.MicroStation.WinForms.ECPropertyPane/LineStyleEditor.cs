// Stand-in for Bentley.MicroStation.WinForms.ECPropertyPane.LineStyleEditor (MicroStation property pane): picks one of the standard line styles 0-7.
namespace Bentley.MicroStation.WinForms.ECPropertyPane
{
    public class LineStyleEditor : BaseRangePropertyValueEditor
    {
        public LineStyleEditor() : base(null, 0, 7, 1, 1) { }
    }
}
