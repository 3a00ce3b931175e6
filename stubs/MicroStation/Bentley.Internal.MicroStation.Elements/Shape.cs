// Stand-in for Bentley.Internal.MicroStation.Elements.Shape (MicroStation host API): a closed shape element (its last point is its first).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Bentley.Geometry;
using HostStandIn;

namespace Bentley.Internal.MicroStation.Elements
{
    public class Shape : PointStringBase
    {
        internal Shape(ElementRecord record) : base(record) { }

        public new double Area => base.Area;
        public new double Perimeter => base.Perimeter;

    }
}
