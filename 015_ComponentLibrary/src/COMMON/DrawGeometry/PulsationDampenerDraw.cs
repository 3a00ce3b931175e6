/*
 * Draws a pulsation dampener laid along +X: an elliptical end cap, a lower chamber cylinder, a
 * pair of chamber flanges, an upper chamber cylinder, a second end cap, a gauge stem with a
 * connection plate, and a center line. The constructor turns the overall heights into part sizes,
 * subtracting the end-prep lengths of both fluid ports. Create3DElements walks a running X
 * position (hPos) through the parts in order, so each part starts where the previous one ends. It
 * scales three fields while drawing and restores them at the end, so repeated calls draw the same
 * shape. CreateInsulation redraws that geometry and retags it.
 */
using System;
using System.Collections.Generic;
using BD = Bentley.Building.Mechanical.Components;
using BME=Bentley.Building.Mechanical.ComponentLibrary.Equipment;

using Bentley.Geometry;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Equipment;
using Bentley.Building.Mechanical.ComponentLibrary.Common;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;


namespace Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry
{
    public class PulsationDampenerDraw : BaseGeometry
    {
        /// <summary>
        /// The ports are used for their end-prep lengths and, for mainPort, its diameter, which
        /// sets the gauge plate's length.
        /// </summary>
        protected FluidPort mainPort;
        protected FluidPort runPort;
        protected double lowerChamberHeight;
        protected double upperChamberHeight;
        protected double diameter;
        protected double gaugeHeight;
        protected double mainOffset;
        protected double runOffset;
        protected double chamberFlangeThickness;
        protected double chamberFlangeDiameter;
        
        /// <summary>
        /// This is the total length after both end-prep offsets are removed, and it sets the center
        /// line's length.
        /// </summary>
        protected double compHeight;
        

        public PulsationDampenerDraw(Bentley.Building.Mechanical.Components.FluidPort mainPort,
                            Bentley.Building.Mechanical.Components.FluidPort runPort, 
                            double lowerChamberHeight, double upperChamberHeight,
                            double gaugeHeight, double diameter, double compHeight)
        {
            this.lowerChamberHeight = lowerChamberHeight;
            this.upperChamberHeight = upperChamberHeight;
            this.gaugeHeight = gaugeHeight;
            this.compHeight = compHeight;           

           

            this.chamberFlangeDiameter = diameter;
            // The flanges keep the given diameter, and the chamber bodies use 80% of it. For
            // example, 100 gives flanges of 100 and chambers of 80.
            this.diameter = chamberFlangeDiameter - chamberFlangeDiameter * 0.2;

            this.mainPort = new FluidPort(mainPort);
            this.runPort = new FluidPort(runPort);

            // These offsets are the lengths taken up by each port's end preparation. The body
            // starts after mainOffset, and both are removed from the heights below.
            this.mainOffset = BMEndPrepHelper.GetEndPrepLength(this.mainPort);
            this.runOffset = BMEndPrepHelper.GetEndPrepLength(this.runPort);

            this.compHeight -= mainOffset;
            this.compHeight -= runOffset;
            this.gaugeHeight = gaugeHeight - runOffset;
            // Equal heights are split evenly. The flange thickness is one sixth of the original
            // upper height, because the unqualified name is the parameter. For example, both 120
            // with mainOffset 12 give upper 114, thickness 20, then both chambers 94.
            if (lowerChamberHeight == upperChamberHeight)
            {
                this.upperChamberHeight = upperChamberHeight - mainOffset / 2;
                this.chamberFlangeThickness = upperChamberHeight * 1 / 6;
                this.upperChamberHeight -= chamberFlangeThickness;
                this.lowerChamberHeight = this.upperChamberHeight;
            }
            else
            {
                // Unequal heights take the flange thickness and the remaining four sixths from the
                // lower height before subtracting mainOffset, and the upper height is kept. For
                // example, lower 120 with mainOffset 12 gives thickness 20 and lower 80 - 12 = 68.
                this.chamberFlangeThickness = lowerChamberHeight * 1 / 6;
                lowerChamberHeight = lowerChamberHeight * 4 / 6;
                this.lowerChamberHeight = lowerChamberHeight - mainOffset;
                this.upperChamberHeight = upperChamberHeight;
            }
        }

