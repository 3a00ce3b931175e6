// The EC property names that the piping tees read and write (PipingTee, AccessTee, InspectionTee).
namespace Bentley.Building.Mechanical.ComponentLibrary.Common
{
    /// <summary>
    /// Every value equals its member name; const strings are copied into calling code when it is
    /// compiled, so a changed value reaches a caller only after that caller is rebuilt.
    /// </summary>
    public static class BMConstants
    {
        /// <summary>
        /// Same text as HvacProperties.LENGTH and the fastener code's "LENGTH" lookup; each is
        /// separate, so renaming one leaves the others.
        /// </summary>
        public const string LENGTH = "LENGTH";
        public const string DESIGN_LENGTH_CENTER_TO_OUTLET_END = "DESIGN_LENGTH_CENTER_TO_OUTLET_END";
        public const string DESIGN_LENGTH_CENTER_TO_RUN_END = "DESIGN_LENGTH_CENTER_TO_RUN_END";
        public const string DESIGN_LENGTH_CENTER_TO_BRANCH_END = "DESIGN_LENGTH_CENTER_TO_BRANCH_END";
        public const string DESIGN_PORT_OFFSET_RUN_END = "DESIGN_PORT_OFFSET_RUN_END";
        public const string NOMINAL_DIAMETER_BRANCH_END = "NOMINAL_DIAMETER_BRANCH_END";
        public const string SOCKET_DEPTH_BRANCH_END = "SOCKET_DEPTH_BRANCH_END";
        public const string HUB_WIDTH = "HUB_WIDTH";
        public const string HUB_DEPTH = "HUB_DEPTH";
        public const string FLAT_LENGTH = "FLAT_LENGTH";
    }
}
