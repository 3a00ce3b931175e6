/*
 * Models a four-port rectangular duct cross: a straight run along X from a main port at the origin
 * to a run port at LENGTH, with one branch leaving below the run and one above it, each at its own
 * angle. Setup reads the dimensions from the component's EC object, clamps them through
 * ValidateProperties (writing any corrected values back), converts the branch angles to radians
 * and places the ports. Create3DElements calls Setup, traces a twelve-point side profile in the
 * plane y = -mainwidth/2 and extrudes it by the main width to form the solid, then adds end preps,
 * an optional center line and, when an insulation thickness is set, a padded second solid from
 * CreateInsulation. The dimension fields are shared state: CreateInsulation pads them in place and
 * sets creatingInsulation so the nested Create3DElements call skips Setup and keeps the padded
 * sizes.
 */
namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
  {
  using System;
  using System.Collections.Generic;
  using Bentley.Building.Mechanical.Api;
  using Components;
  using Bentley.Geometry;

  /// <summary>
  /// Uses the inherited _ports, _bmECObject, _app, insulation thickness and surface-area members,
  /// none of which are declared here.
  /// </summary>
  public class RectangularCross : HvacComponent
    {
    private bool _initialized;
    /// <summary>
    /// True only while CreateInsulation runs its nested Create3DElements; that call then skips
    /// Setup, end preps, center line and further insulation, so the padded sizes are not reloaded
    /// and no recursion occurs.
    /// </summary>
    private bool creatingInsulation;
    /// <summary>
    /// Distance along X from the main port at the origin to the run port; ValidateProperties and
    /// Create3DElements may enlarge it and write it back as LENGTH.
    /// </summary>
    private double length;
    private double mainheight;
    private double mainwidth;
    private double mainConnectionLength;

    private double runheight;
    private double runwidth;
    private double runConnectionLength;

    /// <summary>
    /// Branch angles are read in degrees, clamped to 30–90 by ValidateProperties, then converted in
    /// place to radians by Setup; Create3DElements relies on the radian values.
    /// </summary>
    private double branch1angle;
    private double branch1height;
    private double branch1width;
    private double branch1length;
    private double branch1offset;
    private double branch1ConnectionLength;

    private double branch2angle;
    private double branch2height;
    private double branch2width;
    private double branch2length;
    private double branch2offset;
    private double branch2ConnectionLength;

    /// <summary>
    /// Created in the constructor and rebound from _ports in Setup; both places rely on the order
    /// main, run, branch1, branch2.
    /// </summary>
    protected RectangularGasPort mainPort;
    protected RectangularGasPort runPort;
    protected RectangularGasPort branch1Port;
    protected RectangularGasPort branch2Port;

    public RectangularCross()
      {
      _discipline = (ushort)BMdDiscipline.Ductwork;

      mainPort = new RectangularGasPort
        {
        ID = 1,
        Name = "MAIN_PORT"
        };
      runPort = new RectangularGasPort
        {
        ID = 2,
        Name = "RUN_PORT"
        };
      branch1Port = new RectangularGasPort
        {
        ID = 3,
        Name = "BRANCH1_PORT"
        };
      branch2Port = new RectangularGasPort
        {
        ID = 4,
        Name = "BRANCH2_PORT"
        };

      // Index order matters: Setup takes _ports[0] as main and indices 1–3 as run, branch1 and
      // branch2.
      _ports.Add(mainPort);
      _ports.Add(runPort);
      _ports.Add(branch1Port);
      _ports.Add(branch2Port);
      }


    /// <summary>
    /// Clamps every property Setup reads into a buildable range, updating both the field and the EC
    /// object property whenever a value changes. Angles must still be in degrees, so this has to
    /// run before Setup converts them. Heights and widths get a floor of 1 and connection lengths a
    /// floor of 0, and the run and branch widths are forced to the main width because the body is a
    /// single extrusion of that width.
    /// </summary>
    public void ValidateProperties()
      {
      const double minimumHeight = 1.0; // 1"
      const double minimumWidth = 1.0; // 1"
      double minimumZHeight = 1.0;
      const double minimumMainAngle = 30; // 30-degree elbow.
      const double maximumMainAngle = 90; // 90-degree elbow.
      double minimumLength;
      const double minimumConnectionLength = 0;

      double offsettingRadius = 0.0;
      // delta is the insulation thickness, so the minimum lengths below leave room for insulation
      // on both faces.
      double delta = _insulationThickness;

      if (mainheight < minimumHeight)
        {
        mainheight = minimumHeight;
        _bmECObject.SetDoubleValue("MAIN_HEIGHT", mainheight);
        }

      if (mainwidth < minimumWidth)
        {
        mainwidth = minimumWidth;
        _bmECObject.SetDoubleValue("MAIN_WIDTH", mainwidth);
        }

      if (mainConnectionLength < minimumConnectionLength)
        {
        mainConnectionLength = minimumConnectionLength;
        _bmECObject.SetDoubleValue("MAIN_CONNECTION_LENGTH", mainConnectionLength);
        }

      if (runheight < minimumHeight)
        {
        runheight = minimumHeight;
        _bmECObject.SetDoubleValue("RUN_HEIGHT", runheight);
        }

      if (runwidth != mainwidth)
        {
        runwidth = mainwidth;
        _bmECObject.SetDoubleValue("RUN_WIDTH", runwidth);
        }

      if (runwidth < minimumWidth)
        {
        runwidth = minimumWidth;
        _bmECObject.SetDoubleValue("RUN_WIDTH", runwidth);
        }

      if (runConnectionLength < minimumConnectionLength)
        {
        runConnectionLength = minimumConnectionLength;
        _bmECObject.SetDoubleValue("RUN_CONNECTION_LENGTH", runConnectionLength);
        }


      if (branch1height < minimumHeight)
        {
        branch1height = minimumHeight;
        _bmECObject.SetDoubleValue("BRANCH1_HEIGHT", branch1height);
        }

      if (branch1width != mainwidth)
        {
        branch1width = mainwidth;
        _bmECObject.SetDoubleValue("BRANCH1_WIDTH", branch1width);
        }

      if (branch1width < minimumWidth)
        {
        branch1width = minimumWidth;
        _bmECObject.SetDoubleValue("BRANCH1_WIDTH", branch1width);
        }

      if (branch1angle < minimumMainAngle)
        {
        branch1angle = minimumMainAngle;
        _bmECObject.SetDoubleValue("BRANCH1_ANGLE", branch1angle);
        }

      if (branch1angle > maximumMainAngle)
        {
        branch1angle = maximumMainAngle;
        _bmECObject.SetDoubleValue("BRANCH1_ANGLE", branch1angle);
        }

      if (branch1ConnectionLength < minimumConnectionLength)
        {
        branch1ConnectionLength = minimumConnectionLength;
        _bmECObject.SetDoubleValue("BRANCH1_CONNECTION_LENGTH", branch1ConnectionLength);
        }


      if (branch2height < minimumHeight)
        {
        branch2height = minimumHeight;
        _bmECObject.SetDoubleValue("BRANCH2_HEIGHT", branch2height);
        }

      if (branch2width != mainwidth)
        {
        branch2width = mainwidth;
        _bmECObject.SetDoubleValue("BRANCH2_WIDTH", branch2width);
        }

      if (branch2width < minimumWidth)
        {
        branch2width = minimumWidth;
        _bmECObject.SetDoubleValue("BRANCH2_WIDTH", branch2width);
        }

      if (branch2angle < minimumMainAngle)
        {
        branch2angle = minimumMainAngle;
        _bmECObject.SetDoubleValue("BRANCH2_ANGLE", branch2angle);
        }

      if (branch2angle > maximumMainAngle)
        {
        branch2angle = maximumMainAngle;
        _bmECObject.SetDoubleValue("BRANCH2_ANGLE", branch2angle);
        }

      if (branch2ConnectionLength < minimumConnectionLength)
        {
        branch2ConnectionLength = minimumConnectionLength;
        _bmECObject.SetDoubleValue("BRANCH2_CONNECTION_LENGTH", branch2ConnectionLength);
        }


      // minimumZHeight is the taller of the main and run ends; for example, main 10 and run 8 give
      // 10.
      if (mainheight > runheight)
        minimumZHeight = mainheight;
      else
        minimumZHeight = runheight;

      //Check for minimum length due to a non-zero insulation thickness
      double cosBranch1 = Math.Cos(Angle.DegreesToRadians(90.0 - branch1angle));
      // cos(90° − angle) equals sin(angle), which is 1 for a 90° branch and 0.5 for 30°, so the
      // limits below grow as the branch leans; tan(90° − angle) is 0 at 90° and about 1.732 at
      // 30°.
      double tanBranch1 = Math.Tan(Angle.DegreesToRadians(90.0 - branch1angle));

      // For angled branches, offsettingRadius adds 0.001 to each clamped value. It is not reset
      // before the branch2 checks, so an angled branch1 also pads branch2's clamps.
      if (cosBranch1 < 1.0)
        offsettingRadius = 0.001; //straight line will have zero thickness along branch transition

      // Example with heights 10 and 8 and no insulation: a 90° branch gives a minimum length of
      // 10/1 = 10. At 30° the minimum is 10/0.5 = 20, and a shorter length becomes 20.001.
      minimumLength = (minimumZHeight + (delta * 2.0)) / cosBranch1;

      if (length < minimumLength)
        {
        length = minimumLength + offsettingRadius;
        _bmECObject.SetDoubleValue("LENGTH", length);
        }

      // Minimum branch length keeps the branch end face clear of the run: at 90° with main 10, run
      // 8 and no insulation it is 0 + 5/1 = 5.
      minimumLength = ((branch1height * 0.5) + delta) * tanBranch1 + (minimumZHeight * 0.5 + delta) / cosBranch1;

      if (branch1length < minimumLength)
        {
        branch1length = minimumLength + offsettingRadius;
        _bmECObject.SetDoubleValue("BRANCH1_LENGTH", branch1length);
        }

      // Lower limit for the offset keeps the branch's near side from passing x = 0: at 90° with
      // branch height 8 it is 4/1 − 0 = 4.
      minimumLength = branch1height * 0.5 / cosBranch1 - mainheight * 0.5 * tanBranch1;

      if (branch1offset < minimumLength)
        {
        branch1offset = minimumLength + offsettingRadius;
        _bmECObject.SetDoubleValue("BRANCH1_OFFSET", branch1offset);
        }

      double maximumOffset;
      // The upper limit mirrors the lower one from the far end; for example, length 10 and branch
      // height 8 at 90° give 10 − 4 = 6. Because this check runs after the minimum, it wins if the
      // two limits cross.
      maximumOffset = length - branch1height * 0.5 / cosBranch1 - mainheight * 0.5 * tanBranch1;

      if (branch1offset > maximumOffset)
        {
        branch1offset = maximumOffset - offsettingRadius;
        _bmECObject.SetDoubleValue("BRANCH1_OFFSET", branch1offset);
        }

      double cosBranch2 = Math.Cos(Angle.DegreesToRadians(90.0 - branch2angle));
      double tanBranch2 = Math.Tan(Angle.DegreesToRadians(90.0 - branch2angle));

      if (cosBranch2 < 1.0)
        offsettingRadius = 0.001; //straight line will have zero thickness along branch transition

      // The branch2 checks repeat the branch1 ones with branch2's angle and height. Length is
      // shared, so it ends at no less than the larger of the two branch minimums.
      minimumLength = (minimumZHeight + (delta * 2.0)) / cosBranch2;

      if (length < minimumLength)
        {
        length = minimumLength + offsettingRadius;
        _bmECObject.SetDoubleValue("LENGTH", length);
        }

      minimumLength = ((branch2height * 0.5) + delta) * tanBranch2 + (minimumZHeight * 0.5 + delta) / cosBranch2;

      if (branch2length < minimumLength)
        {
        branch2length = minimumLength + offsettingRadius;
        _bmECObject.SetDoubleValue("BRANCH2_LENGTH", branch2length);
        }

      minimumLength = branch2height * 0.5 / cosBranch2 - mainheight * 0.5 * tanBranch2;

      if (branch2offset < minimumLength)
        {
        branch2offset = minimumLength + offsettingRadius;
        _bmECObject.SetDoubleValue("BRANCH2_OFFSET", branch2offset);
        }

      maximumOffset = length - branch2height * 0.5 / cosBranch2 - mainheight * 0.5 * tanBranch2;

      if (branch2offset > maximumOffset)
        {
        branch2offset = maximumOffset - offsettingRadius;
        _bmECObject.SetDoubleValue("BRANCH2_OFFSET", branch2offset);
        }
      }


    /// <summary>
    /// Loads the component's state and places its ports; Create3DElements calls it before building
    /// geometry, except during the insulation pass. The order matters: base.Setup runs first, then
    /// the ports are rebound, properties are read and validated in degrees, and only then are the
    /// angles converted to radians.
    /// </summary>
    public override void Setup()
      {
      if (!_initialized)
        {
        _initialized = true;
        }

      base.Setup();
      // Ports are rebound from the base collection. The run and branch ports are replaced only
      // when exactly four ports exist; otherwise the existing references are kept.
      mainPort = _ports[0] as RectangularGasPort;

      if (_ports.Count == 4)
        {
        runPort = _ports[1] as RectangularGasPort;
        branch1Port = _ports[2] as RectangularGasPort;
        branch2Port = _ports[3] as RectangularGasPort;
        }

      length = _bmECObject.GetDoubleValue("LENGTH");
      mainheight = _bmECObject.GetDoubleValue("MAIN_HEIGHT");
      mainwidth = _bmECObject.GetDoubleValue("MAIN_WIDTH");
      mainConnectionLength = _bmECObject.GetDoubleValue("MAIN_CONNECTION_LENGTH");

      runheight = _bmECObject.GetDoubleValue("RUN_HEIGHT");
      runwidth = _bmECObject.GetDoubleValue("RUN_WIDTH");
      runConnectionLength = _bmECObject.GetDoubleValue("RUN_CONNECTION_LENGTH");

      branch1angle = _bmECObject.GetDoubleValue("BRANCH1_ANGLE");
      branch1height = _bmECObject.GetDoubleValue("BRANCH1_HEIGHT");
      branch1width = _bmECObject.GetDoubleValue("BRANCH1_WIDTH");
      branch1length = _bmECObject.GetDoubleValue("BRANCH1_LENGTH");
      branch1offset = _bmECObject.GetDoubleValue("BRANCH1_OFFSET");
      branch1ConnectionLength = _bmECObject.GetDoubleValue("BRANCH1_CONNECTION_LENGTH");

      branch2angle = _bmECObject.GetDoubleValue("BRANCH2_ANGLE");
      branch2height = _bmECObject.GetDoubleValue("BRANCH2_HEIGHT");
      branch2width = _bmECObject.GetDoubleValue("BRANCH2_WIDTH");
      branch2length = _bmECObject.GetDoubleValue("BRANCH2_LENGTH");
      branch2offset = _bmECObject.GetDoubleValue("BRANCH2_OFFSET");
      branch2ConnectionLength = _bmECObject.GetDoubleValue("BRANCH2_CONNECTION_LENGTH");

      ValidateProperties();

      // From here on the angle fields hold radians, so calling ValidateProperties again would
      // compare radians against the 30–90 degree limits.
      branch1angle *= Math.PI / 180.0;
      branch2angle *= Math.PI / 180.0;

      creatingInsulation = false;

      DVector3d vectorXDir;
      DVector3d vectorZDir;

      DPoint3d navigatePoint;
      BMCursor Cursor = new BMCursor();

      // Main and run ports sit on the X axis facing outward (−X and +X) with +Z as their
      // orientation, so the run's centre line is the X axis from 0 to length.
      if (mainPort != null)
        {
        mainPort.Location = DPoint3d.FromXYZ(0.0, 0.0, 0.0);
        mainPort.Orientation = DVector3d.FromXYZ(0, 0, 1);
        mainPort.Direction = DVector3d.FromXYZ(-1, 0, 0);

        mainPort.Height = mainheight;
        mainPort.Width = mainwidth;
        }

      if (runPort != null)
        {
        runPort.Location = DPoint3d.FromXYZ(length, 0.0, 0.0);
        runPort.Orientation = DVector3d.FromXYZ(0, 0, 1);
        runPort.Direction = DVector3d.FromXYZ(1, 0, 0);

        runPort.Height = runheight;
        runPort.Width = runwidth;
        }

      double cos = Math.Cos(branch1angle);
      double sin = Math.Sin(branch1angle);
      // Branch1 ends below the run: 90°, offset 5 and branch length 7 put its port at (5, 0, −7),
      // while at 30° the same values give about (11.06, 0, −3.5).
      navigatePoint = DPoint3d.FromXYZ(0.0, 0.0, 0.0);
      navigatePoint.X += branch1offset + (branch1length * cos);
      navigatePoint.Z -= branch1length * sin;

      if (branch1Port != null)
        {
        branch1Port.Location = navigatePoint;

        Cursor = new BMCursor();
        // The port frame comes from a cursor rotated about Y by the branch angle. Its X column
        // becomes the port direction and its Z column the orientation, both normalized.
        Cursor.Rotate(BMdCursorDirection.BMdCursorRotateAboutY, branch1angle);
        vectorXDir = Cursor.Orientation.GetColumn(0);
        vectorZDir = Cursor.Orientation.GetColumn(2);
        vectorZDir.NormalizeInPlace();
        vectorXDir.NormalizeInPlace();
        branch1Port.Orientation = vectorZDir;
        branch1Port.Direction = vectorXDir;

        branch1Port.Height = branch1height;
        branch1Port.Width = branch1width;
        }

      // Branch2 mirrors branch1 above the run: Z is added instead of subtracted, and the cursor
      // turns by the negated angle.
      if (branch2Port != null)
        {
        cos = Math.Cos(branch2angle);
        sin = Math.Sin(branch2angle);
        navigatePoint = DPoint3d.FromXYZ(0.0, 0.0, 0.0);
        navigatePoint.X += branch2offset + (branch2length * cos);
        navigatePoint.Z += branch2length * sin;
        branch2Port.Location = navigatePoint;

        Cursor = new BMCursor();
        Cursor.Rotate(BMdCursorDirection.BMdCursorRotateAboutY, -branch2angle);
        vectorXDir = Cursor.Orientation.GetColumn(0);
        vectorZDir = Cursor.Orientation.GetColumn(2);
        vectorZDir.NormalizeInPlace();
        vectorXDir.NormalizeInPlace();
        branch2Port.Orientation = vectorZDir;
        branch2Port.Direction = vectorXDir;

        branch2Port.Height = branch2height;
        branch2Port.Width = branch2width;
        }

      // Each port also becomes a placement point flagged as a port.
      foreach (RectangularGasPort port in _ports)
        {
        PlacementPoint pp = new PlacementPoint(port);
        pp.IsPort = true;
        _placementPoints.Add(pp);
        }
      }

    /// <summary>
    /// Returns three lines: the run along X from the main port to the run port, and one line from
    /// each branch's offset on the X axis to its port. It reads port locations, so Setup must
    /// already have placed the ports.
    /// </summary>
    public List<ElementHolder> CreateCenterLine()
      {
      List<ElementHolder> gList = new List<ElementHolder>();

      gList.Add(_app.CreateLineElement(mainPort.Location, runPort.Location));
      DPoint3d mid = DPoint3d.FromXYZ(branch1offset, 0.0, 0.0);
      gList.Add(_app.CreateLineElement(mid, branch1Port.Location));
      mid = DPoint3d.FromXYZ(branch2offset, 0.0, 0.0);
      gList.Add(_app.CreateLineElement(mid, branch2Port.Location));

      if (null != gList)
        SetTypeAndSymbology(ref gList, BMdGraphicsType.CenterLine);

      return gList;
      }
    /// <summary>
    /// Builds the insulation solid by padding every height and width by twice the insulation
    /// thickness (10 with thickness 1 becomes 12) and rerunning Create3DElements with
    /// creatingInsulation set. Port locations are not recomputed, so the padded profile is centred
    /// on the same port positions. The padded sizes stay in the fields until the next Setup reloads
    /// them from the EC object.
    /// </summary>
    public override List<ElementHolder> CreateInsulation()
      {
      List<ElementHolder> gList = new List<ElementHolder>();

      mainheight += 2.0 * _insulationThickness;
      mainwidth += 2.0 * _insulationThickness;

      runheight += 2.0 * _insulationThickness;
      runwidth += 2.0 * _insulationThickness;

      branch1height += 2.0 * _insulationThickness;
      branch1width += 2.0 * _insulationThickness;

      branch2height += 2.0 * _insulationThickness;
      branch2width += 2.0 * _insulationThickness;

      // Must be set before the nested call so that call skips Setup, which would reload the
      // unpadded sizes, and does not call back into this method.
      creatingInsulation = true;

      gList.AddRange(Create3DElements());

      creatingInsulation = false;

      if (null != gList)
        SetTypeAndSymbology(ref gList, BMdGraphicsType.Insulation);

      // After this, a later Create3DElements call builds insulation again only if the thickness is
      // set back to a non-zero value.
      _insulationThickness = 0.0;

      return gList;
      }

    /// <summary>
    /// Builds the body as a closed 12-point side profile in the plane y = −mainwidth/2, extruded by
    /// mainwidth along +Y so the duct is centred on y = 0. Outline order: 0 is the start bottom,
    /// 1–4 trace the branch1 opening from the bottom edge to its end face and back, 5 is the run
    /// bottom, 11 the run top, 10–7 the branch2 opening, and 6 the start top.
    /// </summary>
    public override List<ElementHolder> Create3DElements()
      {
      // surfaceArea is reset on every call, including the nested insulation pass.
      surfaceArea = 0;

      List<ElementHolder> gList = new List<ElementHolder>();
      ElementHolder[] ce = new ElementHolder[12];

      if (!creatingInsulation)
        Setup();

      double halflength;
      DPoint3d mid = DPoint3d.FromXYZ(0, 0, 0);
      DPoint3d[] trueShape = new DPoint3d[12];
      DPoint3d[] mainports = new DPoint3d[4];

      halflength = -(mainwidth / 2);
      trueShape[0] = DPoint3d.FromXYZ(0.0, halflength, -mainheight / 2); // Start
      trueShape[1] = DPoint3d.FromXYZ(branch1offset - (branch1height / 2), halflength, -mainheight / 2);

      // Splitting half the branch height into X and Z parts gives the two end-face corners around
      // the port centre. At 90°, conOffset is h/2 and conHeight is 0, so a port at (5, 0, −7) with
      // height 8 gives corners at x = 1 and x = 9, both at z = −7.
      double conOffset = (branch1height / 2) * Math.Cos(Math.PI / 2 - branch1angle);
      double conHeight = (branch1height / 2) * Math.Sin(Math.PI / 2 - branch1angle);

      // During the insulation pass the ports keep the positions set by the main pass's Setup, so
      // the padded corners spread further around the same centre.
      if (creatingInsulation)
        {
        mid = DPoint3d.FromXYZ(0, 0, 0);
        mid.X = branch1Port.Location.X;
        mid.Y = branch1Port.Location.Y;
        mid.Z = branch1Port.Location.Z;
        trueShape[2] = DPoint3d.FromXYZ(mid.x - conOffset, halflength, mid.z - conHeight);
        trueShape[3] = DPoint3d.FromXYZ(mid.x + conOffset, halflength, mid.z + conHeight);
        }
      else
        {
        trueShape[2] = DPoint3d.FromXYZ(branch1Port.Location.x - conOffset, halflength, branch1Port.Location.z - conHeight);
        trueShape[3] = DPoint3d.FromXYZ(branch1Port.Location.x + conOffset, halflength, branch1Port.Location.z + conHeight);
        }

      //ensure true length of cross
      if (trueShape[3].X > length)
        {
        length = trueShape[3].X;
        _bmECObject.SetDoubleValue("LENGTH", length);
        // The run port moves with the new length, so the center line and end geometry reach the
        // extended body.
        runPort.Location = DPoint3d.FromXYZ(length, 0.0, 0.0);
        }

      // Points 1 and 4 start directly below the branch sides on the bottom face; the intersections
      // below can replace them for angled branches.
      trueShape[4] = DPoint3d.FromXYZ(branch1offset + (branch1height / 2), halflength, -mainheight / 2);
      trueShape[5] = DPoint3d.FromXYZ(length, halflength, -runheight / 2);

      DPoint3d furthestPoint = DPoint3d.FromXYZ(0.0, 0.0, 0.0);
      // A line is drawn from corner 2 along the reversed port direction, twice the branch length
      // long, and intersected with the bottom edge from point 0 to point 5. A zero result means
      // the two lines met, and the hit replaces point 1.
      DVector3d directionVector = branch1Port.Direction;
      directionVector.NormalizeInPlace();
      directionVector.NegateInPlace();
      directionVector.ScaleInPlace(2.0 * branch1length);
      furthestPoint.Init(ref trueShape[2]);
      furthestPoint.AddInPlace(ref directionVector);
      ElementHolder[] ceX = new ElementHolder[2];
      ceX[0] = _app.CreateLineElement(trueShape[2], furthestPoint);
      ceX[1] = _app.CreateLineElement(trueShape[0], trueShape[5]);
      DPoint3d bshp = new DPoint3d();
      if (0 == _app.PathIntersect(ref bshp, ceX[0], ceX[1], 5))
        trueShape[1] = bshp;

      furthestPoint = DPoint3d.FromXYZ(0.0, 0.0, 0.0);
      directionVector = branch1Port.Direction;
      directionVector.NegateInPlace();
      directionVector.NormalizeInPlace();
      // The second side reaches branch length + 1 from corner 3 and, on a hit, replaces point 4.
      directionVector.ScaleInPlace(branch1length + 1.0);
      furthestPoint.Init(ref trueShape[3]);
      furthestPoint.AddInPlace(ref directionVector);
      ceX[0] = _app.CreateLineElement(trueShape[3], furthestPoint);
      ceX[1] = _app.CreateLineElement(trueShape[0], trueShape[5]);
      if (0 == _app.PathIntersect(ref bshp, ceX[0], ceX[1], 5))
        trueShape[4] = bshp;

      // The top side mirrors the bottom: points 6–11 lie at +mainheight/2 and +runheight/2, and
      // branch2's corners flip the sign of conHeight because that branch rises above the run.
      trueShape[6] = DPoint3d.FromXYZ(0, halflength, mainheight / 2);
      trueShape[7] = DPoint3d.FromXYZ(branch2offset - (branch2height / 2), halflength, mainheight / 2);

      conOffset = (branch2height / 2) * Math.Cos(Math.PI / 2 - branch2angle);
      conHeight = (branch2height / 2) * Math.Sin(Math.PI / 2 - branch2angle);

      if (creatingInsulation)
        {
        DPoint3d midpoint = DPoint3d.FromXYZ(0, 0, 0);
        midpoint.X = branch2Port.Location.X;
        midpoint.Y = branch2Port.Location.Y;
        midpoint.Z = branch2Port.Location.Z;
        trueShape[8] = DPoint3d.FromXYZ(midpoint.x - conOffset, halflength, midpoint.z + conHeight);
        trueShape[9] = DPoint3d.FromXYZ(midpoint.x + conOffset, halflength, midpoint.z - conHeight);
        }
      else
        {
        trueShape[8] = DPoint3d.FromXYZ(branch2Port.Location.x - conOffset, halflength, branch2Port.Location.z + conHeight);
        trueShape[9] = DPoint3d.FromXYZ(branch2Port.Location.x + conOffset, halflength, branch2Port.Location.z - conHeight);
        }

      //this makes sure the true cross length is used.
      if (trueShape[9].X > length)
        {
        length = trueShape[9].X;
        _bmECObject.SetDoubleValue("LENGTH", length);
        runPort.Location = DPoint3d.FromXYZ(length, 0.0, 0.0);
        // Point 5 was already built with the old length, so it moves here too; branch1's check ran
        // before point 5 existed.
        trueShape[5].X = length;
        }

      trueShape[10] = DPoint3d.FromXYZ(branch2offset + (branch2height / 2), halflength, mainheight / 2);
      trueShape[11] = DPoint3d.FromXYZ(length, halflength, runheight / 2);

      // Same intersection refinement as for branch1, but against the top edge from point 6 to
      // point 11, replacing points 7 and 10.
      furthestPoint = DPoint3d.FromXYZ(0.0, 0.0, 0.0);
      directionVector = branch2Port.Direction;
      directionVector.NormalizeInPlace();
      directionVector.NegateInPlace();
      directionVector.ScaleInPlace(2.0 * branch2length);
      furthestPoint.Init(ref trueShape[8]);
      furthestPoint.AddInPlace(ref directionVector);
      ceX[0] = _app.CreateLineElement(trueShape[8], furthestPoint);
      ceX[1] = _app.CreateLineElement(trueShape[6], trueShape[11]);
      bshp = DPoint3d.FromXYZ(0, 0, 0);
      if (0 == _app.PathIntersect(ref bshp, ceX[0], ceX[1], 5))
        trueShape[7] = bshp;

      furthestPoint = DPoint3d.FromXYZ(0.0, 0.0, 0.0);
      directionVector = branch2Port.Direction;
      directionVector.NormalizeInPlace();
      directionVector.NegateInPlace();
      directionVector.ScaleInPlace(branch2length + 1.0);
      furthestPoint.Init(ref trueShape[9]);
      furthestPoint.AddInPlace(ref directionVector);
      ceX[0] = _app.CreateLineElement(trueShape[9], furthestPoint);
      ceX[1] = _app.CreateLineElement(trueShape[6], trueShape[11]);
      bshp = DPoint3d.FromXYZ(0, 0, 0);
      if (0 == _app.PathIntersect(ref bshp, ceX[0], ceX[1], 5))
        trueShape[10] = bshp;

      // The edges link the points in outline order and close back to point 0, forming a closed
      // loop for the complex shape.
      ce[0] = _app.CreateLineElement(trueShape[0], trueShape[1]);
      ce[1] = _app.CreateLineElement(trueShape[1], trueShape[2]);
      ce[2] = _app.CreateLineElement(trueShape[2], trueShape[3]);
      ce[3] = _app.CreateLineElement(trueShape[3], trueShape[4]);
      ce[4] = _app.CreateLineElement(trueShape[4], trueShape[5]);
      ce[5] = _app.CreateLineElement(trueShape[5], trueShape[11]);
      ce[6] = _app.CreateLineElement(trueShape[11], trueShape[10]);
      ce[7] = _app.CreateLineElement(trueShape[10], trueShape[9]);
      ce[8] = _app.CreateLineElement(trueShape[9], trueShape[8]);
      ce[9] = _app.CreateLineElement(trueShape[8], trueShape[7]);
      ce[10] = _app.CreateLineElement(trueShape[7], trueShape[6]);
      ce[11] = _app.CreateLineElement(trueShape[6], trueShape[0]);
      ElementHolder originalElement = _app.CreateComplexShapeElement(ce, 0);

      BMGatheredElement projectedSurface = _app.CreateGatheredElement();
      projectedSurface.isHVAC = true;

      // Port locations go to the projected surface in _ports order; the array holds four entries.
      int index = 0;
      foreach (RectangularGasPort port in _ports)
        {
        mainports[index++] = port.Location;
        }

      // Projecting by mainwidth along +Y from the profile at y = −mainwidth/2 makes the solid span
      // −mainwidth/2 to +mainwidth/2.
      projectedSurface.AddProjectedSurfaceWithFaceRemoval(originalElement, mainports, BMdGraphicsType.Solid,
          BMdComponentType.BMComponentTypeNone, mainwidth, DPoint3d.FromXYZ(0, 1, 0));

      gList.Add(projectedSurface.Create());
      CalculateOutsideSurfaceArea(projectedSurface.SurfaceArea);

      if (null != gList)
        SetTypeAndSymbology(ref gList, BMdGraphicsType.Solid);

      // The extras are added only on the main pass. Insulation comes last because it pads the
      // dimension fields in place.
      if (!creatingInsulation)
        gList.AddRange(CreateHvacEndPreps());
      if (!creatingInsulation && _addcenterline)
        gList.AddRange(CreateCenterLine());
      if (!creatingInsulation && _insulationThickness != 0)
        gList.AddRange(CreateInsulation());

      return gList;
      }
    }
  }
