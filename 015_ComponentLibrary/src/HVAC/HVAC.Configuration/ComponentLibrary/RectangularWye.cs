/*
 * Builds a rectangular duct wye from a main port at the origin facing -X and two run ports. Each
 * run turns away from the main port through a bend of given radius and angle, run1 below and run2
 * above in Z, with optional straight extensions. Setup reads and clamps the sizes from the
 * property object, converts the angles to radians and places the three ports. Create3DElements
 * calls Setup, traces one closed outline in the XZ plane and sweeps it across the main width. The
 * crotch where the two outer walls meet is found by intersecting arcs or, failing that, straight
 * lines, and a branch extension too short to reach it is lengthened and its port moved. End preps,
 * a centerline and an insulation shell are then appended; the insulation pass re-runs
 * Create3DElements on enlarged sizes with a flag that skips Setup.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    /// <summary>
    /// Rectangular wye fitting with a main port and two branch run ports.
    /// </summary>
    public class RectangularWye : HvacComponent 
    {
        #region member variables
        bool _initialized;
        double mainheight;
        double mainwidth;
        double run1height;
        double run1width;
        double run2height;
        double run2width;
        /// <summary>
        /// Branch angles are read in degrees and hold radians once Setup has converted them;
        /// Create3DElements and CreateCenterLine use them as radians.
        /// </summary>
        double branch1angle;
        double branch1extension;
        double branch2angle;
        double branch2extension;
        /// <summary>
        /// Inner bend radius of each run; the outer wall radius is this plus the run height, and
        /// the centerline radius is this plus half the run height.
        /// </summary>
        double run1radius;
        double run2radius;
        /// <summary>
        /// Z offset from the main port centre to a bend's arc centre, half the main height plus
        /// that run's radius; it is reused for run1 and then run2, so its value depends on which
        /// was computed last.
        /// </summary>
        double distanceToLocalOrigin;
        /// <summary>
        /// Small offset, set in Setup, by which the outline's main-end corners sit behind x = 0.
        /// </summary>
        double padding;
        /// <summary>
        /// True only while CreateInsulation runs Create3DElements, which then skips Setup, end
        /// preps, the centerline and a nested insulation pass.
        /// </summary>
        bool creatingInsulation;
        string endtype;
        /// <summary>
        /// The main port
        /// </summary>
        protected RectangularGasPort mainPort;
        /// <summary>
        /// Run 1 port
        /// </summary>
        protected RectangularGasPort run1Port;
        /// <summary>
        /// Run 2 port
        /// </summary>
        protected RectangularGasPort run2Port;
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public RectangularWye()
            : base()
        {
            _discipline = (ushort)BMdDiscipline.RectangularGas;
            // Create ports
            mainPort = new RectangularGasPort();
            mainPort.ID = 1;
            mainPort.Name = "MAIN_PORT";
            run1Port = new RectangularGasPort();
            run1Port.ID = 2;
            run1Port.Name = "RUN1_PORT";
            run2Port = new RectangularGasPort();
            run2Port.ID = 3;
            run2Port.Name = "RUN2_PORT";
            // Ports are added in the order main, run1, run2; Setup reads them back by that index
            // and Create3DElements collects their locations in the same order.
            _ports.Add(mainPort);
            _ports.Add(run1Port);
            _ports.Add(run2Port);
        }

        #endregion

        #region ValidateProperties

        /// <summary>
        /// Validates the properties.
        /// </summary>
        public void ValidateProperties()
        {
            double minAngle = 10;
            double maxAngle = 90;
            double minradius = 1.0;
            double minWidth = 1.0;
            // Each clamp also writes the corrected value back to the property object, so the
            // stored properties match what is drawn.
            if (mainheight < minWidth) { mainheight = minWidth; _bmECObject.SetDoubleValue("MAIN_HEIGHT", mainheight); }
            if (mainwidth < minWidth) { mainwidth = minWidth; _bmECObject.SetDoubleValue("MAIN_WIDTH", mainwidth); }
            if (run1height < minWidth) { run1height = minWidth; _bmECObject.SetDoubleValue("RUN1_HEIGHT", run1height); }
            if (run2height < minWidth) { run2height = minWidth; _bmECObject.SetDoubleValue("RUN2_HEIGHT", run2height); }
            // Run widths are not clamped on their own; both are forced to the main width, which
            // has already been raised to at least 1.0 above, so the whole outline can be swept by
            // a single width.
            if (mainwidth != run1width || mainwidth != run2width)
            {
                _bmECObject.SetDoubleValue("RUN1_WIDTH", mainwidth);
                _bmECObject.SetDoubleValue("RUN2_WIDTH", mainwidth);
                run1width = mainwidth;
                run2width = mainwidth;
            }

            // Angles are still in degrees here because Setup calls this before converting. A value
            // at or below 10 becomes 10 and one above 90 becomes 90, so 5 gives 10 and 120 gives
            // 90.
            if (branch1angle <= minAngle) { branch1angle = minAngle; _bmECObject.SetDoubleValue("BRANCH1_ANGLE", branch1angle); }
            else if (branch1angle > maxAngle) { branch1angle = maxAngle; _bmECObject.SetDoubleValue("BRANCH1_ANGLE", branch1angle); }

            if (branch2angle <= minAngle) { branch2angle = minAngle; _bmECObject.SetDoubleValue("BRANCH2_ANGLE", branch2angle); }
            else if (branch2angle > maxAngle) { branch2angle = maxAngle; _bmECObject.SetDoubleValue("BRANCH2_ANGLE", branch2angle); }

            if (run1radius < minradius) { run1radius = minradius; _bmECObject.SetDoubleValue("RADIUS1", run1radius); }

            if (run2radius < minradius) { run2radius = minradius; _bmECObject.SetDoubleValue("RADIUS2", run2radius); }

            // Negative extensions become zero; zero means the branch ends right at its bend.
            if (branch1extension < 0.0) { branch1extension = 0.0; _bmECObject.SetDoubleValue("BRANCH1_EXTENSION", branch1extension); }

            if (branch2extension < 0.0) { branch2extension = 0.0; _bmECObject.SetDoubleValue("BRANCH2_EXTENSION", branch2extension); }
        }
        #endregion

        #region Setup
        /// <summary>
        /// Setup: Creates and places ports.
        /// </summary>
        public override void Setup()
        {

            if (!_initialized)
            {
                _initialized = true;
            }

            // base.Setup runs first, and the ports are then taken from _ports by position rather
            // than from the fields set in the constructor.
            base.Setup();

            // Get the ports
            this.mainPort = _ports[0] as RectangularGasPort;
            // Run ports are re-read only when exactly three ports exist; otherwise the fields keep
            // their earlier values.
            if (_ports.Count == 3)
            {
                this.run1Port = _ports[1] as RectangularGasPort;
                this.run2Port = _ports[2] as RectangularGasPort;
            }

            // Get member variables
            this.mainheight = _bmECObject.GetDoubleValue("MAIN_HEIGHT");
            this.mainwidth = _bmECObject.GetDoubleValue("MAIN_WIDTH");
            this.run1height = _bmECObject.GetDoubleValue("RUN1_HEIGHT");
            this.run1width = _bmECObject.GetDoubleValue("RUN1_WIDTH");
            this.run2height = _bmECObject.GetDoubleValue("RUN2_HEIGHT");
            this.run2width = _bmECObject.GetDoubleValue("RUN2_WIDTH");
            this.branch1angle = _bmECObject.GetDoubleValue("BRANCH1_ANGLE");
            this.branch1extension = _bmECObject.GetDoubleValue("BRANCH1_EXTENSION");
            this.branch2angle = _bmECObject.GetDoubleValue("BRANCH2_ANGLE");
            this.branch2extension = _bmECObject.GetDoubleValue("BRANCH2_EXTENSION");
            this.run1radius = _bmECObject.GetDoubleValue("RADIUS1");
            this.run2radius = _bmECObject.GetDoubleValue("RADIUS2");
            this.endtype = _bmECObject.GetStringValue("END_TYPE");

            // Clamping happens before anything is derived from the values, so the radii, angles
            // and positions below never see out-of-range input.
            ValidateProperties();

            // RADIUS3 and RADIUS4 store the outer bend radii, inner radius plus run height; for
            // example radius 5 and height 10 give 15.
            _bmECObject.SetDoubleValue("RADIUS3", run1radius + run1height);
            _bmECObject.SetDoubleValue("RADIUS4", run2radius + run2height);

            // From here on the angles are radians. Each Setup call starts again from the degree
            // values read above, so repeated calls do not convert twice.
            this.branch1angle *= Math.PI / 180.00;
            this.branch2angle *= Math.PI / 180.00;

            this.creatingInsulation = false;
            this.padding = 0.0001;

            BMCursor rotateCursor = new BMCursor();
            // xVector starts as +Z for the main port's orientation; yVector's zero value is
            // replaced before it is used.
            DVector3d xVector = DVector3d.FromXYZ(0, 0, 1); // orientation
            DVector3d yVector = DVector3d.FromXYZ(0, 0, 0); // direction extension

            // main port 
            if (null != mainPort)
            {
                // The main port sits at the origin pointing along -X, so every other point is
                // measured from its centre.
                mainPort.Location = DPoint3d.FromXYZ(0, 0, 0);
                mainPort.Orientation = xVector;
                mainPort.Direction = DVector3d.FromXYZ(-1, 0, 0);
                mainPort.Width = this.mainwidth;
                mainPort.Height = this.mainheight;

            }
            // Run1 port
            distanceToLocalOrigin = (mainheight) / 2.0 + run1radius;
            // d is the centerline radius of run1's bend about the arc centre at z =
            // -distanceToLocalOrigin. With main and run1 height 10, radius 5 and a 90 degree
            // angle, distanceToLocalOrigin is 10, d is 10, x is 10 and z is -10, so the port lands
            // at (10, 0, -10) before any extension.
            double d = run1radius + run1height / 2.0;
            double x = d * Math.Sin(Math.PI - branch1angle);
            // The extension continues straight along the bend's exit, stepping by the cosine of
            // the angle in x and by the sine of the angle downward in z.
            double addX = branch1extension * Math.Cos(branch1angle);
            double z = -d * Math.Cos(Math.PI - branch1angle) - distanceToLocalOrigin;
            double addZ = branch1extension * Math.Sin(branch1angle);

            if (null != run1Port)
            {
                run1Port.Location = DPoint3d.FromXYZ(x + addX, 0, z - addZ);

                // The port frame comes from rotating a cursor about Y by the branch angle: its
                // first column becomes the port direction and its third the orientation.
                rotateCursor.Rotate(BMdCursorDirection.Y, branch1angle);
                yVector = rotateCursor.Orientation.GetColumn(0);
                xVector = rotateCursor.Orientation.GetColumn(2);
                xVector.NormalizeInPlace();
                yVector.NormalizeInPlace();
                run1Port.Orientation = xVector;
                run1Port.Direction = yVector;
                run1Port.Width = run1width;
                run1Port.Height = run1height;
            }

            // Run2 port
            distanceToLocalOrigin = (mainheight) / 2.0 + run2radius;
            // Run2 mirrors run1 in Z: its arc centre is at z = +distanceToLocalOrigin, and its
            // extension adds to z instead of subtracting.
            d = run2radius + run2height / 2.0;
            x = d * Math.Sin(branch2angle);
            addX = branch2extension * Math.Cos(branch2angle);
            z = -d * Math.Cos(branch2angle) + distanceToLocalOrigin;
            addZ = branch2extension * Math.Sin(branch2angle);
            if (null != run2Port)
            {
                run2Port.Location = DPoint3d.FromXYZ(x + addX, 0, z + addZ);
                // A new cursor is used so the rotation starts from the default frame rather than
                // from the one already rotated for run1, and it turns by the negative angle to
                // match the mirrored bend.
                rotateCursor = new BMCursor();
                rotateCursor.Rotate(BMdCursorDirection.Y, -branch2angle);
                yVector = rotateCursor.Orientation.GetColumn(0);
                xVector = rotateCursor.Orientation.GetColumn(2);
                xVector.NormalizeInPlace();
                yVector.NormalizeInPlace();
                run2Port.Orientation = xVector;
                run2Port.Direction = yVector;
                run2Port.Width = run2width;
                run2Port.Height = run2height;
            }

            // Every Setup call appends one placement point per port, flagged as a port, to
            // _placementPoints.
            foreach (RectangularGasPort c in this._ports)
            {
                PlacementPoint p = new PlacementPoint(c as Port);
                p.IsPort = true;
                this._placementPoints.Add(p);
            }
        }
        #endregion

        #region CreateCenterLine()
        /// <summary>
        /// Creates a centerline for this component that can be used by systems. 
        /// </summary>
        public List<ElementHolder> CreateCenterLine()
        {

            // Each run's centerline is an arc about the same arc centre the body uses, so Setup
            // must have run first for the angles to be radians and the ports to be placed.
            List<ElementHolder> hlist = new List<ElementHolder>();

            // Create main port plane
            DPoint3d center = mainPort.Location;
            // arc center

            DPoint3d arcCenter = DPoint3d.FromXYZ(center.X, mainPort.Location.Y, mainPort.Location.Z - ((mainheight) / 2.0 + run1radius));

            // With an extension, the arc stops at the bend end, computed with Setup's formula
            // before the extension is added, and a straight line carries on to the run port;
            // without one, the arc ends at the port itself.
            if (branch1extension > 0)
            {
                double d = run1radius + run1height / 2.0;
                double cX = d * Math.Sin(Math.PI - branch1angle);
                double cZ = -d * Math.Cos(Math.PI - branch1angle) - ((mainheight) / 2.0 + run1radius);
                DPoint3d arcCenter2 = DPoint3d.FromXYZ(cX, run1Port.Location.Y, cZ);

                hlist.Add(this._app.CreateArcElement(mainPort.Location, arcCenter, arcCenter2));
                hlist.Add(this._app.CreateLineElement(arcCenter2, run1Port.Location));

            }
            else
            {
                hlist.Add(this._app.CreateArcElement(mainPort.Location, arcCenter, run1Port.Location));

            }

            {// create second center line

                // The second centerline repeats this for run2, with the arc centre above the main
                // port.
                center = mainPort.Location;
                // arc center
                arcCenter = DPoint3d.FromXYZ(center.X, mainPort.Location.Y, mainPort.Location.Z + (mainheight / 2.0 + run2radius));

                if (branch2extension > 0)
                {
                    double d = run2radius + run2height / 2.0;
                    double arc2X = d * Math.Sin(branch2angle);
                    double arc2Z = -d * Math.Cos(branch2angle) + mainheight / 2.0 + run2radius;
                    DPoint3d arcCenter2 = DPoint3d.FromXYZ(arc2X, run2Port.Location.Y, arc2Z);

                    hlist.Add(this._app.CreateArcElement(mainPort.Location, arcCenter, arcCenter2));
                    hlist.Add(this._app.CreateLineElement(arcCenter2, run2Port.Location));

                }
                else
                {
                    hlist.Add(this._app.CreateArcElement(mainPort.Location, arcCenter, run2Port.Location));

                }

                if (hlist != null)
                {
                    this.SetTypeAndSymbology(ref hlist, BMdGraphicsType.OMCenterLineMember);
                }
                return hlist;
            }
        }
        #endregion

        #region public override List<ElementHolder> CreateInsulation()
        /// <summary>
        /// Enlarges the cross sections by twice the insulation thickness and pulls each inner
        /// radius in by one thickness, so every wall moves out by one thickness. Radius 5, height
        /// 10 and thickness 1 give inner radius 4 and outer radius 4 + 12 = 16 instead of 15.
        /// </summary>
        public override List<ElementHolder> CreateInsulation()
        {
            List<ElementHolder> CreateInsulationElements = new List<ElementHolder>();

            this.mainheight = this.mainheight + (2 * _insulationThickness);
            this.mainwidth = this.mainwidth + (2 * _insulationThickness);
            this.run1height = this.run1height + (2 * _insulationThickness);
            this.run1width = this.run1width + (2 * _insulationThickness);
            this.run1radius = this.run1radius - _insulationThickness;
            this.run2height = this.run2height + (2 * _insulationThickness);
            this.run2width = this.run2width + (2 * _insulationThickness);
            this.run2radius = this.run2radius - _insulationThickness;

            // The flag makes Create3DElements skip Setup, which would reload the unenlarged sizes
            // from the property object, and also skip end preps, the centerline and a second
            // insulation pass.
            this.creatingInsulation = true;
            CreateInsulationElements.AddRange(Create3DElements());
            this.creatingInsulation = false;

            if (CreateInsulationElements != null)
            {
                this.SetTypeAndSymbology(ref CreateInsulationElements, BMdGraphicsType.OMInsulationMember);
            }

            // Thickness is zeroed after one pass; the enlarged member values remain until the next
            // Setup reloads them.
            _insulationThickness = 0;
            return CreateInsulationElements;
        }
        #endregion

        #region Create3DElements()
        /// <summary>
        /// Creates 3D elements.
        /// </summary>
        public override List<ElementHolder> Create3DElements()
        {

            // Surface area starts at zero for this pass and is set from the swept solid near the
            // end.
            this.surfaceArea = 0;
            List<ElementHolder> l = new List<ElementHolder>();

            // Seven is the outline's element count with no extensions; each extension can raise it
            // by up to two, and the array is resized before it is filled.
            ElementHolder[] lines = new ElementHolder[7];
            ElementHolder[] arc = new ElementHolder[2];
            int numberOfElements;
            numberOfElements = 7;
            // A flag becomes 1 when the crotch is found on that branch's straight outer line
            // rather than on its outer arc; that arc is then left out of the outline.
            int delBranch1 = 0;
            int delBranch2 = 0;

            // Setup reloads and revalidates the properties and re-places the ports on every call,
            // so member fields changed before this call are overwritten, except during the
            // insulation pass.
            if (!this.creatingInsulation)
                this.Setup();

            // The outline lies in the plane y = -width/2 and is later swept across the full main
            // width along +Y.
            double y = (-this.mainwidth) / 2.0;


            DPoint3d[] points = new DPoint3d[15];

            // Points 0 and 10 are the main end's bottom and top corners, 1/4 and 6/9 the arc
            // centres of run1 and run2, 2 and 8 their inner bend ends, 3 and 7 their outer bend
            // ends, 5 the crotch, and 11 to 14 the extended ends.
            distanceToLocalOrigin = (mainheight) / 2.0 + run1radius;
            points[0] = DPoint3d.FromXYZ(-padding, y, -((mainheight) / 2.0));
            points[1] = DPoint3d.FromXYZ(0, y, -distanceToLocalOrigin);

            // Run1's bend ends lie at radius and at radius plus height from its centre, at the
            // branch angle; radius 5, height 10, main height 10 and 90 degrees give inner end (5,
            // y, -10) and outer end (15, y, -10).
            points[2] = DPoint3d.FromXYZ(run1radius * Math.Sin(Math.PI - branch1angle), y, -run1radius * Math.Cos(Math.PI - branch1angle) - distanceToLocalOrigin);

            double radius = run1radius + run1height;
            points[3] = DPoint3d.FromXYZ(radius * Math.Sin(Math.PI - branch1angle), y, -radius * Math.Cos(Math.PI - branch1angle) - distanceToLocalOrigin);

            points[4] = DPoint3d.FromXYZ(0, y, -distanceToLocalOrigin);
            points[5] = DPoint3d.FromXYZ(0, y, 0);

            // Run1's outer wall arc runs from its bend end back round to x = 0; it serves only to
            // find the crotch.
            arc[0] = this._app.CreateArcElement(points[3], points[4], DPoint3d.FromXYZ(0, y, radius - distanceToLocalOrigin));

            distanceToLocalOrigin = (mainheight) / 2.0 + run2radius;
            double r2Radius = run2radius + run2height;

            points[6] = DPoint3d.FromXYZ(0, y, distanceToLocalOrigin);
            points[7] = DPoint3d.FromXYZ(r2Radius * Math.Sin(branch2angle), y, -r2Radius * Math.Cos(branch2angle) + distanceToLocalOrigin);

            // Run2's outer arc, mirrored above; the two outer arcs cross at the crotch where the
            // branches part.
            arc[1] = this._app.CreateArcElement(points[7], points[6], DPoint3d.FromXYZ(0, y, distanceToLocalOrigin - r2Radius));

            DPoint3d pnt = new DPoint3d();
            DPoint3d pnt2;
            double dist;
            DVector3d vector;
            double l1;
            DVector3d vector2;
            double l2;
            DVector3d vector3;

            // A return of 0 from PathIntersect is treated as success and fills pnt; points[5]
            // keeps (0, y, 0) only if every attempt below fails.
            if (0 == this._app.PathIntersect(ref pnt, arc[0], arc[1], 5))
                points[5] = pnt;
            else
            {
                pnt2 = DPoint3d.FromXYZ(0, 0, 0);
                // When the arcs do not meet, the branch with the smaller angle has its outer arc
                // replaced by a straight line from its bend end along its port direction, twice
                // its outer radius plus the main height long, and that line is intersected with
                // the other arc.
                if (branch1angle < branch2angle)
                {
                    dist = (2 * radius + mainheight);
                    vector = run1Port.Direction;

                    pnt2.Init(ref points[3]);
                    vector.ScaleInPlace(dist);
                    pnt2.AddInPlace(ref vector);
                    arc[0] = this._app.CreateLineElement(points[3], pnt2);

                    if (0 == this._app.PathIntersect(ref pnt, arc[0], arc[1], 5))
                    {
                        points[5] = pnt;
                        delBranch1 = 1;
                    }
                }
                else if (branch2angle < branch1angle)
                {
                    l1 = (2 * r2Radius + mainheight);
                    vector2 = run2Port.Direction;
                    pnt2.Init(ref points[7]);
                    vector2.ScaleInPlace(l1);
                    pnt2.AddInPlace(ref vector2);

                    arc[1] = this._app.CreateLineElement(points[7], pnt2);

                    if (0 == this._app.PathIntersect(ref pnt, arc[0], arc[1], 5))
                    {
                        points[5] = pnt;
                        delBranch2 = 1;
                    }
                }

                // If neither single swap found a crotch, including the case of equal angles, both
                // outer walls become straight lines, and on success both arcs are dropped.
                if (delBranch1 < 1 && delBranch2 < 1)
                {
                    dist = (2 * radius + mainheight);
                    vector = run1Port.Direction;

                    pnt2.Init(ref points[3]);
                    vector.ScaleInPlace(dist);
                    pnt2.AddInPlace(ref vector);
                    arc[0] = this._app.CreateLineElement(points[3], pnt2);

                    l1 = (2 * r2Radius + mainheight);
                    vector2 = run2Port.Direction;
                    pnt2 = DPoint3d.Zero;
                    pnt2.Init(ref points[7]);
                    vector2.ScaleInPlace(l1);
                    pnt2.AddInPlace(ref vector2);

                    arc[1] = this._app.CreateLineElement(points[7], pnt2);

                    if (0 == this._app.PathIntersect(ref pnt, arc[0], arc[1], 5))
                    {
                        points[5] = pnt;
                        delBranch1 = 1;
                        delBranch2 = 1;
                    }

                }
            }

            // distanceToLocalOrigin still holds run2's value here, so points 8 and 9 belong to
            // run2's bend.
            points[8] = DPoint3d.FromXYZ(run2radius * Math.Sin(branch2angle), y, -run2radius * Math.Cos(branch2angle) + distanceToLocalOrigin);
            points[9] = DPoint3d.FromXYZ(0, y, distanceToLocalOrigin);
            points[10] = DPoint3d.FromXYZ(-padding, y, (mainheight) / 2.0);

            double changeLength = 0;
            DPoint3d orgpnt;
            double distance;
            DVector3d direction;
            DPoint3d location;
            // If the crotch lies further along x than run1's outer bend end, an extension shorter
            // than the gap between them is lengthened to the gap, plus 0.1 when run2's arc was
            // dropped. For example, a gap of 3 with extension 1 gives extension 3, written rounded
            // to two places, and the run1 port moves 2 along its direction.
            if (points[3].x < points[5].x)
            {
                orgpnt = DPoint3d.FromXYZ(0, 0, 0);
                changeLength = points[3].Distance(ref points[5]);

                if (branch1extension < changeLength)
                {
                    distance = changeLength - branch1extension + 0.1 * delBranch2;
                    branch1extension = changeLength + 0.1 * delBranch2;

                    this._bmECObject.SetDoubleValue("BRANCH1_EXTENSION", Math.Round(branch1extension, 2));
                    direction = run1Port.Direction;
                    location = run1Port.Location;

                    orgpnt = DPoint3d.FromXYZ(0, 0, 0);
                    orgpnt.Init(ref location);

                    direction = run1Port.Direction;

                    direction.ScaleInPlace(distance);
                    orgpnt.AddInPlace(ref direction);
                    run1Port.Location = orgpnt;
                }
            }

            // Points 11 and 12 are run1's inner and outer bend ends shifted by the extension, so
            // the line from 11 to 12 forms the branch's end edge.
            points[11] = points[2];
            points[12] = points[3];

            if (branch1extension > 0)
            {
                double xTransition = branch1extension * Math.Cos(branch1angle);
                double zTransition = branch1extension * Math.Sin(branch1angle);

                points[11].X = points[11].X + xTransition;
                points[11].Z = points[11].Z - zTransition;

                points[12].X = points[12].X + xTransition;
                points[12].Z = points[12].Z - zTransition;

                // The extension adds two elements to the base count when the outer arc is kept.
                // When the arc is dropped, it adds one only if the segment from point 12 to the
                // crotch is longer than 0.01.
                if (delBranch1 < 1)
                    numberOfElements += 2;
                else if (points[12].Distance(ref points[5]) > 0.01)
                    numberOfElements += 1;
            }

            changeLength = 0;
            // The same lengthening is applied to run2, using its outer bend end at point 7 and
            // adding 0.1 when run1's arc was dropped.
            if (points[7].x < points[5].x)
            {
                orgpnt = DPoint3d.FromXYZ(0, 0, 0);
                changeLength = points[7].Distance(ref points[5]);

                if (branch2extension < changeLength)
                {
                    distance = changeLength - branch2extension + 0.1 * delBranch1;
                    branch2extension = changeLength + 0.1 * delBranch1;

                    this._bmECObject.SetDoubleValue("BRANCH2_EXTENSION", Math.Round(branch2extension, 2));
                    direction = run2Port.Direction;
                    location = run2Port.Location;

                    orgpnt = DPoint3d.FromXYZ(0, 0, 0);
                    orgpnt.Init(ref location);

                    direction = run2Port.Direction;

                    direction.ScaleInPlace(distance);
                    orgpnt.AddInPlace(ref direction);
                    run2Port.Location = orgpnt;
                }
            }

            // Points 13 and 14 are run2's outer and inner bend ends shifted upward along its
            // extension.
            points[13] = points[7];
            points[14] = points[8];

            if (branch2extension > 0)
            {
                double xTransition = branch2extension * Math.Cos(branch2angle);
                double zTransition = branch2extension * Math.Sin(branch2angle);

                points[14].X = points[14].X + xTransition;
                points[14].Z = points[14].Z + zTransition;

                points[13].X = points[13].X + xTransition;
                points[13].Z = points[13].Z + zTransition;

                if (delBranch2 < 1)
                    numberOfElements += 2;
                else if (points[13].Distance(ref points[5]) > 0.01)
                    numberOfElements += 1;
            }


            // The counting above follows the same branches as the filling below, so each array
            // slot receives an element.
            if (numberOfElements > 7)
                Array.Resize(ref lines, numberOfElements);

            // The outline is traced as one loop: main end from top to bottom corner, run1's inner
            // arc, run1's end, back along its outer wall to the crotch, out along run2's outer
            // wall, run2's end, and run2's inner arc back to the top corner.
            int eb = 0;
            lines[eb] = this._app.CreateLineElement(points[10], points[0]);
            eb++;
            lines[eb] = this._app.CreateArcElement(points[0], points[1], points[2]);
            eb++;

            if (branch1extension > 0)
            {
                lines[eb] = this._app.CreateLineElement(points[2], points[11]);
                eb++;
                lines[eb] = this._app.CreateLineElement(points[11], points[12]);
                eb++;

                // When run1's outer arc was dropped, the crotch lies on its straight outer wall,
                // so the wall runs straight from point 12 to the crotch; that segment is skipped
                // if it is 0.01 or shorter.
                if (delBranch1 > 0)
                {
                    if (points[12].Distance(ref points[5]) > 0.01)
                    {
                        lines[eb] = this._app.CreateLineElement(points[12], points[5]);
                        eb++;
                    }
                }
                else
                {
                    lines[eb] = this._app.CreateLineElement(points[12], points[3]);
                    eb++;
                    lines[eb] = this._app.CreateArcElement(points[3], points[4], points[5]);
                    eb++;
                }
            }
            else
            {
                lines[eb] = this._app.CreateLineElement(points[2], points[3]);
                eb++;
                lines[eb] = this._app.CreateArcElement(points[3], points[4], points[5]);
                eb++;
            }

            if (branch2extension > 0)
            {
                if (delBranch2 > 0)
                {
                    if (points[13].Distance(ref points[5]) > 0.01)
                    {
                        lines[eb] = this._app.CreateLineElement(points[5], points[13]);
                        eb++;
                    }
                }
                else
                {
                    // Run2's outer arc, from the crotch about centre 9 to its bend end 7, is kept
                    // only when the crotch was not found on run2's straight line.
                    lines[eb] = this._app.CreateArcElement(points[5], points[9], points[7]);
                    eb++;
                    lines[eb] = this._app.CreateLineElement(points[7], points[13]);
                    eb++;
                }

                lines[eb] = this._app.CreateLineElement(points[13], points[14]);
                eb++;
                lines[eb] = this._app.CreateLineElement(points[14], points[8]);
                eb++;
            }
            else
            {
                lines[eb] = this._app.CreateArcElement(points[5], points[9], points[7]);
                eb++;
                lines[eb] = this._app.CreateLineElement(points[7], points[8]);
                eb++;
            }

            // The closing arc is run2's inner wall, from its bend end about centre 6 back to point
            // 10, which closes the loop.
            lines[eb] = this._app.CreateArcElement(points[8], points[6], points[10]);

            eb++;

            ElementHolder Ehole = this._app.CreateComplexShapeElement(lines, 0);

            BMGatheredElement gElement = _app.CreateGatheredElement();
            gElement.isHVAC = true;

            // Three slots, one per port in _ports order.
            DPoint3d[] hangers = new DPoint3d[3];
            int i = 0;

            foreach (RectangularGasPort port in this._ports)
            {
                hangers[i++] = port.Location;
            }

            // The closed shape is swept by the main width along +Y, from y = -width/2 to +width/2,
            // with the port locations passed alongside it.
            gElement.AddProjectedSurfaceWithFaceRemoval(Ehole, hangers, BMdGraphicsType.OMBodyMember, BMdComponentType.OMLine, mainwidth, DPoint3d.FromXYZ(0, 1, 0));

            l.Add(gElement.Create());

            this.CalculateOutsideSurfaceArea(gElement.SurfaceArea);

            this.SetTypeAndSymbology(ref l, BMdGraphicsType.OMBodyMember);

            if (!this.creatingInsulation)
                l.AddRange(this.CreateHvacEndPreps());

            // The centerline is drawn after the extension adjustments above, so it ends at the
            // moved run ports.
            if (!this.creatingInsulation && _addcenterline)
                l.AddRange(this.CreateCenterLine());

            // Insulation runs last because it enlarges the member sizes in place and re-enters
            // this method with the insulation flag set.
            if (!this.creatingInsulation && _insulationThickness != 0)
                l.AddRange(this.CreateInsulation());

            return l;
        }
        #endregion // Create3DElements()
    }
}