        public override List<Bentley.Building.Mechanical.Components.ElementHolder> Create3DElements()
        {
            List<ElementHolder> allElements = new List<ElementHolder>();
            // These three fields are scaled in place below, so they are saved here and restored
            // before returning. Without that, each call would shrink them further.
            double savedLowerChamberHeight = this.lowerChamberHeight, savedUpperChamberHeight = this.upperChamberHeight, savedGaugeHeight = this.gaugeHeight;

            try
            {
                DPoint3d globalOrigin = DPoint3d.FromXYZ(0, 0, 0);

                // One sixth of the lower chamber goes to the end cap's depth and five sixths to
                // its cylinder. For example, 60 gives a cap of 10 and a cylinder of 50.
                double endHeight = this.lowerChamberHeight / (double)6;
                this.lowerChamberHeight = this.lowerChamberHeight * (double)5 / 6;

                // Main - Left End  
                BMCursor cursor = new BMCursor();
                cursor.Initialize();
                // The cursor is turned 180 degrees about Y, which reverses its X direction. The
                // left cap is then moved using that orientation, while the right cap below uses a
                // separate -90 degree Z rotation.
                cursor.Rotate(BMdCursorDirection.eCDT_YAxis, Bentley.Geometry.Angle.DegreesToRadians(180));
                DMatrix3d orientation = DMatrix3d.Identity;
                DPoint3d spoint = cursor.TranslatePointByDirection(globalOrigin, BMdCursorDirection.eCDT_XAxis, this.mainOffset + endHeight);
                
                ElementHolder eh = bmApp.CreateEllipticalElement(spoint, endHeight, this.diameter / (double)2, orientation, 1, Bentley.Geometry.Angle.DegreesToRadians(180));
                bmApp.TranslateElement(eh, cursor.Orientation, globalOrigin);

                if (eh != null)
                {
                    eh.SetGraphicsType(BMdGraphicsType.eHeatTraceGraphics, false);
                    allElements.Add(eh);
                }

                // Main - Cylinder
                double hPos = mainOffset + endHeight;
                globalOrigin = DVector3d.FromXYZ(hPos, 0, 0);
                // The lower chamber starts after the port offset and the cap depth. For example,
                // mainOffset 12 and cap 10 give a start of X = 22, and a length of 50 ends it at
                // 72.
                BME.Cylindrical cylinder = new BME.Cylindrical(this.diameter, this.diameter, this.lowerChamberHeight, 0, globalOrigin, DVector3d.FromXYZ(1, 0, 0));
                List<ElementHolder> elems = cylinder.Create3DElements();

                if (elems != null)
                {
                    foreach (ElementHolder elem in elems)
                    {
                        elem.SetGraphicsType(BMdGraphicsType.eHeatTraceGraphics, false);
                    }
                    allElements.AddRange(elems);
                }

                // Left Chamber - flange Start
                hPos += this.lowerChamberHeight;
                // Two flanges of chamberFlangeThickness are placed back to back where the lower
                // chamber ends. In the running example they span 72 to 72+2t.
                globalOrigin = DVector3d.FromXYZ(hPos, 0, 0);
                
                SolidCylinder chamberFlange = new SolidCylinder(this.chamberFlangeDiameter, this.chamberFlangeDiameter, this.chamberFlangeThickness, DPoint3d.Zero, globalOrigin, DVector3d.FromXYZ(1, 0, 0));
                elems = chamberFlange.Create3DElements();

                if (elems != null)
                {
                    foreach (ElementHolder elem in elems)
                    {
                        elem.SetGraphicsType(BMdGraphicsType.eHeatTraceGraphics, false);
                    }
                    allElements.AddRange(elems);
                }

                // Left Chamber - flange End
                hPos += this.chamberFlangeThickness;
                globalOrigin = DVector3d.FromXYZ(hPos, 0, 0);

                SolidCylinder chamberFlange1 = new SolidCylinder(this.chamberFlangeDiameter, this.chamberFlangeDiameter, this.chamberFlangeThickness, DPoint3d.Zero, globalOrigin, DVector3d.FromXYZ(1, 0, 0));
                elems = chamberFlange1.Create3DElements();

                if (elems != null)
                {
                    foreach (ElementHolder elem in elems)
                    {
                        elem.SetGraphicsType(BMdGraphicsType.eHeatTraceGraphics, false);
                    }
                    allElements.AddRange(elems);
                }

                // Right Chamber - Cylinder
                endHeight = this.upperChamberHeight / (double)6;
                // The upper chamber is split five sixths to cylinder and one sixth to the right
                // cap's depth, just as the lower chamber was.
                this.upperChamberHeight = this.upperChamberHeight * (double)5 / 6;

                hPos += this.chamberFlangeThickness;
                globalOrigin = DVector3d.FromXYZ(hPos, 0, 0);

                cylinder = new BME.Cylindrical(this.diameter, this.diameter, this.upperChamberHeight, 0, globalOrigin, DVector3d.FromXYZ(1, 0, 0));

                elems = cylinder.Create3DElements();

                if (elems != null)
                {
                    foreach (ElementHolder elem in elems)
                    {
                        elem.SetGraphicsType(BMdGraphicsType.eHeatTraceGraphics, false);
                    }

                    allElements.AddRange(elems);
                }

                // Right side - Right End 

                hPos += this.upperChamberHeight;
                
                globalOrigin = DVector3d.FromXYZ(hPos, 0, 0);

                cursor.Initialize();
                // The cursor is reset so this cap's point and rotation do not carry the left cap's
                // 180 degree turn.
                spoint = cursor.TranslatePointByDirection(DPoint3d.Zero, BMdCursorDirection.eCDT_XAxis, hPos);
                cursor.Rotate(BMdCursorDirection.eCDT_ZAxis, Bentley.Geometry.Angle.DegreesToRadians(-90));
                orientation = cursor.Orientation;

                eh = bmApp.CreateEllipticalElement(spoint, endHeight, this.diameter / (double)2, orientation, 1, Bentley.Geometry.Angle.DegreesToRadians(180));
                
                if (eh != null)
                {
                    eh.SetGraphicsType(BMdGraphicsType.eHeatTraceGraphics, false);
                    allElements.Add(eh);
                }

                // Gauge - Cylinder

                double gaugeConnHeight = gaugeHeight / (double)3;
                // A third of the gauge height becomes the connection plate's diameter, and a third
                // of that the stem diameter. For example, gauge 90 gives a plate diameter of 30, a
                // stem of 10, and 60 left for the stems.
                double gaugeDiameter = gaugeConnHeight / (double)3;
                this.gaugeHeight -= gaugeConnHeight;

                hPos += endHeight;
                
                globalOrigin = DVector3d.FromXYZ(hPos, 0, 0);

                // The first stem starts after the right cap's depth and takes two thirds of the
                // remaining gauge height, 40 in the example.
                cylinder = new BME.Cylindrical(gaugeDiameter, gaugeDiameter, (this.gaugeHeight * 2) / 3, 0, globalOrigin, DVector3d.FromXYZ(1, 0, 0));

                List<ElementHolder> gaugeElems = cylinder.Create3DElements();

                if (elems != null)
                {
                    foreach (ElementHolder elem in gaugeElems)
                    {
                        elem.SetGraphicsType(BMdGraphicsType.eHeatTraceGraphics, false);
                    }

                    allElements.AddRange(gaugeElems);
                }
                // Gauge - Connection plate

                hPos += (this.gaugeHeight * 2) / 3;
               
                // The plate is a short cylinder standing along +Z, with its length equal to the
                // main port diameter. Its origin at minus half that length centres it on the axis,
                // and the X shift of half the plate diameter puts its centre in the gap between
                // the stems.
                globalOrigin = DVector3d.FromXYZ(hPos + (gaugeConnHeight / 2), 0, -this.mainPort.Diameter / 2);

                SolidCylinder plate = new SolidCylinder(gaugeConnHeight, gaugeConnHeight, this.mainPort.Diameter, DPoint3d.Zero, globalOrigin, DVector3d.FromXYZ(0, 0, 1));
                List<ElementHolder> plateElems = plate.Create3DElements();

                if (plateElems != null)
                {
                    foreach (ElementHolder elem in plateElems)
                    {
                        elem.SetGraphicsType(BMdGraphicsType.eHeatTraceGraphics, false);
                    }
                    allElements.AddRange(plateElems);
                }

                // Gauge - Cylinder1

                hPos += gaugeConnHeight;
                
                globalOrigin = DVector3d.FromXYZ(hPos, 0, 0);

                // The second stem starts after the plate's diameter and takes the last third of
                // the gauge height, 20 in the example.
                cylinder = new BME.Cylindrical(gaugeDiameter, gaugeDiameter, (this.gaugeHeight) / 3, 0, globalOrigin, DVector3d.FromXYZ(1, 0, 0));

                gaugeElems = cylinder.Create3DElements();

                if (elems != null)
                {
                    foreach (ElementHolder elem in gaugeElems)
                    {
                        elem.SetGraphicsType(BMdGraphicsType.eHeatTraceGraphics, false);
                    }
                    allElements.AddRange(gaugeElems);
                }

                // Center line

                globalOrigin = DPoint3d.FromXYZ(this.mainOffset,0,0);
                // The center line starts at mainOffset and runs compHeight along X, so it covers
                // the body between the two end-prep offsets.
                ElementHolder centerLine = bmApp.CreateLineElement(globalOrigin, DPoint3d.FromXYZ(globalOrigin.x + compHeight, globalOrigin.y, globalOrigin.z));

                if(centerLine != null)
                {
                    centerLine.LineWeight = 1;
                    centerLine.LineStyle = 4;
                    centerLine.SetGraphicsType(BMdGraphicsType.eCenterGraphics, false);
                    allElements.Add(centerLine);
                }              
            }
            catch(Exception e)
            {
            }

            this.lowerChamberHeight = savedLowerChamberHeight;
            this.upperChamberHeight = savedUpperChamberHeight;
            this.gaugeHeight = savedGaugeHeight;

            return allElements;
        }


        /// <summary>
        /// Draws the full body again through Create3DElements and retags each element as insulation
        /// graphics instead of heat-trace graphics.
        /// </summary>
        public override List<ElementHolder> CreateInsulation(double insulationThickness)
        {
            List<ElementHolder> allElements = new List<ElementHolder>();

            allElements = Create3DElements();

            if (allElements != null)
            {
                foreach (ElementHolder elem in allElements)
                {
                    elem.SetGraphicsType(BMdGraphicsType.eInsulationGraphics, false);
                }
            }

            return allElements;
        }

    }
}
