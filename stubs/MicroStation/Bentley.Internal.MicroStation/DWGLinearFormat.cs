// Stand-in for Bentley.Internal.MicroStation.DWGLinearFormat (MicroStation host API): the DWG linear unit formats (AutoCAD LUNITS).
namespace Bentley.Internal.MicroStation
{
    public enum DWGLinearFormat
    {
        Scientific = 1, Decimal = 2, Engineering = 3, Architectural = 4, Fractional = 5,
    }
}
