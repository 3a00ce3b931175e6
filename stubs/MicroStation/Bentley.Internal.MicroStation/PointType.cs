// Stand-in for Bentley.Internal.MicroStation.PointType (MicroStation host API): what an active point places.
namespace Bentley.Internal.MicroStation
{
    public enum PointType
    {
        Line = 0,
        Cell = 1,
        Character = 2,
        Symbol = 3,
        SymbolText = 4,
    }
}
