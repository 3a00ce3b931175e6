// Stand-in for Bentley.Interop.MicroStationDGN.MsdTextJustification (MicroStation COM automation): text justification.
namespace Bentley.Interop.MicroStationDGN
{
    public enum MsdTextJustification
    {
        msdTextJustificationCenterCenter = 7,
    }
}
