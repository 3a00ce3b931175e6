/*
 * Builds a floor sweep as a library component from one port at the origin. Below that port are a
 * round duct Height long, a transition from the round section to a rectangular base, a curved
 * sweep section under the base with an inlet opening, and a flat door across that inlet.
 * Create3DElements runs Setup first. Setup reads the dimensions, raises any below 1 to 1 and
 * writes them back to the EC object. SweepBody and DoorBody then build geometry from those fields,
 * and the door's angle follows the DOOR_STATUS string read in Setup.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.Geometry;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    /// <summary>
    /// Class FloorSweeps
    /// </summary>
    public class FloorSweeps : HvacComponent
    {
        /// <summary>
        /// Read in Setup and each at least 1 after clamping; Height is the length of the round
        /// duct.
        /// </summary>
        private double mainDiameter, Height;
        private double baseBodyWidth, baseBodyDepth, baseBodyHeight;
        private double sweepBodyHeight, inletHeight;
        private double sweepBaseDepth;
        private string doorStatus;
        /// <summary>
        /// Only assigned in DoorBody for recognised statuses, so for any other status it keeps its
        /// last value, 0 on a new instance.
        /// </summary>
        private double doorAngle;
        #region variables
        DVector3d orientation;
        DVector3d direction;
        #endregion variables

        #region Ports
        /// <summary>
        /// main port
        /// </summary>
        private RoundGasPort mainPort;
        #endregion Ports
        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="FloorSweeps"/> class.
        /// </summary>
        public FloorSweeps()
        {
            _discipline = (ushort)BMdDiscipline.HVAC;
            _app = new BMApplication();
            mainPort = new RoundGasPort();
            mainPort.ID = 1;
            mainPort.Name = "MAIN_PORT";

            // The only port gets a fixed plain end preparation; Setup marks it fixed again on
            // every call.
            mainPort.EndPreparation = "HVAC_PLAIN_END";
            mainPort.EndPreparationLength = 0;
            mainPort.EndPreparationSize = 0;
            mainPort.isFixedEndprep = true;
            _ports.Add(mainPort);
        }
        #endregion constructor
        /// <summary>
        /// creates 3D elements for FloorSweeps
        /// </summary>
        /// <returns></returns>
        public override List<ElementHolder> Create3DElements()
        {
            Setup();
            List<ElementHolder> ModelElements = new List<ElementHolder>();
            // Both methods read fields that Setup has just set.
            ModelElements.AddRange(SweepBody());
            ModelElements.AddRange(DoorBody());
            return ModelElements;
        }
        #region Public Methods
        /// <summary>
        /// Create Sweep Body
        /// </summary>
        /// <returns>List of elements</returns>
        public List<ElementHolder> SweepBody()
        {
            List<ElementHolder> ModelElements = new List<ElementHolder>();
            BMGatheredElement ge = _app.CreateGatheredElement();
            DPoint3d[] circlePt = new DPoint3d[20];
            ElementHolder[] arc = new ElementHolder[6];
            ElementHolder[] lineElmnt = new ElementHolder[10];
            DMatrix3d rot = new DMatrix3d();
            double ang = Angle.DegreesToRadians(90);
            Angle angle = Angle.FromRadians(ang);
            rot.InitRotation(2, angle);
            // 45 degrees, the spacing of the eight points placed around the round section below.
            double temp = Math.PI / 4;

            #region 3D view
            //creating Cylinder
            ge.Cursor.Rotate(BMdCursorDirection.Horizontal, ang);
            
            // The cursor was rotated 90 degrees horizontally just above, so this Height-long round
            // extrusion is built in the turned frame.
            BMechEndData port1endData = new BMechEndData();
            port1endData.Width = mainDiameter;
            port1endData.Depth = mainDiameter;
            port1endData.Shape = BMdEndShape.Round;
            ge.AddSurface(port1endData, port1endData, DPoint3d.Zero, BMdGraphicsType.Solid, 0, Height);
            ModelElements.Add(ge.Create());
            #endregion
            #region Co-ordinates for Body
            // Points 0-7 sit every 45 degrees on the duct circle at z = -Height: odd ones on the
            // +X, -Y, -X and +Y axes, even ones between them, so each trio below defines a quarter
            // arc.
            circlePt[0] = DPoint3d.FromXYZ(mainDiameter / 2 * Math.Cos(temp), mainDiameter / 2 * Math.Sin(temp), -Height);
            circlePt[1] = DPoint3d.FromXYZ(mainDiameter / 2, 0, -Height);
            circlePt[2] = DPoint3d.FromXYZ(mainDiameter / 2 * Math.Cos(temp), -mainDiameter / 2 * Math.Sin(temp), -Height);
            circlePt[3] = DPoint3d.FromXYZ(0, -mainDiameter / 2, -Height);
            circlePt[4] = DPoint3d.FromXYZ(-mainDiameter / 2 * Math.Cos(temp), -mainDiameter / 2 * Math.Sin(temp), -Height);
            circlePt[5] = DPoint3d.FromXYZ(-mainDiameter / 2, 0, -Height);
            circlePt[6] = DPoint3d.FromXYZ(-mainDiameter / 2 * Math.Cos(temp), mainDiameter / 2 * Math.Sin(temp), -Height);
            circlePt[7] = DPoint3d.FromXYZ(0, mainDiameter / 2, -Height);
            // Points 8-11 are the rectangular base, baseBodyHeight lower; its +X edge lies at x =
            // mainDiameter / 2 and it extends baseBodyDepth toward -X.
            circlePt[8] = DPoint3d.FromXYZ(mainDiameter / 2, baseBodyWidth / 2, -Height - baseBodyHeight);
            circlePt[9] = DPoint3d.FromXYZ(mainDiameter / 2, -baseBodyWidth / 2, -Height - baseBodyHeight);
            circlePt[10] = DPoint3d.FromXYZ(mainDiameter / 2 - baseBodyDepth, -baseBodyWidth / 2, -Height - baseBodyHeight);
            circlePt[11] = DPoint3d.FromXYZ(mainDiameter / 2 - baseBodyDepth, baseBodyWidth / 2, -Height - baseBodyHeight);

            // Sweep points measured from the bottom Zb = -Height - baseBodyHeight -
            // sweepBodyHeight: 12/13 on the +X edge at Zb + inletHeight, 14/16 halfway up at x =
            // mainDiameter / 4, and 15/17 at the bottom and 18/19 at inlet height, both at x =
            // mainDiameter / 2 - sweepBaseDepth. For diameter 10, heights 4, 2 and 3, inletHeight
            // 2 and sweepBaseDepth 3, Zb = -9, point 12 is at x 5, z -7 and point 15 at x 2, z -9.
            circlePt[12] = DPoint3d.FromXYZ(mainDiameter / 2, baseBodyWidth / 2, -Height - baseBodyHeight - sweepBodyHeight + inletHeight);
            circlePt[13] = DPoint3d.FromXYZ(mainDiameter / 2, -baseBodyWidth / 2, -Height - baseBodyHeight - sweepBodyHeight + inletHeight);
            circlePt[14] = DPoint3d.FromXYZ(mainDiameter / 4, baseBodyWidth / 2, -Height - baseBodyHeight - sweepBodyHeight + inletHeight / 2);
            circlePt[15] = DPoint3d.FromXYZ(mainDiameter / 2 - sweepBaseDepth, baseBodyWidth / 2, -Height - baseBodyHeight - sweepBodyHeight);
            circlePt[16] = DPoint3d.FromXYZ(mainDiameter / 4, -baseBodyWidth / 2, -Height - baseBodyHeight - sweepBodyHeight + inletHeight / 2);
            circlePt[17] = DPoint3d.FromXYZ(mainDiameter / 2 - sweepBaseDepth, -baseBodyWidth / 2, -Height - baseBodyHeight - sweepBodyHeight);
            circlePt[18] = DPoint3d.FromXYZ(mainDiameter / 2 - sweepBaseDepth, -baseBodyWidth / 2, -Height - baseBodyHeight - sweepBodyHeight + inletHeight);
            circlePt[19] = DPoint3d.FromXYZ(mainDiameter / 2 - sweepBaseDepth, baseBodyWidth / 2, -Height - baseBodyHeight - sweepBodyHeight + inletHeight);
            #endregion
            #region Initializing Cursor
            // Reset the cursor so the cylinder's rotation does not carry into the lofts, which use
            // the points above as given.
            ge.Cursor.Initialize();
            #endregion
            #region Creating Arcs
            // Quarter arcs of the duct circle facing +X, -Y, -X and +Y in that order, then the two
            // curved sweep profiles on the +Y and -Y sides.
            arc[0] = _app.CreateArcElementByPoints(circlePt[0], circlePt[1], circlePt[2]);
            arc[1] = _app.CreateArcElementByPoints(circlePt[2], circlePt[3], circlePt[4]);
            arc[2] = _app.CreateArcElementByPoints(circlePt[4], circlePt[5], circlePt[6]);
            arc[3] = _app.CreateArcElementByPoints(circlePt[6], circlePt[7], circlePt[0]);
            arc[4] = _app.CreateArcElementByPoints(circlePt[12], circlePt[14], circlePt[15]);
            arc[5] = _app.CreateArcElementByPoints(circlePt[13], circlePt[16], circlePt[17]);
            #endregion
            #region Creating Lines
            // Base rectangle edges in the same +X, -Y, -X, +Y order as arcs 0-3, then edges
            // running down from the base corners and along the top of the inlet.
            lineElmnt[0] = _app.CreateLineElement(circlePt[8], circlePt[9]);
            lineElmnt[1] = _app.CreateLineElement(circlePt[9], circlePt[10]);
            lineElmnt[2] = _app.CreateLineElement(circlePt[10], circlePt[11]);
            lineElmnt[3] = _app.CreateLineElement(circlePt[11], circlePt[8]);
            lineElmnt[4] = _app.CreateLineElement(circlePt[8], circlePt[12]);
            lineElmnt[5] = _app.CreateLineElement(circlePt[9], circlePt[13]);
            lineElmnt[6] = _app.CreateLineElement(circlePt[11], circlePt[19]);
            lineElmnt[7] = _app.CreateLineElement(circlePt[10], circlePt[18]);
            lineElmnt[8] = _app.CreateLineElement(circlePt[12], circlePt[19]);
            lineElmnt[9] = _app.CreateLineElement(circlePt[13], circlePt[18]);
            #endregion
            #region lofting
            // Each quarter arc is lofted to the base edge facing the same way, forming the
            // round-to-rectangle transition.
            ge.AddLoftingSurface(arc[0], lineElmnt[0], BMdGraphicsType.Solid);
            ModelElements.Add(ge.Create());
            ge.AddLoftingSurface(arc[1], lineElmnt[1], BMdGraphicsType.Solid);
            ModelElements.Add(ge.Create());
            ge.AddLoftingSurface(arc[2], lineElmnt[2], BMdGraphicsType.Solid);
            ModelElements.Add(ge.Create());
            ge.AddLoftingSurface(arc[3], lineElmnt[3], BMdGraphicsType.Solid);
            ModelElements.Add(ge.Create());

            // The two side profiles lofted together form the curved sweep floor; the pairs that
            // follow close the +X wall, the wall above the inlet, and the upper +Y and -Y sides.
            ge.AddLoftingSurface(arc[4], arc[5], BMdGraphicsType.Solid);
            ModelElements.Add(ge.Create());
            ge.AddLoftingSurface(lineElmnt[4], lineElmnt[5], BMdGraphicsType.Solid);
            ModelElements.Add(ge.Create());
            ge.AddLoftingSurface(lineElmnt[6], lineElmnt[7], BMdGraphicsType.Solid);
            ModelElements.Add(ge.Create());

            ge.AddLoftingSurface(lineElmnt[4], lineElmnt[6], BMdGraphicsType.Solid);
            ModelElements.Add(ge.Create());
            ge.AddLoftingSurface(lineElmnt[5], lineElmnt[7], BMdGraphicsType.Solid);
            ModelElements.Add(ge.Create());
            // These fill each side between the inlet's top edge and the curved profile, leaving
            // the face between points 15/17 and 18/19 open as the inlet that DoorBody covers.
            ge.AddLoftingSurface(lineElmnt[8], arc[4], BMdGraphicsType.Solid);
            ModelElements.Add(ge.Create());
            ge.AddLoftingSurface(lineElmnt[9], arc[5], BMdGraphicsType.Solid);
            ModelElements.Add(ge.Create());
            #endregion
            return ModelElements;
        }

        /// <summary>
        /// Creates Doors For Sweep
        /// </summary>
        /// <returns>List of ElementHolders</returns>
        public List<ElementHolder> DoorBody()
        {
            List<ElementHolder> ModelElements = new List<ElementHolder>();
            ElementHolder shapeElement = null;
            DPoint3d[] circlePt = new DPoint3d[4];
            // Only these four spellings are recognised. Closed gives cos 0, so the free edge hangs
            // straight down to Zb and covers the inlet. Open gives 45 degrees, so with inletHeight
            // 2 the free edge moves about 1.41 toward -X and rises to Zb + 1.41.
            if (doorStatus == "CLOSED" || doorStatus == "Closed")
            {
                doorAngle = Math.PI / 2;
            }
            else if (doorStatus == "OPEN" || doorStatus == "Open")
            {
                doorAngle = Math.PI / 4;
            }

            // Points 0 and 1 are the door's free edge, offset from the hinge by inletHeight *
            // cos(doorAngle), both toward -X and upward from the sweep bottom.
            circlePt[0] = DPoint3d.FromXYZ(mainDiameter / 2 - sweepBaseDepth - inletHeight * Math.Cos(doorAngle), baseBodyWidth / 2, -Height - baseBodyHeight - sweepBodyHeight + inletHeight * Math.Cos(doorAngle));
            circlePt[1] = DPoint3d.FromXYZ(mainDiameter / 2 - sweepBaseDepth - inletHeight * Math.Cos(doorAngle), -baseBodyWidth / 2, -Height - baseBodyHeight - sweepBodyHeight + inletHeight * Math.Cos(doorAngle));

            // Points 2 and 3 are the hinge line along the top of the inlet; it does not move with
            // the status.
            circlePt[2] = DPoint3d.FromXYZ(mainDiameter / 2 - sweepBaseDepth, -baseBodyWidth / 2, -Height - baseBodyHeight - sweepBodyHeight + inletHeight);
            circlePt[3] = DPoint3d.FromXYZ(mainDiameter / 2 - sweepBaseDepth, baseBodyWidth / 2, -Height - baseBodyHeight - sweepBodyHeight + inletHeight);

            shapeElement = _app.CreateShapeElement(circlePt, 0);
            ModelElements.Add(shapeElement);
            return ModelElements;
        }
        #endregion Public Methods

        #region common methods
        /// <summary>
        /// setup method
        /// </summary>
        public override void Setup()
        {
            double minimumInputval = 1;

            //Updating Inputs
            mainDiameter = _bmECObject.GetDoubleValue("MAIN_DIAMETER");
            Height = _bmECObject.GetDoubleValue("MAIN_HEIGHT");
            baseBodyWidth = _bmECObject.GetDoubleValue("BASE_BODY_WIDTH");
            baseBodyDepth = _bmECObject.GetDoubleValue("BASE_BODY_DEPTH");
            baseBodyHeight = _bmECObject.GetDoubleValue("BASE_BODY_HEIGHT");
            sweepBodyHeight = _bmECObject.GetDoubleValue("SWEEP_BODY_HEIGHT");
            sweepBaseDepth = _bmECObject.GetDoubleValue("SWEEP_BODY_DEPTH");
            inletHeight = _bmECObject.GetDoubleValue("INLET_HEIGHT");
            doorStatus = GetPropertyAsString("DOOR_STATUS", false);

            // Each value below 1 is raised to 1 and also written back, so the stored property
            // changes too; e.g. an INLET_HEIGHT of 0 becomes 1 in both places.
            if (mainDiameter < minimumInputval)
            {
                mainDiameter = minimumInputval;
                _bmECObject.SetDoubleValue("MAIN_DIAMETER", mainDiameter);
            }
            if (Height < minimumInputval)
            {
                Height = minimumInputval;
                _bmECObject.SetDoubleValue("MAIN_HEIGHT", Height);
            }
            if (baseBodyWidth < minimumInputval)
            {
                baseBodyWidth = minimumInputval;
                _bmECObject.SetDoubleValue("BASE_BODY_WIDTH", baseBodyWidth);
            }
            if (baseBodyDepth < minimumInputval)
            {
                baseBodyDepth = minimumInputval;
                _bmECObject.SetDoubleValue("BASE_BODY_DEPTH", baseBodyDepth);
            }
            if (baseBodyHeight < minimumInputval)
            {
                baseBodyHeight = minimumInputval;
                _bmECObject.SetDoubleValue("BASE_BODY_HEIGHT", baseBodyHeight);
            }
            if (sweepBodyHeight < minimumInputval)
            {
                sweepBodyHeight = minimumInputval;
                _bmECObject.SetDoubleValue("SWEEP_BODY_HEIGHT", sweepBodyHeight);
            }
            if (sweepBaseDepth < minimumInputval)
            {
                sweepBaseDepth = minimumInputval;
                _bmECObject.SetDoubleValue("SWEEP_BODY_DEPTH", sweepBaseDepth);
            }
            if (inletHeight < minimumInputval)
            {
                inletHeight = minimumInputval;
                _bmECObject.SetDoubleValue("INLET_HEIGHT", inletHeight);
            }

            orientation = DVector3d.FromXYZ(0, 1, 0);
            direction = DVector3d.FromXYZ(0, 0, 1);
            // Fetched by ID rather than list position; the port sits at the origin facing +Z with
            // the duct diameter, at the top end of geometry that extends to negative z.
            mainPort = BMEndPrepHelper.GetPortByID(_ports, 1) as RoundGasPort;
            mainPort.Location = DPoint3d.FromXYZ(0, 0, 0);
            mainPort.Orientation = orientation;
            mainPort.Direction = direction;
            mainPort.Diameter = mainDiameter;
            mainPort.isFixedEndprep = true;
            
            //placement points
            _placementPoints.Clear();
            // Rebuilt from every port on each call so entries from earlier calls do not remain.
            foreach (GasPort prt in _ports)
            {
                PlacementPoint pp = new PlacementPoint(prt);
                pp.IsPort = true;
                _placementPoints.Add(pp);
            }
        }
        #endregion common methods
    }
}
