// Stand-in for Bentley.Units.Core.StandardUnits (units library): the standard units by name.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Bentley.Units.Core
{
    public static class StandardUnits
    {
        public static readonly Unit METRE = new Unit("METRE", "LENGTH", 1.0);
        public static readonly Unit MILLIMETRE = new Unit("MILLIMETRE", "LENGTH", 0.001);
        public static readonly Unit FOOT = new Unit("FOOT", "LENGTH", 0.3048);
        public static readonly Unit INCH = new Unit("INCH", "LENGTH", 0.0254);
        public static readonly Unit METRE_SQUARED = new Unit("METRE_SQUARED", "AREA", 1.0);
        public static readonly Unit FOOT_SQUARED = new Unit("FOOT_SQUARED", "AREA", 0.09290304);
        public static readonly Unit METRE_CUBED = new Unit("METRE_CUBED", "VOLUME", 1.0);
        public static readonly Unit RADIAN = new Unit("RADIAN", "ANGLE", 1.0);
        public static readonly Unit DEGREE = new Unit("DEGREE", "ANGLE", Math.PI / 180.0);

        static readonly Unit[] all = { METRE, MILLIMETRE, FOOT, INCH, METRE_SQUARED, FOOT_SQUARED, METRE_CUBED, RADIAN, DEGREE };

        /// <summary>The standard unit of that name, or null.</summary>
        public static Unit Find(string name) => all.FirstOrDefault(u => string.Equals(u.Name, name, StringComparison.OrdinalIgnoreCase));

        public static IEnumerable<Unit> All => all;
    }
}
