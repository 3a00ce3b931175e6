// Stand-in for Bentley.Geometry.DRange3d (geometry library): an axis-aligned box, low and high corners.
using System;

namespace Bentley.Geometry
{
    public struct DRange3d
    {
        public DPoint3d low;
        public DPoint3d high;

        /// <summary>The empty range (low above high), which Extend fills.</summary>
        public static DRange3d NullRange => new DRange3d
        {
            low = new DPoint3d(double.MaxValue, double.MaxValue, double.MaxValue),
            high = new DPoint3d(-double.MaxValue, -double.MaxValue, -double.MaxValue),
        };

        public bool IsNull => low.X > high.X || low.Y > high.Y || low.Z > high.Z;

        public void Extend(DPoint3d point)
        {
            low = new DPoint3d(Math.Min(low.X, point.X), Math.Min(low.Y, point.Y), Math.Min(low.Z, point.Z));
            high = new DPoint3d(Math.Max(high.X, point.X), Math.Max(high.Y, point.Y), Math.Max(high.Z, point.Z));
        }

        /// <summary>high - low.</summary>
        public DVector3d DiagonalVector => high - low;

        /// <summary>The largest absolute coordinate of the range's corners (0 for the empty range).</summary>
        public double MaxAbsEdgeLength() =>
            IsNull ? 0.0 : Math.Max(Math.Max(Math.Max(Math.Abs(low.X), Math.Abs(low.Y)), Math.Max(Math.Abs(low.Z), Math.Abs(high.X))), Math.Max(Math.Abs(high.Y), Math.Abs(high.Z)));
    }
}
