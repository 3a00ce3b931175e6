// Stand-in for Bentley.MicroStation.WinForms.ECPropertyPane.ScaleEditor (MicroStation property pane): edits a scale factor.
namespace Bentley.MicroStation.WinForms.ECPropertyPane
{
    public class ScaleEditor : BaseRangePropertyValueEditor
    {
        public ScaleEditor() : base(null, 0, 1000000, 1, 1) { }
    }
}
