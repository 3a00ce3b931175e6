// Stand-in for Bentley.Internal.MicroStation.Session (MicroStation host API): the running session; a capability is
// enabled unless the design file says "config CAPABILITY_<number> = false".
// Internal, visible to the parts named below: code that imports both this namespace and HostStandIn (the host
// stand-in's own Session) would otherwise find "Session" ambiguous. Stub files in this namespace write HostStandIn.Session.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Bentley.PropertyManager")]

namespace Bentley.Internal.MicroStation
{
    internal class Session
    {
        public static Session Instance { get; } = new Session();

        public bool IsCapabilityEnabled(int capability) =>
            !(HostStandIn.Session.ActiveFile.ConfigVariables.TryGetValue("CAPABILITY_" + capability, out var value) && value.Trim().ToLowerInvariant() == "false");
    }
}
