/*
 * Draws a valve whose straight run along +X ends in a half-circle arc and a 45-degree outlet in
 * the XY plane. The run is split at orificeLength, which is the stored length less outletDiameter.
 * An inlet shell at the port diameter fills the first 20% of it and a body 1.2 times the port
 * diameter fills the rest. A 180-degree arc of radius outletDiameter/2 is oriented by a cursor
 * rotation and moved to a point half an outlet diameter beyond the run. A slanted outlet cylinder
 * starts from the same point. CreateInsulation widens the diameters and redraws through
 * Create3DElements.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;
using Bentley.Building.Mechanical.ComponentLibrary.Equipment;

namespace Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry
{

    public class SmallOrificeValveDraw : BaseGeometry
    {
        protected double valveLength;
        protected double compDiameter;
        protected double outletDiameter;
        protected FluidPort mainPort;
        protected double mainOffset;

        #region methods

        public SmallOrificeValveDraw(FluidPort mainPort, double valveLength, double compDiameter, double outletDiameter)
        {
            this.mainPort = new FluidPort(mainPort);
            this.compDiameter = compDiameter; 
            this.outletDiameter = outletDiameter; 
            this.mainOffset = BMEndPrepHelper.GetEndPrepLength(mainPort);
            this.valveLength = valveLength - this.mainOffset;
        }

        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> elementHolders = new List<ElementHolder>();
            
            try
            {
                DPoint3d location = DPoint3d.FromXYZ(mainOffset, 0.0, 0.0);
                DVector3d direction = DVector3d.FromXYZ(1.0, 0.0, 0.0);

                // Reserves one outletDiameter of the stored length for the arc and outlet; e.g.
                // stored 100 and outletDiameter 20 give 80, so the inlet covers 16 and the body 64
                // beyond mainOffset.
                double orificeLength = valveLength - outletDiameter;

                Cylindrical cylindrical = new Cylindrical(mainPort.Diameter, mainPort.Diameter, orificeLength * 0.2, 0.0, location, direction);
                elementHolders.AddRange(cylindrical.Create3DElements());

                location = DPoint3d.FromXYZ(mainOffset + orificeLength * 0.2, 0.0, 0.0);
                SolidCylinder solidCylinder = new SolidCylinder(mainPort.Diameter * 1.2, mainPort.Diameter * 1.2, orificeLength * 0.8, DPoint3d.FromXYZ(0.0, 0.0, 0.0), location, direction);
                elementHolders.AddRange(solidCylinder.Create3DElements());

                // The arc and the outlet share this point, half an outlet diameter past the end of
                // the body (x = mainOffset + 90 in the example above).
                location = DPoint3d.FromXYZ(mainOffset + orificeLength + outletDiameter / 2.0, 0.0, 0.0);
                BMCursor bmCursor = new BMCursor();
                bmCursor.Initialize();
                DMatrix3d rotateMatrix = new DMatrix3d();
                // The rotation matrix comes from a freshly initialised cursor turned -135 degrees
                // about its vertical direction. It orients the arc and is passed again when moving
                // the arc from the origin to location.
                bmCursor.Rotate(BMdCursorDirection.Vertical, Angle.DegreesToRadians(-135));
                rotateMatrix = bmCursor.Orientation;

                ElementHolder elementHolder13 = bmApp.CreateEllipticalElement(DPoint3d.FromXYZ(0.0, 0.0, 0.0), outletDiameter / 2.0, outletDiameter / 2.0, rotateMatrix, 1, Angle.DegreesToRadians(180));
                bmApp.TranslateElement(elementHolder13, rotateMatrix, location);
                if (elementHolder13 != null)
                {
                    elementHolder13.SetGraphicsType(BMdGraphicsType.Physical, false);
                    elementHolders.Add(elementHolder13);
                }

                // 0.707 approximates cos 45°, so the outlet rises at 45 degrees in the XY plane.
                // Its length is the diagonal of a square of side outletDiameter, about 28.28 for
                // 20.
                direction = DVector3d.FromXYZ(0.707, 0.707, 0.0);
                double slopeLength = Math.Sqrt(outletDiameter * outletDiameter + outletDiameter * outletDiameter);
                solidCylinder = new SolidCylinder(outletDiameter, outletDiameter, slopeLength, DPoint3d.FromXYZ(0.0, 0.0, 0.0), location, direction);
                elementHolders.AddRange(solidCylinder.Create3DElements());

                
                foreach (ElementHolder tmp in elementHolders)
                {
                    tmp.SetGraphicsType(BMdGraphicsType.Physical, false);
                }
            }
            catch (Exception ex)
            {
                String exceptionString = ex.Message;
            }
            return elementHolders;
        }

        public override List<ElementHolder> CreateInsulation(double insulationThickness)
        {
            List<ElementHolder> elementHolders = new List<ElementHolder>();
            // Widening outletDiameter also shortens orificeLength and moves the arc: thickness 5
            // turns outletDiameter 20 into 30, so orificeLength drops from 80 to 70 for a stored
            // length of 100. The enlarged values stay in the fields after the call.
            this.mainPort.Diameter += (2.0 * insulationThickness);
            this.compDiameter += (2.0 * insulationThickness);
            this.outletDiameter += (2.0 * insulationThickness);
            this.insulationThickness = insulationThickness;

            elementHolders.AddRange(Create3DElements());

            if (elementHolders != null)
            {
                foreach (ElementHolder eh in elementHolders)
                {
                    eh.SetGraphicsType(BMdGraphicsType.Insulation, false);
                }
            }

            this.insulationThickness = 0;

            return elementHolders;
        }

        #endregion methods
    }
}
