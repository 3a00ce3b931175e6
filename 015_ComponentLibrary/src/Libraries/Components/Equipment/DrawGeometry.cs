/*
 * Builds solid geometry for valve operators and branch fittings and returns it as lists of
 * ElementHolder. Each class takes its dimensions in the constructor. Its Create3DElements derives
 * part sizes and placements from them around a local origin. It then builds cylinders, plates,
 * cones or lofted surfaces, collects their elements and tags them as solid graphics. Any exception
 * inside Create3DElements is caught, and the method returns whatever had been collected up to that
 * point. The DrawOlet subclasses also override CreateInsulation, which widens the stored diameters
 * in place and reruns Create3DElements, so the widened sizes stay in the object for any later
 * call.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.ComponentLibrary.Equipment;
using Bentley.Building.Mechanical.Components;

using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry
    {
    /// <summary>
    /// Draws a cylinder operator as a stack of solids along +z. From the bottom up they are a thin
    /// internal cylinder, a wider outer cylinder and two shroud plates, with four filler rods
    /// standing beside the outer cylinder.
    /// </summary>
    public class CylinderOperatorDraw 
        {
        #region Private Data Members
        /// <summary>
        /// Created anew on each Create3DElements call, and used only to make the point string
        /// element.
        /// </summary>
        protected BMApplication bmApp;
        protected double m_operatorDiameter;
        protected double m_operatorLength;
        #endregion

        #region public Constructors
        /// <summary>
        /// The two values are stored as given and read only when Create3DElements runs, so they can
        /// be set before any geometry exists.
        /// </summary>
        public CylinderOperatorDraw(double operatorDiameter, double operatorLength)
            {
            m_operatorDiameter = operatorDiameter;
            m_operatorLength = operatorLength;
            }
        #endregion

        #region Public Methods
        /// <summary>
        /// Returns the solids of all eight parts followed by one point string element, each tagged
        /// as solid graphics. If an exception is thrown, the list holds only the elements added
        /// before it.
        /// </summary>
        public List<ElementHolder> Create3DElements()
            {
            List<ElementHolder> list3DSolidElems = new List<ElementHolder>();
            try
                {
                DPoint3d origin = DPoint3d.FromXYZ(0, 0, 0);

                // The three section heights always add up to m_operatorLength. With diameter 100
                // and length 300 this gives internal height 100 and diameter 10, shroud height 30,
                // outer height 170 and diameter 75, and filler rod length 170 + 15 = 185.
                double internalCylHeight = m_operatorLength / 3;
                double internalCylDia = m_operatorDiameter * 0.1;
                double shroudCylHeight = m_operatorLength * 0.1;
                double outerCylHeight = m_operatorLength - internalCylHeight - shroudCylHeight;
                double outerCylDia = m_operatorDiameter - m_operatorDiameter *  0.25;
                double fillerRodLength =  outerCylHeight + shroudCylHeight / 2;

                // The outer cylinder starts where the internal cylinder ends, at z =
                // internalCylHeight (100 in the example).
                DPoint3d internalCylOrig = origin;
                internalCylOrig.z = internalCylOrig.z + internalCylHeight;

                // The same point is shifted by half the diameter in -y to give (0, -50, 100) in
                // the example, and the first shroud plate is placed there.
                DPoint3d outercylindricalOrigin = internalCylOrig;
                outercylindricalOrigin.y = outercylindricalOrigin.y - m_operatorDiameter / 2;

                // Keeps the x and y of the point above but sets z to length minus half the shroud
                // height, so 300 - 15 = 285 in the example.
                DPoint3d shroudPlateOrigin = outercylindricalOrigin;
                shroudPlateOrigin.z = m_operatorLength - shroudCylHeight / 2;

                //Internal Cylinder
                SolidCylinder internalCylinder = new SolidCylinder(internalCylDia, internalCylDia, internalCylHeight, 0,
                                                                 origin, DVector3d.FromXYZ(0, 0, 1));

                //Outer Cylinder
                SolidCylinder cylOperator = new SolidCylinder(outerCylDia, outerCylDia, outerCylHeight, 0,
                    internalCylOrig, DVector3d.FromXYZ(0, 0, 1));

                // Both shroud plates have the full operator diameter as width and depth and the
                // shroud height as thickness, and they differ only in their origin.
                Plate shroudPlateMain = new Plate(m_operatorDiameter, m_operatorDiameter, shroudCylHeight,
                    0, outercylindricalOrigin, DVector3d.FromXYZ(0, 1, 0));

                Plate shroudPlateOp = new Plate(m_operatorDiameter, m_operatorDiameter, shroudCylHeight,
                    0, shroudPlateOrigin, DVector3d.FromXYZ(0, 1, 0));

                // The four rods are inset by half a rod diameter at each corner. In the example
                // their x values are ±(50 - 5) = ±45 and their y values are -50 + 5 = -45 and -50
                // + 100 - 5 = 45, all starting at z = 100.
                SolidCylinder fillerRod1 = new SolidCylinder(internalCylDia, internalCylDia, fillerRodLength, 0,
                    new DPoint3d(outercylindricalOrigin.x - (m_operatorDiameter / 2 - internalCylDia / 2),
                                 outercylindricalOrigin.y + (internalCylDia / 2),
                                 outercylindricalOrigin.z), DVector3d.FromXYZ(0, 0, 1));

                SolidCylinder fillerRod2 = new SolidCylinder(internalCylDia, internalCylDia, fillerRodLength, 0,
                    new DPoint3d(outercylindricalOrigin.x + (m_operatorDiameter / 2 - internalCylDia / 2),
                                 outercylindricalOrigin.y + (internalCylDia / 2),
                                 outercylindricalOrigin.z), DVector3d.FromXYZ(0, 0, 1));

                SolidCylinder fillerRod3 = new SolidCylinder(internalCylDia, internalCylDia, fillerRodLength, 0,
                    new DPoint3d(outercylindricalOrigin.x - (m_operatorDiameter / 2 - internalCylDia / 2),
                                 outercylindricalOrigin.y + ((m_operatorDiameter) - (internalCylDia / 2)),
                                 outercylindricalOrigin.z), DVector3d.FromXYZ(0, 0, 1));

                SolidCylinder fillerRod4 = new SolidCylinder(internalCylDia, internalCylDia, fillerRodLength, 0,
                    new DPoint3d(outercylindricalOrigin.x + (m_operatorDiameter / 2 - internalCylDia / 2),
                                 outercylindricalOrigin.y + ((m_operatorDiameter) - (internalCylDia / 2)),
                                 outercylindricalOrigin.z), DVector3d.FromXYZ(0, 0, 1));

                // The order of the list is fixed: internal cylinder, outer cylinder, the two
                // plates, then rods 1 to 4.
                list3DSolidElems.AddRange(internalCylinder.Create3DElements());
                list3DSolidElems.AddRange(cylOperator.Create3DElements());
                list3DSolidElems.AddRange(shroudPlateMain.Create3DElements());
                list3DSolidElems.AddRange(shroudPlateOp.Create3DElements());
                list3DSolidElems.AddRange(fillerRod1.Create3DElements());
                list3DSolidElems.AddRange(fillerRod2.Create3DElements());
                list3DSolidElems.AddRange(fillerRod3.Create3DElements());
                list3DSolidElems.AddRange(fillerRod4.Create3DElements());

                // The point string element goes in after all the solids, so it is the last item in
                // the list and the tagging loop below also marks it as solid graphics.
                bmApp = new BMApplication();
                ElementHolder StringElement = bmApp.CreatePointStringElement(origin,
                DVector3d.FromXYZ(-1.0, 0, 0), DVector3d.FromXYZ(0.0, 0.0, 1.0));
                list3DSolidElems.Add(StringElement); 

                // Symbology settings.
                foreach (ElementHolder eIter in list3DSolidElems)
                    {
                    // Every collected element, the point string included, gets the solid graphics
                    // type.
                    eIter.SetGraphicsType(BMdGraphicsType.BMdSolidGraphics, false);
                    }
                }
            catch (Exception) { }

            // The list is never null, though it may be empty or partly filled after an exception.
            return list3DSolidElems;
            }
        #endregion
        }
    /// <summary>
    /// Draws a motor operated valve actuator as three solids stacked along +z: a rod, then a cover
    /// plate, then a larger plate.
    /// </summary>
    public class MotorOperatedValveActuatorDraw
        {
        #region Private Data Members
        /// <summary>
        /// Created only when all three parts produce elements, and then used to make the point
        /// string element.
        /// </summary>
        protected BMApplication bmApp;
        protected double m_operatorWidth;
        protected double m_operatorLength;
        protected double m_rodDiameter;
        #endregion

        #region public Constructors
        /// <summary>
        /// The rod diameter is stored separately from the width and is used only for the rod.
        /// </summary>
        public MotorOperatedValveActuatorDraw(double operatorWidth, double operatorLength, double rodDiamter)
            {
            m_operatorWidth = operatorWidth;
            m_operatorLength = operatorLength;
            m_rodDiameter = rodDiamter;
            }
        #endregion

        #region Public Methods
        /// <summary>
        /// Returns the rod, cover and flange elements plus one point string element, all tagged as
        /// solid graphics. If any of the three parts returns null, nothing is added and the list
        /// comes back empty.
        /// </summary>
        public List<ElementHolder> Create3DElements()
            {

            List<ElementHolder> list3DSolidElems = new List<ElementHolder>();
            try
                {
                // Each section is a third of the length. With width 200 and length 300, the rod,
                // cover and motor sections are each 100 long, outerRingOuterDia is 100 and
                // outerRingInnerDia is 200.
                double rodLength = m_operatorLength / 3;
                double coverHeight = m_operatorLength/3;
                double outerRingOuterDia = m_operatorWidth / 2;
                double motorLength = m_operatorLength / 3;
                double outerRingInnerDia = m_operatorWidth;
                // In the example this is (0, -50, 150): y is half the cover size, and z is the rod
                // length plus half the cover height.
                DPoint3d baseOrig = DPoint3d.FromXYZ(0, -outerRingOuterDia / 2, (rodLength + coverHeight / 2));
                // In the example this is (0, -100, 250): y is half the width, and z is the cover
                // origin's z plus the cover height.
                DPoint3d cylindricalFlangeOrig = DPoint3d.FromXYZ(baseOrig.x, -(outerRingInnerDia/2), baseOrig.z+coverHeight);
                Cylindrical rod = new Cylindrical(m_rodDiameter,m_rodDiameter, rodLength, 0,
                                                                  DPoint3d.FromXYZ(0, 0, 0), DVector3d.FromXYZ(0, 0, 1));

                Plate coverPlate = new Plate(outerRingOuterDia, outerRingOuterDia, coverHeight, 0,
                    baseOrig, DVector3d.FromXYZ(0, 1, 0));

                Plate cylindricalFlangePlate = new Plate(outerRingInnerDia, outerRingInnerDia, motorLength, 0,
                    cylindricalFlangeOrig, DVector3d.FromXYZ(0, 1, 0));

                var rodOperator = rod.Create3DElements();
                var bottomCoverPlate = coverPlate.Create3DElements();
                var cylindricalFlange = cylindricalFlangePlate.Create3DElements();

                // All three parts must be non-null before any are added, so the result never holds
                // part of this actuator.
                if (rodOperator != null && bottomCoverPlate != null && cylindricalFlange != null)
                    {
                    list3DSolidElems.AddRange(rodOperator);
                    list3DSolidElems.AddRange(bottomCoverPlate);
                    list3DSolidElems.AddRange(cylindricalFlange);

                    bmApp = new BMApplication();
                    ElementHolder StringElement = bmApp.CreatePointStringElement(DPoint3d.FromXYZ(0, 0, 0),
                    DVector3d.FromXYZ(-1.0, 0, 0), DVector3d.FromXYZ(0.0, 0.0, 1.0));
                    list3DSolidElems.Add(StringElement);
                    // Symbology settings.
                    foreach (ElementHolder eIter in list3DSolidElems)
                        {
                        eIter.SetGraphicsType(BMdGraphicsType.BMdSolidGraphics, false);
                        }
                    }
                }
            catch (Exception) { }

            return list3DSolidElems;
            }
        #endregion

        }
    /// <summary>
    /// Base for the branch fitting drawers. It holds the three dimensions they share, and its own
    /// Create3DElements returns null, so callers of the base type must handle a null result.
    /// </summary>
    public class DrawOlet : BaseGeometry
        {
        protected double mainDiameter;
        protected double runDiameter;
        protected double compLength;
        /// <summary>
        /// The subclasses fill the protected fields in their own constructors, and this one leaves
        /// them at zero.
        /// </summary>
        public DrawOlet()
            {
            }
        public override List<ElementHolder> Create3DElements()
            {
            return null;
            }
        }
    /// <summary>
    /// Draws a weld fitting as one cone from mainDiameter to runDiameter over compLength, plus a
    /// half elliptical element at the base.
    /// </summary>
    public class DrawWeldOlet : DrawOlet
        {
        public DrawWeldOlet(double mainDiameter, double runDiameter, double compLength)
            {
            this.mainDiameter = mainDiameter;
            this.runDiameter = runDiameter;
            this.compLength = compLength;
            }
        /// <summary>
        /// The cone elements come first and the elliptical element last. Either part is skipped if
        /// it comes back null.
        /// </summary>
        public override List<ElementHolder> Create3DElements()
            {
            List<ElementHolder> list3DSolidElems = new List<ElementHolder>();
            try
                {

                DrawCone drawCone = new DrawCone(DPoint3d.Zero, mainDiameter, runDiameter, compLength, 0,
                    BMdCursorDirection.AlongPrimary);

                var coneSolid = drawCone.Create3DElements();
                if (coneSolid != null)
                    list3DSolidElems.AddRange(coneSolid);

                BMCursor Cursor = new BMCursor();

                DMatrix3d tempOrient = DMatrix3d.Identity;
               
                // The point is translated along the primary direction by a distance of 0.0.
                DPoint3d oriPt = Cursor.TranslatePointByDirection(DPoint3d.Zero, BMdCursorDirection.AlongPrimary, 0.0);

                // The ellipse gets -(compLength * 0.5) and mainDiameter / 2 with an identity
                // orientation and a sweep of 180 degrees. With compLength 40 and mainDiameter 60
                // it is called with -20 and 30.
                ElementHolder line = bmApp.CreateEllipticalElement(oriPt, -(compLength * 0.50), (mainDiameter / 2), tempOrient, 1, Angle.DegreesToRadians(180));
                if (line != null)
                    {
                    line.SetGraphicsType(BMdGraphicsType.BMdSolidGraphics, false);
                    list3DSolidElems.Add(line);
                    }
                // Symbology settings.
                foreach (ElementHolder eIter in list3DSolidElems)
                    {
                    eIter.SetGraphicsType(BMdGraphicsType.BMdSolidGraphics, false);
                    }
                }
            catch (Exception) { }

            return list3DSolidElems;
            }

        /// <summary>
        /// Adds twice the thickness to each diameter, so 60 with thickness 5 becomes 70. It then
        /// rebuilds the solid and retags every element as insulation graphics. compLength is
        /// unchanged, and the widened diameters remain in the fields afterwards.
        /// </summary>
        public override List<ElementHolder> CreateInsulation(double insulationThickness)
            {
            List<ElementHolder> list3DSolidElems = new List<ElementHolder>();
            mainDiameter = mainDiameter + insulationThickness * 2;
            runDiameter = runDiameter + insulationThickness * 2;
            list3DSolidElems = Create3DElements();
            if (list3DSolidElems != null)
                {
                foreach (var eIter in list3DSolidElems)
                    {
                    eIter.SetGraphicsType(BMdGraphicsType.BMdInsulationGraphics, false);
                    }
                }
            drawInsulationFlag = false;
            return list3DSolidElems;
            }
        }
    /// <summary>
    /// Draws an elbow-style fitting as two cones that share the origin.
    /// </summary>
    public class DrawElbolet : DrawOlet
        {
        public DrawElbolet(double mainDiameter, double runDiameter, double compLength)
            {
            this.mainDiameter = mainDiameter;
            this.runDiameter = runDiameter;
            this.compLength = compLength;
            }
        /// <summary>
        /// With mainDiameter 50, runDiameter 30 and compLength 40, the first cone goes from 60 to
        /// 30 over 40. The second goes from 60 down to 0 over -20, which is the opposite sign of
        /// length.
        /// </summary>
        public override List<ElementHolder> Create3DElements()
            {
            List<ElementHolder> list3DSolidElems = new List<ElementHolder>();
            try
                {
                DPoint3d orign = DPoint3d.FromXYZ(0, 0, 0);
                DrawCone out1 = new DrawCone(DPoint3d.Zero, mainDiameter * 1.2, runDiameter, compLength, 0,
                    BMdCursorDirection.AlongPrimary);

                DrawCone drawCone = new DrawCone(orign, mainDiameter *1.2, 0, -compLength * 0.5, 0,
                   BMdCursorDirection.AlongPrimary);

                // The outer cone's elements come before the second cone's. A null result from
                // either cone is skipped and does not stop the other.
                var cone1Solid = out1.Create3DElements();
                if (cone1Solid != null)
                    list3DSolidElems.AddRange(cone1Solid);
                var coneSphere = drawCone.Create3DElements();
                if (coneSphere != null)
                    list3DSolidElems.AddRange(coneSphere);

                // Symbology settings.
                foreach (ElementHolder eIter in list3DSolidElems)
                    {
                    eIter.SetGraphicsType(BMdGraphicsType.BMdSolidGraphics, false);
                    }
                }
            catch (Exception) { }

            return list3DSolidElems;
            }

        /// <summary>
        /// Both cones take their sizes from the widened diameters, so both grow by twice the
        /// thickness, scaled by 1.2 where the code applies that factor. Afterwards the elements are
        /// retagged as insulation graphics.
        /// </summary>
        public override List<ElementHolder> CreateInsulation(double insulationThickness)
            {
            List<ElementHolder> list3DSolidElems = new List<ElementHolder>();
            mainDiameter = mainDiameter + insulationThickness * 2;
            runDiameter = runDiameter + insulationThickness * 2;
            list3DSolidElems = Create3DElements();
            if (list3DSolidElems != null)
                {
                foreach (var eIter in list3DSolidElems)
                    {
                    eIter.SetGraphicsType(BMdGraphicsType.BMdInsulationGraphics, false);
                    }
                }
            drawInsulationFlag = false;
            return list3DSolidElems;
            }
        }
    /// <summary>
    /// Draws a lateral fitting as one cone at -45 degrees whose start is pulled back from the
    /// origin.
    /// </summary>
    public class DrawLatrolet : DrawOlet
        {
        /// <summary>
        /// Set once in the constructor to half of the main diameter given there. CreateInsulation
        /// widens mainDiameter later, but this offset keeps its original value.
        /// </summary>
        protected double adjustedLengthOffset;

        public DrawLatrolet(double mainDiameter, double runDiameter, double compLength)
            {
            this.mainDiameter = mainDiameter;
            this.runDiameter = runDiameter;
            this.compLength = compLength;
            this.adjustedLengthOffset = mainDiameter * 0.50;
            }
		
        /// <summary>
        /// With mainDiameter 40 the offset is 20 and sin 45° ≈ 0.7071. The origin then moves to
        /// about (-14.14, 0, -14.14), and the cone length becomes compLength + 20.
        /// </summary>
        public override List<ElementHolder> Create3DElements()
            {
            List<ElementHolder> list3DSolidElems = new List<ElementHolder>();
            try
                {
                double fact = Math.Sin(Angle.DegreesToRadians(45));
                DPoint3d orig = DPoint3d.FromXYZ(-adjustedLengthOffset * fact, 0, -adjustedLengthOffset * fact);
                // Draw Main branch
                DrawCone drawCone = new DrawCone(orig, mainDiameter, runDiameter, compLength+adjustedLengthOffset, -45,
                   BMdCursorDirection.AlongPrimary);

                var coneSolid = drawCone.Create3DElements();
                if (coneSolid != null)
                    list3DSolidElems.AddRange(coneSolid);
                BMCursor Cursor = new BMCursor();
                Cursor.Initialize();

                Cursor.Rotate(BMdCursorDirection.AlongPrimary, Angle.DegreesToRadians(45));
                var orientation = Cursor.Orientation;

                // Symbology settings.
                foreach (ElementHolder eIter in list3DSolidElems)
                    {
                    eIter.SetGraphicsType(BMdGraphicsType.BMdSolidGraphics, false);
                    }
                }
            catch (Exception) { }

            return list3DSolidElems;
            }

        /// <summary>
        /// Widens both diameters by twice the thickness, rebuilds the cone with the stored offset
        /// and retags its elements as insulation graphics.
        /// </summary>
        public override List<ElementHolder> CreateInsulation(double insulationThickness)
            {
            List<ElementHolder> list3DSolidElems = new List<ElementHolder>();
            mainDiameter = mainDiameter + insulationThickness * 2;
            runDiameter = runDiameter + insulationThickness * 2;
            list3DSolidElems = Create3DElements();
            if (list3DSolidElems != null)
                {
                foreach (var eIter in list3DSolidElems)
                    {
                    eIter.SetGraphicsType(BMdGraphicsType.BMdInsulationGraphics, false);
                    }
                }
            drawInsulationFlag = false;
            return list3DSolidElems;
            }
        }
    /// <summary>
    /// Draws a saddle as a branch cone plus a curved plate made of lofted surfaces between arcs and
    /// lines.
    /// </summary>
    public class DrawSaddle : DrawOlet
        {
        private double PlateWidth;
        private double PlateLength;
        private double Wall_Thinkness;

        /// <summary>
        /// The plate width, plate length and wall thickness only shape the plate, and the other
        /// three values only shape the cone.
        /// </summary>
        public DrawSaddle(double mainDiameter, double runDiameter, double compLength,double platewidth,
                          double platelength,double wallthickness)
            {
            this.mainDiameter = mainDiameter;
            this.runDiameter = runDiameter;
            this.compLength = compLength;
            this.PlateWidth = platewidth;
            this.PlateLength = platelength;
            this.Wall_Thinkness = wallthickness;
            }
        /// <summary>
        /// Returns the cone elements followed by one gathered plate element. The solid tagging loop
        /// runs before the plate is added, so the plate gets its graphics type from the
        /// AddLoftingSurface arguments instead.
        /// </summary>
        public override List<ElementHolder> Create3DElements()
            {
            List<ElementHolder> list3DSolidElems = new List<ElementHolder>();
            try
                {

                // The start moves back by 0.7 × compLength and the length grows by the same
                // amount. With compLength 10 the origin is at x = -7 and the length is 17.
                DPoint3d orign = DPoint3d.FromXYZ(-(compLength*0.70), 0, 0);

                DrawCone drawCone = new DrawCone(orign, mainDiameter, runDiameter, compLength + compLength * 0.70, 0,
                    BMdCursorDirection.AlongPrimary);

                var coneSolid = drawCone.Create3DElements();
                if (coneSolid != null)
                    list3DSolidElems.AddRange(coneSolid);
                
                // Symbology settings.
                foreach (ElementHolder eIter in list3DSolidElems)
                    {
                    eIter.SetGraphicsType(BMdGraphicsType.BMdSolidGraphics, false);
                    }

                double wall_Thinkness = Wall_Thinkness;
                DPoint3d mainBranchOrig = DPoint3d.FromXYZ(0, 0, 0);

                // The first arc runs through three points at each end x = ±PlateLength. With width
                // 10 these are (y, z) = (-10, -10), (0, 0) and (10, -10).
                DPoint3d platePt1 = DPoint3d.FromXYZ(-PlateLength, -PlateWidth, -PlateWidth);
                DPoint3d platePt2 = DPoint3d.FromXYZ(-PlateLength, 0, 0);
                DPoint3d platePt3 = DPoint3d.FromXYZ(-PlateLength, PlateWidth, -PlateWidth);
                DPoint3d platePt4 = DPoint3d.FromXYZ(PlateLength, -PlateWidth, -PlateWidth);
                DPoint3d platePt5 = DPoint3d.FromXYZ(PlateLength, 0, 0);
                DPoint3d platePt6 = DPoint3d.FromXYZ(PlateLength, PlateWidth, -PlateWidth);

                //Draw Plate
                var gatheredElement = bmApp.CreateGatheredElement();
                // The gathered element's cursor is reset, placed at the origin and turned 90
                // degrees about the primary direction before any surface is added.
                gatheredElement.Cursor.Initialize();
                gatheredElement.Cursor.Location = mainBranchOrig;
                gatheredElement.Cursor.Rotate(BMdCursorDirection.AlongPrimary, Angle.DegreesToRadians(90));

                ElementHolder arc1 = bmApp.CreateArcElementByPoints(platePt1, platePt2, platePt3);
                ElementHolder arc2 = bmApp.CreateArcElementByPoints(platePt4, platePt5, platePt6);

                // The second set of arcs is wider by the wall thickness at the ends and higher by
                // it at the crown. With width 10 and thickness 2 the points are (-12, -8), (0, 2)
                // and (12, -8).
                DPoint3d nplatePt1 = DPoint3d.FromXYZ(-PlateLength, -PlateWidth - wall_Thinkness, -(PlateWidth - wall_Thinkness));
                DPoint3d nplatePt2 = DPoint3d.FromXYZ(-PlateLength, 0, (wall_Thinkness));
                DPoint3d nplatePt3 = DPoint3d.FromXYZ(-PlateLength, PlateWidth + wall_Thinkness, -(PlateWidth - wall_Thinkness));
                DPoint3d nplatePt4 = DPoint3d.FromXYZ(PlateLength, -PlateWidth - wall_Thinkness, -(PlateWidth - wall_Thinkness));
                DPoint3d nplatePt5 = DPoint3d.FromXYZ(PlateLength, 0, (wall_Thinkness));
                DPoint3d nplatePt6 = DPoint3d.FromXYZ(PlateLength, PlateWidth + wall_Thinkness, -(PlateWidth - wall_Thinkness));

                ElementHolder arc1new = bmApp.CreateArcElementByPoints(nplatePt1, nplatePt2, nplatePt3);
                ElementHolder arc2new = bmApp.CreateArcElementByPoints(nplatePt4, nplatePt5, nplatePt6);

                // One loft joins the two offset arcs along the length. The next two lofts join
                // each end's arc to its offset arc and so close the end faces.
                gatheredElement.AddLoftingSurface(arc1new, arc2new, BMdGraphicsType.BMdSolidGraphics);

                gatheredElement.AddLoftingSurface(arc1, arc1new, BMdGraphicsType.BMdSolidGraphics);
                gatheredElement.AddLoftingSurface(arc2, arc2new, BMdGraphicsType.BMdSolidGraphics);

                // These lines join the matching end points of the arcs on each side, and the two
                // lofts below use them to close the side edges between the two sets of arcs.
                ElementHolder lineoutfront = bmApp.CreateLineElement(platePt1, platePt4);
                ElementHolder linetopfront = bmApp.CreateLineElement(platePt3, platePt6);

                ElementHolder lineinfront = bmApp.CreateLineElement(nplatePt1, nplatePt4);
                ElementHolder linebackfront = bmApp.CreateLineElement(nplatePt3, nplatePt6);

                gatheredElement.AddLoftingSurface(lineoutfront, lineinfront, BMdGraphicsType.BMdSolidGraphics);
                gatheredElement.AddLoftingSurface(linetopfront, linebackfront, BMdGraphicsType.BMdSolidGraphics);

                // The gathered surfaces are added to the result as a single element.
                list3DSolidElems.Add(gatheredElement.Create());
                }
            catch (Exception) { }

            return list3DSolidElems;
            }

        /// <summary>
        /// Only the cone diameters are widened. The plate width, length and wall thickness stay the
        /// same, so the plate is rebuilt at its original size. All the elements, the plate
        /// included, are then retagged as insulation graphics.
        /// </summary>
        public override List<ElementHolder> CreateInsulation(double insulationThickness)
            {
            List<ElementHolder> list3DSolidElems = new List<ElementHolder>();
            mainDiameter = mainDiameter + insulationThickness * 2;
            runDiameter = runDiameter + insulationThickness * 2;
            list3DSolidElems = Create3DElements();
            if (list3DSolidElems != null)
                {
                foreach (var eIter in list3DSolidElems)
                    {
                    eIter.SetGraphicsType(BMdGraphicsType.BMdInsulationGraphics, false);
                    }
                }
            drawInsulationFlag = false;
            return list3DSolidElems;
            }
        }
    }
