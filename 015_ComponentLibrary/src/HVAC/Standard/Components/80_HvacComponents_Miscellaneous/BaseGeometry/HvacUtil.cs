/*
 * Holds two shared numeric helpers: a minimum grille spacing scaled by a factor, and an
 * inch-to-millimetre conversion that is applied only when the application's unit system is Metric.
 */
using System;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
    {
    internal static class HvacUtil
        {
        public static double GetGrilleMinValue(double percentage)
            {
            // A percentage of 1.0 gives 0.0001, the floor that the mesh helpers apply to spacings.
            return 0.0001 * percentage;
            }

        public static double ConvertValue(double value)
            {
            Bentley.Building.Mechanical.Components.BMApplication bmApp = new Bentley.Building.Mechanical.Components.BMApplication();
            // A new BMApplication is created on each call to read the unit system, and any other
            // system returns the input unchanged.
            if (bmApp.GetUnitSystem() == "Metric")
                {
                // For example, 2 becomes 50.8, rounded to three decimals.
                value = Math.Round(value * 25.4, 3);
                }
            return value;
            }
        }
    }
