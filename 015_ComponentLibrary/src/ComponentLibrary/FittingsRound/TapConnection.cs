/*
 * Models a tap connection: a small cone at one fluid port, placed relative to the component it
 * taps. Setup takes one eighth of the port outside diameter as the cone diameter and uses that
 * value as its length, marks the port end preparation as TAP, and fixes the port frame. Unless the
 * PDX state is PDX_TAP, it then calls SetReferencePoint, which picks an elbow, single-port or
 * inline calculation and stores REFERENCE_POINT_X/Y/Z. Create3DElements draws the cone and a point
 * string from the fields Setup filled.
 */
namespace Bentley.Building.Mechanical.ComponentLibrary.Fittings.Round
{
    using Bentley.Building.Mechanical.Api;
    using Bentley.Building.Mechanical.Components;
    using Bentley.Building.Mechanical.ComponentLibrary.Common;
    using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
    using Bentley.ECObjects.Instance;
    using Bentley.Geometry;
    using System;
    using System.Collections.Generic;
    /// <summary>
    /// Implements a tap connection.
    /// </summary>
    public class TapConnection : Common.PipingComponent
    {
        #region Private member variables

        /// <summary>
        /// One eighth of port 0's outside diameter; it is the cone's base diameter, and the cone
        /// tapers to zero.
        /// </summary>
        private double diameter;
        /// <summary>
        /// Always set equal to diameter in Setup, so an outside diameter of 80 gives a cone 10
        /// across and 10 long.
        /// </summary>
        private double length;
        /// <summary>
        /// Reference-to-tap distance, used here only to place the point string.
        /// </summary>
        private double lengthRefToTap;
        #endregion
        #region Constructor / Destructor

        /// <summary>
        /// Constructor. Sets up the port collection, using a single port at the connection point.
        /// </summary>
        public TapConnection()
        {
            // A single port with ID 1, which the rest of the class addresses as _ports[0].
            Components.FluidPort port = new Components.FluidPort();
            port.ID = 1;
            _ports.Add(port);
        }

        #endregion

        #region Public member functions

        /// <summary>
        /// Sets up the rotatable tap connection.
        /// </summary>
        public override void Setup()
        {
            base.Setup();

            // Missing properties leave their fields unchanged; null values are written back as 0.0
            // or an empty string before being read.
            IECPropertyValue prop = _bmECObject.Instance.GetPropertyValue("LENGTH_REFERENCE_POINT_TO_TAP_POINT");
            IECPropertyValue pdxState = _bmECObject.Instance.GetPropertyValue("PDX_STATE");
            string pdxValue = "";

            if (null != prop)
            {
                if (prop.IsNull)
                    prop.DoubleValue = 0.0;
                lengthRefToTap = prop.DoubleValue;
            }

            if (null != pdxState)
            {
                if (pdxState.IsNull)
                    pdxState.StringValue = "";

                pdxValue = pdxState.StringValue;
            }

            prop = _ports[0].Instance.GetPropertyValue("OUTSIDE_DIAMETER");
            if (null != prop)
            {
                if (prop.IsNull)
                    prop.DoubleValue = 0.0;
                diameter = prop.DoubleValue / 8.0;
            }

            length = diameter;

            IECPropertyValue iecProperty;
            // END_PREPARATION is set to TAP only when the port instance is writable and the
            // property is found.
            if (!_ports[0].Instance.IsReadOnly)
            {
                iecProperty = _ports[0].Instance.FindPropertyValue("END_PREPARATION", true, false, false);
                if (null != iecProperty)
                    iecProperty.StringValue = "TAP";
            }

            Components.FluidPort port = _ports[0] as Components.FluidPort;

            // Local port frame: origin, +X direction, +Z orientation, the same vectors the point
            // string uses.
            port.Orientation = DVector3d.FromXYZ(0, 0, 1);
            port.Direction = DVector3d.FromXYZ(1, 0, 0);
            port.Location = DVector3d.Zero;
            // Cleared first, so repeated Setup calls keep exactly one placement point, backed by
            // the port.
            _placementPoints.Clear();
            Components.PlacementPoint placementPoint = new PlacementPoint(port);
            placementPoint.IsPort = true;
            _placementPoints.Add(placementPoint);

            // A PDX_TAP state keeps the stored reference point; any other value, including the
            // empty default, recomputes it.
            if (pdxValue != "PDX_TAP")
                SetReferencePoint();
        }

