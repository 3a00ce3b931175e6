// Stand-in for the host's tool subsystem output (toolsubs.dll toolSubsystem_printf), which 005's Utils.TraceString
// and TraceResult reach: the host prints the (already formatted) trace text as it is given.
using HostStandIn;

public static partial class Mdl
{
    /// <summary>Prints the text; returns the number of characters printed.</summary>
    public static int toolSubsystem_printf(string format)
    {
        Session.Out.Write("trace: " + format);
        return format.Length;
    }
}
