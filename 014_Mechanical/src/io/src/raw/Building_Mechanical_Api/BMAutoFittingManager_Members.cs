using System;
using System.Collections.Generic;

using Bentley.ECObjects.Instance;
using Bentley.Geometry;
using Bentley.Building.Mechanical.Components;
using MDPort = Bentley.Building.Mechanical.Components.Port;

namespace Bentley.Building.Mechanical.Api
{
    public partial class AutoFittingManager
    {
        /// <summary>
        /// Shortens the component at its port by the length (the port moves back along its direction).
        /// </summary>
        unsafe void TrimEnd(AutoFittingInfo afInfo, double trimLength)
        {
            MDPort port = afInfo.ClosestPort;
            if (null == port || 0.0 == trimLength)
                return;

            DVector3d direction = port.Direction;
            DPoint3d location = port.Location;
            port.Location = new DPoint3d(location.X - direction.X * trimLength, location.Y - direction.Y * trimLength, location.Z - direction.Z * trimLength);
            afInfo.PersistChange = BMdPersistChange.Write;
        }

        /// <summary>
        /// Creates the fitting object of an instance, placed at the point of the first component, in the model.
        /// </summary>
        unsafe BMECObject CreateFittingObject(IECInstance instance, List<AutoFittingInfo> autoFittingInfoList)
        {
            if (null == instance)
                return null;

            BMECObject fittingObject = BMECApi.Instance.CreateBMECObjectForInstance(RelateAssociatedItems(instance));
            if (0 < autoFittingInfoList.Count && null != autoFittingInfoList[0].Point)
            {
                _dPoint3d* point = autoFittingInfoList[0].Point;
                transform location;
                double* f = location.form3d;
                f[0] = 1; f[1] = 0; f[2] = 0; f[3] = point->x;
                f[4] = 0; f[5] = 1; f[6] = 0; f[7] = point->y;
                f[8] = 0; f[9] = 0; f[10] = 1; f[11] = point->z;
                fittingObject.SetTransform(&location);
            }

            if (_dynamicsMode)
                return fittingObject;

            return (0 == fittingObject.Create()) ? fittingObject : null;
        }

        BMECObject CreateFlange(List<AutoFittingInfo> autoFittingInfoList)
        {
            IECInstance flange = (null != _cachedFlange) ? (IECInstance)((ICloneable)_cachedFlange).Clone() : BMECInstanceManager.Instance.CreateECInstance("FLANGE");
            if (null != flange && 0 < autoFittingInfoList.Count)
                Module1.CopyPropertyValue(flange, autoFittingInfoList[0].Object.Instance, "NOMINAL_DIAMETER");
            return CreateFittingObject(flange, autoFittingInfoList);
        }

        BMECObject CreatePipeBend(List<AutoFittingInfo> autoFittingInfoList, IECInstance pipeBendInstance, bool piping)
        {
            if (null == pipeBendInstance)
                return null;

            if (piping && 0 < autoFittingInfoList.Count)
                Module1.CopyPropertyValue(pipeBendInstance, autoFittingInfoList[0].Object.Instance, "SPECIFICATION");
            return CreateFittingObject(pipeBendInstance, autoFittingInfoList);
        }

        BMECObject CreateBend(AutoFittingContext context)
        {
            return CreateFittingObject(FittingInstance(context), context.FittingInfoList);
        }

        BMECObject CreateBranch(AutoFittingContext context)
        {
            return CreateFittingObject(FittingInstance(context), context.FittingInfoList);
        }

        BMECObject CreateTransition(AutoFittingContext context)
        {
            return CreateFittingObject(FittingInstance(context), context.FittingInfoList);
        }

