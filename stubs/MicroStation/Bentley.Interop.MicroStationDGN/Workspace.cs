// Stand-in for Bentley.Interop.MicroStationDGN.Workspace (MicroStation COM automation): the configuration variables
// of the active design file stand-in.
using HostStandIn;

namespace Bentley.Interop.MicroStationDGN
{
    public class Workspace
    {
        /// <summary>The variable's value ("" when it is not defined); expand is accepted, values are stored expanded.</summary>
        public string ConfigurationVariableValue(string name, bool expand) =>
            Session.ActiveFile.ConfigVariables.TryGetValue(name, out var value) ? value : "";
    }
}
