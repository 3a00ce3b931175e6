/*
 * Returns the multiplier for default dimensions: 25.4 when the application's unit system is
 * exactly "Metric", otherwise 1.0.
 */
using Bentley.Building.Mechanical.Components;


namespace Bentley.Building.Mechanical.ComponentLibrary.Fittings.Round
{
    public class Utils
    {
        public static double GetUnitScaleFactor(BMApplication _app)
        {
            double scale = 0;
            if (_app.GetUnitSystem() == "Metric")
                scale = 25.4;
            else
                scale = 1.0;

            return scale;
        }
 
     }
}
