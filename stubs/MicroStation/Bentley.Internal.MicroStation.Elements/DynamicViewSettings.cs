// Stand-in for Bentley.Internal.MicroStation.Elements.DynamicViewSettings (MicroStation host API): how a clip volume
// shows, locates and snaps what lies in front of, behind, on and outside it, and the display style of each.
namespace Bentley.Internal.MicroStation.Elements
{
    public class DynamicViewSettings
    {
        public bool ForwardDisplay { get; set; } = true;
        public bool ForwardLocate { get; set; } = true;
        public bool ForwardSnap { get; set; } = true;
        public string ForwardDisplayStyle { get; set; }
        public bool BackwardDisplay { get; set; } = true;
        public bool BackwardLocate { get; set; } = true;
        public bool BackwardSnap { get; set; } = true;
        public string BackwardDisplayStyle { get; set; }
        public bool CutDisplay { get; set; } = true;
        public bool CutLocate { get; set; } = true;
        public bool CutSnap { get; set; } = true;
        public string CutDisplayStyle { get; set; }
        public bool OutsideDisplay { get; set; } = true;
        public bool OutsideLocate { get; set; } = true;
        public bool OutsideSnap { get; set; } = true;
        public string OutsideDisplayStyle { get; set; }
    }
}
