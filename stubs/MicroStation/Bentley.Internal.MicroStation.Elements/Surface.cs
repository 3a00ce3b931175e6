// Stand-in for Bentley.Internal.MicroStation.Elements.Surface (MicroStation host API): a surface of projection/revolution (record property surfacearea, else the summed area of
// its shape components).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Bentley.Geometry;
using HostStandIn;

namespace Bentley.Internal.MicroStation.Elements
{
    public class Surface : ComplexElement
    {
        internal Surface(ElementRecord record) : base(record) { }

        public double SurfaceArea => Record.Properties.ContainsKey("surfacearea") ? Record.GetDouble("surfacearea") : Children.OfType<Shape>().Sum(s => s.Area);

    }
}
