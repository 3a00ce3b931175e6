/*
 * Works out how the ends of two connections relate to each other. Each angle test fetches one
 * direction of end A and the matching direction of end B, measures the angle between them, and
 * checks it against a small tolerance for parallel or right-angled. AreInline adds a collinearity
 * test on the two origins, and AreDimensionsAlignedHard combines the size checks with the mating
 * check. Both native endlet blocks are released by FreeNativeResources.
 */
using System;
using System.Runtime.InteropServices;

namespace Bentley.Building.Mechanical.Components
    {
    public partial class BMEndRelation
        {
        /// <summary>
        /// Serves as the radian limit in the angle tests and also as the limit on the cross-product
        /// length in AreInline.
        /// </summary>
        private const double AngleTolerance = 1.0e-6;

        #region Private Functions
        unsafe private double GetPrimaryAngle(_dPoint3d* axis, _dPoint3d* relAxis, bmendletdata* pEndletA, bmendletdata* pEndletB)
            {
            GetDirectionVector(axis, pEndletA, BMdCursorDirection.bmdCursorDirectionPrimary);
            GetDirectionVector(relAxis, pEndletB, BMdCursorDirection.bmdCursorDirectionPrimary);
            return AngleBetween(axis, relAxis);
            }
        unsafe private double GetSecondaryAngle(_dPoint3d* axis, _dPoint3d* relAxis, bmendletdata* pEndletA, bmendletdata* pEndletB)
            {
            GetDirectionVector(axis, pEndletA, BMdCursorDirection.bmdCursorDirectionSecondary);
            GetDirectionVector(relAxis, pEndletB, BMdCursorDirection.bmdCursorDirectionSecondary);
            return AngleBetween(axis, relAxis);
            }
        unsafe private static double AngleBetween(_dPoint3d* a, _dPoint3d* b)
            {
            // Rounding can push dot/lengths just past ±1, where Math.Acos returns NaN, so the
            // ratio is clamped. A zero-length vector gives 0, which counts as aligned. Example:
            // (1,0,0) and (−1,0,0) give a dot of −1, lengths of 1 and an angle of π.
            double dot = a->x * b->x + a->y * b->y + a->z * b->z;
            double lengths = Math.Sqrt(a->x * a->x + a->y * a->y + a->z * a->z) * Math.Sqrt(b->x * b->x + b->y * b->y + b->z * b->z);
            return (0.0 == lengths) ? 0.0 : Math.Acos(Math.Max(-1.0, Math.Min(1.0, dot / lengths)));
            }
        /// <summary>
        /// Aligned when the axes are parallel (either sense); perpendicular when they are at right angles.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        unsafe private bool IsAngleAligned(double angle, bool* pIsPerpendicular)
            {
            // The perpendicular flag is optional: a null pointer skips it and the aligned result
            // is still returned.
            if (null != pIsPerpendicular)
                {
                *pIsPerpendicular = Math.Abs(angle - Math.PI / 2) < AngleTolerance;
                }
            // Both 0 and π pass, so axes pointing in opposite senses count as aligned.
            return angle < AngleTolerance || Math.Abs(angle - Math.PI) < AngleTolerance;
            }
        [return: MarshalAs(UnmanagedType.U1)]
        unsafe private bool IsPrimaryConnectionAligned(bool* pIsPerpendicular)
            {
            _dPoint3d axis, relAxis;
            return IsAngleAligned(GetPrimaryAngle(&axis, &relAxis), pIsPerpendicular);
            }
        [return: MarshalAs(UnmanagedType.U1)]
        unsafe private bool IsSecondaryConnectionAligned(bool* pIsPerpendicular)
            {
            _dPoint3d axis, relAxis;
            return IsAngleAligned(GetSecondaryAngle(&axis, &relAxis), pIsPerpendicular);
            }
        /// <summary>
        /// Same size with the dimensions matching without a swap, and the ends mated.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        unsafe private bool AreDimensionsAlignedHard()
            {
            bool isDimSwapped = false;
            // The && chain stops at the first failure, so IsMateEndsConnectionAligned runs only
            // for same-size ends that are not swapped.
            return IsSameSize(&isDimSwapped) && !isDimSwapped && IsMateEndsConnectionAligned();
            }
        /// <summary>
        /// The primary axes are parallel and end B lies on the primary axis of end A.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        unsafe private bool AreInline()
            {
            if (!IsPrimaryConnectionAligned(null))
                {
                return false;
                }
            _dPoint3d axis, offset, cross;
            GetDirectionVector(&axis, _endletA, BMdCursorDirection.bmdCursorDirectionPrimary);
            // Parallel axes still allow side-by-side ends, so the offset between origins is
            // crossed with A's axis. The cross product is zero only when the offset lies along
            // that axis. Example: axis (1,0,0) with offset (5,0,0) gives (0,0,0), so the ends are
            // inline. With offset (5,1,0) it gives (0,0,1), length 1, so they are not.
            offset.x = _endletB->origin.x - _endletA->origin.x;
            offset.y = _endletB->origin.y - _endletA->origin.y;
            offset.z = _endletB->origin.z - _endletA->origin.z;
            cross.x = axis.y * offset.z - axis.z * offset.y;
            cross.y = axis.z * offset.x - axis.x * offset.z;
            cross.z = axis.x * offset.y - axis.y * offset.x;
            return Math.Sqrt(cross.x * cross.x + cross.y * cross.y + cross.z * cross.z) < AngleTolerance;
            }
        unsafe private void FreeNativeResources([MarshalAs(UnmanagedType.U1)] bool disposing)
            {
            // Each pointer is freed and then set to null, so a repeated call frees nothing twice.
            if (null != _endletA)
                {
                Marshal.FreeHGlobal(new IntPtr(_endletA));
                _endletA = null;
                }
            if (null != _endletB)
                {
                Marshal.FreeHGlobal(new IntPtr(_endletB));
                _endletB = null;
                }
            }
        #endregion
        }
    }
