/*
 * Draws a pipe cap as a straight shell along X, closed either by a half-ellipse dome (for a
 * butt-weld end preparation) or by a flat circular face, plus a dashed reference centreline. The
 * constructor trims the end-preparation length off the requested length. The geometry is built
 * from the origin and then shifted along X by that same length, so the cap begins after the end
 * preparation. CreateInsulation enlarges the stored diameter and length, reuses Create3DElements,
 * and marks the result as gap graphics.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;
using Bentley.Building.Mechanical.ComponentLibrary.Equipment;

namespace Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry
{
    public class CapDraw : BaseGeometry
    {
        /// <summary>
        /// Length of the cap body after the constructor has removed the end-preparation length;
        /// CreateInsulation also grows it in place.
        /// </summary>
        protected double mainLength;
        protected double mainDiameter;
        /// <summary>
        /// End-preparation length of mainPort, used as the final X shift applied to every element.
        /// </summary>
        protected double mainOffset;
        protected FluidPort mainPort;
        public CapDraw(double length, FluidPort mainPort)
        {
            this.mainLength = length;
            this.mainPort = mainPort;
            this.mainDiameter = mainPort.Diameter;
           // The offset must be read before mainLength is trimmed on the next line; e.g. a length
           // of 100 with an offset of 12 leaves a body of 88.
           mainOffset = BMEndPrepHelper.GetEndPrepLength(this.mainPort);
            this.mainLength = length - this.mainOffset;
        }
        public override System.Collections.Generic.List<Bentley.Building.Mechanical.Components.ElementHolder> Create3DElements()
        {
            List<ElementHolder> listElements = new List<ElementHolder>();
            try
            {
              

                int endcondition = 0;
                // Only the exact string BUTT_WELD selects the domed end; any other end preparation
                // gives the flat end.
                if (mainPort.EndPreparation == "BUTT_WELD") endcondition = 1;
                mainOffset = Common.DrawGeometry.BMEndPrepHelper.GetEndPrepLength(mainPort);
                // Depth of the dome is one sixth of the diameter; e.g. a diameter of 60 gives a
                // dome 10 deep, so with mainLength 100 the straight part is 90 and the dome
                // reaches 100.
                double projectFlange = mainDiameter / 6;
                double length = 0;
                if (endcondition == 1) length = mainLength - projectFlange;
                else length = mainLength;
                // If the body is no longer than the dome depth, the length is zero or negative and
                // only the end and the centreline are drawn.
                if (length > 0)
                {
                    Cylindrical mainCylinder = new Cylindrical(mainDiameter, mainDiameter, length, 0.0, mainPort.Location, DVector3d.FromXYZ(1, 0, 0));
                    System.Collections.Generic.List<ElementHolder> listcylinder = mainCylinder.Create3DElements();
                    if (listcylinder != null)
                    {
                        foreach (ElementHolder eholder in listcylinder)
                        {
                            eholder.SetGraphicsType(BMdGraphicsType.eByLevel,false);
                        }

                        listElements.AddRange(listcylinder);
                    }
                }
                {
                    BMCursor cur = new BMCursor();
                    if (endcondition == 1)
                    {
                    DMatrix3d mat = DMatrix3d.Identity;
                    DPoint3d position = cur.TranslatePointByDirection(DPoint3d.Zero, BMdCursorDirection.eCDX, length);
                    // Half of an ellipse (180 degrees) with semi-axes projectFlange along X and
                    // the pipe radius, placed where the straight part ends.
                    ElementHolder flangecircle = bmApp.CreateEllipticalElement(position, projectFlange, mainDiameter / 2, mat, 1, Angle.DegreesToRadians(180));
                    if (flangecircle != null)
                    {
                        flangecircle.SetGraphicsType(BMdGraphicsType.eByLevel,false);
                        listElements.Add(flangecircle);
                    }
                    }
                    
                    else
                    {
                        cur.Initialize();
                        // Flat end: a full circle of the pipe radius at x = mainLength, with the
                        // cursor turned 90 degrees about Z to set the circle's plane.
                        DPoint3d position = cur.TranslatePointByDirection(DPoint3d.Zero, BMdCursorDirection.eCDX, mainLength);
                        cur.Rotate(BMdCursorDirection.eCDZ, Angle.DegreesToRadians(90));
                        DMatrix3d mat = cur.Orientation;
                        ElementHolder flangecircle1 = bmApp.CreateEllipseElement(position, mainDiameter / 2, mainDiameter / 2, mat, 0);
                        if (flangecircle1 != null)
                        {
                            flangecircle1.SetGraphicsType(BMdGraphicsType.eByLevel,false);
                            listElements.Add(flangecircle1);
                        }
                    }
                    {
                       
                        // Centreline over the whole body, drawn as reference graphics with line
                        // style 4 and weight 1.
                        ElementHolder centerline = bmApp.CreateLineElement(DPoint3d.Zero, DPoint3d.FromXYZ(mainLength, 0, 0));
                        if (centerline != null)
                        {
                            centerline.LineWeight = 1;
                            centerline.LineStyle = 4;
                            centerline.SetGraphicsType(BMdGraphicsType.eReference, false);
                            listElements.Add(centerline);
                        }
                    }
                }
               
            }
            catch (Exception)
            {
            }
            // This runs even after an exception, so any elements already built are still shifted
            // by the end-preparation length and returned.
            listElements = bmApp.TranslateElement(listElements, DVector3d.FromXYZ(1, 0, 0), DPoint3d.FromXYZ(mainOffset, 0, 0));
            return listElements;
        }
        public override System.Collections.Generic.List<Bentley.Building.Mechanical.Components.ElementHolder> CreateInsulation(double insulationThickness)
        {
            List<ElementHolder> listElementHolder = new System.Collections.Generic.List<ElementHolder>();
            this.insulationThickness = insulationThickness;
            // The fields change in place, so a later call on the same object draws the enlarged
            // size; the length grows by a single thickness, e.g. t = 5 turns diameter 60 and
            // length 88 into 70 and 93.
            mainDiameter = mainDiameter + (insulationThickness * 2);
            mainLength = mainLength + (insulationThickness * 1);
            listElementHolder = Create3DElements();
            if (listElementHolder != null)
            {
                foreach (ElementHolder eholder in listElementHolder)
                {
                    eholder.SetGraphicsType(BMdGraphicsType.eGap, false);
                }
            }
            return listElementHolder;
        }
    }
}
