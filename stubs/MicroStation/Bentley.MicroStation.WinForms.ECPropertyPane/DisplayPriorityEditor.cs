// Stand-in for Bentley.MicroStation.WinForms.ECPropertyPane.DisplayPriorityEditor (MicroStation property pane): edits an element's
// display priority with the range editor.
namespace Bentley.MicroStation.WinForms.ECPropertyPane
{
    public class DisplayPriorityEditor : BaseRangePropertyValueEditor
    {
        public DisplayPriorityEditor() : base(null, -500, 500, 1, 1) { }
    }
}
