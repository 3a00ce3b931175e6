/*
 * Builds the 3D solid of an HVAC drum louver that sits on the side of a duct, with a single port.
 * Create3DElements drives the sequence. Setup reads the component properties through
 * setFittingDefaults, clamps out-of-range sizes and writes them back, and places the port at the
 * origin. create3DProfile then picks the rectangular or round builder, which gathers frame plates,
 * quarter-round drum edges, side bars and cover bars into one gathered element. The builders read
 * only fields that setFittingDefaults fills, so they depend on Setup running first. Exceptions are
 * swallowed, so a partial or empty list can be returned.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
    {
    /// <summary>
    /// Keeps one RectangularGasPort with ID 1. COMPONENT_SHAPE ROUND gives a square port the size
    /// of the main diameter with a plain end. RECTANGULAR gives a port of main width by main height
    /// with a flange end.
    /// </summary>
    public class HvacDrumLouver : HvacComponent
        {
        #region Private Fields

        /// <summary>
        /// Read from MAIN_DIAMETER. It sets the round port size and, through mainPortOffset, the
        /// radius of the duct wall that the round builder wraps around.
        /// </summary>
        private double mainDiameter;
        /// <summary>
        /// MAIN_HEIGHT and MAIN_WIDTH. Both are replaced by ConvertValue(12) and ConvertValue(18)
        /// when COMPONENT_SHAPE is neither RECTANGULAR nor ROUND.
        /// </summary>
        private double mainHeight;        
        private double mainWidth;
        /// <summary>
        /// Height of the drum opening. setFittingDefaults keeps it just below drumAreaHeight, the
        /// room left on the main duct side once frame and face seal are taken off.
        /// </summary>
        private double drumHeight;
        /// <summary>
        /// Width of the drum opening. When not positive it defaults to twice the already-clamped
        /// drumHeight.
        /// </summary>
        private double drumWidth;
        /// <summary>
        /// THICKNESS property. After setFittingDefaults it is never below drumFrameDepth.
        /// </summary>
        private double drumDepth;        
        /// <summary>
        /// Capped at 60 when read. Zero draws no cover bars. A negative count reaching a builder is
        /// replaced by one derived from the bar width. The builders then keep it between 1 and 60
        /// in the field only.
        /// </summary>
        private int numVanes;
        /// <summary>
        /// A value of 1 puts the louver face half the main width from the origin and sizes the drum
        /// against the main height. Any other value swaps width and height.
        /// </summary>
        private int widthOffset;
        /// <summary>
        /// Only ROUND and RECTANGULAR survive setFittingDefaults. Any other value is rewritten to
        /// RECTANGULAR.
        /// </summary>
        private string componentShape;
        /// <summary>
        /// Distance along +Y from the port at the origin to the face where the louver starts: half
        /// the main width, height or diameter.
        /// </summary>
        private double mainPortOffset;
        /// <summary>
        /// Read only by createRoundProfile. There it moves the flat face out past the round duct
        /// wall and is subtracted from drumOuterDepth. It includes _insulationThickness.
        /// </summary>
        private double depth;
        /// <summary>
        /// Frame sizes are set again on every setFittingDefaults call. The ROUND branch shrinks
        /// frameDepth to its minimum so the round frame plates are thin.
        /// </summary>
        private double frameWidth;
        private double frameDepth;
        private double faceSealWidth;
        /// <summary>
        /// Depth along Y of the quarter-round edges, side bars and cover bars. It is computed from
        /// drumDepth minus frameDepth, and createRoundProfile lowers it further.
        /// </summary>
        private double drumOuterDepth;
        /// <summary>
        /// Thickness at the outer end of each side bar. It is also the unit used to derive an
        /// automatic vane count.
        /// </summary>
        private double barThickness;        
        /// <summary>
        /// Also kept in _ports. Setup looks it up again by ID and refreshes this reference.
        /// </summary>
        private RectangularGasPort mainPort;
        #endregion Private Fields

        #region Constructors

        /// <summary>
        /// Registers the single port with a fixed flange end preparation of zero length and size.
        /// Setup later repositions it and switches the end preparation to plain for round louvers.
        /// </summary>
        public HvacDrumLouver()
            {
            //
            // Add Ports for the fitting
            //
            mainPort = new RectangularGasPort();
            mainPort.ID = 1;
            mainPort.Name = "MAIN_PORT";
            mainPort.EndPreparation = "HVAC_FLANGE_END";
            mainPort.isFixedEndprep = true;
            mainPort.EndPreparationLength = 0;
            mainPort.EndPreparationSize = 0;

            // This port is _ports[0], which createCenterLine uses as the start of the centre line.
            _ports.Add(mainPort);
            }

        #endregion Constructors

        #region Private Overridden Methods

        /// <summary>
        /// Loads fallback drum sizes through ConvertValue: 12 wide, 6 high and 1.6 thick, plus 3
        /// vanes and width offset 1. With bUpdate true the drum sizes and vane count are also
        /// written back to the properties. WIDTH_OFFSET is never written, so only the field
        /// changes.
        /// </summary>
        private void setDefaultsIf_Schema_ERROR(bool bUpdate)
            {
            // Set defaults if schema does not work properly
            drumWidth = HvacUtil.ConvertValue(12.0);
            drumHeight = HvacUtil.ConvertValue(6.0);
            drumDepth = HvacUtil.ConvertValue(1.6);
            numVanes = 3;
            widthOffset = 1;
            if (bUpdate)
                {
                SetPropertyAsDouble("BOX_HEIGHT", drumHeight, true);
                SetPropertyAsDouble("BOX_WIDTH", drumWidth, true);
                SetPropertyAsDouble("THICKNESS", drumDepth, true);
                SetPropertyAsInt("NUMBER_OF_VANES", numVanes, true);
                }
            }

        /// <summary>
        /// Fills every geometry field from the properties, then repairs the values in a fixed order
        /// and writes corrections back. The order is: vane cap, shape-specific offset and depth,
        /// drum height limited by the frame opening, drum width defaulted from height, drum depth
        /// raised to the frame depth, and finally drumOuterDepth. Each step reads values the
        /// earlier steps may have changed. For example, the width default doubles the clamped
        /// height, so reordering the steps changes the results.
        /// </summary>
        private void setFittingDefaults()
            {
            // Threshold below which both drum sizes together are treated as missing.
            double minDimension = HvacUtil.ConvertValue(1.0);

            drumHeight = GetPropertyAsDouble("BOX_HEIGHT", true);
            drumWidth = GetPropertyAsDouble("BOX_WIDTH", true);
            drumDepth = GetPropertyAsDouble("THICKNESS", true);
            numVanes = GetPropertyAsInt("NUMBER_OF_VANES", true);

            // Only the upper bound is enforced here. Zero and negative counts pass through to the
            // profile builders.
            if (numVanes > 60)
                {
                numVanes = 60;
                SetPropertyAsInt("NUMBER_OF_VANES", numVanes, true);
                }
            
            // The whole method throws if this property is null, because Equals is called on it
            // directly below.
            componentShape = GetPropertyAsString("COMPONENT_SHAPE", true);
            widthOffset = GetPropertyAsInt("WIDTH_OFFSET", true);
            mainDiameter = GetPropertyAsDouble("MAIN_DIAMETER", true);
            mainHeight = GetPropertyAsDouble("MAIN_HEIGHT", true);
            mainWidth = GetPropertyAsDouble("MAIN_WIDTH", true);
            // Stays 0 for an unknown shape, which skips the drum height limit further down.
            double drumAreaHeight = 0.0;

            double tdoOffset = HvacUtil.ConvertValue(1.0);
            // Smallest drum depth allowed. It is also the base for drumOuterDepth when the frame
            // is at least as deep as the drum.
            double drumFrameDepth = HvacUtil.ConvertValue(1.65625);
            double minFrameDepth = HvacUtil.ConvertValue(0.01);
            frameWidth = HvacUtil.ConvertValue(1.25);
            frameDepth = HvacUtil.ConvertValue(0.375);
            faceSealWidth = HvacUtil.ConvertValue(0.0625);
            // Side bars taper to this thickness at their outer end.
            barThickness = HvacUtil.ConvertValue(0.1875);

            if (componentShape.Equals("RECTANGULAR"))
                {
                // Defaults apply only when both drum sizes are below minDimension. A single small
                // size is kept and repaired by the later checks.
                if (drumHeight < minDimension && drumWidth < minDimension)
                    {
                    setDefaultsIf_Schema_ERROR(true);
                    }
                // Example, if ConvertValue leaves numbers unchanged: widthOffset 1, mainWidth 18
                // and mainHeight 12 put the face 9 from the origin. drumAreaHeight is then 12 -
                // 2.5 - 0.125 = 9.375.
                if (widthOffset == 1)
                    {
                    mainPortOffset = mainWidth / 2.0;
                    drumAreaHeight = mainHeight - (2.0 * frameWidth) - (2.0 * faceSealWidth);
                    }
                else
                    {
                    mainPortOffset = mainHeight / 2.0;
                    drumAreaHeight = mainWidth - (2.0 * frameWidth) - (2.0 * faceSealWidth);
                    }
                depth = drumDepth + _insulationThickness;
                }
            else if (componentShape.Equals("ROUND"))
                {
                // Same fallback rule as the rectangular branch.
                if (drumHeight < minDimension && drumWidth < minDimension)
                    {
                    setDefaultsIf_Schema_ERROR(true);
                    }
                // The louver face starts on the duct radius, so the round builder's arcs meet the
                // wall of a duct centred on the X axis.
                mainPortOffset = mainDiameter / 2.0;
                drumAreaHeight = mainDiameter - (2.0 * frameWidth) - (2.0 * faceSealWidth);
                // depth is the part of frameDepth removed here, plus insulation. Example: 0.375 -
                // 0.01 = 0.365 with no insulation, after which frameDepth is 0.01.
                depth = frameDepth - minFrameDepth + _insulationThickness;
                frameDepth = minFrameDepth;
                }
            else
                {
                // Unknown shapes fall back to a rectangular 12 by 18 main size and the default
                // drum sizes, without writing properties. mainPortOffset and depth keep whatever
                // values they held before this call.
                componentShape = "RECTANGULAR";
                mainHeight = HvacUtil.ConvertValue(12.0);
                mainWidth = HvacUtil.ConvertValue(18.0);
                setDefaultsIf_Schema_ERROR(false);
                }

            // Continuing the 9.375 example: a drum height of 0 or 10 becomes 9.365 and is written
            // to BOX_HEIGHT. A height of 6 is kept.
            if (drumAreaHeight > 0.0)
                {
                if ((drumHeight <= 0.0) || (drumHeight >= drumAreaHeight))
                    {
                    drumHeight = drumAreaHeight - HvacUtil.ConvertValue(0.01);
                    SetPropertyAsDouble("BOX_HEIGHT", drumHeight, true);
                    }
                }
            // Example: a height of 9.365 gives a default width of 18.73.
            if (drumWidth <= 0.0)
                {
                drumWidth = 2.0 * drumHeight;
                SetPropertyAsDouble("BOX_WIDTH", drumWidth, true);
                }
            // Thin or non-positive thicknesses are raised to drumFrameDepth, so the drum is at
            // least as deep as its frame.
            if ((drumDepth <= 0.0) || (drumDepth < drumFrameDepth))
                {
                drumDepth = drumFrameDepth;
                SetPropertyAsDouble("THICKNESS", drumDepth, true);
                }
            // Example: drumDepth 1.65625 gives drumOuterDepth 1.65625 - 0.375 = 1.28125 for
            // rectangular and 1.65625 - 0.01 = 1.64625 for round.
            if (frameDepth >= drumDepth)
                {
                drumOuterDepth = drumFrameDepth - frameDepth;
                }
            else
                {
                drumOuterDepth = drumDepth - frameDepth;
                }
            // A negative result becomes ConvertValue(0.01). A result of exactly zero is kept.
            if (drumOuterDepth < 0)
                {
                drumOuterDepth = HvacUtil.ConvertValue(0.01);
                }
            }

        /// <summary>
        /// Builds one gathered solid for the rectangular louver from the plane Y = mainPortOffset +
        /// frameDepth. It adds four frame plates with round holes projected back by frameDepth
        /// toward the port, quarter-round top and bottom drum edges and two side bars running
        /// outward, and the cover bars. The result is added to the list only after every part
        /// succeeds, so any exception yields an empty list.
        /// </summary>
        private List<ElementHolder> createRectProfile()
            {
            List<ElementHolder> sideHolderList = new List<ElementHolder>();

            try
                {
                ElementHolder[] insideFrameElem = new ElementHolder[4];
                DPoint3d[] pointlist = new DPoint3d[16];
                //
                // Reserve top face of components for bottom face of connecting duct/fitting.
                //
                double boxWidth = drumWidth + (2.0 * frameWidth) + (2.0 * faceSealWidth);
                // Outer frame size is the drum opening plus frame and face seal on each side.
                // Example: drumWidth 18.73 gives 18.73 + 2.5 + 0.125 = 21.355, so Xcoor is
                // 10.6775.
                double boxHeight = drumHeight + (2.0 * frameWidth) + (2.0 * faceSealWidth);
                // Hole diameter. Each cut-out is a circle of radius barRadius.
                double barwidth = HvacUtil.ConvertValue(0.1875);
                // Distance of each hole centre in from the outer frame edge.
                double cylinderHeight = HvacUtil.ConvertValue(0.5);
                double barRadius = barwidth / 2.0;
                DMatrix3d cornerMatrix;
                cornerMatrix = new DMatrix3d();
                // A 90 degree rotation about X turns the ellipse plane from XY into XZ, so the
                // holes lie on the frame plane Y = Ycoor.
                cornerMatrix.InitRotation(RotMatrix.Axis.X, Angle.FromDegrees(90.0));
                //
                // Profile view on plane X = (mainPortOffset + frameDepth), project to -Y direction
                //
                double Xcoor = boxWidth / 2.0;
                // All four frame plates start on this plane and are projected frameDepth along -Y,
                // back toward the port.
                double Ycoor = mainPortOffset + frameDepth;
                double Zcoor = boxHeight / 2.0;
                // Top plate: a trapezoid from the outer top edge down to an inner edge frameWidth
                // lower. Its ends are cut at 45 degrees to meet the side plates.
                pointlist[0] = DPoint3d.FromXYZ(Xcoor, Ycoor, Zcoor);
                pointlist[1] = DPoint3d.FromXYZ(Xcoor - frameWidth, Ycoor, Zcoor - frameWidth);
                pointlist[2] = DPoint3d.FromXYZ(-Xcoor + frameWidth, Ycoor, pointlist[1].Z);
                pointlist[3] = DPoint3d.FromXYZ(-Xcoor, Ycoor, Zcoor);
                //
                // Create a line element to make the polygon
                //
                insideFrameElem[0] = (_app.CreateLineElement(pointlist[0], pointlist[1]));
                // The four lines close the loop 0-1-2-3-0, which CreateComplexShapeElement turns
                // into one planar shape.
                insideFrameElem[1] = (_app.CreateLineElement(pointlist[1], pointlist[2]));
                insideFrameElem[2] = (_app.CreateLineElement(pointlist[2], pointlist[3]));
                insideFrameElem[3] = (_app.CreateLineElement(pointlist[3], pointlist[0]));
                //
                // Create a complex shape to make the polygon
                //
                ElementHolder insideFrame = (_app.CreateComplexShapeElement(insideFrameElem, 0));
                //
                // Create 2 circles to use as holes for the polygon
                //
                ElementHolder[] cutOutElems;
                cutOutElems = new ElementHolder[2];
                // The top and bottom plates get two holes each, a third of the box width in from
                // each end. The side plates get one hole each at mid-height.
                double cornerOffset = boxWidth / 3.0;
                cutOutElems[0] = (_app.CreateEllipseElement(DPoint3d.FromXYZ(-Xcoor + cornerOffset, Ycoor, Zcoor - cylinderHeight), barRadius, barRadius, cornerMatrix, 0));
                cutOutElems[1] = (_app.CreateEllipseElement(DPoint3d.FromXYZ(Xcoor - cornerOffset, Ycoor, Zcoor - cylinderHeight), barRadius, barRadius, cornerMatrix, 0));
                //
                // Create polygon with holes
                //
                ElementHolder insideFrameWithCutouts = _app.CreateShapeWithHoles(insideFrame, cutOutElems);
                //
                // Set geometry in gathered element
                //
                BMGatheredElement sideProfileElement = _app.CreateGatheredElement();
                // The cursor is initialised once, before the first surface. Every later part in
                // this method appends to the same gathered element.
                sideProfileElement.Cursor.Initialize();
                sideProfileElement.AddProjectedSurfaceWithFaceRemoval(insideFrameWithCutouts, null, BMdGraphicsType.Solid, BMdComponentType.Generic, frameDepth, DPoint3d.FromXYZ(0.0, -1.0, 0.0));
                //
                // Profile view on plane Z = top
                //
                pointlist[0] = DPoint3d.FromXYZ(Xcoor, Ycoor, Zcoor);
                // Right plate: outer edge at X = Xcoor, cut at 45 degrees to meet the top and
                // bottom plates.
                pointlist[1] = DPoint3d.FromXYZ(Xcoor, Ycoor, -Zcoor);
                pointlist[2] = DPoint3d.FromXYZ(Xcoor - frameWidth, Ycoor, -Zcoor + frameWidth);
                pointlist[3] = DPoint3d.FromXYZ(pointlist[2].X, Ycoor, Zcoor - frameWidth);
                insideFrameElem[0] = (_app.CreateLineElement(pointlist[0], pointlist[1]));
                insideFrameElem[1] = (_app.CreateLineElement(pointlist[1], pointlist[2]));
                insideFrameElem[2] = (_app.CreateLineElement(pointlist[2], pointlist[3]));
                insideFrameElem[3] = (_app.CreateLineElement(pointlist[3], pointlist[0]));
                insideFrame = (_app.CreateComplexShapeElement(insideFrameElem, 0));

                cutOutElems = new ElementHolder[1];
                cutOutElems[0] = (_app.CreateEllipseElement(DPoint3d.FromXYZ(Xcoor - cylinderHeight, Ycoor, 0.0), barRadius, barRadius, cornerMatrix, 0));
                insideFrameWithCutouts = _app.CreateShapeWithHoles(insideFrame, cutOutElems);
                sideProfileElement.AddProjectedSurfaceWithFaceRemoval(insideFrameWithCutouts, null, BMdGraphicsType.Solid, BMdComponentType.Generic, frameDepth, DPoint3d.FromXYZ(0.0, -1.0, 0.0));

                //
                // Profile view on plane X = (mainPortOffset + frameDepth), project to +Y direction
                //
                pointlist[0] = DPoint3d.FromXYZ(-Xcoor, Ycoor, -Zcoor);
                // Bottom plate, the mirror of the top plate about Z = 0, with its two holes
                // cylinderHeight above the lower edge.
                pointlist[1] = DPoint3d.FromXYZ(-Xcoor + frameWidth, Ycoor, -Zcoor + frameWidth);
                pointlist[2] = DPoint3d.FromXYZ(Xcoor - frameWidth, Ycoor, pointlist[1].Z);
                pointlist[3] = DPoint3d.FromXYZ(Xcoor, Ycoor, -Zcoor);
                insideFrameElem[0] = (_app.CreateLineElement(pointlist[0], pointlist[1]));
                insideFrameElem[1] = (_app.CreateLineElement(pointlist[1], pointlist[2]));
                insideFrameElem[2] = (_app.CreateLineElement(pointlist[2], pointlist[3]));
                insideFrameElem[3] = (_app.CreateLineElement(pointlist[3], pointlist[0]));
                insideFrame = (_app.CreateComplexShapeElement(insideFrameElem, 0));

                cutOutElems = new ElementHolder[2];
                cutOutElems[0] = (_app.CreateEllipseElement(DPoint3d.FromXYZ(-Xcoor + cornerOffset, Ycoor, -Zcoor + cylinderHeight), barRadius, barRadius, cornerMatrix, 0));
                cutOutElems[1] = (_app.CreateEllipseElement(DPoint3d.FromXYZ(Xcoor - cornerOffset, Ycoor, -Zcoor + cylinderHeight), barRadius, barRadius, cornerMatrix, 0));
                insideFrameWithCutouts = _app.CreateShapeWithHoles(insideFrame, cutOutElems);
                sideProfileElement.AddProjectedSurfaceWithFaceRemoval(insideFrameWithCutouts, null, BMdGraphicsType.Solid, BMdComponentType.Generic, frameDepth, DPoint3d.FromXYZ(0.0, -1.0, 0.0));

                //
                // Profile view on plane ZY = left
                //
                pointlist[0] = DPoint3d.FromXYZ(-Xcoor, Ycoor, -Zcoor);
                // Left plate, the mirror of the right plate about X = 0.
                pointlist[1] = DPoint3d.FromXYZ(-Xcoor, Ycoor, Zcoor);
                pointlist[2] = DPoint3d.FromXYZ(-Xcoor + frameWidth, Ycoor, Zcoor - frameWidth);
                pointlist[3] = DPoint3d.FromXYZ(pointlist[2].X, Ycoor, -Zcoor + frameWidth);
                insideFrameElem[0] = (_app.CreateLineElement(pointlist[0], pointlist[1]));
                insideFrameElem[1] = (_app.CreateLineElement(pointlist[1], pointlist[2]));
                insideFrameElem[2] = (_app.CreateLineElement(pointlist[2], pointlist[3]));
                insideFrameElem[3] = (_app.CreateLineElement(pointlist[3], pointlist[0]));
                insideFrame = (_app.CreateComplexShapeElement(insideFrameElem, 0));

                cutOutElems = new ElementHolder[1];
                // cornerOffset is reused here as the X coordinate of the left hole, cylinderHeight
                // in from the left edge.
                cornerOffset = -Xcoor + cylinderHeight;
                cutOutElems[0] = (_app.CreateEllipseElement(DPoint3d.FromXYZ(cornerOffset, Ycoor, 0.0), barRadius, barRadius, cornerMatrix, 0));
                insideFrameWithCutouts = _app.CreateShapeWithHoles(insideFrame, cutOutElems);
                sideProfileElement.AddProjectedSurfaceWithFaceRemoval(insideFrameWithCutouts, null, BMdGraphicsType.Solid, BMdComponentType.Generic, frameDepth, DPoint3d.FromXYZ(0.0, -1.0, 0.0));

                //
                // Block areas
                //
                double boxHeightBar = drumHeight - (2.0 * drumOuterDepth);
                //
                // Top bar of inner most flange
                //
                pointlist[0] = DPoint3d.FromXYZ(-Xcoor + frameWidth + faceSealWidth, Ycoor, Zcoor - frameWidth - faceSealWidth - drumOuterDepth);
                // A quarter disc in the YZ plane. The middle point of CreateArcElement is the
                // centre, equidistant from both ends, set at drumOuterDepth below the top inner
                // edge of the face seal. The arc runs from drumOuterDepth out along +Y to the
                // inner edge, and the shape is swept along +X for drumWidth to form the rounded
                // top edge.
                pointlist[1] = DPoint3d.FromXYZ(pointlist[0].X, Ycoor + drumOuterDepth, pointlist[0].Z);
                pointlist[2] = DPoint3d.FromXYZ(pointlist[0].X, pointlist[0].Y, Zcoor - frameWidth - faceSealWidth);
                insideFrameElem = new ElementHolder[3];
                insideFrameElem[0] = (_app.CreateLineElement(pointlist[0], pointlist[1]));
                insideFrameElem[1] = (_app.CreateArcElement(pointlist[1], pointlist[0], pointlist[2]));
                insideFrameElem[2] = (_app.CreateLineElement(pointlist[2], pointlist[0]));
                insideFrame = (_app.CreateComplexShapeElement(insideFrameElem, 0));
                sideProfileElement.AddProjectedSurfaceWithFaceRemoval(insideFrame, null, BMdGraphicsType.Solid, BMdComponentType.Generic, drumWidth, DPoint3d.FromXYZ(1.0, 0.0, 0.0));

                // Mirror image at the bottom: centred drumOuterDepth above the lower inner edge,
                // with the arc running from below the centre to drumOuterDepth out along +Y.
                pointlist[0] = DPoint3d.FromXYZ(-Xcoor + frameWidth + faceSealWidth, Ycoor, -Zcoor + frameWidth + faceSealWidth + drumOuterDepth);
                pointlist[1] = DPoint3d.FromXYZ(pointlist[0].X, Ycoor, pointlist[0].Z - drumOuterDepth);
                pointlist[2] = DPoint3d.FromXYZ(pointlist[0].X, Ycoor + drumOuterDepth, pointlist[0].Z);
                insideFrameElem[0] = (_app.CreateLineElement(pointlist[0], pointlist[1]));
                insideFrameElem[1] = (_app.CreateArcElement(pointlist[1], pointlist[0], pointlist[2]));
                insideFrameElem[2] = (_app.CreateLineElement(pointlist[2], pointlist[0]));
                insideFrame = (_app.CreateComplexShapeElement(insideFrameElem, 0));
                sideProfileElement.AddProjectedSurfaceWithFaceRemoval(insideFrame, null, BMdGraphicsType.Solid, BMdComponentType.Generic, drumWidth, DPoint3d.FromXYZ(1.0, 0.0, 0.0));

                // This is the Z of the top quarter-round's centre. Sweeping down by boxHeightBar
                // ends exactly at the bottom one's centre, since the distance between the centres
                // is drumHeight - 2 * drumOuterDepth.
                double barZcoor = Zcoor - frameWidth - faceSealWidth - drumOuterDepth;
                //
                // Top view
                //
                pointlist[0] = DPoint3d.FromXYZ(-Xcoor + frameWidth + faceSealWidth, Ycoor, barZcoor);
                // Left side bar section in the plane Z = barZcoor: half drumOuterDepth wide at the
                // frame face and barThickness wide at its outer end Ycoor + drumOuterDepth. It is
                // swept down along -Z.
                pointlist[1] = DPoint3d.FromXYZ(pointlist[0].X + (drumOuterDepth / 2.0), Ycoor, barZcoor);
                pointlist[2] = DPoint3d.FromXYZ(pointlist[0].X + barThickness, Ycoor + drumOuterDepth, barZcoor);
                pointlist[3] = DPoint3d.FromXYZ(pointlist[0].X, pointlist[2].Y, barZcoor);
                insideFrameElem = new ElementHolder[4];
                insideFrameElem[0] = (_app.CreateLineElement(pointlist[0], pointlist[1]));
                insideFrameElem[1] = (_app.CreateLineElement(pointlist[1], pointlist[2]));
                insideFrameElem[2] = (_app.CreateLineElement(pointlist[2], pointlist[3]));
                insideFrameElem[3] = (_app.CreateLineElement(pointlist[3], pointlist[0]));
                insideFrame = (_app.CreateComplexShapeElement(insideFrameElem, 0));
                sideProfileElement.AddProjectedSurfaceWithFaceRemoval(insideFrame, null, BMdGraphicsType.Solid, BMdComponentType.Generic, boxHeightBar, DPoint3d.FromXYZ(0.0, 0.0, -1.0));

                // Mirror of the left bar at the right inner edge of the face seal.
                pointlist[0] = DPoint3d.FromXYZ(Xcoor - frameWidth - faceSealWidth, Ycoor, barZcoor);
                pointlist[1] = DPoint3d.FromXYZ(pointlist[0].X, Ycoor + drumOuterDepth, barZcoor);
                pointlist[2] = DPoint3d.FromXYZ(pointlist[0].X - barThickness, pointlist[1].Y, barZcoor);
                pointlist[3] = DPoint3d.FromXYZ(pointlist[0].X - (drumOuterDepth / 2.0), Ycoor, barZcoor);
                insideFrameElem[0] = (_app.CreateLineElement(pointlist[0], pointlist[1]));
                insideFrameElem[1] = (_app.CreateLineElement(pointlist[1], pointlist[2]));
                insideFrameElem[2] = (_app.CreateLineElement(pointlist[2], pointlist[3]));
                insideFrameElem[3] = (_app.CreateLineElement(pointlist[3], pointlist[0]));
                insideFrame = (_app.CreateComplexShapeElement(insideFrameElem, 0));
                sideProfileElement.AddProjectedSurfaceWithFaceRemoval(insideFrame, null, BMdGraphicsType.Solid, BMdComponentType.Generic, boxHeightBar, DPoint3d.FromXYZ(0.0, 0.0, -1.0));
                //
                // Cover bars
                //
                if (numVanes != 0)
                    {
                    // Example: drumWidth 18.73 gives vanesWidth 17.73 and barWidth 17.23. gap is
                    // the bar height less the face seal, 6.8025 - 0.0625 = 6.74.
                    double barLength = HvacUtil.ConvertValue(0.5);
                    double vanesWidth = drumWidth - (2.0 * barLength);
                    double vanesHeight = boxHeightBar;
                    double barWidth = vanesWidth - HvacUtil.ConvertValue(0.5);
                    double gap = vanesHeight - faceSealWidth;
                    // Bars start on the louver face plane Y = mainPortOffset, one frameDepth
                    // behind Ycoor.
                    DPoint3d drawingOrigin = DPoint3d.FromXYZ(0.0, mainPortOffset, 0.0);
                    DVector3d baseDir = DVector3d.FromXYZ(0.0, -1.0, 0.0);
                    DVector3d vertDir = DVector3d.FromXYZ(0.0, 0.0, 1.0);

                    if (numVanes < 0)
                        {
                        // Negative counts become one vane per 16 bar thicknesses of barWidth,
                        // truncated. Example: 17.23 / 3 = 5.74 gives 5.
                        numVanes = (int)(barWidth / (barThickness * 16));
                        }
                    // This clamp changes only the field, not NUMBER_OF_VANES. The field is read
                    // again from the property on the next Setup.
                    if (numVanes > 60)
                        {
                        numVanes = 60;
                        }
                    else if (numVanes < 1)
                        {
                        numVanes = 1;
                        }
                    // The bars are laid out as VERTICAL within vanesWidth by vanesHeight.
                    DrawRectCoverBars bars = new DrawRectCoverBars(vanesWidth, vanesHeight, barWidth, gap, numVanes, barThickness,
                                                               "VERTICAL", drawingOrigin, baseDir);
                    List<ElementHolder> elements = bars.Create3DElements();
                    foreach (ElementHolder e in elements)
                        {
                        // Each bar element is swept along +Y by drumOuterDepth plus half the frame
                        // depth, so it reaches from the face past the frame plane.
                        sideProfileElement.AddProjectedSurfaceWithFaceRemoval(e, null, BMdGraphicsType.Solid, BMdComponentType.Generic, drumOuterDepth + frameDepth / 2.0, DPoint3d.FromXYZ(0.0, 1.0, 0.0));
                        }
                    }

                // Reached only when no part threw, so the returned list holds exactly one element
                // or none.
                sideHolderList.Add(sideProfileElement.Create());
                }
            catch (Exception)
                {
                }
            return sideHolderList;
            }
        
        /// <summary>
        /// Builds one gathered solid for the round louver. First comes a flat-faced block filling
        /// the gap between the duct wall of radius mainPortOffset and the plane Y = mainPortOffset
        /// + depth. Thin frame plates on that plane are projected outward along +Y. The same
        /// quarter-round edges, side bars and cover bars as the rectangular builder follow, one
        /// frameDepth further out. It relies on setFittingDefaults having just set frameDepth and
        /// depth for ROUND.
        /// </summary>
        private List<ElementHolder> createRoundProfile()
            {
            List<ElementHolder> sideHolderList = new List<ElementHolder>();

            try
                {
                ElementHolder[] insideFrameElem = new ElementHolder[8];
                DPoint3d[] pointlist = new DPoint3d[16];
                //
                // Reserve top face of components for bottom face of connecting duct/fitting.
                //
                double boxWidth = drumWidth + (2.0 * frameWidth) + (2.0 * faceSealWidth);
                double boxHeight = drumHeight + (2.0 * frameWidth) + (2.0 * faceSealWidth);
                double barwidth = HvacUtil.ConvertValue(0.1875);
                double cylinderHeight = HvacUtil.ConvertValue(0.5);
                double barRadius = barwidth / 2.0;
                // Lowers the field itself, not a copy. Create3DElements always runs Setup first,
                // which recomputes it. Example with no insulation: 1.64625 - 0.365 = 1.28125, the
                // same as the rectangular value.
                drumOuterDepth -= depth;
                //
                // Create outline for profile views
                //
                double Xcoor = boxWidth / 2.0;
                // Face plane of the block, pushed out from the duct radius by depth.
                double Ycoor = mainPortOffset + depth;
                double Zcoor = boxHeight / 2.0;
                double Mcoor = 0.0;
                // Mcoor is the Y at which the duct circle, centred on the X axis, reaches Z =
                // ±Zcoor, from Mcoor² + Zcoor² = mainPortOffset². The root is real only while
                // mainPortOffset exceeds Zcoor. Within 0.001 of each other, Mcoor stays 0.
                // Example: radius 12 and Zcoor 6 give about 10.39.
                if (Math.Abs(mainPortOffset - Zcoor) > 0.001)
                    {
                    Mcoor = Math.Sqrt((Math.Pow(mainPortOffset, 2) - Math.Pow(Zcoor, 2)));
                    }
                
                // On each end plane X = ±Xcoor there is a duct arc from (Mcoor, Zcoor) to (Mcoor,
                // -Zcoor) centred on the X axis, and a straight line on the face plane Y = Ycoor.
                // Lines along Y join each arc end to the face.
                pointlist[0] = DPoint3d.FromXYZ(Xcoor, Mcoor, Zcoor);
                pointlist[1] = DPoint3d.FromXYZ(Xcoor, 0.0, 0.0);
                pointlist[2] = DPoint3d.FromXYZ(Xcoor, Mcoor, -Zcoor);
                pointlist[3] = DPoint3d.FromXYZ(-Xcoor, Mcoor, Zcoor);
                pointlist[4] = DPoint3d.FromXYZ(-Xcoor, 0.0, 0.0);
                pointlist[5] = DPoint3d.FromXYZ(-Xcoor, Mcoor, -Zcoor);
                pointlist[6] = DPoint3d.FromXYZ(Xcoor, Ycoor, Zcoor);
                pointlist[7] = DPoint3d.Zero;
                pointlist[8] = DPoint3d.FromXYZ(Xcoor, Ycoor, -Zcoor);
                pointlist[9] = DPoint3d.FromXYZ(-Xcoor, Ycoor, Zcoor);
                pointlist[10] = DPoint3d.Zero;
                pointlist[11] = DPoint3d.FromXYZ(-Xcoor, Ycoor, -Zcoor);
                insideFrameElem[0] = (_app.CreateArcElement(pointlist[0], pointlist[1], pointlist[2]));
                insideFrameElem[1] = (_app.CreateArcElement(pointlist[3], pointlist[4], pointlist[5]));
                insideFrameElem[2] = (_app.CreateLineElement(pointlist[6], pointlist[8]));
                insideFrameElem[3] = (_app.CreateLineElement(pointlist[9], pointlist[11]));
                insideFrameElem[4] = (_app.CreateLineElement(pointlist[0], pointlist[6]));
                insideFrameElem[5] = (_app.CreateLineElement(pointlist[3], pointlist[9]));
                insideFrameElem[6] = (_app.CreateLineElement(pointlist[2], pointlist[8]));
                insideFrameElem[7] = (_app.CreateLineElement(pointlist[5], pointlist[11]));
                // Lofting arc to line on each end plane closes the sides. Lofting the top and
                // bottom joining lines across X gives the top and bottom plates of the block.
                BMGatheredElement outlineProfileElement = _app.CreateGatheredElement();
                outlineProfileElement.AddLoftingSurface(insideFrameElem[0], insideFrameElem[2], BMdGraphicsType.Solid); // Circle
                outlineProfileElement.AddLoftingSurface(insideFrameElem[1], insideFrameElem[3], BMdGraphicsType.Solid); // Circle
                outlineProfileElement.AddLoftingSurface(insideFrameElem[4], insideFrameElem[5], BMdGraphicsType.Solid); // Line
                outlineProfileElement.AddLoftingSurface(insideFrameElem[6], insideFrameElem[7], BMdGraphicsType.Solid); // Line

                insideFrameElem = new ElementHolder[4];
                pointlist = new DPoint3d[16];
                DMatrix3d cornerMatrix;
                cornerMatrix = new DMatrix3d();
                cornerMatrix.InitRotation(RotMatrix.Axis.X, Angle.FromDegrees(90.0));
                //
                // Profile view on plane mainPortOffset, project to negative Y direction
                //
                pointlist[0] = DPoint3d.FromXYZ(Xcoor, Ycoor, Zcoor);
                // Same four frame plates and holes as the rectangular builder. Here frameDepth is
                // the minimum depth and the plates are projected toward +Y, away from the duct.
                pointlist[1] = DPoint3d.FromXYZ(Xcoor - frameWidth, Ycoor, Zcoor - frameWidth);
                pointlist[2] = DPoint3d.FromXYZ(-Xcoor + frameWidth, Ycoor, pointlist[1].Z);
                pointlist[3] = DPoint3d.FromXYZ(-Xcoor, Ycoor, Zcoor);
                insideFrameElem[0] = (_app.CreateLineElement(pointlist[0], pointlist[1]));
                insideFrameElem[1] = (_app.CreateLineElement(pointlist[1], pointlist[2]));
                insideFrameElem[2] = (_app.CreateLineElement(pointlist[2], pointlist[3]));
                insideFrameElem[3] = (_app.CreateLineElement(pointlist[3], pointlist[0]));
                ElementHolder insideFrame = _app.CreateComplexShapeElement(insideFrameElem, 0);

                ElementHolder[] cutOutElems;
                cutOutElems = new ElementHolder[2];
                double cornerOffset = boxWidth / 3.0;
                cutOutElems[0] = (_app.CreateEllipseElement(DPoint3d.FromXYZ(-Xcoor + cornerOffset, Ycoor, Zcoor - cylinderHeight),
                                                             barRadius, barRadius, cornerMatrix, 0));
                cutOutElems[1] = (_app.CreateEllipseElement(DPoint3d.FromXYZ(Xcoor - cornerOffset, Ycoor, Zcoor - cylinderHeight),
                                                             barRadius, barRadius, cornerMatrix, 0));

                ElementHolder insideFrameWithCutouts = _app.CreateShapeWithHoles(insideFrame, cutOutElems);

                // Initialised after the lofting surfaces and before the first projected surface.
                outlineProfileElement.Cursor.Initialize();
                outlineProfileElement.AddProjectedSurfaceWithFaceRemoval(insideFrameWithCutouts, null, BMdGraphicsType.Solid, BMdComponentType.Generic, frameDepth, DPoint3d.FromXYZ(0.0, 1.0, 0.0));

                pointlist[0] = DPoint3d.FromXYZ(Xcoor, Ycoor, Zcoor);
                pointlist[1] = DPoint3d.FromXYZ(Xcoor, Ycoor, -Zcoor);
                pointlist[2] = DPoint3d.FromXYZ(Xcoor - frameWidth, Ycoor, -Zcoor + frameWidth);
                pointlist[3] = DPoint3d.FromXYZ(pointlist[2].X, Ycoor, Zcoor - frameWidth);
                insideFrameElem[0] = (_app.CreateLineElement(pointlist[0], pointlist[1]));
                insideFrameElem[1] = (_app.CreateLineElement(pointlist[1], pointlist[2]));
                insideFrameElem[2] = (_app.CreateLineElement(pointlist[2], pointlist[3]));
                insideFrameElem[3] = (_app.CreateLineElement(pointlist[3], pointlist[0]));
                insideFrame = (_app.CreateComplexShapeElement(insideFrameElem, 0));

                cutOutElems = new ElementHolder[1];
                cutOutElems[0] = (_app.CreateEllipseElement(DPoint3d.FromXYZ(Xcoor - cylinderHeight, Ycoor, 0.0), barRadius, barRadius, cornerMatrix, 0));
                insideFrameWithCutouts = _app.CreateShapeWithHoles(insideFrame, cutOutElems);
                outlineProfileElement.AddProjectedSurfaceWithFaceRemoval(insideFrameWithCutouts, null, BMdGraphicsType.Solid, BMdComponentType.Generic, frameDepth, DPoint3d.FromXYZ(0.0, 1.0, 0.0));

                pointlist[0] = DPoint3d.FromXYZ(-Xcoor, Ycoor, -Zcoor);
                pointlist[1] = DPoint3d.FromXYZ(-Xcoor + frameWidth, Ycoor, -Zcoor + frameWidth);
                pointlist[2] = DPoint3d.FromXYZ(Xcoor - frameWidth, Ycoor, pointlist[1].Z);
                pointlist[3] = DPoint3d.FromXYZ(Xcoor, Ycoor, -Zcoor);
                insideFrameElem[0] = (_app.CreateLineElement(pointlist[0], pointlist[1]));
                insideFrameElem[1] = (_app.CreateLineElement(pointlist[1], pointlist[2]));
                insideFrameElem[2] = (_app.CreateLineElement(pointlist[2], pointlist[3]));
                insideFrameElem[3] = (_app.CreateLineElement(pointlist[3], pointlist[0]));
                insideFrame = (_app.CreateComplexShapeElement(insideFrameElem, 0));

                cutOutElems = new ElementHolder[2];
                cutOutElems[0] = (_app.CreateEllipseElement(DPoint3d.FromXYZ(-Xcoor + cornerOffset, Ycoor, -Zcoor + cylinderHeight), 
                                                            barRadius, barRadius, cornerMatrix, 0));
                cutOutElems[1] = (_app.CreateEllipseElement(DPoint3d.FromXYZ(Xcoor - cornerOffset, Ycoor, -Zcoor + cylinderHeight), 
                                                            barRadius, barRadius, cornerMatrix, 0));
                insideFrameWithCutouts = _app.CreateShapeWithHoles(insideFrame, cutOutElems);
                outlineProfileElement.AddProjectedSurfaceWithFaceRemoval(insideFrameWithCutouts, null, BMdGraphicsType.Solid, BMdComponentType.Generic, frameDepth, DPoint3d.FromXYZ(0.0, 1.0, 0.0));

                pointlist[0] = DPoint3d.FromXYZ(-Xcoor, Ycoor, -Zcoor);
                pointlist[1] = DPoint3d.FromXYZ(-Xcoor, Ycoor, Zcoor);
                pointlist[2] = DPoint3d.FromXYZ(-Xcoor + frameWidth, Ycoor, Zcoor - frameWidth);
                pointlist[3] = DPoint3d.FromXYZ(pointlist[2].X, Ycoor, -Zcoor + frameWidth);
                insideFrameElem[0] = (_app.CreateLineElement(pointlist[0], pointlist[1]));
                insideFrameElem[1] = (_app.CreateLineElement(pointlist[1], pointlist[2]));
                insideFrameElem[2] = (_app.CreateLineElement(pointlist[2], pointlist[3]));
                insideFrameElem[3] = (_app.CreateLineElement(pointlist[3], pointlist[0]));
                insideFrame = (_app.CreateComplexShapeElement(insideFrameElem, 0));

                cutOutElems = new ElementHolder[1];
                cornerOffset = -Xcoor + cylinderHeight;
                cutOutElems[0] = (_app.CreateEllipseElement(DPoint3d.FromXYZ(cornerOffset, Ycoor, 0.0), barRadius, barRadius, cornerMatrix, 0));
                insideFrameWithCutouts = _app.CreateShapeWithHoles(insideFrame, cutOutElems);
                outlineProfileElement.AddProjectedSurfaceWithFaceRemoval(insideFrameWithCutouts, null, BMdGraphicsType.Solid, BMdComponentType.Generic, frameDepth, DPoint3d.FromXYZ(0.0, 1.0, 0.0));
                //
                // Block areas
                //
                double boxHeightBar = drumHeight - (2.0 * drumOuterDepth);
                //
                // Inner set
                //
                Ycoor += frameDepth;
                //
                // Top bar of inner most flange
                //
                pointlist[0] = DPoint3d.FromXYZ(-Xcoor + frameWidth + faceSealWidth, Ycoor, Zcoor - frameWidth - faceSealWidth - drumOuterDepth);
                // Ycoor is moved past the thin frame before this step. The quarter-rounds, side
                // bars and cover bars therefore start at mainPortOffset + depth + frameDepth, and
                // boxHeightBar uses the already-lowered drumOuterDepth.
                pointlist[1] = DPoint3d.FromXYZ(pointlist[0].X, Ycoor + drumOuterDepth, pointlist[0].Z);
                pointlist[2] = DPoint3d.FromXYZ(pointlist[0].X, pointlist[0].Y, Zcoor - frameWidth - faceSealWidth);
                insideFrameElem = new ElementHolder[3];
                insideFrameElem[0] = (_app.CreateLineElement(pointlist[0], pointlist[1]));
                insideFrameElem[1] = (_app.CreateArcElement(pointlist[1], pointlist[0], pointlist[2]));
                insideFrameElem[2] = (_app.CreateLineElement(pointlist[2], pointlist[0]));
                insideFrame = (_app.CreateComplexShapeElement(insideFrameElem, 0));
                outlineProfileElement.AddProjectedSurfaceWithFaceRemoval(insideFrame, null, BMdGraphicsType.Solid, BMdComponentType.Generic, drumWidth, DPoint3d.FromXYZ(1.0, 0.0, 0.0));

                pointlist[0] = DPoint3d.FromXYZ(-Xcoor + frameWidth + faceSealWidth, Ycoor, -Zcoor + frameWidth + faceSealWidth + drumOuterDepth);
                pointlist[1] = DPoint3d.FromXYZ(pointlist[0].X, Ycoor, pointlist[0].Z - drumOuterDepth);
                pointlist[2] = DPoint3d.FromXYZ(pointlist[0].X, Ycoor + drumOuterDepth, pointlist[0].Z);
                insideFrameElem[0] = (_app.CreateLineElement(pointlist[0], pointlist[1]));
                insideFrameElem[1] = (_app.CreateArcElement(pointlist[1], pointlist[0], pointlist[2]));
                insideFrameElem[2] = (_app.CreateLineElement(pointlist[2], pointlist[0]));
                insideFrame = (_app.CreateComplexShapeElement(insideFrameElem, 0));
                outlineProfileElement.AddProjectedSurfaceWithFaceRemoval(insideFrame, null, BMdGraphicsType.Solid, BMdComponentType.Generic, drumWidth, DPoint3d.FromXYZ(1.0, 0.0, 0.0));

                // The side bars again span between the centres of the two quarter-rounds.
                double barZcoor = Zcoor - frameWidth - faceSealWidth - drumOuterDepth;
                //
                // Top view
                //
                pointlist[0] = DPoint3d.FromXYZ(-Xcoor + frameWidth + faceSealWidth, Ycoor, barZcoor);
                pointlist[1] = DPoint3d.FromXYZ(pointlist[0].X + (drumOuterDepth / 2.0), Ycoor, barZcoor);
                pointlist[2] = DPoint3d.FromXYZ(pointlist[0].X + barThickness, Ycoor + drumOuterDepth, barZcoor);
                pointlist[3] = DPoint3d.FromXYZ(pointlist[0].X, pointlist[2].Y, barZcoor);
                insideFrameElem = new ElementHolder[4];
                insideFrameElem[0] = (_app.CreateLineElement(pointlist[0], pointlist[1]));
                insideFrameElem[1] = (_app.CreateLineElement(pointlist[1], pointlist[2]));
                insideFrameElem[2] = (_app.CreateLineElement(pointlist[2], pointlist[3]));
                insideFrameElem[3] = (_app.CreateLineElement(pointlist[3], pointlist[0]));
                insideFrame = (_app.CreateComplexShapeElement(insideFrameElem, 0));
                outlineProfileElement.AddProjectedSurfaceWithFaceRemoval(insideFrame, null, BMdGraphicsType.Solid, BMdComponentType.Generic, boxHeightBar, DPoint3d.FromXYZ(0.0, 0.0, -1.0));

                pointlist[0] = DPoint3d.FromXYZ(Xcoor - frameWidth - faceSealWidth, Ycoor, barZcoor);
                pointlist[1] = DPoint3d.FromXYZ(pointlist[0].X, Ycoor + drumOuterDepth, barZcoor);
                pointlist[2] = DPoint3d.FromXYZ(pointlist[0].X - barThickness, pointlist[1].Y, barZcoor);
                pointlist[3] = DPoint3d.FromXYZ(pointlist[0].X - (drumOuterDepth / 2.0), Ycoor, barZcoor);
                insideFrameElem[0] = (_app.CreateLineElement(pointlist[0], pointlist[1]));
                insideFrameElem[1] = (_app.CreateLineElement(pointlist[1], pointlist[2]));
                insideFrameElem[2] = (_app.CreateLineElement(pointlist[2], pointlist[3]));
                insideFrameElem[3] = (_app.CreateLineElement(pointlist[3], pointlist[0]));
                insideFrame = (_app.CreateComplexShapeElement(insideFrameElem, 0));
                outlineProfileElement.AddProjectedSurfaceWithFaceRemoval(insideFrame, null, BMdGraphicsType.Solid, BMdComponentType.Generic, boxHeightBar, DPoint3d.FromXYZ(0.0, 0.0, -1.0));
                //
                // Cover bars
                //
                if (numVanes != 0)
                    {
                    // Same vane sizing and clamping as the rectangular builder, also changing only
                    // the field.
                    double barLength = HvacUtil.ConvertValue(0.5);
                    double vanesWidth = drumWidth - (2.0 * barLength);
                    double vanesHeight = boxHeightBar;
                    double barWidth = vanesWidth - HvacUtil.ConvertValue(0.5);
                    double gap = vanesHeight - faceSealWidth;
                    // The origin is the face plane Y = mainPortOffset + depth, one frameDepth
                    // behind the shifted Ycoor.
                    DPoint3d drawingOrigin = DPoint3d.FromXYZ(0.0, Ycoor - frameDepth, 0.0);
                    DVector3d baseDir = DVector3d.FromXYZ(0.0, -1.0, 0.0);
                    DVector3d vertDir = DVector3d.FromXYZ(0.0, 0.0, 1.0);
                    
                    if (numVanes < 0)
                        {
                        numVanes = (int)(barWidth / (barThickness * 16));
                        }
                    if (numVanes > 60)
                        {
                        numVanes = 60;
                        }
                    else if (numVanes < 1)
                        {
                        numVanes = 1;
                        }
                    DrawRectCoverBars bars = new DrawRectCoverBars(vanesWidth, vanesHeight, barWidth, gap, numVanes, barThickness,
                                                               "VERTICAL", drawingOrigin, baseDir);
                    List<ElementHolder> elements = bars.Create3DElements();
                    foreach (ElementHolder e in elements)
                        {
                        // Bars are swept along +Y by drumOuterDepth only, without the half frame
                        // depth the rectangular builder adds.
                        outlineProfileElement.AddProjectedSurfaceWithFaceRemoval(e, null, BMdGraphicsType.Solid, BMdComponentType.Generic, drumOuterDepth, DPoint3d.FromXYZ(0.0, 1.0, 0.0));
                        }
                    }

                // Reached only when no part threw, so the list holds one element or none.
                sideHolderList.Add(outlineProfileElement.Create());
                }
            catch (Exception)
                {
                }
            return sideHolderList;
            }

        /// <summary>
        /// Any shape other than RECTANGULAR goes to the round builder. setFittingDefaults has
        /// already rewritten unknown shapes to RECTANGULAR, so only ROUND reaches it.
        /// </summary>
        private List<ElementHolder> create3DProfile()
            {
            if (componentShape.Equals("RECTANGULAR"))
                {
                return createRectProfile();
                }
            else
                {
                return createRoundProfile();
                }
            }

        /// <summary>
        /// Draws one line along +X from the port location, which Setup puts at the origin, to half
        /// the drum width. It is tagged with the Centerline graphics type.
        /// </summary>
        private List<ElementHolder> createCenterLine()
            {
            List<ElementHolder> elemList = new List<ElementHolder>();

            elemList.Add(_app.CreateLineElement(_ports[0].Location, DPoint3d.FromXYZ(drumWidth / 2.0, 0.0, 0.0)));

            if (elemList != null)
                SetTypeAndSymbology(ref elemList, BMdGraphicsType.Centerline);

            return elemList;
            }

        #endregion

        #region ComponentXDomain Overrides

        /// <summary>
        /// Rebuilds the element list from scratch on each call. Setup refreshes the fields and the
        /// port; then the solid, insulation, end preparations and optional centre line are appended
        /// in that order. The solid builders depend on Setup running just before them. An exception
        /// at any stage is swallowed, and the elements gathered up to that point are returned.
        /// </summary>
        public override List<ElementHolder> Create3DElements()
            {
            //
            // Start fresh, clear out the previous elements
            //
            _elements = new List<ElementHolder>();

            try
                {
                Setup();

                //
                // Create 3D Profile: Air Flow, Metal
                //
                List<ElementHolder> elemList = create3DProfile();

                if (elemList != null)
                    {
                    // The builder's gathered element is retagged as Solid before it is added.
                    SetTypeAndSymbology(ref elemList, BMdGraphicsType.Solid);
                    _elements.AddRange(elemList);
                    }
                //
                // Create insulation when necessary
                //
                if (_insulationThickness > 0.001)
                    {
                    // CreateInsulation here returns an empty list. Insulation affects the model
                    // only through the depth added in setFittingDefaults.
                    _elements.AddRange(CreateInsulation());
                    }
                //
                // Create endprep geometry when necessary
                //
                _elements.AddRange(CreateHvacEndPreps());
                //
                // Add centerline
                //
                //This is not required always
                if (_addcenterline)
                    _elements.AddRange(createCenterLine());                               
                }
            catch (Exception)
                {
                }

            // Also stored in _elements, so the next call replaces it rather than appending.
            return _elements;
            }

        /// <summary>
        /// Always returns a new empty list, so no separate insulation solid is drawn.
        /// </summary>
        public override List<ElementHolder> CreateInsulation()
            {
            List<ElementHolder> insulationElems = new List<ElementHolder>();

            return insulationElems;
            }

        /// <summary>
        /// Must run before any geometry is built. It refreshes every field from the properties,
        /// then resizes and reorients port 1 and rebuilds the placement points.
        /// </summary>
        public override void Setup()
            {
            //
            // Call the base class that will call CreateSchemaParameters to create the schema
            //
            base.Setup();
            //
            // Get the latest values of properties from schema to initialize Partdata.
            //
            setFittingDefaults();
            //
            // Update the port(s) based on these properties.
            //
            mainPort = Common.DrawGeometry.BMEndPrepHelper.GetPortByID(_ports, 1) as RectangularGasPort;
            if (mainPort != null)
                {
                // The port sits at the origin with direction -Y, facing away from the louver,
                // which is built on the +Y side.
                mainPort.Location = DPoint3d.FromXYZ(0.0, 0.0, 0.0);
                mainPort.Orientation = DVector3d.FromXYZ(0.0, 1.0, 0.0);
                mainPort.Direction = DVector3d.FromXYZ(0.0, -1.0, 0.0);

                // Only ROUND and RECTANGULAR can reach here, because setFittingDefaults rewrites
                // any other shape.
                if (componentShape.Equals("ROUND"))
                    {
                    mainPort.Width = mainDiameter;
                    mainPort.Height = mainDiameter;
                    mainPort.EndPreparation = "HVAC_PLAIN_END";
                    }
                else if (componentShape.Equals("RECTANGULAR"))
                    {
                    mainPort.Width = mainWidth;
                    mainPort.Height = mainHeight;
                    mainPort.EndPreparation = "HVAC_FLANGE_END";
                    }
                // The end preparation is fixed whatever shape was chosen.
                mainPort.isFixedEndprep = true;
                }

            // Placement points are rebuilt with one per port, each marked as a port.
            _placementPoints.Clear();
            PlacementPoint pt;
            foreach (GasPort pr in _ports)
                {
                pt = new PlacementPoint(pr as object);
                pt.IsPort = true;
                _placementPoints.Add(pt);
                }
            }

        #endregion ComponentXDomain Overrides
        }
    }
