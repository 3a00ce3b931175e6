// Stand-in for Bentley.Internal.MicroStation.Session (MicroStation host API): the running session; a capability is
// enabled unless the design file says "config CAPABILITY_<number> = false".
// Internal, visible to the parts named below: code that imports both this namespace and HostStandIn (the host
// stand-in's own Session) would otherwise find "Session" ambiguous. Stub files in this namespace write HostStandIn.Session.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Bentley.PropertyManager")]
[assembly: InternalsVisibleTo("Bentley.MicroStation.Templates.Support")]

namespace Bentley.Internal.MicroStation
{
    internal class Session
    {
        public static Session Instance { get; } = new Session();

        public bool IsCapabilityEnabled(int capability) =>
            !(HostStandIn.Session.ActiveFile.ConfigVariables.TryGetValue("CAPABILITY_" + capability, out var value) && value.Trim().ToLowerInvariant() == "false");

        /// <summary>Where a queued key-in comes from.</summary>
        public enum InputSource { Unassigned, Tools, ApplicationMenu }

        /// <summary>The graphics are up once a design file is open (the stand-in always has one).</summary>
        public bool IsGraphicsInitialized => HostStandIn.Session.ActiveFile != null;

        public string GetActiveFileName() => HostStandIn.Session.ActiveFile.Path;

        public bool IsMasterFile3D() => new ModelReference(HostStandIn.Session.ActiveModel).Is3D;

        /// <summary>Runs the key-in as the host's command line does (queued key-ins run at once here).</summary>
        public void EnqueueKeyinFrom(string keyin, InputSource source) => HostStandIn.Session.RunKeyin(keyin);

        public void NewDesignFile(string fileName) => HostStandIn.Session.OpenDesignFile(fileName);

        /// <summary>
        /// Does nothing in this stub; the host processes pending dependency updates here.
        /// </summary>
        public void ProcessDependencies() { }

        /// <summary>
        /// Does nothing in this stub; the host restarts the active command.
        /// </summary>
        public void RestartCurrentCommand() { }

        public int PreferredTaskIconWidth => 24;

        public int PreferredTaskIconHeight => 24;
    }
}
