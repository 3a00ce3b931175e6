// Stand-in for Bentley.Internal.MicroStation.DgnHistoryObject (MicroStation host API): the design history of the
// design file a native file pointer names (Bentley.DgnFile.For; the active file for a null pointer), see DesignHistory.
using System;

namespace Bentley.Internal.MicroStation
{
    public class DgnHistoryObject : DesignHistory
    {
        public unsafe DgnHistoryObject(IntPtr dgnFile)
            : base(Bentley.DgnFile.FileOf((Bentley.DgnFile*)dgnFile) ?? HostStandIn.Session.ActiveFile) { }
    }
}