        /// <summary>
        /// Takes the source of the first PIPING_COMPONENT_HAS_TAP_CONNECTION relationship as the
        /// tapped component and rejects it with an error if it is itself a TAP_CONNECTION. It then
        /// writes the computed point, or zero when no usable target remains.
        /// </summary>
        private void SetReferencePoint()
        {
            BMECApi api = BMECApi.Instance;
            IECInstance targetComp = null;
            foreach (var relInst in _bmECObject.Instance.GetRelationshipInstances())
            {
                if (relInst.ClassDefinition.Name == "PIPING_COMPONENT_HAS_TAP_CONNECTION")
                {
                    targetComp = relInst.Source;
                    break;
                }
            }

            if (targetComp != null)
            {
                if (api.InstanceDefinedAsClass(targetComp, "TAP_CONNECTION", true))
                {
                    api.SendToMessageCenter(MessageCenterAction.Error, CommonLocalized.IVALID_REL_TAP_CONNECTION_SMALL, CommonLocalized.IVALID_REL_TAP_CONNECTION_DETAIL);
                    targetComp = null;
                }
            }

            DPoint3d refPoint = DPoint3d.Zero;

            if (targetComp != null)
            {
                BMECObject targetBME = api.CreateBMECObjectForInstance(targetComp);
                // The elbow class is tested before port count; any non-elbow without exactly one
                // port, including one whose Ports is null, goes to the inline method.
                if (api.InstanceDefinedAsClass(targetComp, "PIPE_ELBOW", true))
                {
                    refPoint = CalculateReferencePointForElbow(targetBME);
                }
                else
                {
                    if (null != targetBME.Ports && 1 == targetBME.Ports.Count)
                    {
                        refPoint = CalculateReferencePointForSinglePortComponents(targetBME);
                    }
                    else
                    {
                        refPoint = CalculateReferencePointForInline(targetBME);
                    }
                }
            }

            _bmECObject.SetDoubleValue("REFERENCE_POINT_X", refPoint.X);
            _bmECObject.SetDoubleValue("REFERENCE_POINT_Y", refPoint.Y);
            _bmECObject.SetDoubleValue("REFERENCE_POINT_Z", refPoint.Z);
        }

        /// <summary>
        /// Returns the foot of the perpendicular from this tap's origin onto the line through the
        /// target's first two world-space ports. When the tap's port connects to a LATROLET, it
        /// instead returns that latrolet's origin moved offset units along its transformed
        /// connecting direction. Results are divided by GetUorPerSub, targets with under two ports
        /// give zero, and length is left unchanged.
        /// </summary>
        private DPoint3d CalculateReferencePointForInline(BMECObject component)
        {
            BMApplication app = new BMApplication();
            if (null != component)
            {
                DTransform3d transform = component.Transform3d;
                if (null != component.Ports && component.Ports.Count > 1) // inline component and elbows
                {
                    Port p0 = component.Ports[0];
                    Port p1 = component.Ports[1];

                    DPoint3d pt0 = p0.Location;
                    DPoint3d pt1 = p1.Location;

                    DPoint3d origin = DPoint3d.Zero;
                    DPoint3d end = DPoint3d.Zero;

                    // Port locations are multiplied by this factor before the target transform so
                    // they match this tap's translation, and the result is divided by it again.
                    double scale = app.GetUorPerSub();

                    pt0.X *= scale;
                    pt0.Y *= scale;
                    pt0.Z *= scale;

                    pt1.X *= scale;
                    pt1.Y *= scale;
                    pt1.Z *= scale;

                    transform.Multiply(ref origin, ref pt0);
                    transform.Multiply(ref end, ref pt1);
                    DTransform3d iniTransform = _bmECObject.Transform3d;
                    DPoint3d iniOrigin = iniTransform.Translation;
                    DPoint3d newPt = app.ProjectPointOnLine(iniOrigin, origin, end);

                    double distance = newPt.Distance(ref iniOrigin);
                    // The offset is the perpendicular distance over sin 45°: a distance of 5 gives
                    // about 7.07.
                    double offset = distance / Math.Sin(Angle.DegreesToRadians(45));

                    DVector3d direction = p0.Direction;

                    BMECApi api = BMECApi.Instance;
                    IECInstance outInst = api.FindConnectedPort(_bmECObject.Ports[0]._instance);
                    if (outInst != null)
                    {
                        IECInstance compInst = api.GetComponentInstance(outInst);
                        if ((compInst != null) && compInst.ClassDefinition.Name.Equals("LATROLET"))
                        {
                            Components.FluidPort fluidPort = new Components.FluidPort() { Instance = outInst };
                            DVector3d connectDirection = DVector3d.FromXYZ(fluidPort.Direction.x, fluidPort.Direction.y, fluidPort.Direction.z);
                            DVector3d orientation = DVector3d.Zero;
                            DVector3d finalOrientation = DVector3d.Zero;
                            DMatrix3d connectOrientation = transform.Matrix;
                            connectOrientation.Multiply(ref orientation, ref direction);
                            orientation.NegateInPlace();

                            BMECObject compBMEObject = api.CreateBMECObjectForInstance(compInst);
                            DPoint3d compOrigin = compBMEObject.GetNthPoint(0);
                            finalOrientation = connectDirection;
                            compBMEObject.Transform3d.Multiply(ref finalOrientation, ref connectDirection);
                            finalOrientation.ScaleInPlace(offset);
                            compOrigin.AddInPlace(ref finalOrientation);

                            newPt.X = compOrigin.X;
                            newPt.Y = compOrigin.Y;
                            newPt.Z = compOrigin.Z;
                        }
                    }

                    newPt.X /= scale;
                    newPt.Y /= scale;
                    newPt.Z /= scale;

                    return newPt;
                }
            }

            return DPoint3d.Zero;

        }

