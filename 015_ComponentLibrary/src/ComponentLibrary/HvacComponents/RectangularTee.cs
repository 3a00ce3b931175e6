/*
 * Builds the 3D solid of a rectangular duct tee whose branch leaves the underside of a straight
 * main-to-run section. Setup reads the fitting's properties into fields, clamps and links them,
 * and places the main, run and branch ports. Create3DProfile then draws a closed outline in the XZ
 * plane from those fields and projects it across the duct width. Create3DElements runs Setup first
 * and then adds the body, an optional insulation shell, end preps and an optional centerline.
 * CreateInsulation grows the same fields by the insulation thickness and redraws the outline, so
 * it relies on Setup having just refreshed them.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;
using Bentley.Interop.MicroStationDGN;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    public class RectangularTee : HvacComponent
    {
        double length;
        /// <summary>
        /// Straight length on each side of the branch opening, set in setFittingDefaults to half of
        /// whatever LENGTH exceeds the branch span.
        /// </summary>
        double halfslen;
        double riseoffset;
        double mainheight;
        double mainwidth;
        double runheight;
        double runwidth;
        double branchheight;
        double branchwidth;
        double branchradius1;
        double branchradius2;
        double branchext;
        double mainConnectionLength;
        double runConnectionLength;
        double branchConnectionLength;

        /// <summary>
        /// Typed references into _ports, assigned in Setup by index: main, run, branch.
        /// </summary>
        RectangularGasPort mainPort;
        RectangularGasPort runPort;
        RectangularGasPort branchPort;

        /// <summary>
        /// Initializes an instance of the RectangularTee block.
        /// </summary>
        public RectangularTee()
        {
            _discipline = (ushort)BMdDiscipline.BMdDiscipline_MECHANICAL;
            // Setup reads these ports by position, so index 0 becomes the main port, 1 the run and
            // 2 the branch.
            _ports.Add(new RectangularGasPort());
            _ports.Add(new RectangularGasPort());
            _ports.Add(new RectangularGasPort());
        }

        /// <summary>
        /// Reloads every dimension from the component properties, then derives halfslen and forces
        /// the run and branch widths to equal the main width.
        /// </summary>
        void setFittingDefaults()
        {
            length = GetPropertyAsDouble("LENGTH", true);
            riseoffset = GetPropertyAsDouble("RISE_OFFSET", true);
            mainheight = GetPropertyAsDouble("MAIN_HEIGHT", true);
            mainwidth = GetPropertyAsDouble("MAIN_WIDTH", true);
            runheight = GetPropertyAsDouble("RUN_HEIGHT", true);
            runwidth = GetPropertyAsDouble("RUN_WIDTH", true);
            branchheight = GetPropertyAsDouble("BRANCH_HEIGHT", true);
            branchwidth = GetPropertyAsDouble("BRANCH_WIDTH", true);
            branchradius1 = GetPropertyAsDouble("BRANCH_RADIUS1", true);
            branchradius2 = GetPropertyAsDouble("BRANCH_RADIUS2", true);
            branchext = GetPropertyAsDouble("BRANCH_EXTENSION", true);
            mainConnectionLength = GetPropertyAsDouble("MAIN_CONNECTION_LENGTH", true);
            runConnectionLength = GetPropertyAsDouble("RUN_CONNECTION_LENGTH", true);
            branchConnectionLength = GetPropertyAsDouble("BRANCH_CONNECTION_LENGTH", true);
            // Example: r1 = 2, branchheight = 4, r2 = 2 gives a span of 8; LENGTH 10 leaves hd = 2
            // and halfslen = 1, while LENGTH 6 is raised to 8 and halfslen stays 0.
            double bd = branchradius1 + branchheight + branchradius2;
            if (length < bd)
                length = bd;
            double hd = length - (branchradius1 + branchheight + branchradius2);
            halfslen = 0.0;
            if (hd > 0.0)
                halfslen = hd / 2.0;
            // The body is one profile projected by mainwidth, so differing run or branch widths
            // are overwritten and written back to the properties to keep them consistent with the
            // geometry.
            if (Math.Abs(mainwidth - runwidth) > 0.0)
            {
                runwidth = mainwidth;
                SetPropertyAsDouble("RUN_WIDTH", runwidth, true);
            }
            if (Math.Abs(mainwidth - branchwidth) > 0.0)
            {
                branchwidth = mainwidth;
                SetPropertyAsDouble("BRANCH_WIDTH", branchwidth, true);
            }
        }

        /// <summary>
        /// Traces ep[0] to ep[11] and back to ep[0] as lines and two arcs, joins them into a
        /// complex shape, and projects it along +Y by mainwidth.
        /// </summary>
        List<ElementHolder> Create3DProfile()
        {
            List<ElementHolder> elemholders = new List<ElementHolder>();
            ElementHolder[] elements = new ElementHolder[10];
            // The profile plane sits at -mainwidth/2, so a projection of mainwidth along +Y
            // centres the body on the XZ plane.
            double offy = -(mainwidth / 2.0);
            double offz;
            DPoint3d[] ep = new DPoint3d[12];
            ep[0] = DPoint3d.FromXYZ(0, offy, (mainheight / 2.0));
            ep[1] = DPoint3d.FromXYZ(0, offy, ep[0].Z - mainheight);
            ep[2] = DPoint3d.FromXYZ(halfslen, offy, ep[1].Z);
            // ep[3] lies r1 from both ep[2] and ep[4], so the arc element gets a quarter turn from
            // the main bottom down into the branch's left wall.
            ep[3] = DPoint3d.FromXYZ(halfslen, offy, ep[2].Z - branchradius1);
            ep[4] = DPoint3d.FromXYZ(ep[3].X + branchradius1, offy, ep[3].Z);
            // The left branch wall drops at least branchext below the arc; a negative rise, a
            // taller run or a larger second radius each lengthen it further.
            offz = ep[4].Z - branchext;
            if (riseoffset < 0.0)
                offz += riseoffset;
            if (runheight > mainheight)
                offz -= (runheight - mainheight);
            if (branchradius2 > branchradius1)
                offz -= (branchradius2 - branchradius1);
            ep[5] = DPoint3d.FromXYZ(ep[4].X, offy, offz);
            ep[6] = DPoint3d.FromXYZ(ep[5].X + branchheight, offy, ep[5].Z);
            // The right wall climbs branchext plus any positive rise, any extra main height and
            // any extra first radius, so both walls absorb the differences and stay at least
            // branchext long.
            offz = ep[6].Z + branchext;
            if (riseoffset > 0.0)
                offz += riseoffset;
            if (mainheight > runheight)
                offz += (mainheight - runheight);
            if (branchradius1 > branchradius2)
                offz += (branchradius1 - branchradius2);
            ep[7] = DPoint3d.FromXYZ(ep[6].X, offy, offz);
            ep[8] = DPoint3d.FromXYZ(ep[7].X + branchradius2, offy, offz);
            // Tracing the offsets gives ep[9].Z = mainheight/2 - runheight + riseoffset, so the
            // run's top edge ep[11] is mainheight/2 + riseoffset, level with the main top when
            // riseoffset is 0.
            ep[9] = DPoint3d.FromXYZ(ep[8].X, offy, offz + branchradius2);
            ep[10] = DPoint3d.FromXYZ(length, offy, ep[9].Z);
            ep[11] = DPoint3d.FromXYZ(length, offy, ep[10].Z + runheight);
            elements[0] = _app.CreateLineElement(ep[0], ep[1]);
            elements[1] = _app.CreateLineElement(ep[1], ep[2]);
            elements[2] = _app.CreateArcElement(ep[2], ep[3], ep[4]);
            elements[3] = _app.CreateLineElement(ep[4], ep[5]);
            elements[4] = _app.CreateLineElement(ep[5], ep[6]);
            elements[5] = _app.CreateLineElement(ep[6], ep[7]);
            elements[6] = _app.CreateArcElement(ep[7], ep[8], ep[9]);
            elements[7] = _app.CreateLineElement(ep[9], ep[10]);
            elements[8] = _app.CreateLineElement(ep[10], ep[11]);
            elements[9] = _app.CreateLineElement(ep[11], ep[0]);
            ElementHolder profile = _app.CreateComplexShapeElement(elements, 0);
            BMGatheredElement gatheredElement = _app.CreateGatheredElement();
            gatheredElement.isHVAC = true;
            // Sized for three ports; the port locations are passed with the profile to the
            // projection call.
            DPoint3d[] connectionPoints = new DPoint3d[3];
            int index = 0;
            foreach (RectangularGasPort rgp in _ports)
            {
                connectionPoints[index++] = rgp.Location;
            }
            gatheredElement.AddProjectedSurfaceWithFaceRemoval(profile, connectionPoints, BMdGraphicsType.Outside, BMdComponentType.ComponentType_Body, mainwidth, DPoint3d.FromXYZ(0.0, 1.0, 0.0));
            elemholders.Add(gatheredElement.Create());
            CalculateOutsideSurfaceArea(gatheredElement.SurfaceArea);
            //--This is the pressure part boundary, portion is covered by the insulation.
            SetTypeAndSymbology(ref elemholders, BMdGraphicsType.Outside);
            return elemholders;
        }

        /// <summary>
        /// Draws a single line between the main port and the run port; the branch port gets no
        /// centerline.
        /// </summary>
        List<ElementHolder> CreateCenterLine()
        {
            List<ElementHolder> elements = new List<ElementHolder>();
            if (_ports.Count > 1)
            {
                elements.Add(_app.CreateLineElement(_ports[0].Location, _ports[1].Location));
            }
            if (elements != null)
                SetTypeAndSymbology(ref elements, BMdGraphicsType.Centerline);
            return elements;
        }

        /// <summary>
        /// Creates the instance of the 3D elements for this block.
        /// </summary>
        /// <returns>Returns the set of elements the application creates.</returns>
        public override List<ElementHolder> Create3DElements()
        {
            // Reset before each build, because Create3DProfile reports surface area again on every
            // call.
            surfaceArea = 0;
            _elements = new List<ElementHolder>();
            try
            {
                // Setup re-reads all dimensions, which undoes the enlargement left by a previous
                // CreateInsulation call.
                Setup();
                List<ElementHolder> holders = Create3DProfile();
                if (holders != null)
                    _elements.AddRange(holders);

                // Insulation must follow the body because CreateInsulation enlarges the shared
                // dimension fields in place.
                if (_insulationThickness != 0.0)
                    _elements.AddRange(CreateInsulation());

                _elements.AddRange(CreateHvacEndPreps());

                if (_addcenterline)
                    _elements.AddRange(CreateCenterLine());
            }
            catch (Exception) { }
            // Any exception during the build is caught above, so the caller receives whatever
            // elements were added before the failure.
            return _elements;
        }

        /// <summary>
        /// Performs a setup needed to create the 3D element correctly.
        /// </summary>
        public override void Setup()
        {
            base.Setup();
            // Dimensions must be loaded before the port positions below are computed from them.
            setFittingDefaults();
            //--In this section defines the 'Connection Points'.
            DVector3d zAxis = DVector3d.FromXYZ(0.0, 0.0, 1.0);
            mainPort = _ports[0] as RectangularGasPort;
            // Run and branch ports are assigned only when exactly three ports exist; otherwise
            // they keep their previous values.
            if (_ports.Count == 3)
            {
                runPort = _ports[1] as RectangularGasPort;
                branchPort = _ports[2] as RectangularGasPort;
            }
            //--Connection points need to be defined with respect to the 'Origin'.
            DPoint3d pt = DPoint3d.FromXYZ(0, 0, 0);
            DVector3d dir = DVector3d.FromXYZ(0, 0, 0);

            mainPort.ID = 1;
            mainPort.Name = "MAIN_PORT";
            if (mainPort != null)
            {
                mainPort.Location = DPoint3d.FromXYZ(0, 0, 0);
                mainPort.Orientation = zAxis;
                mainPort.Direction = DVector3d.FromXYZ(-1.0, 0.0, 0.0);
                mainPort.Width = mainwidth;
                mainPort.Height = mainheight;
            }

            if (runPort != null)
            {
                runPort.ID = 2;
                runPort.Name = "RUN_PORT";
                // The run port sits at x = length with its centre at mainheight/2 - runheight/2,
                // matching the run face drawn by Create3DProfile; a nonzero riseoffset shifts it
                // vertically while its direction stays along +X.
                pt = DPoint3d.FromXYZ(length, 0.0, (mainheight / 2.0) - (runheight / 2.0));
                dir = DVector3d.FromXYZ(1.0, 0.0, 0.0);
                double val = 0.0;
                if (riseoffset < 0.0)
                {
                    pt.Z += riseoffset;
                    dir.Z -= val;
                }
                else if (riseoffset > 0.0)
                {
                    pt.Z += riseoffset;
                    dir.Z += val;
                }
                runPort.Location = pt;
                runPort.Orientation = zAxis;
                runPort.Direction = dir;
                runPort.Width = runwidth;
                runPort.Height = runheight;
            }

            if (branchPort != null)
            {
                branchPort.ID = 3;
                branchPort.Name = "BRANCH_PORT";
                // Repeats the depth arithmetic of the profile's left branch wall so the port lands
                // on the branch bottom; for mainheight 4, r1 = r2 = 1, equal heights, branchext 2
                // and no rise, z = -(2 + 1 + 2) = -5.
                double offz = (mainheight / 2.0) + branchradius1;
                if (runheight > mainheight)
                    offz += (runheight - mainheight);
                if (branchradius2 > branchradius1)
                    offz += (branchradius2 - branchradius1);
                offz += branchext;
                // x is the midpoint of the branch opening, halfslen + r1 plus half of
                // branchheight.
                pt = DPoint3d.FromXYZ(halfslen + branchradius1 + (branchheight / 2.0), 0.0, -offz);
                if (riseoffset < 0.0)
                    pt.Z += riseoffset;
                branchPort.Location = pt;
                branchPort.Orientation = DVector3d.FromXYZ(-1.0, 0.0, 0.0);
                branchPort.Direction = DVector3d.FromXYZ(0.0, 0.0, -1.0);
                branchPort.Width = branchwidth;
                branchPort.Height = branchheight;
            }

            PlacementPoint pp;
            // Each port is also registered as a placement point marked as a port.
            foreach (RectangularGasPort rgp in _ports)
            {
                pp = new PlacementPoint(rgp);
                pp.IsPort = true;
                _placementPoints.Add(pp);
            }
        }

        /// <summary>
        /// Expands the outline by the insulation thickness t on every side and redraws it with the
        /// same profile routine, retyped as insulation.
        /// </summary>
        public override List<ElementHolder> CreateInsulation()
        {
            List<ElementHolder> elements = new List<ElementHolder>();

            //Calculate new dimensions for insulation surface
            mainheight += 2.0 * _insulationThickness;
            mainwidth += 2.0 * _insulationThickness;
            runheight += 2.0 * _insulationThickness;
            runwidth += 2.0 * _insulationThickness;
            branchwidth += 2.0 * _insulationThickness;
            // The inner bend radii shrink by t while the branch opening widens by t per side; if t
            // reaches either radius no insulation is drawn, and any adjustments already made
            // remain until the next Setup.
            if (_insulationThickness < branchradius1)
            {
                branchradius1 -= _insulationThickness;
                branchheight += _insulationThickness;
            }
            else
            {
                return elements;
            }
            if (_insulationThickness < branchradius2)
            {
                branchradius2 -= _insulationThickness;
                branchheight += _insulationThickness;
            }
            else
            {
                return elements;
            }

            // halfslen and the port locations are unchanged, so the enlarged outline stays centred
            // on the original body.
            elements.AddRange(Create3DProfile());

            if (elements != null)
                SetTypeAndSymbology(ref elements, BMdGraphicsType.Insulation);

            return elements;
        }
    }
}
