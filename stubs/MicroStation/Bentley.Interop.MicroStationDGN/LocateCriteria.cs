// Stand-in for Bentley.Interop.MicroStationDGN.LocateCriteria (MicroStation COM automation): what a locate may pick;
// the stand-in records whether locked elements are included.
namespace Bentley.Interop.MicroStationDGN
{
    public class LocateCriteria
    {
        public LocateCriteria(bool includeLocked) { IncludeLocked = includeLocked; }

        public bool IncludeLocked { get; }
    }
}
