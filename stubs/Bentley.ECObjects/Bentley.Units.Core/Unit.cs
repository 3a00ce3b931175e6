// Stand-in for Bentley.Units.Core.Unit (units library): a unit of one dimension (length, area, volume, angle) with
// its factor to the dimension's SI base unit; converts between units of the same dimension.
using System;

namespace Bentley.Units.Core
{
    public class Unit
    {
        public Unit(string name, string dimension, double factorToBase)
        {
            Name = name;
            Dimension = dimension;
            FactorToBase = factorToBase;
        }

        public string Name { get; }
        public string Dimension { get; }
        /// <summary>The unit's short label (m, mm, ft, in, ...); the name where it has none.</summary>
        public string ShortLabel => shortLabels.TryGetValue(Name, out var label) ? label : Name;

        static readonly System.Collections.Generic.Dictionary<string, string> shortLabels = new System.Collections.Generic.Dictionary<string, string>
        {
            { "METRE", "m" }, { "MILLIMETRE", "mm" }, { "FOOT", "ft" }, { "INCH", "in" }, { "METRE_SQUARED", "m2" },
            { "FOOT_SQUARED", "ft2" }, { "METRE_CUBED", "m3" }, { "RADIAN", "rad" }, { "DEGREE", "deg" },
        };
        public double FactorToBase { get; }

        public bool CanConvertBetween(Unit other) => other != null && other.Dimension == Dimension;

        /// <summary>The value, given in fromUnit, expressed in this unit.</summary>
        public double ConvertFrom(double value, Unit fromUnit)
        {
            if (!CanConvertBetween(fromUnit)) throw new ArgumentException($"can't convert {fromUnit} to {Name}");
            return value * fromUnit.FactorToBase / FactorToBase;
        }

        public override string ToString() => Name;
    }
}
