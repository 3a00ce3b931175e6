/*
 * Builds a rectangular duct fitting: a straight main-to-run body with a curved branch that leaves
 * below it at a clamped angle. Setup reads and corrects the stored properties through
 * setFittingDefaults, then places the main, run and branch ports. Create3DProfile draws a closed
 * outline in the XZ plane from those fields and the branch port direction, and projects it across
 * the main width. Create3DElements drives the sequence: Setup first, then the body, optional
 * insulation, end preps and centre line. CreateInsulation grows the shared dimension fields in
 * place and redraws the same outline, so it has to come after the body.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.Components;
using ECObjects = Bentley.ECObjects.Instance;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    /// <summary>
    /// Three-port fitting whose dimension fields are shared by Setup, the profile builder and the
    /// insulation pass. They hold corrected property values after Setup and enlarged values after
    /// CreateInsulation.
    /// </summary>
    public class RectangularSideBranch : HvacComponent
    {
        /// <summary>
        /// Overall main-to-run length along X. It is raised to at least branchradius + branchheight
        /// so the outer bend fits inside it.
        /// </summary>
        private double length;
        private double mainheight;
        private double mainwidth;
        private double runheight;
        private double runwidth;
        private double branchheight;
        private double branchwidth;
        /// <summary>
        /// Inner bend radius of the branch; the outer bend radius is branchradius + branchheight.
        /// </summary>
        private double branchradius;
        /// <summary>
        /// Straight length added past the bend along the branch port direction.
        /// </summary>
        private double branchext;
        /// <summary>
        /// Sine and cosine of the clamped branch angle, cached by setFittingDefaults for the port
        /// and profile formulas.
        /// </summary>
        private double sina;
        private double cosa;

        private double mainConnectionLength;
        private double runConnectionLength;
        private double branchConnectionLength;
        private Angle branchangle;

        /// <summary>
        /// Typed views of _ports[0], [1] and [2], reassigned on every Setup.
        /// </summary>
        private RectangularGasPort mainPort;
        private RectangularGasPort runPort;
        private RectangularGasPort branchPort;

        /// <summary>
        /// Registers three empty ports up front, because Setup picks the run and branch ports by
        /// index only when exactly three exist.
        /// </summary>
        public RectangularSideBranch()
        {            
            _discipline = (ushort)BMdDiscipline.BMD_DISCIPLINE_HVAC;
            _ports.Add(new RectangularGasPort());
            _ports.Add(new RectangularGasPort());
            _ports.Add(new RectangularGasPort());
        }

        /// <summary>
        /// Reads each dimension from the component properties and writes back any value it
        /// corrects, so the stored properties match the geometry. Corrections run in this order:
        /// minimum main size, run and branch matched to main, branch angle clamped between the bend
        /// minimum and 90 degrees, then length at least the outer bend radius.
        /// </summary>
        private void setFittingDefaults()
        {
            double minDim = 1.0;
            double maxBranchAngle = 90.0;

			length = GetPropertyAsDouble("LENGTH", true);
            mainheight = GetPropertyAsDouble("MAIN_HEIGHT", true);
            mainwidth = GetPropertyAsDouble("MAIN_WIDTH", true);
            runheight = GetPropertyAsDouble("RUN_HEIGHT", true);
            runwidth = GetPropertyAsDouble("RUN_WIDTH", true);
            branchheight = GetPropertyAsDouble("BRANCH_HEIGHT", true);
            branchwidth = GetPropertyAsDouble("BRANCH_WIDTH", true);
            branchradius = GetPropertyAsDouble("BRANCH_RADIUS", true);
            branchangle.Degrees = GetPropertyAsDouble("BRANCH_ANGLE", true);
            branchext = GetPropertyAsDouble("BRANCH_EXTENSION", true);
            mainConnectionLength = GetPropertyAsDouble("MAIN_CONNECTION_LENGTH", true);
            runConnectionLength = GetPropertyAsDouble("RUN_CONNECTION_LENGTH", true);
            branchConnectionLength = GetPropertyAsDouble("BRANCH_CONNECTION_LENGTH", true);

            // Smallest angle at which the end of the outer bend lies below the bottom of the run,
            // where the outer arc meets it. It is computed from the radius and height as read,
            // before any correction. Example: radius 2 and height 2 give acos(2/4) = 60 degrees.
            double minBranchAngle = Angle.Acos(branchradius / (branchradius + branchheight)).Degrees;

            // Main Port defaults
            if (mainwidth < minDim)
            {
                mainwidth = minDim;
                SetPropertyAsDouble("MAIN_WIDTH", mainwidth, true);
            }

            if (mainheight < minDim)
            {
                mainheight = minDim;
                SetPropertyAsDouble("MAIN_HEIGHT", mainheight, true);
            }

            // Run height is forced to main height, because both the run port Z and the point where
            // the outer bend meets the run bottom assume the two are equal.
            if (mainheight != runheight)
            {
                runheight = mainheight;
                SetPropertyAsDouble("RUN_HEIGHT", runheight, true);
            }

            // All three widths become the main width, because the body is a single outline
            // projected across mainwidth.
            if ((mainwidth != runwidth) || (mainwidth != branchwidth) || (runwidth != branchwidth))
            {
                if (runwidth != mainwidth)
                {
                    runwidth = mainwidth;
                }

                if (branchwidth != runwidth)
                {
                    branchwidth = runwidth;
                }

                SetPropertyAsDouble("RUN_WIDTH", runwidth, true);
                SetPropertyAsDouble("BRANCH_WIDTH", branchwidth, true);
            }


            if (branchangle.Degrees > maxBranchAngle)
            {
                branchangle.Degrees = maxBranchAngle;
                SetPropertyAsDouble("BRANCH_ANGLE", branchangle.Degrees, true);
            }

            // Below the minimum, the angle is set 0.1 degree above it rather than to it. With
            // radius 2 and height 2, an angle of 45 becomes 60.1.
            if (branchangle.Degrees < minBranchAngle)
            {
                branchangle.Degrees = minBranchAngle + 0.1;
                SetPropertyAsDouble("BRANCH_ANGLE", branchangle.Degrees, true);
            }

            sina = branchangle.Sin;
            cosa = branchangle.Cos;

            // Treats a near-zero cosine as exactly zero, so a 90 degree branch gives an exact 0 in
            // the port and profile formulas.
            if (cosa < 0.001) cosa = 0;


            // Length must cover the outer bend radius so the run bottom from path[7] to path[8]
            // runs forward. Example: radius 2, height 2 and length 3 give a new length of 4.
            if (branchradius + branchheight > length)
            {
                length = branchradius + branchheight;
                SetPropertyAsDouble("LENGTH", length, true);
            }

        }

        /// <summary>
        /// Draws a closed nine-segment outline in the plane y = -mainwidth/2 from the current
        /// fields and projects it along +Y. Setup must have run first, because the branch extension
        /// uses branchPort.Direction. The gathered element's surface area is passed to
        /// CalculateOutsideSurfaceArea.
        /// </summary>
        private List<ElementHolder> Create3DProfile()
        {
            List<ElementHolder> elements = new List<ElementHolder>();
            ElementHolder[] points = new ElementHolder[9];

            double yOffset = -(mainwidth / 2);

            // Outline points: 0 and 1 are the top and bottom of the main end, and 2 is the bend
            // centre one radius below the main bottom. Points 3 and 6 end the inner and outer
            // bends at the branch angle, and 4 and 5 push those along the branch by branchext.
            // Point 7 is where the outer bend meets the run bottom, and 8 and 9 are the run end.
            DPoint3d[] path = new DPoint3d[10];
            path[0] = DPoint3d.FromXYZ(0, yOffset, mainheight / 2);
            path[1] = DPoint3d.FromXYZ(0, yOffset, path[0].Z - mainheight);
            path[2] = DPoint3d.FromXYZ(0, yOffset, path[1].Z - branchradius);
            path[3] = DPoint3d.FromXYZ(branchradius * sina, yOffset, path[2].Z + branchradius * cosa);
            path[6] = DPoint3d.FromXYZ((branchradius + branchheight) * sina, yOffset, path[2].Z + (branchradius + branchheight) * cosa);

            DVector3d ext = branchPort.Direction;
            ext.ScaleInPlace(branchext);

            path[4].Init(ref path[3]);
            path[4].AddInPlace(ref ext);

            path[5].Init(ref path[6]);
            path[5].AddInPlace(ref ext);

            // X at which the outer bend of radius branchradius + branchheight reaches the run
            // bottom, which sits one inner radius above the bend centre. Example: radius 2 and
            // height 2 give sqrt(16 - 4), about 3.46.
            double dz = Math.Sqrt(Math.Pow(branchradius + branchheight, 2) - Math.Pow(branchradius, 2));

            path[7] = DPoint3d.FromXYZ(dz, yOffset, path[0].Z - runheight);
            path[8] = DPoint3d.FromXYZ(path[0].X + length, yOffset, path[0].Z - runheight);
            path[9] = DPoint3d.FromXYZ(path[8].X, yOffset, path[0].Z);

            points[0] = _app.CreateLineElement(path[0], path[1]);
            // path[1] and path[3] both lie branchradius from path[2]; path[6] and path[7] both lie
            // branchradius + branchheight from it.
            points[1] = _app.CreateArcElement(path[1], path[2], path[3]);
            points[2] = _app.CreateLineElement(path[3], path[4]);
            points[3] = _app.CreateLineElement(path[4], path[5]);
            points[4] = _app.CreateLineElement(path[5], path[6]);
            points[5] = _app.CreateArcElement(path[6], path[2], path[7]);
            points[6] = _app.CreateLineElement(path[7], path[8]);
            points[7] = _app.CreateLineElement(path[8], path[9]);
            points[8] = _app.CreateLineElement(path[9], path[0]);

            ElementHolder ce = _app.CreateComplexShapeElement(points, 0);

            BMGatheredElement gatherElement = _app.CreateGatheredElement();
            gatherElement.isHVAC = true;

            // Port locations in _ports order become the centre-line points for the projection; the
            // array has room for the three ports.
            DPoint3d[] centerLine = new DPoint3d[] { DPoint3d.FromXYZ(0, 0, 0), DPoint3d.FromXYZ(0, 0, 0), DPoint3d.FromXYZ(0, 0, 0) };
            int i = 0;
            foreach (RectangularGasPort port in _ports)
            {
                centerLine[i++] = port.Location;
            }

            // Projects by mainwidth along +Y, starting from the outline at y = -mainwidth/2, so
            // the body is centred on y = 0 like the ports.
            gatherElement.AddProjectedSurfaceWithFaceRemoval(ce, centerLine, BMdGraphicsType.BMD_GRAPHICS_PRIMARY, BMdComponentType.BMD_COMPONENT_BODY, mainwidth, DPoint3d.FromXYZ(0.0, 1.0, 0.0));
            elements.Add(gatherElement.Create());

            CalculateOutsideSurfaceArea(gatherElement.SurfaceArea);
            SetTypeAndSymbology(ref elements, BMdGraphicsType.BMD_GRAPHICS_PRIMARY);
            
            return elements;
        }

        /// <summary>
        /// Draws only the main-to-run line between the first two ports; the branch port gets no
        /// centre line.
        /// </summary>
        private List<ElementHolder> CreateCenterLine()
        {
            List<ElementHolder> elements = new List<ElementHolder>();
            if (_ports.Count > 1)
            {
                elements.Add(_app.CreateLineElement(_ports[0].Location, _ports[1].Location));
            }
            if (elements != null)
            {
                SetTypeAndSymbology(ref elements, BMdGraphicsType.BMD_GRAPHICS_SECONDARY);
            }
            return elements;
        }

        /// <summary>
        /// Rebuilds everything from the start: Setup, body, insulation when a thickness is set, end
        /// preps, then the centre line if requested. The body must come before insulation, because
        /// CreateInsulation leaves the dimension fields enlarged. Any exception ends the build, and
        /// the elements gathered so far are returned.
        /// </summary>
        public override List<ElementHolder> Create3DElements()
        {
            surfaceArea = 0.0;
            _elements = new List<ElementHolder>();
            try
            {
                Setup();
                List<ElementHolder> profile = Create3DProfile();
                if (profile != null)
                {
                    _elements.AddRange(profile);
                }
                if (_insulationThickness != 0)
                {
                    _elements.AddRange(CreateInsulation());
                }
                _elements.AddRange(CreateHvacEndPreps());
                if (_addcenterline)
                {
                    _elements.AddRange(CreateCenterLine());
                }

            }
            catch (System.Exception)
            {

            }
            return _elements;
        }

        /// <summary>
        /// Order matters: base setup, then property correction, then ports, because port sizes and
        /// positions use the corrected fields.
        /// </summary>
        public override void Setup()
        {
            base.Setup();

            setFittingDefaults();

            DVector3d up = DVector3d.FromXYZ(0.0, 0.0, 1.0);

            mainPort = _ports[0] as RectangularGasPort;
            if (_ports.Count == 3)
            {
                runPort = _ports[1] as RectangularGasPort;
                branchPort = _ports[2] as RectangularGasPort;
            }

            if (mainPort != null)
            {
                mainPort.ID = 1;
                mainPort.Name = "MAIN_PORT";
                mainPort.Location = DPoint3d.FromXYZ(0, 0, 0);
                mainPort.Orientation = up;
                mainPort.Direction = DVector3d.FromXYZ(-1, 0, 0);
                mainPort.Width = mainwidth;
                mainPort.Height = mainheight;

            }

            if (runPort != null)
            {
                runPort.ID = 2;
                runPort.Name = "RUN_PORT";
                // Z is mainheight/2 - runheight/2, which is zero because setFittingDefaults makes
                // the two heights equal.
                runPort.Location = DPoint3d.FromXYZ(length, 0, mainheight / 2 - runheight / 2);
                runPort.Orientation = up;
                runPort.Direction = DVector3d.FromXYZ(1, 0, 0);
                runPort.Width = runwidth;
                runPort.Height = runheight;
            }

            if (branchPort != null)
            {
                branchPort.ID = 3;
                branchPort.Name = "BRANCH_PORT";

                // Middle of the branch end, halfway between path[3] and path[6] of the profile,
                // moved branchext along (cos, -sin) of the branch angle in XZ. Example: radius 2,
                // height 2, main height 4, angle 90 and extension 1 give (3, 0, -(2 + 2 - 0 + 1))
                // = (3, 0, -5).
                DPoint3d location = DPoint3d.FromXYZ((branchradius + branchheight / 2) * sina + branchext * cosa,
                    0,
                    -(mainheight / 2 + branchradius - (branchheight / 2 + branchradius) * cosa + branchext * sina));
                branchPort.Location = location;

                BMCursor cursor = new BMCursor();
                cursor.Rotate(BMdCursorDirection.BMD_DIRECTION_YAW, branchangle.Radians);

                DVector3d xAxis = cursor.Orientation.GetColumn(0);
                up = cursor.Orientation.GetColumn(2);
                up.NormalizeInPlace();
                xAxis.NormalizeInPlace();

                branchPort.Orientation = up;
                branchPort.Direction = xAxis;
                branchPort.Width = branchwidth;
                branchPort.Height = branchheight;

            }

            // Adds one placement point per port to _placementPoints on each Setup call.
            foreach (RectangularGasPort port in _ports)
            {
                PlacementPoint pp = new PlacementPoint(port);
                pp.IsPort = true;
                _placementPoints.Add(pp);
            }

        }
        /// <summary>
        /// Grows every height and width by twice the thickness, shrinks the bend radius by the
        /// thickness, and redraws the outline as insulation. The fields stay changed until the next
        /// Setup reads the properties again. Example: with radius 2 and thickness 0.5 the bend
        /// centre stays put, because the main bottom drops 0.5 as the radius falls 0.5; the inner
        /// arc becomes 1.5 and the outer one 2 + height + 0.5.
        /// </summary>
        public override List<ElementHolder> CreateInsulation()
        {
            List<ElementHolder> elements = new List<ElementHolder>();

            mainheight += 2 * _insulationThickness;
            mainwidth += 2 * _insulationThickness;
            runheight += 2 * _insulationThickness;
            runwidth += 2 * _insulationThickness;
            branchheight += 2 * _insulationThickness;
            branchwidth += 2 * _insulationThickness;
            // When the thickness is not below the radius, the radius is left alone, so the bend
            // centre drops by the thickness instead.
            if (_insulationThickness < branchradius)
            {
                branchradius -= _insulationThickness;
            }

            elements.AddRange(Create3DProfile());
            if (elements != null)
            {
                SetTypeAndSymbology(ref elements, BMdGraphicsType.BMD_GRAPHICS_INSULATION);
            }

            return elements;
        }
    }
}
