// Stand-in for Bentley.Internal.MicroStation.MSDistanceLabelOptions (MicroStation host API): which unit labels a distance shows.
namespace Bentley.Internal.MicroStation
{
    public enum MSDistanceLabelOptions
    {
        UseActiveSetting = -1, ShowMasterUnitsLabel = 0, ShowMasterAndSubUnitLabel = 1, ShowSubUnitLabel = 2, ShowMasterUnitsCustomLabel = 3, ShowMasterCustomAndSubUnitCustomLabel = 4, ShowSubUnitCustomLabel = 5,
    }
}
