// Stand-in for Bentley.Internal.MicroStation.Capability (MicroStation host API): the product capabilities a session may
// switch off (Session.IsCapabilityEnabled; config CAPABILITY_<number> = false).
namespace Bentley.Internal.MicroStation
{
    public enum Capability
    {
        FileLocking = 96,
    }
}
