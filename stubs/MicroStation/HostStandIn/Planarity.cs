// Part of the host stand-in (no Bentley type): plane tests, normals and areas of point lists, for the element stand-ins.
using System;
using System.Collections.Generic;
using Bentley.Geometry;

namespace HostStandIn
{
    public static class Planarity
    {
        /// <summary>The unit normal of the points' plane (Newell's method); +Z when they span none.</summary>
        public static DPoint3d Normal(IList<DPoint3d> points)
        {
            double x = 0, y = 0, z = 0;
            for (int i = 0; i < points.Count; i++)
            {
                var a = points[i]; var b = points[(i + 1) % points.Count];
                x += (a.Y - b.Y) * (a.Z + b.Z); y += (a.Z - b.Z) * (a.X + b.X); z += (a.X - b.X) * (a.Y + b.Y);
            }
            var length = Math.Sqrt(x * x + y * y + z * z);
            return length < 1e-12 ? new DPoint3d(0, 0, 1) : new DPoint3d(x / length, y / length, z / length);
        }

        /// <summary>The area the closed polygon through the points encloses.</summary>
        public static double Area(IList<DPoint3d> points)
        {
            double x = 0, y = 0, z = 0;
            for (int i = 0; i < points.Count; i++)
            {
                var a = points[i]; var b = points[(i + 1) % points.Count];
                x += a.Y * b.Z - a.Z * b.Y; y += a.Z * b.X - a.X * b.Z; z += a.X * b.Y - a.Y * b.X;
            }
            return 0.5 * Math.Sqrt(x * x + y * y + z * z);
        }

        /// <summary>Whether all points are within the tolerance of the plane through the first point with the points' normal.</summary>
        public static bool IsPlanar(IList<DPoint3d> points, double tolerance)
        {
            if (points.Count < 4) return true;
            var n = Normal(points); var o = points[0];
            var tol = Math.Max(tolerance, 1e-9);
            foreach (var p in points)
                if (Math.Abs((p.X - o.X) * n.X + (p.Y - o.Y) * n.Y + (p.Z - o.Z) * n.Z) > tol) return false;
            return true;
        }
    }
}
