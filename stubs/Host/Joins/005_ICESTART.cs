// Joins 005_ICESTART's tracing to the host: MicroStation applications write debug output with Utils.TraceString
// (008's tool box code does when its debug entries are on). "host trace TEXT" traces TEXT as the next numbered trace.
using Bentley.MicroStation.WinForms;
using HostStandIn;

namespace Host.Joins
{
    public static class WinFormsJoin
    {
        [HostKeyin("host trace")]
        public static void Trace(string unparsed) => Utils.TraceString(null, unparsed.Trim());
    }
}
