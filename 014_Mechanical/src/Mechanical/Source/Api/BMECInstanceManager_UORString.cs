namespace Bentley.Building.Mechanical.Api
{
    public partial class BMECInstanceManager
    {
        /// <summary>
        /// Returns a distance in units of resolution as text in the active model's sub units (020's connectivity report
        /// shows port locations with it).
        /// </summary>
        static public string GetUORString(double uor)
        {
            return (uor / GetUORPerSub()).ToString("0.###", System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
