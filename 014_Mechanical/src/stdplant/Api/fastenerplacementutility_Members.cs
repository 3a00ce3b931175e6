using System;
using System.Collections.Generic;

using Bentley.ECObjects.Instance;
using Bentley.EC.Persistence;
using Bentley.Geometry;
using Bentley.Building.Mechanical.Components;

namespace Bentley.Building.Mechanical.Api
{
    public partial class FastenerPlacementUtility
    {
        /// <summary>
        /// Queries the fasteners of the joint from the spec and places them at the joint.
        /// </summary>
        public unsafe void PlaceUpdateFasteners(String specName, bool showDialog)
        {
            _specName = specName;
            _showDialog = showDialog;
            _fastenerInstances = new ECInstanceList();
            QueryFromSpec(specName);

            transform location;
            double* f = location.form3d;
            DPoint3d point = GetPortMatingLocation();
            f[0] = 1; f[1] = 0; f[2] = 0; f[3] = point.X;
            f[4] = 0; f[5] = 1; f[6] = 0; f[7] = point.Y;
            f[8] = 0; f[9] = 0; f[10] = 1; f[11] = point.Z;
            PlaceFasteners(&location, _toConnectPort);
        }

        /// <summary>
        /// Gives the bolt of a wafered assembly the length of the assembly between the two components.
        /// </summary>
        void AddBoltToWaferAssembly(IECInstance instance, BMECObject compA, BMECObject compB, Port portA, Port portB)
        {
            IECPropertyValue length = instance.FindPropertyValue("LENGTH", true, false, false);
            if (null != length)
                length.DoubleValue = CalculateBoltLength(compA, compB, portA, portB);
            _fastenerInstances.Add(instance);
        }

        /// <summary>
        /// The lengths of a wafered assembly: the distance between the two ports and the flange thicknesses of the components.
        /// </summary>
        WaferedAssemblyLengths CalculateWaferAssemblyLength(BMECObject compA, BMECObject compB, Port portA, Port portB)
        {
            DPoint3d a = portA.Location;
            DPoint3d b = portB.Location;
            double dx = a.X - b.X, dy = a.Y - b.Y, dz = a.Z - b.Z;

            return new WaferedAssemblyLengths(Math.Sqrt(dx * dx + dy * dy + dz * dz),
                                              BMECApi.GetDoubleProperty(compA.Instance, "FLANGE_THICKNESS"),
                                              BMECApi.GetDoubleProperty(compB.Instance, "FLANGE_THICKNESS"));
        }

        /// <summary>
        /// Places one fastener at the transform, on the joint of the port.
        /// </summary>
        unsafe void PlaceFastener(IECInstance instance, transform* tMatrix, Port toConnectPort)
        {
            BMECApi api = BMECApi.Instance;
            BMECObject fastener = api.CreateBMECObjectForInstance(instance);
            fastener.SetTransform(tMatrix);
            SelectPipelineForFastener(_toConnectComp, _connectingComp, fastener);
            if (0 == fastener.Create())
            {
                IECInstance joint = GetJoint(toConnectPort);
                if (null != joint)
                    api.AddFastenerToJoint(joint, fastener.Instance);
            }
        }
    }
}
