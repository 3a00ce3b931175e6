// Stand-in for Bentley.Internal.MicroStation.ModificationCaps (MicroStation host API): numbers of the capabilities
// that allow modifications (Session.IsCapabilityEnabled; off with "config CAPABILITY_<number> = false").
namespace Bentley.Internal.MicroStation
{
    public static class ModificationCaps
    {
        /// <summary>Vertical text with TrueType fonts.</summary>
        public const int TextFontVertical = 54;
    }
}
