/*
 * Builds a component's fitting information at a given point and owns the native points it
 * allocates for it. The constructor copies the point twice, picks the component's closest port
 * and, only when one exists, takes that port's direction, dimension resolver and end preparation.
 * FreeNativeResources later hands each point field to FreePoint.
 */
using System;
using Bentley.ECObjects.Instance;

namespace Bentley.Building.Mechanical.Api
{
    internal unsafe partial class AutoFittingInfo
    {
        /// <summary>
        /// The fitting information of a component at the point: its closest port, the port's end data, direction and preparation.
        /// </summary>
        public AutoFittingInfo(BMECObject bmecObject, _dPoint3d* pPoint)
        {
            _object = bmecObject;
            _persistChange = BMdPersistChange.None;
            // _pt and _intersectPt are separate allocations, so each can later be freed on its own
            // without the same block being deleted twice.
            _pt = NewPoint(pPoint->x, pPoint->y, pPoint->z);
            _intersectPt = NewPoint(pPoint->x, pPoint->y, pPoint->z);

            Bentley.Building.Mechanical.Components.Port port = bmecObject.FindClosestPort(pPoint);
            // The index is the port's position in CreatePortList; for example, the third port in
            // that list gives 2. With no closest port it is -1.
            _closest = (null == port) ? -1 : bmecObject.CreatePortList().IndexOf(port);
            if (null != port)
            {
                _resolver = new DimensionResolver(port);
                _dir = NewPoint(port.Direction.X, port.Direction.Y, port.Direction.Z);
                IECPropertyValue endPrep = port.Instance.GetPropertyValue("END_PREPARATION");
                // A missing or null END_PREPARATION becomes an empty string, so _endPrep is not
                // left null when a port is found.
                _endPrep = (null == endPrep || endPrep.IsNull) ? "" : endPrep.StringValue;
            }
        }

        private static _dPoint3d* NewPoint(double x, double y, double z)
        {
            // The block is the size of one _dPoint3d, and the caller owns it until FreePoint
            // releases it.
            _dPoint3d* point = (_dPoint3d*)Module1.@new((uint)sizeof(_dPoint3d));
            point->x = x;
            point->y = y;
            point->z = z;
            return point;
        }

        /// <summary>
        /// Frees the native points held by this object.
        /// </summary>
        private void FreeNativeResources(bool disposing)
        {
            FreePoint(ref _intersectPt);
            FreePoint(ref _pt);
            FreePoint(ref _dir);
            FreePoint(ref _orientation);
            FreePoint(ref _originalPt);
        }

        private static void FreePoint(ref _dPoint3d* point)
        {
            if (null != point)
                Module1.@delete((void*)point);
            // Nulling the field through ref turns a second FreePoint on the same field into a
            // no-op.
            point = null;
        }
    }
}
