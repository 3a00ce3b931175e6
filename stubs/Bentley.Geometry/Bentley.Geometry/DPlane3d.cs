// Stand-in for Bentley.Geometry.DPlane3d (geometry library): a plane (origin and normal), with its intersection by a ray.
using System;

namespace Bentley.Geometry
{
    public struct DPlane3d
    {
        public DPoint3d Origin;
        public DVector3d Normal;

        public DPlane3d(ref DPoint3d origin, ref DVector3d normal) { Origin = origin; Normal = normal; }

        /// <summary>
        /// Where the ray meets the plane: its parameter along the ray and the point. False when the ray runs parallel to the plane.
        /// </summary>
        public static bool Intersect(ref DPlane3d plane, ref DRay3d ray, out double fraction, out DPoint3d point)
        {
            double along = plane.Normal.DotProduct(ray.Direction);
            if (Math.Abs(along) <= 1e-14 * plane.Normal.Magnitude * ray.Direction.Magnitude)
            {
                fraction = 0;
                point = ray.Origin;
                return false;
            }
            fraction = plane.Normal.DotProduct(plane.Origin - ray.Origin) / along;
            point = ray.PointAtFraction(fraction);
            return true;
        }
    }
}
