// Stand-in for Bentley.MicroStation.WinForms.ECPropertyPane.LevelEditor (MicroStation property pane): picks a level by id.
namespace Bentley.MicroStation.WinForms.ECPropertyPane
{
    public class LevelEditor : BaseRangePropertyValueEditor
    {
        public LevelEditor() : base(null, 1, 65535, 1, 1) { }
    }
}