        /// <summary>
        /// The fitting's instance: when the context queries the spec, the spec's row of its class for the size and spec of
        /// the first component (with the fitting's angle), else the default instance.
        /// </summary>
        IECInstance FittingInstance(AutoFittingContext context)
        {
            if (!context.QuerySpec || null == context.DefaultInstance || 0 == context.FittingInfoList.Count)
                return context.DefaultInstance;

            IECInstance first = context.FittingInfoList[0].Object.Instance;
            ECInstanceList rows = QuerySpec(context.DefaultInstance.ClassDefinition, NativeHelpers.GetDoubleValue(first, "NOMINAL_DIAMETER"), NativeHelpers.GetStringValue(first, "SPECIFICATION"));
            if (null == rows || 0 == rows.Count)
                return context.DefaultInstance;
            Module1.CopyPropertyValue(rows[0], context.DefaultInstance, "ANGLE");
            return rows[0];
        }

        /// <summary>
        /// The results of fitting the components at the point: the fitting the rules give for them (transition when
        /// they are inline, a bend for two components, a branch for three).
        /// </summary>
        unsafe List<AutoFittingResult> CreateResultList(List<BMECObject> components, _dPoint3d* pPoint, BMdAutoFittingType fittingType)
        {
            List<AutoFittingInfo> autoFittingInfoList = CreateAutoFittingInfoList(components, pPoint);
            if (null == autoFittingInfoList || 0 == autoFittingInfoList.Count)
                return new List<AutoFittingResult>();

            if (BMdAutoFittingType.AutoFitting == fittingType)
            {
                if (3 <= autoFittingInfoList.Count)
                    fittingType = BMdAutoFittingType.Branch;
                else if (2 == autoFittingInfoList.Count && CanDoInlineAutoFitting(components[0], components[1], pPoint))
                    fittingType = BMdAutoFittingType.Transition;
                else
                    fittingType = BMdAutoFittingType.Bend;
            }
            return CreateInsertFittingResultList(autoFittingInfoList, fittingType);
        }

        /// <summary>
        /// Writes the changed components of the results (the fittings were created in the model already).
        /// </summary>
        void CompleteFittingOperation(List<AutoFittingResult> resultList)
        {
            foreach (AutoFittingResult result in resultList)
            {
                if (null == result.Object || result.IsAutoFitting || BMdPersistChange.Write != result.PersistChange)
                    continue;

                result.Object.UpdateTransform();
                BMECInstanceManager.Instance.CommitInstance(result.Object.Instance);
            }
        }

        /// <summary>
        /// Whether the two components meet inline at the point (their closest ports face each other).
        /// </summary>
        unsafe bool CanDoInlineAutoFitting(BMECObject first, BMECObject second, _dPoint3d* pPoint)
        {
            MDPort port1 = first.FindClosestPort(pPoint);
            MDPort port2 = second.FindClosestPort(pPoint);
            if (null == port1 || null == port2)
                return false;

            DVector3d d1 = port1.Direction, d2 = port2.Direction;
            double dot = d1.X * d2.X + d1.Y * d2.Y + d1.Z * d2.Z;
            return dot <= -1.0 + NativeHelpers.fc_epsilon * 1.0e6;
        }

        unsafe int CreateInlineFitting(BMECObject first, BMECObject second, _dPoint3d* pPoint, BMdAutoFittingType fittingType)
        {
            List<BMECObject> components = new List<BMECObject>();
            components.Add(first);
            components.Add(second);
            List<AutoFittingResult> resultList = CreateResultList(components, pPoint, BMdAutoFittingType.Transition);
            if (null == resultList || resultList.Count <= components.Count)
                return (int)BentleyStatus.BSIERROR;

            CompleteFittingOperation(resultList);
            return (int)BentleyStatus.BSISUCCESS;
        }

        /// <summary>
        /// Shows the object while the fitting is computed: the host stand-in has no dynamics, it tells it.
        /// </summary>
        void Display(BMECObject component)
        {
            if (null != component && null != component.Instance)
                BMECApi.Instance.SendToMessageCenter(MessageCenterAction.Message_Debug, "auto-fitting: " + component.ClassName);
        }
    }
}
