// Stand-in for Bentley.Internal.MicroStation.Environment (MicroStation host API): the configuration environment;
// variables are the active design-file stand-in's "config NAME = VALUE" lines.
using System.Text.RegularExpressions;
using HostStandIn;

namespace Bentley.Internal.MicroStation
{
    public static class Environment
    {
        /// <summary>The expanded value of a configuration variable, or null when it is not defined.</summary>
        public static bool IsVariableDefined(string name) => HostStandIn.Session.ActiveFile.ConfigVariables.ContainsKey(name);

        public static string ExpandVariable(string name) => Bentley.Internal.MicroStation.Interop.MdlConfigVar.GetExpandedConfigVar(name);

        /// <summary>Replaces each $(NAME) by the variable's (expanded) value; an undefined variable gives nothing.</summary>
        public static string ExpandEmbeddedVariables(string text)
        {
            if (text == null) return null;
            for (int depth = 0; depth < 16 && text.Contains("$("); depth++)
                text = Regex.Replace(text, @"\$\(([^)]*)\)", m => HostStandIn.Session.ActiveFile.ConfigVariables.TryGetValue(m.Groups[1].Value, out var value) ? value : "");
            return text;
        }
    }
}
