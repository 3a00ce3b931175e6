// Stand-in for Bentley.Internal.MicroStation.Session (MicroStation host API): the running session; a capability is
// enabled unless the design file says "config CAPABILITY_<number> = false". Internal to this part: a public type of that
// name would make "Session" ambiguous (or hide HostStandIn.Session) in code that imports both namespaces.
namespace Bentley.Internal.MicroStation
{
    internal class Session
    {
        public static Session Instance { get; } = new Session();

        public bool IsCapabilityEnabled(int capability) =>
            !(HostStandIn.Session.ActiveFile.ConfigVariables.TryGetValue("CAPABILITY_" + capability, out var value) && value.Trim().ToLowerInvariant() == "false");
    }
}
