// Stand-in for Bentley.Internal.MicroStation.Session (MicroStation host API): the running session; a capability is
// enabled unless the design file says "config CAPABILITY_<number> = false". Built into 010's assembly, internal to it: a
// public type of that name would make "Session" ambiguous (or hide HostStandIn.Session) in code that imports both namespaces.
namespace Bentley.Internal.MicroStation
{
    internal class Session
    {
        public static Session Instance { get; } = new Session();

        public bool IsCapabilityEnabled(int capability) =>
            !(HostStandIn.Session.ActiveFile.ConfigVariables.TryGetValue("CAPABILITY_" + capability, out var value) && value.Trim().ToLowerInvariant() == "false");

        public bool IsCapabilityEnabled(Capability capability) => IsCapabilityEnabled((int)capability);

        /// <summary>The command the next undo mark belongs to ("" for none).</summary>
        public string CurrentCommandName { get; private set; } = string.Empty;

        public void SetCurrentCommandName(string name) => CurrentCommandName = name ?? string.Empty;

        /// <summary>Starts a new group of changes undone together, named by the current command.</summary>
        public void SetUndoMark() => new UndoMark(CurrentCommandName, false);
    }
}
