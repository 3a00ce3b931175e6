// Stand-in for Bentley.Internal.MicroStation.Elements.ComplexString (MicroStation host API): a complex chain.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Bentley.Geometry;
using HostStandIn;

namespace Bentley.Internal.MicroStation.Elements
{
    public class ComplexString : ComplexElement
    {
        internal ComplexString(ElementRecord record) : base(record) { }

        /// <summary>The summed length of the components (of their points).</summary>
        public double TotalLength => Children.Sum(c => c is PointStringBase p ? p.Perimeter : c is Arc a ? a.Length : 0.0);

    }
}
