// Stand-in for Bentley.Internal.MicroStation.Elements.ComplexShape (MicroStation host API): a complex shape (closed chain of components).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Bentley.Geometry;
using HostStandIn;

namespace Bentley.Internal.MicroStation.Elements
{
    public class ComplexShape : ComplexElement
    {
        internal ComplexShape(ElementRecord record) : base(record) { }

        public double Area => Planarity.Area(Children.SelectMany(c => c.Record.Points).Select(p => new DPoint3d(p[0], p[1], p[2])).ToList());
        public double Perimeter => Children.Sum(c => c is PointStringBase p ? p.Perimeter : c is Arc a ? a.Length : 0.0);

    }
}
