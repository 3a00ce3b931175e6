/*
 * Builds 3D graphics for several pipe fittings: a round tee with free run and branch angles, an
 * inspection tee with a plugged branch, and basket, conical and Y strainers. Each class follows
 * the same pattern. Create3DElements lays out solids and dashed centerlines in a local frame whose
 * main axis is +X, tags solids Edge and centerlines Centerline, and returns them in a list.
 * CreateInsulation enlarges the stored diameters by twice the thickness, draws again and retags
 * every returned element as Insulation, centerlines included. The enlarged sizes stay on the
 * instance, so geometry drawn after an insulation call uses them, and repeated insulation calls
 * keep growing them. Exceptions during drawing are swallowed, so callers get the elements gathered
 * before the failure instead of an error.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Equipment;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry
    {
    //--------------------------------------------------------------------------------------------------------------------------
    public class RoundGenericBranchDraw : RoundTeeDraw
        {
        /// <summary>
        /// Both angles are in degrees and lie in the XZ plane. The centerlines use them with their
        /// stored sign, while the solid tee component receives them negated.
        /// </summary>
        public double runAngle;     // Clockwise from the main
        public double branchAngle;  // Clockwise from the main

        //--------------------------------------------------------------------------------------------------------------------------
        public RoundGenericBranchDraw
            (
            double mainLength,
            double runLength,
            double branchLength,
            FluidPort mainPort,
            FluidPort runPort,
            FluidPort branchPort,
            double runAngle,
            double branchAngle
            )
            : base(mainLength, runLength, branchLength, mainPort, runPort, branchPort)
            {
            // Stored without a range check, so any degree value, negative or beyond 360, flows
            // straight into the trigonometry and into the tee component.
            this.runAngle = runAngle;
            this.branchAngle = branchAngle;
            }
        //--------------------------------------------------------------------------------------------------------------------------
        public override List<ElementHolder> Create3DElements()
            {
            var elems = new List<ElementHolder>();

            try
                {
                // The main stub starts after mainOffsetLength along +X, and both outgoing legs
                // leave from its far end. For example, mainOffsetLength 1 and mainLength 5 give
                // mainOrigin (1,0,0) and runOrigin (6,0,0).
                DPoint3d runOrigin = DPoint3d.FromXYZ(this.mainLength + this.mainOffsetLength, 0, 0);
                DPoint3d mainOrigin = DPoint3d.FromXYZ(this.mainOffsetLength, 0, 0);
                // With runAngle 0 and branchAngle 90, the component receives 0 and -90, whereas
                // the centerlines below are drawn at 0 and 90.
                var tee = new CoplanarThreePortComponent(this.mainPort.Diameter, this.runPort.Diameter, this.branchPort.Diameter,
                                                        this.mainLength, this.runLength, this.branchLength, mainOrigin, DVector3d.FromXYZ(1, 0, 0),
                                                        -this.runAngle, -this.branchAngle);
                // A null result is skipped, which leaves only the centerlines. Otherwise every
                // solid element is tagged Edge before being merged into the list.
                var temp = tee.Create3DElements();
                if (temp != null)
                    {
                    foreach (ElementHolder eh in temp)
                        eh.SetGraphicsType(BMdGraphicsType.Edge);
                    elems.AddRange(temp);
                    }
                // Draw the centerlines of all three input
                DPoint3d[] vertices;
                // One two-point buffer is reused for the three centerlines, and each line is
                // created before the buffer is refilled.
                vertices = new DPoint3d[2];
                vertices[0] = mainOrigin;
                // The main centerline stops at the junction, runOrigin, instead of continuing
                // through the run.
                vertices[1] = DPoint3d.FromXYZ(this.mainLength + this.mainOffsetLength, vertices[0].Y, vertices[0].Z);
                ElementHolder eh1 = bmApp.CreateLineElement(vertices[0], vertices[1]);

                vertices[0] = runOrigin;
                // The endpoint is runOrigin plus runLength along (cos a, 0, sin a). For example,
                // runLength 4 at 0 degrees ends at (runOrigin.X + 4, 0, 0), and at 90 degrees it
                // ends about 4 units up Z. Z starts from zero, which equals runOrigin.Z here.
                vertices[1] = DPoint3d.FromXYZ(vertices[0].X + this.runLength * Math.Cos(Angle.DegreesToRadians(runAngle)), vertices[0].Y, DPoint3d.Zero.Z + this.runLength * Math.Sin(Angle.DegreesToRadians(runAngle))); ;
                ElementHolder eh2 = bmApp.CreateLineElement(vertices[0], vertices[1]);

                vertices[0] = runOrigin;
                // The branch centerline also starts at runOrigin, so both legs fan out from one
                // point. For example, branchLength 3 at 90 degrees ends near (runOrigin.X, 0, 3).
                vertices[1] = DPoint3d.FromXYZ(vertices[0].X + this.branchLength * Math.Cos(Angle.DegreesToRadians(branchAngle)), vertices[0].Y, DPoint3d.Zero.Z + this.branchLength * Math.Sin(Angle.DegreesToRadians(branchAngle))); ;
                ElementHolder eh3 = bmApp.CreateLineElement(vertices[0], vertices[1]);

                // Each centerline is added only if it was created, with weight 1, line style 4 and
                // the Centerline type. A line that fails to be created simply drops out of the
                // list.
                if (eh1 != null)
                    {
                    eh1.LineWeight = 1;
                    eh1.LineStyle = 4;
                    eh1.SetGraphicsType(BMdGraphicsType.Centerline);
                    elems.Add(eh1);
                    }

                if (eh2 != null)
                    {
                    eh2.LineWeight = 1;
                    eh2.LineStyle = 4;
                    eh2.SetGraphicsType(BMdGraphicsType.Centerline);
                    elems.Add(eh2);
                    }
                if (eh3 != null)
                    {
                    eh3.LineWeight = 1;
                    eh3.LineStyle = 4;
                    eh3.SetGraphicsType(BMdGraphicsType.Centerline);
                    elems.Add(eh3);
                    }

                }
            catch (Exception) {  }

            // Also reached after a swallowed exception, returning whatever solids and lines were
            // built before it.
            return elems;
            }
        //--------------------------------------------------------------------------------------------------------------------------
        public override List<ElementHolder> CreateInsulation(double insulationThickness)
            {
            var elems = new List<ElementHolder>();

            // Grows the port diameters held by this instance in place; a 4-unit diameter with
            // thickness 0.5 becomes 5. The growth persists, so a second call starts from 5, and a
            // later Create3DElements draws the enlarged fitting.
            this.mainPort.Diameter += 2 * insulationThickness;
            this.runPort.Diameter += 2 * insulationThickness;
            this.branchPort.Diameter += 2 * insulationThickness;

            // Redraws the whole fitting at the grown sizes. Lengths and angles are unchanged, so
            // the insulation only thickens radially.
            elems.AddRange(this.Create3DElements());
            if (elems != null)
                {
                // Overwrites the Edge and Centerline tags set while drawing, so the centerlines
                // come back tagged Insulation too.
                foreach (ElementHolder eh in elems)
                    {
                    eh.SetGraphicsType(BMdGraphicsType.Insulation);
                    }
                }

            return elems;
            }

        } // RoundGenericBranchDraw

    //--------------------------------------------------------------------------------------------------------------------------
    // Inspection tee code.
    //================================================================================================================================
    public class InspectionTeeDraw
        {
		protected FluidPort      mainPort;       // Main incoming line,
        protected FluidPort      runPort;       // Outgoing line in line with the incoming line.
        protected double         branchDiameter;  // Outgoing line that is perpendicular to the incoming line.
        protected double         mainLength;      // Length of the incoming main
        protected double         runLength;       // Length of the outgoing run
        protected double         branchLength;    // Length of the branch
        protected double         socketDepth;     // Depth of socket at the bottom of branch to mount the plug.
        protected double         mainOffsetLength;// Running length of the main
        /// <summary>
        /// Degrees about Y for the outlet leg. It is never assigned here, so it stays 0 and the
        /// outlet continues straight along +X.
        /// </summary>
        protected double         angle1;          // Clockwise from main
        /// <summary>
        /// Fixed at -90 and used only for the branch segment. The plug point and the branch
        /// centerline are placed on +Z above mainEnd.
        /// </summary>
        protected double         angle2 = -90.0;          // Counter Clockwise from main
        /// <summary>
        /// location and direction are used only at the end of Create3DElements, which builds
        /// everything in a local frame and then moves the result.
        /// </summary>
        protected DPoint3d      location;        // Base point of tee for positioning by insertion tool
        protected DVector3d     direction;       // Direction of tee for positioning by insertion tool
        //--------------------------------------------------------------------------------------------------------------------------
        public InspectionTeeDraw
            (
            FluidPort mainPort, 
            FluidPort runPort, 
            double branchDiameter, 
            double mainLength, 
            double runLength, 
            double branchLength, 
            double socketDepth, 
            double mainOffsetLength, 
            DPoint3d location, 
            DVector3d direction
            ) 
            {
            // Ports are wrapped in new FluidPort instances, and CreateInsulation later grows the
            // Diameter of these instances.
            this.mainPort = new FluidPort(mainPort);
            this.runPort = new FluidPort(runPort);
            this.branchDiameter = branchDiameter;
            this.mainLength = mainLength;
            this.runLength = runLength;
            this.branchLength = branchLength;
            this.socketDepth = socketDepth;
            this.mainOffsetLength = mainOffsetLength;
            this.location = location;
            this.direction = direction;
            }
        //--------------------------------------------------------------------------------------------------------------------------
        public List<ElementHolder> Create3DElements()
            {
            var elems = new List<ElementHolder>();
            // A fresh BMApplication is made on each call and is used for building the lines, the
            // gathered solid and the final translation.
            BMApplication bmApp = new BMApplication();

            try
                {
                // maxDiameter is the largest of the main, run and branch diameters; for example,
                // main 2, run 2 and branch 3 give 3. taperDiameter is a tenth of the branch
                // diameter, 0.3 here, and is passed only to the plug.
                double maxDiameter = mainPort.Diameter;
                double taperDiameter = this.branchDiameter * 0.1;

                if (this.runPort.Diameter > maxDiameter)
                    maxDiameter = this.runPort.Diameter;
                if (this.branchDiameter> maxDiameter)
                    maxDiameter = this.branchDiameter;

                // Worked example with mainLength 4, runLength 4, branchLength 6 and socketDepth 1:
                // mainStart (2,0,0), mainEnd (4,0,0), runStart (6,0,0) and plugEnd (4,0,5).
                double halfMainLength = mainLength / 2.0;
                double halfRunLength = runLength / 2.0;

                // Necessary Points
                DPoint3d mainStart = DPoint3d.FromXYZ(halfMainLength, 0, 0);
                DPoint3d mainEnd = DPoint3d.FromXYZ(this.mainLength, 0, 0);
                DPoint3d runStart = DPoint3d.FromXYZ(this.mainLength + halfRunLength, 0, 0);
                DPoint3d plugEnd = DPoint3d.FromXYZ(this.mainLength, 0, this.branchLength - this.socketDepth);

                // Cylinder End Traits
                BMechEndData mainEndData = new BMechEndData();
                // The main end uses the main port diameter, while the run end data uses
                // maxDiameter. The central body is therefore as wide as the widest opening.
                mainEndData.Width = mainPort.Diameter;
                mainEndData.Depth = mainEndData.Width;
                mainEndData.Shape = BMdEndShape.Circular;
                BMechEndData runEndData = new BMechEndData();
                runEndData.Width = maxDiameter;
                runEndData.Depth = runEndData.Width;
                runEndData.Shape = BMdEndShape.Circular;

                // Model the main line
                var gatherMain = bmApp.CreateGatheredElement();                
                // Each segment re-initializes the cursor before setting its location, so a
                // rotation from an earlier segment does not carry over. The plug segment below
                // relies on the opposite.
                gatherMain.Cursor.Initialize();
                gatherMain.Cursor.Location = DPoint3d.Zero;
                // The first segment runs from the origin over halfMainLength, widening from the
                // main diameter to maxDiameter; in the example it spans x 0 to 2.
                gatherMain.AddSurface(mainEndData, runEndData, DPoint3d.Zero, BMdGraphicsType.Edge, BMdComponentType.HorizontalMeasurements, halfMainLength);
                gatherMain.Cursor.Location = DPoint3d.Zero;
                // Unlike the later segments, which are saved at the cursor location, this body set
                // is saved at a point half the main width along cursor Y.
                gatherMain.SaveBodySet(gatherMain.Cursor.TranslatePointByDirection(gatherMain.Cursor.Location, BMdCursorDirection.Y, mainEndData.Width / 2.0));

                // Model the run line
                gatherMain.Cursor.Initialize();
                gatherMain.Cursor.Location = mainStart;
                // A constant maxDiameter body runs from mainStart over halfMainLength +
                // halfRunLength, ending exactly at runStart: 2 + (2 + 2) = 6 in the example.
                gatherMain.AddSurface(runEndData, runEndData, DPoint3d.FromXYZ(0, 0, 0), BMdGraphicsType.Edge, BMdComponentType.HorizontalMeasurements, halfMainLength + halfRunLength);
                gatherMain.SaveBodySet(gatherMain.Cursor.Location);

                // Model the branch line
                BMechEndData socketEndData = new BMechEndData();
                // Despite its name, this end takes the run port diameter. The outlet narrows from
                // maxDiameter back to it over halfRunLength, spanning x 6 to 8 in the example,
                // after the angle1 rotation.
                socketEndData.Width = runPort.Diameter;
                socketEndData.Depth = socketEndData.Width;
                socketEndData.Shape = BMdEndShape.Circular;
                gatherMain.Cursor.Initialize();
                gatherMain.Cursor.Rotate(BMdCursorDirection.Y, Angle.DegreesToRadians(this.angle1));
                gatherMain.Cursor.Location = runStart;
                gatherMain.AddSurface(runEndData, socketEndData, DPoint3d.FromXYZ(0, 0, 0), BMdGraphicsType.Edge, BMdComponentType.HorizontalMeasurements, halfRunLength);
                gatherMain.SaveBodySet(gatherMain.Cursor.Location);

                BMechEndData branchData = new BMechEndData();
                branchData.Width = branchDiameter;
                branchData.Depth = branchData.Width;
                branchData.Shape = BMdEndShape.Circular;
                gatherMain.Cursor.Initialize();
                // The branch has a constant branchDiameter over branchLength from mainEnd, under
                // the angle2 rotation. The cursor reset before it keeps angle1 from stacking with
                // angle2.
                gatherMain.Cursor.Rotate(BMdCursorDirection.Y, Angle.DegreesToRadians(this.angle2));
                gatherMain.Cursor.Location = mainEnd;
                gatherMain.AddSurface(branchData, branchData, DPoint3d.FromXYZ(0, 0, 0), BMdGraphicsType.Edge, BMdComponentType.HorizontalMeasurements, branchLength);
                gatherMain.SaveBodySet(gatherMain.Cursor.Location);

                // Model the Plug(flange)
                gatherMain.Cursor.Location = plugEnd;
                gatherMain.AddSurface(branchData, branchData, DPoint3d.FromXYZ(0, 0, 0), BMdGraphicsType.Edge, BMdComponentType.HorizontalMeasurements, this.socketDepth, taperDiameter);
                gatherMain.SaveBodySet(gatherMain.Cursor.Location);

                // The centerlines are built in the same local frame. In the example, the main line
                // runs from the origin to x 4 + mainOffsetLength, the outlet from x 4 to 8, and
                // the branch from (4,0,0) up to (4,0,6).
                DPoint3d[] p2 = new DPoint3d[2];
                DPoint3d branchStart = DPoint3d.FromXYZ(0, 0, 0);
                DPoint3d runEnd = DPoint3d.FromXYZ(this.mainLength, 0, 0);
                DPoint3d runStart2 = runEnd;
                p2[0] = branchStart;
                p2[1] = DPoint3d.FromXYZ(mainLength  + mainOffsetLength, p2[0].Y, p2[0].Z);
                ElementHolder eh1 = bmApp.CreateLineElement(p2[0], p2[1]);
                p2[0] = runEnd;
                p2[1] = DPoint3d.FromXYZ(runLength + mainLength, p2[0].Y, p2[0].Z);
                ElementHolder eh2 = bmApp.CreateLineElement(p2[0], p2[1]);
                p2[0] = runStart2;
                p2[1] = DPoint3d.FromXYZ(runStart2.x, runStart2.y, runStart2.z + this.branchLength);
                ElementHolder eh3 = bmApp.CreateLineElement(p2[0], p2[1]);

                // Unlike the other fittings here, these centerlines keep the default weight and
                // style; only the graphics type is set.
                if (eh1 != null)
                    {
                    eh1.SetGraphicsType(BMdGraphicsType.Centerline);
                    elems.Add(eh1);
                    }
                if (eh2 != null)
                    {
                    eh2.SetGraphicsType(BMdGraphicsType.Centerline);
                    elems.Add(eh2);
                    }
                if (eh3 != null)
                    {
                    eh3.SetGraphicsType(BMdGraphicsType.Centerline);
                    elems.Add(eh3);
                    }
                // The gathered solid is created only after all body sets are saved, and it is
                // appended after the centerlines.
                elems.Add(gatherMain.Create());

                }
            catch (Exception) { }

            // Positions the whole list, which was built with the main starting at the origin along
            // +X, using direction and location. This also runs after a swallowed exception, on
            // whatever was collected.
            return bmApp.TranslateElement(elems, this.direction, this.location);

            }
        //--------------------------------------------------------------------------------------------------------------------------
        public List<ElementHolder> CreateInsulation(double insulationThickness)
            {
            var elems = new List<ElementHolder>();

            // Only the main and run diameters grow, so the branch, plug and taper keep their
            // sizes. maxDiameter is recomputed from the grown values; for example, main 2, run 2,
            // branch 3 and thickness 0.25 give 2.5, 2.5 and a maximum still of 3.
            mainPort.Diameter += 2 * insulationThickness;
            runPort.Diameter += 2 * insulationThickness;


            elems.AddRange(this.Create3DElements());
            if (elems != null)
                {
                // Tags are applied to the translated list that Create3DElements returned.
                foreach (ElementHolder eh in elems)
                    {
                    eh.SetGraphicsType(BMdGraphicsType.Insulation);
                    }
                }

            return elems;
            }

        } // InspectionTeeDraw

    //--------------------------------------------------------------------------------------------------------------------------
    // Forged Steel Basket Strainer
    //================================================================================================================================
    public class DrawBasketStrainer : BaseGeometry
        {
        FluidPort mainPort;
        FluidPort runPort;
        protected FluidPort branchPort;
        /// <summary>
        /// length is the straight body between the end preps. The three offsets are end-prep
        /// lengths from BMEndPrepHelper, subtracted from the given sizes.
        /// </summary>
        double length;
        double mainOffset;
        double runOffset;
        double branchOffset;

        /// <summary>
        /// flangeOD sizes the end cap, and depth sets how far the strainer reaches below the main
        /// axis.
        /// </summary>
        protected double flangeOD;
        protected double depth;
        protected double branchLength;
        //--------------------------------------------------------------------------------------------------------------------------
        public DrawBasketStrainer
            (
            FluidPort mainPort,
            FluidPort runPort,
            FluidPort branchPort,
            double compLength,
            double branchLength,
            double depth
            )
            {
            this.mainPort = new FluidPort(mainPort);
            this.runPort = new FluidPort(runPort);
            this.branchPort = new FluidPort(branchPort);

            this.mainOffset = BMEndPrepHelper.GetEndPrepLength(this.mainPort);
            this.runOffset = BMEndPrepHelper.GetEndPrepLength(this.runPort);
            this.branchOffset = BMEndPrepHelper.GetEndPrepLength(this.branchPort);
            // This is a base-class member reset to 0. CreateInsulation works from its own
            // parameter instead.
            this.insulationThickness = 0;

            // Read from the main port's flange-end diameter; this is the only source of the cap
            // diameter.
            this.flangeOD = mainPort.DiameterFlangeEnd;
            // For example, compLength 10 with end preps of 1 and 1.5 gives length 7.5, and
            // branchLength 4 with a 0.5 prep gives 3.5. There is no clamping, so preps longer than
            // the given size yield negative lengths.
            this.length = compLength - this.mainOffset - this.runOffset;
            this.branchLength = branchLength - this.branchOffset;
            this.depth = depth;
            }
        //--------------------------------------------------------------------------------------------------------------------------
        public override List<ElementHolder> Create3DElements()
            {
            var elems = new List<ElementHolder>();

            try
                {
                // The main body begins at x = mainOffset and runs length along +X, tapering from
                // the main diameter to the run diameter.
                DPoint3d mainOrigin = DPoint3d.FromXYZ(this.mainOffset, 0, 0);

                bmApp.CreateGatheredElement();

                // Main Line
                Cylindrical Tee = new Cylindrical(this.mainPort.Diameter, this.runPort.Diameter, this.length, DPoint3d.FromXYZ(0, 0, 0), mainOrigin, DVector3d.FromXYZ(1, 0, 0));
                var temp = Tee.Create3DElements();
                if (temp != null)
                    elems.AddRange(temp);

                // Strainer
                DPoint3d centerStrainer = DPoint3d.FromXYZ(this.mainOffset + this.length / 2, 0, this.branchLength);
                // The body drops along -Z from centerStrainer for depth + branchLength -
                // FlangeThickness, ending at z = FlangeThickness - depth. For example,
                // branchLength 3, depth 5 and FlangeThickness 1 give length 7, from z 3 to -4. It
                // uses the main and run diameters, not the branch port's.
                SolidCylinder Strainer = new SolidCylinder(this.mainPort.Diameter, this.runPort.Diameter, this.depth + this.branchLength - this.mainPort.FlangeThickness,
                                                           DPoint3d.FromXYZ(0, 0, 0), centerStrainer, DVector3d.FromXYZ(0, 0, -1));
                var temp2 = Strainer.Create3DElements();
                if (temp2 != null)
                    elems.AddRange(temp2);

                // End cap
                DPoint3d endCap = DPoint3d.FromXYZ(this.mainOffset + this.length / 2, 0, -(this.depth - this.mainPort.FlangeThickness));
                SolidCylinder Cap = new SolidCylinder(this.flangeOD, this.flangeOD, this.mainPort.FlangeThickness, DPoint3d.FromXYZ(0, 0, 0), endCap, DVector3d.FromXYZ(0, 0, -1));
                var temp3 =  Cap.Create3DElements();
                if (temp3 != null)
                    elems.AddRange(temp3);

                // Tagging comes last, so if a later part throws, the parts already added are
                // returned without the Edge tag.
                foreach (ElementHolder eh in elems)
                    eh.SetGraphicsType(BMdGraphicsType.Edge);
                }
            catch (Exception) { }

            return elems;
            }
        //--------------------------------------------------------------------------------------------------------------------------
        public override List<ElementHolder> CreateInsulation(double insulationThickness)
            {
            var elems = new List<ElementHolder>();
            // Grows the main, run and branch diameters and flangeOD in place. Lengths, depth and
            // flange thickness stay, so only the radial sizes change, and they stay grown for
            // later calls.
            this.mainPort.Diameter += insulationThickness * 2;
            this.flangeOD += insulationThickness * 2;
            this.runPort.Diameter += insulationThickness * 2;
            this.branchPort.Diameter += insulationThickness * 2;

            // The list returned by Create3DElements replaces the empty one created above.
            elems = Create3DElements();
            if (elems != null)
                {
                foreach (ElementHolder eh in elems)
                    eh.SetGraphicsType(BMdGraphicsType.Insulation);
                }


            return elems;
            }

        } // DrawBasketStrainer


    //--------------------------------------------------------------------------------------------------------------------------
    // Conical Strainer
    //================================================================================================================================
    public class DrawConicalStrainer : BaseGeometry
        {
        FluidPort mainPort;
        FluidPort runPort;
        /// <summary>
        /// The overall length along +X, from the rim's front face to the cone tip.
        /// </summary>
        double length;

        protected double rimThickness;
        protected double rimOuterDiameter;
        //--------------------------------------------------------------------------------------------------------------------------
        public DrawConicalStrainer
            (
            FluidPort mainPort,
            FluidPort runPort,
            double length,
            double rimThickness,
            double rimOurterDiameter
            )
            {
            this.mainPort = new FluidPort(mainPort);
            this.runPort = new FluidPort(runPort);
            this.length = length;
            this.rimThickness = rimThickness;
            this.rimOuterDiameter = rimOurterDiameter;
            }
        //--------------------------------------------------------------------------------------------------------------------------
        public override List<ElementHolder> Create3DElements()
            {
            var elems = new List<ElementHolder>();

            try
                {
                DPoint3d strainerOrigin = DPoint3d.Zero;
                DVector3d directionDW = DVector3d.FromXYZ(1, 0, 0);
                bmApp.CreateGatheredElement();

                // rimOffset is how far the rim stands beyond the pipe radius; for example,
                // rimOuterDiameter 6 and main 4 give 1. Values under 0.0001, including any rim
                // narrower than the pipe, are forced to 0.
                double rimOffset = (this.rimOuterDiameter - mainPort.Diameter) / 2;
                if (rimOffset < 0.0001)
                    {
                    rimOffset = 0;
                    }

                // The rim is a constant rimOuterDiameter disc, rimThickness long from the origin
                // along +X, with the negated rimOffset passed as the last argument.
                Cylindrical Tee = new Cylindrical(this.rimOuterDiameter, this.rimOuterDiameter, this.rimThickness, DPoint3d.Zero, strainerOrigin, directionDW, -rimOffset);
                var temp =  Tee.Create3DElements();
                if (temp != null)
                    elems.AddRange(temp);

                // The cone begins at the rim's far face and tapers from the main diameter to 0
                // over length - rimThickness, so its tip lands at x = length. For example, length
                // 10 and rimThickness 1 give a cone from x 1 to 10.
                strainerOrigin = DPoint3d.FromXYZ(this.rimThickness, 0, 0);
                Cylindrical Strainer = new Cylindrical(this.mainPort.Diameter, 0, this.length - this.rimThickness, DPoint3d.Zero, strainerOrigin, directionDW);
                var temp2 = Strainer.Create3DElements();
                if (temp2 != null)
                    elems.AddRange(temp2);

                foreach (ElementHolder eh in elems)
                    eh.SetGraphicsType(BMdGraphicsType.Edge);
                }
            catch (Exception) { }

            return elems;
            }
        //--------------------------------------------------------------------------------------------------------------------------
        public override List<ElementHolder> CreateInsulation(double insulationThickness)
            {
            var elems = new List<ElementHolder>();
            // Only the rim is grown and redrawn here; Create3DElements is not called. The list
            // holds one rim cylinder, without the rimOffset argument, and no cone.
            // rimOuterDiameter stays enlarged, which also raises rimOffset in later
            // Create3DElements calls.
            this.rimOuterDiameter += 2 * insulationThickness;
            Cylindrical Tee = new Cylindrical(this.rimOuterDiameter, this.rimOuterDiameter, this.rimThickness, DPoint3d.Zero, DPoint3d.Zero, DVector3d.FromXYZ(1, 0, 0));
            var temp = Tee.Create3DElements();
            if (temp != null)
                elems.AddRange(temp);

            if (elems != null)
                {
                foreach (ElementHolder eh in elems)
                    eh.SetGraphicsType(BMdGraphicsType.Insulation);
                }

            return elems;
            }

        }
    //--------------------------------------------------------------------------------------------------------------------------
    // Y-Strainer
    public class DrawYStrainer : RoundTeeDraw
        {
        // Clockwise from the main
        public double angle;    
        //--------------------------------------------------------------------------------------------------------------------------
        public DrawYStrainer()
            {
            }
        //--------------------------------------------------------------------------------------------------------------------------
        public DrawYStrainer
            (
            double mainLength,
            double runLength,
            double branchLength,
            FluidPort mainPort,
            FluidPort runPort,
            FluidPort branchPort
            ) : base(mainLength, runLength, branchLength, mainPort, runPort, branchPort)
            {
                // The -45 is set only here. The parameterless constructor leaves angle at 0.
                this.angle = -45;
            }
        //--------------------------------------------------------------------------------------------------------------------------
        public override List<ElementHolder> Create3DElements()
            {
            var elems = new List<ElementHolder>();

            try
                {
                // Same layout as RoundGenericBranchDraw, with the branch leaving from runOrigin.
                DPoint3d runOrigin = DPoint3d.FromXYZ(this.mainLength + this.mainOffsetLength, 0, 0);
                DPoint3d mainOrigin = DPoint3d.FromXYZ(this.mainOffsetLength, 0, 0);
                // The branch solid uses the main port diameter, not the branch port's. The run
                // angle is fixed at 0, and the branch angle is negated, so -45 becomes 45.
                var tee = new CoplanarThreePortComponent(this.mainPort.Diameter, this.runPort.Diameter, this.mainPort.Diameter, 
                                                        this.mainLength, this.runLength, this.branchLength, mainOrigin, DVector3d.FromXYZ(1, 0, 0), 
                                                        0.0, -this.angle);
                List<ElementHolder> temp = new List<ElementHolder>();
                // AddRange throws on a null result. That exception is caught below, and an empty
                // list is returned.
                temp.AddRange(tee.Create3DElements());

                // Port End Plug
                DPoint3d center = DPoint3d.FromXYZ(runOrigin.X + this.branchLength * Math.Cos(Angle.DegreesToRadians(this.angle)), 
                                                   runOrigin.Y, DPoint3d.Zero.Z + this.branchLength * Math.Sin(Angle.DegreesToRadians(this.angle)));
                DVector3d direction = this.branchPort.Direction;
                center = DPoint3d.FromSumOf(ref center, ref direction, 0);
                // Starts from the branch port's end-prep orientation and multiplies in a 90 degree
                // rotation about Y; the product replaces localToWorld.
                DMatrix3d localToWorld = BMEndPrepHelper.GetEndPrepOrientation(this.branchPort);
                DMatrix3d temp1 = default(DMatrix3d);
                DVector3d dir = new DVector3d(0, 1, 0);
                temp1.InitRotation(ref dir, new Angle { Degrees = 90 });
                localToWorld.ProductOf(ref localToWorld, ref temp1);
                // The plug is a circle of the main port diameter (equal radii) at the branch end,
                // created as a visible entity.
                var flangePlug = bmApp.CreateEllipseElement(center, this.mainPort.Diameter / 2, this.mainPort.Diameter / 2, localToWorld, BMdEntityType.DefaultVisible);
                if (flangePlug != null)
                    {
                    flangePlug.SetGraphicsType(BMdGraphicsType.Edge);
                    temp.Add(flangePlug);
                    }
                if (temp != null)
                    {
                    foreach (ElementHolder eh in temp)
                        eh.SetGraphicsType(BMdGraphicsType.Edge);
                    elems.AddRange(temp);
                    }     

                // Draw the centerlines of the main and the branch
                DPoint3d[] vertices;
                vertices = new DPoint3d[2];
                vertices[0] = mainOrigin;
                // A single main centerline spans both main and run, from mainOrigin to mainLength
                // + runLength + mainOffsetLength; for example, x 1 to 1 + 5 + 4 = 10.
                vertices[1] = DPoint3d.FromXYZ(this.mainLength + this.runLength + this.mainOffsetLength, vertices[0].Y, vertices[0].Z);
                ElementHolder eh1 = bmApp.CreateLineElement(vertices[0], vertices[1]);

                vertices[0] = runOrigin;
                // The branch centerline ends at the same point computed for the plug center.
                vertices[1] = DPoint3d.FromXYZ(vertices[0].X + this.branchLength * Math.Cos(Angle.DegreesToRadians(this.angle)), vertices[0].Y, DPoint3d.Zero.Z + this.branchLength * Math.Sin(Angle.DegreesToRadians(this.angle))); ;
                ElementHolder eh2 = bmApp.CreateLineElement(vertices[0], vertices[1]);

                // Styled like RoundGenericBranchDraw's centerlines: weight 1, style 4 and the
                // Centerline type, added only when created.
                if (eh1 != null)
                    {
                    eh1.LineWeight = 1;
                    eh1.LineStyle = 4;
                    eh1.SetGraphicsType(BMdGraphicsType.Centerline);
                    elems.Add(eh1);
                    }

                if (eh2 != null)
                    {
                    eh2.LineWeight = 1;
                    eh2.LineStyle = 4;
                    eh2.SetGraphicsType(BMdGraphicsType.Centerline);
                    elems.Add(eh2);
                    }
                }
            catch (Exception) { }

            return elems;
            }
        //--------------------------------------------------------------------------------------------------------------------------
        public override List<ElementHolder> CreateInsulation(double insulationThickness)
            {
            var elems = new List<ElementHolder>();

            // The branch port diameter grows too, but the branch solid and plug take the main port
            // diameter. Their growth therefore comes from the main port.
            this.mainPort.Diameter += 2 * insulationThickness;
            this.runPort.Diameter += 2 * insulationThickness;
            this.branchPort.Diameter += 2 * insulationThickness;

            elems.AddRange(this.Create3DElements());
            if (elems != null)
                {
                foreach (ElementHolder eh in elems)
                    {
                    eh.SetGraphicsType(BMdGraphicsType.Insulation);
                    }
                }

            return elems;
            }
        }
    }
