// Stand-in for Bentley.Internal.MicroStation.SelectionSet (MicroStation host API): walks the host stand-in's
// selection set.
using Bentley.Internal.MicroStation.Elements;
using HostStandIn;

namespace Bentley.Internal.MicroStation
{
    public class SelectionSet
    {
        int index = -1;

        public bool MoveNext() => ++index < HostStandIn.Session.SelectionSet.Count;
        public Element Current => index >= 0 && index < HostStandIn.Session.SelectionSet.Count ? Element.FromRecord(HostStandIn.Session.SelectionSet[index]) : null;
        public void Reset() => index = -1;
        public static int Count => HostStandIn.Session.SelectionSet.Count;
    }
}
