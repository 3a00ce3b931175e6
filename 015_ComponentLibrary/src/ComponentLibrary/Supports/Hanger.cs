/*
 * Builds the 3D graphics of two pipe supports, a U-bolt anchor and a riser clamp, sized from the
 * host pipe's outside diameter and the support's own EC properties. Each Create3DElements first
 * calls Setup. Setup uses the base class's SetPipeDiameter to find the host pipe and then reads
 * the support's dimensions into fields. The primitives are then laid out around the origin.
 * Afterwards each class records a support point and a support length on its object and marks the
 * elements as physical. An exception anywhere in Setup or the drawing is caught, and the elements
 * built up to that point are returned.
 */
using System;
using System.Collections.Generic;
using Bentley.Geometry;
using Bentley.Building.Mechanical.Components;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.Building.Mechanical.Api;

namespace Bentley.Building.Mechanical.ComponentLibrary.Supports
{
    /// <summary>
    /// U-shaped bolt around the pipe, made of two straight legs, a torus bend and a square plate
    /// near the end of each leg.
    /// </summary>
    public class UBoltAnchor : Supports
    {
        protected double uboltLength;
        protected double uboltDiameter;
        /// <summary>
        /// Set to the pipe's outside diameter, so the inner span of the U matches the pipe.
        /// </summary>
        protected double uboltWidth;

        /// <summary>
        /// primaryRadius is half the pipe diameter plus the rod radius, the distance from the
        /// pipe's centre to the rod's centreline. secondaryRadius is half the rod diameter. Setup
        /// derives both.
        /// </summary>
        protected double primaryRadius;
        protected double secondaryRadius;

        /// <summary>
        /// Unlike RiserClamp, this constructor creates the placement point list, which
        /// Create3DElements clears on every call.
        /// </summary>
        public UBoltAnchor()
        {
            this._app = new BMApplication();
            this._placementPoints = new List<PlacementPoint>();
        }

        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> graphics = new List<ElementHolder>();

