/*
 * Provides an abstract base for HVAC body geometry: subclasses implement Create3DElements and draw
 * with the protected helpers, which build every element through the shared _bmApp and either
 * return or append ElementHolder lists. The hollow-shape helpers subtract an inner end profile
 * from an outer one into a single gathered element. The bar, slot and mesh helpers build grille
 * patterns from one shape that is repeated and moved by a fixed offset. The mesh helpers rely on
 * DrawLineByIntersectionAndOffset, which clips a moving line against a boundary shape. Location
 * and direction default to the origin and the negative X axis, and Cylinder and GrilleCylinderEnd
 * overwrite both in their constructors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
    {
    /// <summary>
    /// Subclasses must supply Create3DElements; CreateInsulation may be overridden, and returns
    /// null unless it is.
    /// </summary>
    public abstract class HvacBaseGeometry
        {
        /// <summary>
        /// The application used to create and transform elements
        /// </summary>
        protected BMApplication _bmApp;

        /// <summary>
        /// Gets or sets the combined insulation thickness
        /// </summary>
        protected double _insulationThickness;

        /// <summary>
        /// Gets or sets the discipline
        /// </summary>
        protected ushort _discipline;

        /// <summary>
        /// Gets or sets the body location
        /// </summary>
        protected DPoint3d _location;

        /// <summary>
        /// Gets or sets the body direction
        /// </summary>
        protected DVector3d _direction;

        /// <summary>
        /// In Cylinder and GrilleCylinderEnd the returned list is already moved to _location and
        /// turned to _direction.
        /// </summary>
        public abstract List<ElementHolder> Create3DElements();

        public HvacBaseGeometry()
            {
            // Each instance owns its own BMApplication, and every helper below creates, moves and
            // intersects elements through it.
            _bmApp = new BMApplication();
            _location = DPoint3d.Zero;
            // Direction points along negative X until a subclass constructor assigns _direction.
            _direction = DVector3d.FromXYZ(-1, 0, 0);
            }

        /// <summary>
        /// Appends one round tube section to the caller's list: a round end of outerDiameter minus
        /// a round end of innerDiameter, both at the zero offset and carrying the current
        /// _discipline, combined as a Miter Body difference.
        /// </summary>
        protected void AddRoundHollowRoundShape(double outerDiameter, double innerDiameter,
            ref List<ElementHolder> elementList, BMdComponentType componentType, BMdGraphicsType graphicsType)
            {
            DPoint3d offset = DPoint3d.Zero;
            BMGatheredElement gatheredElement = _bmApp.CreateGatheredElement();
            BMechEndData endOuter = new BMechEndData();
            BMechEndData endInner = new BMechEndData();
            endOuter.Width = outerDiameter;
            endOuter.Depth = outerDiameter;
            endOuter.Shape = BMdEndShape.Round;
            endOuter.Discipline = _discipline;
            endInner.Width = innerDiameter;
            endInner.Depth = innerDiameter;
            endInner.Shape = BMdEndShape.Round;
            endInner.Discipline = _discipline;
            // set this to default values
            gatheredElement.Cursor.Initialize();
            gatheredElement.AddDifference(endOuter, endInner, offset, BMdComponentType.Miter, BMdGraphicsType.Body);
            elementList.Add(gatheredElement.Create());
            }


        /// <summary>
        /// Appends a round outer profile with a square hole of edge side; innerDiameter serves only
        /// as the upper limit for side.
        /// </summary>
        protected void AddRoundHollowRectShape(double outerDiameter, double innerDiameter, double side,
            ref List<ElementHolder> elementList, BMdComponentType componentType, BMdGraphicsType graphicsType)
            {
            // The clamp keeps the square below the round limit: innerDiameter 10 with side 12
            // gives 9.999, while a side equal to innerDiameter is kept as is.
            if (side > innerDiameter)
                side = innerDiameter - 0.001;
            DPoint3d offset = DPoint3d.Zero;
            BMGatheredElement gatheredElement = _bmApp.CreateGatheredElement();
            BMechEndData endOuter = new BMechEndData();
            BMechEndData endInner = new BMechEndData();
            endOuter.Width = outerDiameter;
            endOuter.Depth = outerDiameter;
            endOuter.Shape = BMdEndShape.Round;
            endOuter.Discipline = _discipline;
            endInner.Width = side;
            endInner.Depth = side;
            endInner.Shape = BMdEndShape.Rectangular;
            endInner.Discipline = _discipline;
            // set this to default values
            gatheredElement.Cursor.Initialize();
            gatheredElement.AddDifference(endOuter, endInner, offset, BMdComponentType.Miter, BMdGraphicsType.Body);
            elementList.Add(gatheredElement.Create());
            }


        /// <summary>
        /// Appends a rectangular frame, outerWidth by outerHeight minus innerWidth by innerHeight;
        /// width goes to the profile Width and height to Depth.
        /// </summary>
        protected void AddRectHollowRectShape(double outerWidth, double outerHeight, double innerWidth, double innerHeight,
            ref List<ElementHolder> elementList, BMdComponentType componentType, BMdGraphicsType graphicsType)
            {
            DPoint3d offset = DPoint3d.Zero;
            BMGatheredElement gatheredElement = _bmApp.CreateGatheredElement();
            BMechEndData endOuter = new BMechEndData();
            BMechEndData endInner = new BMechEndData();
            endOuter.Width = outerWidth;
            endOuter.Depth = outerHeight;
            endOuter.Shape = BMdEndShape.Rectangular;
            endOuter.Discipline = _discipline;
            endInner.Width = innerWidth;
            endInner.Depth = innerHeight;
            endInner.Shape = BMdEndShape.Rectangular;
            endInner.Discipline = _discipline;
            // set this to default values
            gatheredElement.Cursor.Initialize();
            gatheredElement.AddDifference(endOuter, endInner, offset, BMdComponentType.Miter, BMdGraphicsType.Body);
            elementList.Add(gatheredElement.Create());
            }


        /// <summary>
        /// Appends a rectangular outer profile of outerWidth by outerHeight with a round hole of
        /// innerDiameter.
        /// </summary>
        protected void AddRectHollowRoundShape(double outerWidth, double outerHeight, double innerDiameter,
            ref List<ElementHolder> elementList, BMdComponentType componentType, BMdGraphicsType graphicsType)
            {
            DPoint3d offset = DPoint3d.Zero;
            BMGatheredElement gatheredElement = _bmApp.CreateGatheredElement();
            BMechEndData endOuter = new BMechEndData();
            BMechEndData endInner = new BMechEndData();
            endOuter.Width = outerWidth;
            endOuter.Depth = outerHeight;
            endOuter.Shape = BMdEndShape.Rectangular;
            endOuter.Discipline = _discipline;
            endInner.Width = innerDiameter;
            endInner.Depth = innerDiameter;
            endInner.Shape = BMdEndShape.Round;
            endInner.Discipline = _discipline;
            // set this to default values
            gatheredElement.Cursor.Initialize();
            gatheredElement.AddDifference(endOuter, endInner, offset, BMdComponentType.Miter, BMdGraphicsType.Body);
            elementList.Add(gatheredElement.Create());
            }


        /// <summary>
        /// Builds a width-by-height rectangle in the plane x = 0, centred on the origin, with width
        /// along Y and height along Z. The four vertices run in order around the edge, and callers
        /// place the shape afterwards with TranslateElement.
        /// </summary>
        protected ElementHolder GetRectShape(double width, double height)
            {
            DPoint3d[] vertices = new DPoint3d[4];
            vertices[0] = DPoint3d.FromXYZ(0.0, width / 2, -height / 2);
            vertices[1] = DPoint3d.FromXYZ(0.0, -width / 2, -height / 2);
            vertices[2] = DPoint3d.FromXYZ(0.0, -width / 2, height / 2);
            vertices[3] = DPoint3d.FromXYZ(0.0, width / 2, height / 2);
            return _bmApp.CreateShapeElement(vertices, 0);
            }


        /// <summary>
        /// Bars default to vertical.
        /// </summary>
        protected List<ElementHolder> GetRectBars(double width, double height, int numBars, double barThickness)
            {
            return GetRectBars(width, height, numBars, barThickness, false);
            }


        /// <summary>
        /// Lays numBars bars of barThickness across a width-by-height opening; vertical bars span
        /// the full height, and horizontal bars span the full width. A non-positive size, thickness
        /// or count yields an empty list. One bar is built and moved to its first place. Each loop
        /// pass then adds a copy and steps the original on by gap + barThickness, so the original,
        /// which is also the first list entry, ends at the last place.
        /// </summary>
        protected List<ElementHolder> GetRectBars(double width, double height, int numBars, double barThickness, bool horizontal)
            {
            List<ElementHolder> elementList = new List<ElementHolder>();
            if (width > 0.0 && height > 0.0 && barThickness > 0.0 && numBars > 0)
                {
                ElementHolder barBA = null;
                DPoint3d offset;
                DMatrix3d rot = new DMatrix3d();
                rot.InitIdentity();

                double gap;
                if (horizontal)
                    {
                    // The gap is the free space split among numBars + 1 openings, measured along Z
                    // here.
                    gap = height - numBars * barThickness;
                    gap /= (numBars + 1);
                    barBA = GetRectShape(width, barThickness);
                    offset = DPoint3d.FromXYZ(0.0, 0.0, -(height + barThickness) / 2);
                    _bmApp.TranslateElement(barBA, rot, offset);

                    elementList.Add(barBA);
                    offset = DPoint3d.FromXYZ(0.0, 0.0, gap + barThickness);

                    }
                else
                    {
                    // Width 10 with three bars of thickness 1 gives a gap of (10 - 3) / 4 = 1.75.
                    gap = width - numBars * barThickness;
                    gap /= (numBars + 1);
                    barBA = GetRectShape(barThickness, height);
                    // With the numbers above, the first centre is -(1 + 10) / 2 = -5.5 and the
                    // step is 2.75, so the bar centres are -5.5, -2.75 and 0.
                    offset = DPoint3d.FromXYZ(0.0, -(barThickness + width) / 2, 0.0);
                    _bmApp.TranslateElement(barBA, rot, offset);

                    elementList.Add(barBA);
                    offset = DPoint3d.FromXYZ(0.0, gap + barThickness, 0.0);
                    }



                // Relies on TranslateElement moving barBA in place and on Clone giving a separate
                // copy. With numBars 1 the loop is skipped and only the first bar is returned.
                for (int index = 1; index < numBars; index++)
                    {
                    elementList.Add((ElementHolder)barBA.Clone());
                    _bmApp.TranslateElement(barBA, rot, offset);
                    }
                }

            return elementList;
            }


        /// <summary>
        /// Draws concentric rectangular bands for a slotted face: a solid 2 * stripThickness square
        /// at the centre, then rings that are each stripThickness wide. numStrips is a double and
        /// the loop tests index &lt; numStrips, so a fractional count rounds up: 2.5 draws as many
        /// rings as 3.
        /// </summary>
        protected List<ElementHolder> GetRectSlots(double width, double height, double numStrips, double stripThickness)
            {
            List<ElementHolder> elementList = new List<ElementHolder>();

            if (width > 0.0 && height > 0.0 && stripThickness > 0.0 && numStrips > 0.0)
                {
                ElementHolder stripBA = null;
                DPoint3d offset;
                DMatrix3d rot = new DMatrix3d();
                rot.InitIdentity();

                double netWidth, netHeight;
                // This is the per-side gap between bands. Width 10, height 6, two strips and
                // thickness 0.5 give ifDimA 2 and ifDimAB 1, so the single ring has a 5 by 3 inner
                // profile and a 6 by 4 outer profile.
                double ifDimA = 0.5 * width / numStrips - stripThickness;
                double ifDimAB = 0.5 * height / numStrips - stripThickness;
                netWidth = 2 * stripThickness;
                netHeight = 2 * stripThickness;

                stripBA = GetRectShape(netWidth, netHeight);
                offset = DPoint3d.Zero;
                // The zero translation leaves the centre square at the origin.
                _bmApp.TranslateElement(stripBA, rot, offset);

                elementList.Add(stripBA);

                for (int index = 1; index < numStrips; index++)
                    {
                    DPoint3d dP3DOriginFirst = DPoint3d.Zero;

                    BMGatheredElement gatheredStripes = _bmApp.CreateGatheredElement();
                    BMechEndData endprofileOne = new BMechEndData();  // outer
                    BMechEndData endprofileTwo = new BMechEndData();
                    // netWidth and netHeight carry over between passes, so each ring's inner edge
                    // starts a gap outside the previous outer edge.
                    netWidth += 2 * ifDimA;
                    netHeight += 2 * ifDimAB;
                    endprofileTwo.Width = netWidth;
                    endprofileTwo.Depth = netHeight;
                    endprofileTwo.Shape = BMdEndShape.Rectangular;
                    endprofileTwo.Discipline = _discipline;

                    netWidth += 2 * stripThickness;
                    netHeight += 2 * stripThickness;
                    endprofileOne.Width = netWidth;
                    endprofileOne.Depth = netHeight;
                    endprofileOne.Shape = BMdEndShape.Rectangular;
                    endprofileOne.Discipline = _discipline;
                    // set this to default values
                    gatheredStripes.Cursor.Initialize();
                    gatheredStripes.AddDifference(endprofileOne, endprofileTwo, dP3DOriginFirst,
                    BMdComponentType.Miter, BMdGraphicsType.Body);
                    elementList.Add(gatheredStripes.Create());
                    }
                }

            return elementList;
            }

        /// <summary>
        /// Works as the round counterpart of GetRectSlots: a disc of radius stripThickness sits at
        /// the centre, and rings are spaced by 0.5 * diameter / numStrips - stripThickness.
        /// Diameter 10, three strips and thickness 0.5 give a spacing of about 1.167, and rings
        /// with radii from 1.667 to 2.167 and from 3.333 to 3.833.
        /// </summary>
        protected List<ElementHolder> GetRoundSlots(double diameter, double numStrips, double stripThickness)
            {
            List<ElementHolder> elementList = new List<ElementHolder>();
            if (diameter > 0.0 && stripThickness > 0.0 && numStrips > 0.0)
                {
                ElementHolder stripBA = null;



                double spacing = 0.5 * diameter / numStrips - stripThickness;
                double value = stripThickness;


                DMatrix3d rot = new DMatrix3d();
                // 180 degrees halved gives a quarter turn in radians, applied about axis index 1
                // to orient the centre disc.
                double angle = Angle.DegreesToRadians(180);
                angle /= 2;
                Angle angle1 = Angle.FromRadians(angle);
                rot.InitRotation(1, angle1);

                stripBA = _bmApp.CreateEllipseElement(DPoint3d.Zero, value, value, rot, 0);
                elementList.Add(stripBA);

                for (int index = 1; index < numStrips; index++)
                    {
                    DPoint3d dP3DOriginFirst = DPoint3d.Zero;

                    BMGatheredElement gatheredStripes = _bmApp.CreateGatheredElement();
                    BMechEndData endprofileOne = new BMechEndData();  // outer
                    BMechEndData endprofileTwo = new BMechEndData();  // inner

                    // value holds a radius and the profiles take diameters, hence the doubling.
                    value += spacing;
                    endprofileTwo.Width = value * 2;
                    endprofileTwo.Depth = value * 2;
                    endprofileTwo.Shape = BMdEndShape.Round;
                    endprofileTwo.Discipline = _discipline;

                    value += stripThickness;
                    endprofileOne.Width = value * 2;
                    endprofileOne.Depth = value * 2;
                    endprofileOne.Shape = BMdEndShape.Round;
                    endprofileOne.Discipline = _discipline;
                    // set this to default values
                    gatheredStripes.Cursor.Initialize();
                    gatheredStripes.AddDifference(endprofileOne, endprofileTwo, dP3DOriginFirst,
                    BMdComponentType.Miter, BMdGraphicsType.Body);
                    elementList.Add(gatheredStripes.Create());
                    }
                }

            return elementList;
            }

        /// <summary>
        /// Builds two families of parallel lines at horizontalAngle and verticalAngle, given in
        /// degrees, and clips them to a width-by-height rectangle. Nothing is drawn unless height
        /// is positive and at least one spacing is positive. Lines per family are the rectangle's
        /// diagonal divided by the spacing, rounded and capped at 5000.
        /// </summary>
        protected List<ElementHolder> GetCrossMesh(double width, double height, double horizontalSpacing, double verticalSpacing, double horizontalAngle, double verticalAngle)
            {
            List<ElementHolder> elementList = new List<ElementHolder>();
            ElementHolder rectShape = null;
            ElementHolder[] lineShape = new ElementHolder[2];
            double sqrt;
            double[] count = new double[2];
            DPoint3d[] offsetVec = new DPoint3d[2];
            if (height > 0.0)
                {
                if (horizontalSpacing > 0.0 || verticalSpacing > 0.0)
                    {
                    // GetGrilleMinValue(1.0) is 0.0001, so once either spacing is positive, a zero
                    // or negative spacing in the other family becomes 0.0001 and that family then
                    // reaches the 5000 cap.
                    if (horizontalSpacing < HvacUtil.GetGrilleMinValue(1.0))
                        horizontalSpacing = HvacUtil.GetGrilleMinValue(1.0);
                    if (verticalSpacing < HvacUtil.GetGrilleMinValue(1.0))
                        verticalSpacing = HvacUtil.GetGrilleMinValue(1.0);

                    DMatrix3d rotMat = new DMatrix3d();
                    double angle = Angle.DegreesToRadians(180);
                    angle /= 2;
                    Angle angle2 = Angle.FromRadians(angle);
                    rotMat.InitRotation(1, angle2);

                    DMatrix3d rot = DMatrix3d.Identity;
                    rectShape = GetRectShape(width, height);

                    DPoint3d pos = DPoint3d.Zero;
                    _bmApp.TranslateElement(rectShape, rot, pos);
                    // Width 3 and height 4 give a diagonal of 5; with a spacing of 0.5 each family
                    // gets 10 lines.
                    sqrt = Math.Sqrt(height * height + width * width);
                    count[0] = Math.Round(sqrt / horizontalSpacing);
                    count[1] = Math.Round(sqrt / verticalSpacing);
                    // At the cap the spacing is recomputed as diagonal / 5000, so the lines still
                    // sweep the whole diagonal.
                    if (count[0] > 5000)
                        {
                        count[0] = 5000.0;
                        horizontalSpacing = sqrt / count[0];
                        }
                    if (count[1] > 5000)
                        {
                        count[1] = 5000.0;
                        verticalSpacing = sqrt / count[1];
                        }
                    horizontalAngle = Angle.DegreesToRadians(horizontalAngle);
                    verticalAngle = Angle.DegreesToRadians(verticalAngle);
                    // Step vectors lie in the Y-Z plane, a quarter turn behind each family's
                    // angle: for an angle of 0 the step is (0, 0, -spacing).
                    offsetVec[0] = DPoint3d.FromXYZ(0.0, horizontalSpacing * Math.Cos(horizontalAngle - angle), horizontalSpacing * Math.Sin(horizontalAngle - angle));
                    offsetVec[1] = DPoint3d.FromXYZ(0.0, verticalSpacing * Math.Cos(verticalAngle - angle), verticalSpacing * Math.Sin(verticalAngle - angle));

                    // The template line is 4 * height long so it still crosses the shape once
                    // rotated, and the second family starts as a separate clone of it.
                    lineShape[0] = _bmApp.CreateLineElement(DPoint3d.FromXYZ(width, 2.0 * height, 0.0),
                        DPoint3d.FromXYZ(width, -2.0 * height, 0.0));
                    lineShape[1] = (ElementHolder)lineShape[0].Clone();

                    Angle magnitude = Angle.FromRadians(horizontalAngle);
                    rotMat.InitRotation(3, magnitude);
                    // Rotates about axis index 3 by the family angle and shifts the line half the
                    // height along the angle plus 90 degrees, which for an angle of 0 is (0, 0,
                    // height / 2).
                    _bmApp.TranslateElement(lineShape[0], rotMat,
                        DPoint3d.FromXYZ(0.0, Math.Cos(horizontalAngle + Angle.DegreesToRadians(90.0)) * height / 2,
                        Math.Sin(horizontalAngle + Angle.DegreesToRadians(90.0)) * height / 2));


                    // A fresh matrix keeps the vertical family's rotation apart from rotMat.
                    DMatrix3d rotMat2 = new DMatrix3d();
                    magnitude = Angle.FromRadians(verticalAngle);
                    rotMat2.InitRotation(3, magnitude);
                    _bmApp.TranslateElement(lineShape[1], rotMat2,
                        DPoint3d.FromXYZ(0.0, Math.Cos(verticalAngle + Angle.DegreesToRadians(90.0)) * height / 2,
                        Math.Sin(verticalAngle + Angle.DegreesToRadians(90.0)) * height / 2));

                    // A family whose count rounds to 0 draws nothing, because the helper's loop
                    // does not run for it.
                    if (count[0] >= 1.0 || count[1] >= 1.0)
                        {
                        DrawLineByIntersectionAndOffset(lineShape[0], rectShape, ref elementList, offsetVec[0], count[0]);
                        DrawLineByIntersectionAndOffset(lineShape[1], rectShape, ref elementList, offsetVec[1], count[1]);
                        }
                    }
                }
            return elementList;
            }

        /// <summary>
        /// Works as the circular form of GetCrossMesh: lines are clipped to a circle of diameter
        /// height centred at (width, 0, 0), and the count uses height in place of the diagonal.
        /// Height 2 with a spacing of 0.25 gives 8 lines per family.
        /// </summary>
        protected List<ElementHolder> GetCrossMeshCircular(double width, double height, double horizontalSpacing, double verticalSpacing, double horizontalAngle, double verticalAngle)
            {
            List<ElementHolder> elementList = new List<ElementHolder>();
            ElementHolder ellipseShape = null;
            ElementHolder[] lineShape = new ElementHolder[2];
            double sqrt;
            double[] count = new double[2];
            DPoint3d[] offsetVec = new DPoint3d[2];
            if (height > 0.0)
                {
                if (horizontalSpacing > 0.0 || verticalSpacing > 0.0)
                    {
                    if (horizontalSpacing < HvacUtil.GetGrilleMinValue(1.0))
                        horizontalSpacing = HvacUtil.GetGrilleMinValue(1.0);
                    if (verticalSpacing < HvacUtil.GetGrilleMinValue(1.0))
                        verticalSpacing = HvacUtil.GetGrilleMinValue(1.0);

                    DMatrix3d rotMat = new DMatrix3d();
                    double angle = Angle.DegreesToRadians(180);
                    angle /= 2;
                    Angle angle2 = Angle.FromRadians(angle);
                    rotMat.InitRotation(1, angle2);
                    // The circle takes rotMat's quarter turn before rotMat is reset below for the
                    // line rotation, so this call must come first.
                    ellipseShape = _bmApp.CreateEllipseElement(DPoint3d.FromXYZ(width, 0.0, 0.0), height / 2, height / 2, rotMat,0);
                    sqrt = height;
                    count[0] = Math.Round(sqrt / horizontalSpacing);
                    count[1] = Math.Round(sqrt / verticalSpacing);
                    if (count[0] > 5000)
                        {
                        count[0] = 5000.0;
                        horizontalSpacing = sqrt / count[0];
                        }
                    if (count[1] > 5000)
                        {
                        count[1] = 5000.0;
                        verticalSpacing = sqrt / count[1];
                        }
                    horizontalAngle = Angle.DegreesToRadians(horizontalAngle);
                    verticalAngle = Angle.DegreesToRadians(verticalAngle);
                    offsetVec[0] = DPoint3d.FromXYZ(0.0, horizontalSpacing * Math.Cos(horizontalAngle - angle), horizontalSpacing * Math.Sin(horizontalAngle - angle));
                    offsetVec[1] = DPoint3d.FromXYZ(0.0, verticalSpacing * Math.Cos(verticalAngle - angle), verticalSpacing * Math.Sin(verticalAngle - angle));

                    lineShape[0] = _bmApp.CreateLineElement(DPoint3d.FromXYZ(width, 2.0 * sqrt, 0.0),
                        DPoint3d.FromXYZ(width, -2.0 * sqrt, 0.0));
                    lineShape[1] = (ElementHolder)lineShape[0].Clone();

                    Angle magnitude = Angle.FromRadians(horizontalAngle);
                    rotMat.InitRotation(3, magnitude);
                    _bmApp.TranslateElement(lineShape[0], rotMat,
                        DPoint3d.FromXYZ(0.0, Math.Cos(horizontalAngle + Angle.DegreesToRadians(90.0)) * height / 2,
                        Math.Sin(horizontalAngle + Angle.DegreesToRadians(90.0)) * height / 2));


                    DMatrix3d rotMat2 = new DMatrix3d();
                    magnitude = Angle.FromRadians(verticalAngle);
                    rotMat2.InitRotation(3, magnitude);
                    _bmApp.TranslateElement(lineShape[1], rotMat2,
                        DPoint3d.FromXYZ(0.0, Math.Cos(verticalAngle + Angle.DegreesToRadians(90.0)) * height / 2,
                        Math.Sin(verticalAngle + Angle.DegreesToRadians(90.0)) * height / 2));

                    if (count[0] >= 1.0 || count[1] >= 1.0)
                        {
                        DrawLineByIntersectionAndOffset(lineShape[0], ellipseShape, ref elementList, offsetVec[0], count[0]);
                        DrawLineByIntersectionAndOffset(lineShape[1], ellipseShape, ref elementList, offsetVec[1], count[1]);
                        }
                    }

                }

            return elementList;
            }

        /// <summary>
        /// Draws count copies of line clipped to the boundary shape. Each pass intersects the line
        /// with the boundary, adds a line string through the hit points, then moves line by
        /// offsetVec. Passes run from 1 up to count inclusive, so a count of 10 gives ten passes.
        /// line is moved in place and ends one step past the last drawn position.
        /// </summary>
        protected void DrawLineByIntersectionAndOffset(ElementHolder line, ElementHolder ellipseShape, ref List<ElementHolder> elementlist,
            DPoint3d offsetVec, double count)
            {
            List<DPoint3d> intersectionPoints = null;
            DMatrix3d translation = new DMatrix3d();
            translation.InitIdentity();
            for (int i = 1; i <= count; i++)
                {
                intersectionPoints = _bmApp.PathIntersect(2, ellipseShape, line, 4);
                // A pass with no intersection adds nothing but still moves the line, keeping the
                // spacing even.
                if (intersectionPoints != null)
                    elementlist.Add(_bmApp.CreateLineStringElement(intersectionPoints.ToArray()));
                _bmApp.TranslateElement(line, translation, offsetVec);
                }
            }


        /// <summary>
        /// Create insulation geometry if required
        /// </summary>
        /// <param name="insulationThickness"></param>
        /// <returns></returns>
        public virtual List<ElementHolder> CreateInsulation(double insulationThickness)
            {
            // The base returns null rather than an empty list, so callers must check for null when
            // a subclass does not override this method.
            List<ElementHolder> elementlist = null;

            return elementlist;
            }
        }
    }
