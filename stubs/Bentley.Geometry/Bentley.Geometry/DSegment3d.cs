// Stand-in for Bentley.Geometry.DSegment3d (geometry library): a line segment between two points.
namespace Bentley.Geometry
{
    public struct DSegment3d
    {
        public DPoint3d mStartPoint;
        public DPoint3d mEndPoint;

        public DSegment3d(DPoint3d startPoint, DPoint3d endPoint) { mStartPoint = startPoint; mEndPoint = endPoint; }

        public double Length => mStartPoint.Distance(mEndPoint);
    }
}
