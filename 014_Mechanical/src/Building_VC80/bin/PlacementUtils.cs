/*
 * Copies managed points and vectors into native three-double structures, optionally scaling each
 * coordinate in place by the UOR-per-sub-unit factor of the active or a given model reference.
 */
using System;
using System.Runtime.InteropServices;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;
using Bentley.Ustn;
namespace Bentley.Building.Mechanical.Api
{
    public class PlacementUtils
    {
        /// <summary>
        /// Writes into memory the caller owns, so the pointer must address a valid native point.
        /// </summary>
        public unsafe static void ConvertToNativePoint3d(_dPoint3d* nativePoint, DPoint3d managedPoint, [MarshalAs(UnmanagedType.U1)] bool inUORs)
        {
            IntPtr testVar = new IntPtr(nativePoint);
            ComponentHelper.Instance.ConvertToNativePoint3d(testVar, managedPoint);

            if (inUORs)
            {
                ConvertPointInUORS(nativePoint);
            }
        }


        public unsafe static void ConvertToNativeVector3d(_dPoint3d* nativeVector, DVector3d managedVector, [MarshalAs(UnmanagedType.U1)] bool inUORs)
        {
            double scale;

            IntPtr testVar = new IntPtr(nativeVector);
            ComponentHelper.Instance.ConvertToNativeVector3d(testVar, managedVector);

            // Scaling multiplies the doubles at byte offsets 0, 8 and 16. With a factor of 1000,
            // the vector (1, 2, 0.5) becomes (1000, 2000, 500).
            if (inUORs)
            {
				DgnModelRef* dmr = Mdl.mdlModelRef_getActive();
				scale = Mdl.mdlModelRef_getUorPerSub(dmr);

				*((double*)nativeVector) = *((double*)nativeVector) * scale;
				*((double*)((IntPtr)nativeVector + 1 * 8)) = scale * *((double*)((IntPtr)nativeVector + 1 * 8));
				*((double*)((IntPtr)nativeVector + 2 * 8)) = scale * *((double*)((IntPtr)nativeVector + 2 * 8));
			}
		}


        public unsafe static void ConvertPointInUORS(_dPoint3d* point)
        {
            ConvertPointInUORS(Mdl.mdlModelRef_getActive(), point);
        }


        /// <summary>
        /// Scales in place, so calling it twice on the same point applies the factor twice.
        /// </summary>
        public unsafe static void ConvertPointInUORS(DgnModelRef* modelRef, _dPoint3d* point)
        {
            double scale = Mdl.mdlModelRef_getUorPerSub(modelRef);

            *((double*)point) = *((double*)point) * scale;
            *((double*)((IntPtr)point + 1 * 8)) = *((double*)((IntPtr)point + 1 * 8)) * scale;
            *((double*)((IntPtr)point + 2 * 8)) = *((double*)((IntPtr)point + 2 * 8)) * scale;
        }
    }
}
