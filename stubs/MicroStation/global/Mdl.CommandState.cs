// Stand-in for MicroStation's command state functions (mdlState_setFunction, ustation.dll) that the tool helpers of
// 021_commandtools reach: the host keeps, per state type, the function the active command set for it, as the int that
// MDL hands it (0: none).
using System.Collections.Generic;
using HostStandIn;

public static unsafe partial class Mdl
{
    static readonly Dictionary<int, int> stateFunctions = new Dictionary<int, int>();

    /// <summary>Sets (or, with 0, drops) the function of that state type; returns the function it replaces.</summary>
    public static int mdlState_setFunction(int type, int function)
    {
        stateFunctions.TryGetValue(type, out var previous);
        if (function == 0) stateFunctions.Remove(type); else stateFunctions[type] = function;
        // Unlike MicroStation, this stub reports every set or drop of a state function as a
        // session message.
        Session.Message(function == 0 ? $"host dropped the state {type} function" + (previous == 0 ? " (none was set)" : $" {previous}")
            : $"host set the state {type} function to {function}");
        return previous;
    }
}
