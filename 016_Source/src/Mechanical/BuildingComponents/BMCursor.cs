using System;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.Components
    {
    public partial class BMCursor
        {
        /// <summary>
        /// Moves the elements of the descriptor chain from cursor coordinates to world coordinates: each point is
        /// rotated by the cursor's orientation and moved to its location.
        /// </summary>
        public unsafe void TransformElmdscr(msElementDescr* pEd)
            {
            foreach (IntPtr d in Mdl.Chain(pEd))
                {
                foreach (double[] point in Mdl.mdlElmdscr_getPoints((msElementDescr*)d))
                    {
                    DPoint3d world = TransformPoint(DPoint3d.FromXYZ(point[0], point[1], point[2]));
                    point[0] = world.X;
                    point[1] = world.Y;
                    point[2] = world.Z;
                    }
                }
            }
        /// <summary>
        /// The world coordinates of a point given in cursor coordinates.
        /// </summary>
        public DPoint3d TransformPoint(DPoint3d point)
            {
            DVector3d vector = new DVector3d();
            vector.Init(ref point);
            _orientation.MultiplyInPlace(ref vector);
            return DPoint3d.FromSumOf(ref _location, ref vector);
            }
        }
    }
