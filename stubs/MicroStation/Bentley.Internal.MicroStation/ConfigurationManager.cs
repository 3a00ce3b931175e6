// Stand-in for Bentley.Internal.MicroStation.ConfigurationManager (MicroStation host API): configuration variables,
// here those of the host stand-in's open design file.
using HostStandIn;

namespace Bentley.Internal.MicroStation
{
    public static class ConfigurationManager
    {
        /// <summary>The variable's value, or null where it is not defined.</summary>
        public static string GetVariable(string name) =>
            HostStandIn.Session.ActiveFile.ConfigVariables.TryGetValue(name, out var value) ? value : null;
    }
}
