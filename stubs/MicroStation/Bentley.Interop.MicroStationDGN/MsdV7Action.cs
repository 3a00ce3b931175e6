// Stand-in for Bentley.Interop.MicroStationDGN.MsdV7Action (MicroStation COM automation): what to do when a V7 design
// file is opened.
namespace Bentley.Interop.MicroStationDGN
{
    public enum MsdV7Action
    {
        msdV7ActionUpgradeToV8 = 2,
    }
}