            try
            {
                // Setup must run first, because every dimension below comes from the fields it
                // fills.
                Setup();
                this._app.CreateGatheredElement();
                double currentX = 0, currentY = 0, currentZ = 0;

                DVector3d vectorY = DVector3d.FromXYZ(0, 1, 0),
                vectorNegativeY = DVector3d.FromXYZ(0, -1, 0),
                vectorNegativeZ = DVector3d.FromXYZ(0, 0, -1),
                vectorZ = DVector3d.FromXYZ(0, 0, 1),
                vectorNegativeX = DVector3d.FromXYZ(0, 1, 0);

                this._placementPoints.Clear();

                //Big Cylinder
                currentZ = currentZ + primaryRadius - uboltDiameter / 2;
                // currentZ now holds primaryRadius - uboltDiameter/2, which equals half the pipe
                // diameter. Example: pipe 100 and rod 10 give 55 - 5 = 50.
                currentLocation = DPoint3d.FromXYZ(0, 0, currentZ);
                SetSupportPoint(currentLocation);
                // The legs sit at y = +primaryRadius and y = -primaryRadius at height 0, and each
                // runs down the -Z axis for uboltLength.
                currentY = currentY + primaryRadius;
                currentZ = 0;
                currentLocation = DPoint3d.FromXYZ(currentX, currentY, currentZ);

                Cylindrical ubolt0LeftCylinder = new Cylindrical(uboltDiameter, uboltDiameter, uboltLength, 0, currentLocation, vectorNegativeZ);
                graphics.AddRange(ubolt0LeftCylinder.Create3DElements());

                currentLocation = DPoint3d.FromXYZ(currentX, -currentY, currentZ);
                Cylindrical ubolt0RightCylinder = new Cylindrical(uboltDiameter, uboltDiameter, uboltLength, 0, currentLocation, vectorNegativeZ);
                graphics.AddRange(ubolt0RightCylinder.Create3DElements());

                //ubolt 0 toral
                currentLocation = DPoint3d.FromXYZ(currentX, currentY, currentZ);
                // The bend is a torus built from primaryRadius and secondaryRadius with a -180
                // degree sweep, placed at the first leg's top point.
                Torus ubolt0Torus = new Torus(primaryRadius, secondaryRadius, Angle.FromDegrees(-180), currentLocation, vectorZ, vectorNegativeX);
                graphics.AddRange(ubolt0Torus.Create3DElements());

                // End plates are square, with a side of twice the rod diameter and a thickness of
                // a quarter of it. They are offset in y by half the side and placed at
                // -uboltLength + half the rod diameter. Example: rod 10, length 200 and
                // primaryRadius 55 give 20 by 20 by 2.5 plates at y = ±45 and z = -195.
                double plateDimension = uboltDiameter * 2;
                currentY = primaryRadius - plateDimension / 2;
                currentZ = currentZ - uboltLength + uboltDiameter / 2;
                //ubolt 0 plate
                currentLocation = DPoint3d.FromXYZ(currentX, currentY, currentZ);
                Plate plate0Left = new Plate(plateDimension, plateDimension, uboltDiameter / 4, 0, currentLocation, vectorY);
                graphics.AddRange(plate0Left.Create3DElements());

                currentLocation = DPoint3d.FromXYZ(currentX, -currentY, currentZ);
                Plate plate0Right = new Plate(plateDimension, plateDimension, uboltDiameter / 4, 0, currentLocation, vectorNegativeY);
                graphics.AddRange(plate0Right.Create3DElements());

                currentLocation = DPoint3d.FromXYZ(0, 0, 0);

                // A point string at the origin, oriented by -X and +Z, is added alongside the
                // solids.
                ElementHolder mainElement = this._app.CreatePointStringElement(currentLocation, DVector3d.FromXYZ(-1, 0, 0), DVector3d.FromXYZ(0, 0, 1));
                graphics.Add(mainElement);

                // The stored length is the leg length only; the bend and the plates are not
                // counted.
                supportLength = uboltLength;
                SetSupportLength(supportLength);

                this.SetTypeAndSymbology(ref graphics);
            }
            catch (Exception ex)
            {

            }
            return graphics;
        }

