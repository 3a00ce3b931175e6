// Stand-in for Bentley.Internal.MicroStation.Interop.MdlConfigVar (MicroStation host API): configuration variables,
// here those of the active design-file stand-in ("config NAME = VALUE" lines); $(NAME) references are expanded.
using HostStandIn;

namespace Bentley.Internal.MicroStation.Interop
{
    public static class MdlConfigVar
    {
        /// <summary>The variable's value with its $(NAME) references expanded, or null when it is not defined.</summary>
        public static string GetExpandedConfigVar(string name) =>
            HostStandIn.Session.ActiveFile.ConfigVariables.TryGetValue(name, out var value) ? ExpandConfigVar(value) : null;

        /// <summary>The variable's value as defined, or null.</summary>
        public static string GetUnexpandedConfigVar(string name) =>
            HostStandIn.Session.ActiveFile.ConfigVariables.TryGetValue(name, out var value) ? value : null;

        /// <summary>Expands the $(NAME) references of a text; an undefined variable expands to nothing.</summary>
        public static string ExpandConfigVar(string text) => Bentley.Internal.MicroStation.Environment.ExpandEmbeddedVariables(text);
    }
}
