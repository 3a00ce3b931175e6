// Stand-in for Bentley.MicroStation.WinForms.ECPropertyPane.TransparencyEditor (MicroStation property pane): edits an element's
// transparency, in percent with the range editor.
namespace Bentley.MicroStation.WinForms.ECPropertyPane
{
    public class TransparencyEditor : BaseRangePropertyValueEditor
    {
        public TransparencyEditor() : base(null, 0, 100, 1, 1) { }
    }
}