        /// <summary>
        /// Returns this tap's translation divided by GetUorPerSub; the elbow argument is only
        /// checked for null, which yields zero.
        /// </summary>
        private DPoint3d CalculateReferencePointForElbow(BMECObject component)
        {
            if (null != component)
            {
                BMApplication app = new BMApplication();

                double scale = app.GetUorPerSub();

                DTransform3d iniTransform = _bmECObject.Transform3d;
                DPoint3d iniOrigin = iniTransform.Translation;

                iniOrigin.X /= scale;
                iniOrigin.Y /= scale;
                iniOrigin.Z /= scale;

                return iniOrigin;
            }

            return DPoint3d.Zero;
        }

        /// <summary>
        /// Identical to the elbow case: this tap's translation divided by the same factor, or zero
        /// for null.
        /// </summary>
        private DPoint3d CalculateReferencePointForSinglePortComponents(BMECObject component)
        {
            if (null != component)
            {
                BMApplication app = new BMApplication();

                double scale = app.GetUorPerSub();

                DTransform3d iniTransform = _bmECObject.Transform3d;
                DPoint3d iniOrigin = iniTransform.Translation;

                iniOrigin.X /= scale;
                iniOrigin.Y /= scale;
                iniOrigin.Z /= scale;

                return iniOrigin;
            }

            return DPoint3d.Zero;
        }

        /// <summary>
        /// Creates the 3D elements which represents the tap connection body.
        /// </summary>
        /// <returns>An array of ElementHolder objects.</returns>
        public override List<ElementHolder> Create3DElements()
        {
            // The cone runs from diameter down to a point over length, built in local coordinates
            // before the cursor rotation.
            elements = new List<ElementHolder>();
            try
            {
                //Cone
                DrawCone drawCone = new DrawCone(DPoint3d.FromXYZ(0, 0, 0), diameter, 0.0, length, 0.0, BMdCursorDirection.Normal);
                elements = drawCone.Create3DElements();
                //Matria Cropping to set the o-let orientation
                BMCursor cursor = new BMCursor();
                // The flipped cursor orientation rotates the cone about the origin; the point
                // string is added afterwards and stays unrotated at minus lengthRefToTap on X.
                cursor.FlipDirection(BMdCursorDirection.Normal);
                DMatrix3d orientation = cursor.Orientation;
                //3D Elements Translation
                BMApplication app = new BMApplication();
                elements = app.TranslateElement(elements, orientation, DPoint3d.FromXYZ(0, 0, 0));
                ElementHolder pointStringEh=app.CreatePointStringElement(DPoint3d.FromXYZ((-1) * lengthRefToTap, 0, 0), DVector3d.FromXYZ(1, 0, 0), DVector3d.FromXYZ(0, 0, 1));
                elements.Add(pointStringEh);
                BaseGeometry.SetSymbologyForElementTypes(elements, 0, -1, BMSymbolBasisType.Trim, _bmECObject);
            }
            catch (System.Exception ex)
            {               
                // The exception is discarded, and the caller gets whatever elements held when it
                // was thrown.
                ex.Message.ToString();
            }
            return elements;
        }

        #endregion

    }
}
