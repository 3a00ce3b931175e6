namespace Bentley.Building.Mechanical.ComponentLibrary.Equipment
{
    // The chiller names that HvacWatercooledChiller reads from Constants: the chiller type, the connection names and the
    // connection sides, spelled as HvacChiller compares them ("WATERCOOLED", "CHILLER", "LEFT", ...).
    public partial class Constants
    {
        public const string WATERCOOLED = "WATERCOOLED";
        public const string CHILLER = "CHILLER";
        public const string CONDENSER = "CONDENSER";
        public const string ELECTRIC = "ELECTRIC";
        public const string LEFT = "LEFT";
        public const string RIGHT = "RIGHT";
        public const string TOP = "TOP";
        public const string BACK = "BACK";
        public const string FRONT = "FRONT";
    }
}
