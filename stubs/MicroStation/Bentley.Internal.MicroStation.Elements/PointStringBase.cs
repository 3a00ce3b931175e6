// Stand-in for Bentley.Internal.MicroStation.Elements.PointStringBase (MicroStation host API): the elements made of a list of points (line, line string, shape, point string): the
// design-file record's points.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Bentley.Geometry;
using HostStandIn;

namespace Bentley.Internal.MicroStation.Elements
{
    public class PointStringBase : Element, IElementNormal
    {
        internal PointStringBase(ElementRecord record) : base(record) { }

        public int PointCount => Record.Points.Count;
        public DPoint3d get_Point(int index) => Record.PointAt(index);
        public void set_Point(int index, DPoint3d point) => Record.SetPointAt(index, point);
        public new DRange3d Range => base.Range;

        /// <summary>The Z of the element's points when all share one (the first point's Z).</summary>
        public double ZDepth
        {
            get { return Record.PointAt(0).Z; }
            set { for (int i = 0; i < PointCount; i++) { var p = get_Point(i); p.Z = value; set_Point(i, p); } }
        }

        /// <summary>Whether all points lie in one plane (within the tolerance).</summary>
        public bool IsPlanar(double tolerance) => Planarity.IsPlanar(Enumerable.Range(0, PointCount).Select(get_Point).ToList(), tolerance);

        /// <summary>The area enclosed by the points (closed through the first point), in the plane of the points.</summary>
        public double Area => Planarity.Area(Enumerable.Range(0, PointCount).Select(get_Point).ToList());

        public double Perimeter
        {
            get
            {
                double length = 0;
                for (int i = 1; i < PointCount; i++) length += get_Point(i).Distance(get_Point(i - 1));
                return length;
            }
        }

        // IElementNormal: the normal of the points' plane (+Z when they have none).
        public void GetNormal(out DPoint3d normal) => normal = Planarity.Normal(Enumerable.Range(0, PointCount).Select(get_Point).ToList());

    }
}
