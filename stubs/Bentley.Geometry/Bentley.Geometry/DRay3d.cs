// Stand-in for Bentley.Geometry.DRay3d (geometry library): a ray (origin and direction), with the closest approach of two rays.
using System;

namespace Bentley.Geometry
{
    public struct DRay3d
    {
        public DPoint3d Origin;
        public DVector3d Direction;

        public DRay3d(ref DPoint3d origin, ref DVector3d direction) { Origin = origin; Direction = direction; }

        /// <summary>The point at the parameter along the ray (origin + fraction * direction).</summary>
        public DPoint3d PointAtFraction(double fraction) => Origin + Direction * fraction;

        /// <summary>
        /// The segment joining the closest points of two rays (start on ray0, end on ray1) and their parameters along the
        /// rays. Parallel rays: the start is ray0's origin. False when a ray has no direction.
        /// </summary>
        public static bool ClosestApproachSegment(ref DRay3d ray0, ref DRay3d ray1, out DSegment3d segment, out double fraction0, out double fraction1)
        {
            DVector3d u = ray0.Direction, v = ray1.Direction, w = ray0.Origin - ray1.Origin;
            double a = u.DotProduct(u), b = u.DotProduct(v), c = v.DotProduct(v), d = u.DotProduct(w), e = v.DotProduct(w);
            double denominator = a * c - b * b;
            fraction0 = fraction1 = 0;
            if (a == 0 || c == 0)
            {
                segment = new DSegment3d(ray0.Origin, ray1.Origin);
                return false;
            }
            if (Math.Abs(denominator) <= 1e-14 * a * c)
                fraction1 = e / c;
            else
            {
                fraction0 = (b * e - c * d) / denominator;
                fraction1 = (a * e - b * d) / denominator;
            }
            segment = new DSegment3d(ray0.PointAtFraction(fraction0), ray1.PointAtFraction(fraction1));
            return true;
        }
    }
}