        /// <summary>
        /// When SetPipeDiameter returns false, the U-bolt dimensions keep whatever values the
        /// fields already held. The radii below are still recomputed from them.
        /// </summary>
        public override void Setup()
        {
            string propNameConstant = "";
            try
            {
                if (SetPipeDiameter())
                {
                    propNameConstant = Constants.UBolt_Diameter;
                    this.uboltDiameter = this._bmECObject.Instance.GetPropertyValue(propNameConstant).DoubleValue;

                    propNameConstant = Constants.UBolt_Length;
                    this.uboltLength = this._bmECObject.Instance.GetPropertyValue(propNameConstant).DoubleValue;
                    this.uboltWidth = this.pipeDiameter;
                }
            }
            catch (Exception ex)
            {

            }

            // Example: a rod diameter of 10 on a pipe of 100 gives secondaryRadius 5 and
            // primaryRadius 50 + 5 = 55.
            this.secondaryRadius = uboltDiameter / 2;
            this.primaryRadius = uboltWidth / 2 + secondaryRadius;
        }
    }
    /// <summary>
    /// Clamp drawn as a full pad plate at the pipe radius plus two flat plates, one above and one
    /// below the pipe, sized from the host pipe and the RISERCLAMP_* properties.
    /// </summary>
    public class RiserClamp : Supports
    {
        protected double riserClampLength;
        protected double RiserClampThickness;
        protected double RiserClampWidth;
        protected double hubDiameter;

        /// <summary>
        /// No placement point list is created here, so PlacementPoints returns null for this class.
        /// </summary>
        public RiserClamp()
        {
            this._app = new BMApplication();
        }

        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> graphics = new List<ElementHolder>();

            try
            {
                Setup();
                this._app.CreateGatheredElement();
                double currentX = 0, currentY = 0, currentZ = 0;
                DVector3d vectorX = DVector3d.FromXYZ(1, 0, 0),
                vectorNegativeZ = DVector3d.FromXYZ(0, 0, -1),
                vectorZ = DVector3d.FromXYZ(0, 0, 1);

                // The pad plate starts a quarter of the clamp width back along -X. It takes the
                // pipe radius (hubDiameter * 0.5) and a full 2π sweep about +X.
                currentX = RiserClampWidth / 4;
                //padPlate
                currentLocation = DPoint3d.FromXYZ(-currentX, currentY, currentZ);
                PadPlate padPlate = new PadPlate(RiserClampWidth, hubDiameter * 0.5, RiserClampThickness, currentLocation, vectorX, Math.PI * 2);
                graphics.AddRange(padPlate.Create3DElements());

                currentX = currentZ = 0;
                // The support point lies on the pipe surface at y = -hubDiameter/2.
                currentY = hubDiameter * 0.5;
                currentLocation = DPoint3d.FromXYZ(currentX, -currentY, currentZ);
                SetSupportPoint(currentLocation);

                currentX = 0;
                currentY = 0;
                currentZ = hubDiameter * 0.5 + RiserClampThickness;
                // Each flat plate takes half of what remains of the clamp length after the pipe
                // and two thicknesses. Example: length 500, pipe 100 and thickness 10 give (500 -
                // 100 - 20) / 2 = 190, placed at z = 50 + 10 = 60. The clamp length must exceed
                // hubDiameter + 2 * thickness for the plate length to be positive.
                double length = (riserClampLength - hubDiameter - 2.0 * RiserClampThickness) / 2;

                currentLocation = DPoint3d.FromXYZ(currentX, currentY, currentZ);
                Plate plateUpper = new Plate(length, RiserClampThickness, RiserClampWidth, 0, currentLocation, vectorZ);
                graphics.AddRange(plateUpper.Create3DElements());

                // The lower plate mirrors the upper one at -z and is extruded along -Z.
                currentLocation = DPoint3d.FromXYZ(currentX, currentY, -currentZ);
                Plate plateDown = new Plate(length, RiserClampThickness, RiserClampWidth, 0, currentLocation, vectorNegativeZ);
                graphics.AddRange(plateDown.Create3DElements());


                currentLocation = DPoint3d.FromXYZ(0, 0, 0);
                ElementHolder centerElement = this._app.CreatePointStringElement(currentLocation, DVector3d.FromXYZ(-1, 0, 0), DVector3d.FromXYZ(0, 0, 1));
                graphics.Add(centerElement);

                // The stored length is half the clamp length, for example 250 for a 500 clamp.
                supportLength = riserClampLength / 2;
                SetSupportLength(supportLength);
                this.SetTypeAndSymbology(ref graphics);
            }
            catch (Exception ex)
            {

            }
            return graphics;
        }

        public override void Setup()
        {
            string propNameConstant = "";
            try
            {
                if (SetPipeDiameter())
                {
                    // The hub is the pipe itself, so the clamp's inner diameter equals the pipe's
                    // outside diameter.
                    this.hubDiameter = pipeDiameter;

                    propNameConstant = Constants.RiserClamp_Length;
                    this.riserClampLength = this._bmECObject.Instance.GetPropertyValue(propNameConstant).DoubleValue;

                    propNameConstant = Constants.RiserClamp_Thickness;
                    this.RiserClampThickness = this._bmECObject.Instance.GetPropertyValue(propNameConstant).DoubleValue;

                    propNameConstant = Constants.RiserClamp_Width;
                    this.RiserClampWidth = this._bmECObject.Instance.GetPropertyValue(propNameConstant).DoubleValue;
                }
            }
            catch (Exception ex)
            {

            }
        }
    }
}
