// Stand-in for Bentley.Interop.MicroStationDGN.MsdDrawingMode (MicroStation COM automation): how an element is drawn.
namespace Bentley.Interop.MicroStationDGN
{
    public enum MsdDrawingMode
    {
        msdDrawingModeNormal = 0,
    }
}
