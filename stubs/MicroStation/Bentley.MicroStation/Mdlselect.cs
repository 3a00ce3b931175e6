// Stand-in for Bentley.MicroStation.Mdlselect (MicroStation host API, mdlSelect_* functions): the selection set of
// the host stand-in (HostStandIn.Session.SelectionSet).
namespace Bentley.MicroStation
{
    public static class Mdlselect
    {
        public static int mdlSelect_freeAll()
        {
            HostStandIn.Session.SelectionSet.Clear();
            return 0;
        }
    }
}
