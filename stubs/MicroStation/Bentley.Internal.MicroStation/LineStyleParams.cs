// Stand-in for Bentley.Internal.MicroStation.LineStyleParams (MicroStation host API): the line-style modifiers of an
// element; a value counts only where its flag (LSParamsModifiers) is set in modifiers.
namespace Bentley.Internal.MicroStation
{
    public class LineStyleParams
    {
        public uint modifiers;
        public double scale;
        public double dashScale;
        public double gapScale;
        public double startWidth;
        public double endWidth;
        public double distPhase;
        public double fractPhase;
    }
}
