/*
 * Gives the HVAC delivery code one shared spelling for each property name, with every value equal
 * to its identifier and visible only within this assembly.
 */
namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    /// <summary>
    /// Names of the EC properties that the HVAC delivery components read and write.
    /// </summary>
    internal static class HvacProperties
    {
        public const string MAIN_DIAMETER = "MAIN_DIAMETER";
        public const string RUN_DIAMETER = "RUN_DIAMETER";
        public const string MAIN_WIDTH = "MAIN_WIDTH";
        public const string MAIN_HEIGHT = "MAIN_HEIGHT";
        /// <summary>
        /// Same text as BMConstants.LENGTH but a separate constant, so a change here does not reach
        /// it.
        /// </summary>
        public const string LENGTH = "LENGTH";
        public const string MAIN_CONNECTION_LENGTH = "MAIN_CONNECTION_LENGTH";
        public const string RUN_CONNECTION_LENGTH = "RUN_CONNECTION_LENGTH";
        public const string EQUIVALENT_DIAMETER = "EQUIVALENT_DIAMETER";
        public const string DEVICE_TYPE_CODE = "DEVICE_TYPE_CODE";
        public const string MANUFACTURER = "MANUFACTURER";
    }
}
