/*
 * Lays out a three-port fitting, such as a tee, in local coordinates. The constructor creates
 * three fluid ports, and Setup binds port IDs 1, 2 and 3 to the main, run and branch fields. A
 * portInitializationSetup overload then stores lengths and angles and calls portsinitialization.
 * That method fixes the main port at the origin facing -X and places the run and branch ports out
 * from a junction at X = _mainLength minus the main port's engagement length. It records placement
 * points and then calls LengthAdjustment. GetCenterlineTraversal joins all three ports through
 * that same junction. Setup must run first, or the port fields are still null and their blocks are
 * skipped.
 */
namespace Bentley.Building.Mechanical.ComponentLibrary.Common
{
    using Bentley.Geometry;

    using Bentley.Building.Mechanical.Components;
    using Bentley.Building.Mechanical.ComponentLibrary.Common;
    using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;

    public abstract class ThreePortPipingComponent : PipingComponent
    {
        public ThreePortPipingComponent()
        {
            _ports.Add(new FluidPort());
            _ports.Add(new FluidPort());
            _ports.Add(new FluidPort());
        }

        /// <summary>
        /// _mainLength is measured from the main port at the origin; subtracting the main port's
        /// engagement length gives the junction X that the run and branch offsets start from.
        /// </summary>
        protected double _mainLength = 0.0;
        protected double _runLength = 0.0;
        protected double _branchLength = 0.0;

        /// <summary>
        /// Within this class _portOffset is added only to the run port's Z, never to the branch
        /// port.
        /// </summary>
        protected double _portOffset = 0.0;

        protected FluidPort mainPort;
        protected FluidPort runPort;
        protected FluidPort branchPort;


        /// <summary>
        /// Read only when coplanar is false; portsinitialization normalizes it in place, so the
        /// stored field becomes a unit vector.
        /// </summary>
        protected DVector3d branchDirection = DVector3d.FromXYZ(0.0, 0.0, 0.0);
        protected Angle _runAngle = new Angle();
        protected Angle _branchAngle = new Angle();
        /// <summary>
        /// True for the angle-based overloads, which keep the branch in the XZ plane; false for the
        /// vector overload.
        /// </summary>
        protected bool coplanar;

        public override void Setup()
        {
            base.Setup();

            // If a lookup yields something other than a FluidPort, the as cast leaves the field
            // null and portsinitialization skips that port.
            mainPort = BMEndPrepHelper.GetPortByID(_ports, 1) as FluidPort;
            runPort = BMEndPrepHelper.GetPortByID(_ports, 2) as FluidPort;
            branchPort = BMEndPrepHelper.GetPortByID(_ports, 3) as FluidPort;


        }

        #region Setup Tee and Elbow Attributes

        /// <summary>
        /// Default tee: the run goes straight on at 0° along +X and the branch at 90°, straight up
        /// along +Z.
        /// </summary>
        public virtual void portInitializationSetup(double mainLength, double runLength, double branchLength)
        {
            _mainLength = mainLength;
            _runLength = runLength;
            _branchLength = branchLength;
            _runAngle.Degrees = 0.0;
            _branchAngle.Degrees = 90.0;
            coplanar = true;
            portsinitialization();
        }

        public virtual void portInitializationSetup(double mainLength, double runLength, double branchLength, double branchAngle)
        {
            _mainLength = mainLength;
            _runLength = runLength;
            _branchLength = branchLength;
            _runAngle.Degrees = 0.0;
            _branchAngle.Degrees = branchAngle;
            coplanar = true;
            portsinitialization();
        }

        public virtual void portInitializationSetup(double mainLength, double runLength, double branchLength, double runAngle, double branchAngle)
        {
            _mainLength = mainLength;
            _runLength = runLength;
            _branchLength = branchLength;
            _runAngle.Degrees = runAngle;
            _branchAngle.Degrees = branchAngle;
            coplanar = true;
            portsinitialization();
        }

        /// <summary>
        /// The branch follows a free 3D vector here; _branchAngle keeps its old value and is not
        /// read on this path.
        /// </summary>
        public virtual void portInitializationSetup(double mainLength, double runLength, double branchLength, double runAngle, DVector3d branchDirection)
        {
            _mainLength = mainLength;
            _runLength = runLength;
            _branchLength = branchLength;
            _runAngle.Degrees = runAngle;
            this.branchDirection = branchDirection;
            coplanar = false;
            portsinitialization();
        }
        #endregion

        public virtual void portsinitialization()
        {
            // engagement stays 0 when there is no main port, so the junction then sits at X =
            // _mainLength.
            double engagement = 0.0, engagementRun = 0.0, engagementBranch = 0.0;
            if (mainPort != null)
            {
                engagement = BMEndPrepHelper.GetEngagementLength(mainPort);
                
                // The main port is the fixed reference: at the origin, pointing along -X, with +Z
                // as its orientation.
                mainPort.Orientation = new DVector3d(0, 0, 1);
                mainPort.Direction = new DVector3d(-1, 0, 0); 
                mainPort.Location = new DPoint3d(0, 0, 0);
                PlacementPoint ppMainPort = new PlacementPoint(mainPort);
                ppMainPort.IsPort = true;
                _placementPoints.Add(ppMainPort);

            }
            if (runPort != null)
            {
                Angle tempAngle = new Angle();
                // The orientation is the run direction turned 90° in the XZ plane; for a 0° run
                // the direction is (1,0,0) and the orientation is (0,0,1), matching the main port.
                tempAngle.Degrees = _runAngle.Degrees + 90;

                runPort.Orientation = new DVector3d(tempAngle.Cos, 0, tempAngle.Sin);
                runPort.Direction = new DVector3d(_runAngle.Cos, 0, _runAngle.Sin);
                // Example: _mainLength 6, engagement 1, _runLength 4 and run angle 0 give X = 6 -
                // 1 + 4 = 9 and Z = _portOffset, handed to PortLocation with the run direction.
                runPort.Location = BMEndPrepHelper.PortLocation(runPort, runPort.Direction, (_mainLength) - engagement + (_runLength) * _runAngle.Cos, 0, (_runLength) * _runAngle.Sin + _portOffset);
                PlacementPoint ppRunPort = new PlacementPoint(runPort);
                ppRunPort.IsPort = true;
                _placementPoints.Add(ppRunPort);
            }
            if (branchPort != null)
            {
                if (coplanar)
                {
                    Angle tempAngle = new Angle();
                    tempAngle.Degrees = _branchAngle.Degrees + 90;
                    branchPort.Orientation = new DVector3d(tempAngle.Cos, 0, tempAngle.Sin);
                    branchPort.Direction = new DVector3d(_branchAngle.Cos, 0, _branchAngle.Sin);
                    // With the default 90° branch, cos is 0 and sin is 1, so X is the junction (5
                    // in the run example) and Z is _branchLength; the direction is (0,0,1) and the
                    // orientation is (-1,0,0).
                    branchPort.Location = BMEndPrepHelper.PortLocation(branchPort, branchPort.Direction, (_mainLength) - engagement + (_branchLength) * _branchAngle.Cos, 0, (_branchLength) * _branchAngle.Sin);
                }
                else
                {
                    // Out-of-plane branch: the orientation is copied from the main port's
                    // direction, and normalizing makes _branchLength a true distance. For example,
                    // (0,3,4) becomes (0,0.6,0.8), and with _branchLength 5 that adds (0,3,4) to
                    // the junction.
                    branchPort.Orientation = mainPort.Direction;
                    branchDirection.NormalizeInPlace();
                    branchPort.Direction = branchDirection;
                    DPoint3d tempBranchLocation = DPoint3d.FromXYZ(_branchLength * branchDirection.X, _branchLength * branchDirection.Y, _branchLength * branchDirection.Z);
                    branchPort.Location = BMEndPrepHelper.PortLocation(branchPort, branchPort.Direction, (_mainLength) - engagement + tempBranchLocation.X, tempBranchLocation.Y, tempBranchLocation.Z);
                }
                PlacementPoint ppBranchPort = new PlacementPoint(branchPort);
                ppBranchPort.IsPort = true;
                _placementPoints.Add(ppBranchPort);

                // The extra point is the junction itself, at (_mainLength - engagement, 0, 0).
                double mainEngagementLength = (BMEndPrepHelper.GetEngagementLength(mainPort));
                DPoint3d tempPoint = DPoint3d.Zero;
                tempPoint.X = _mainLength - mainEngagementLength;
                ppBranchPort = new PlacementPoint(tempPoint);
                ppBranchPort.IsPort = false;                                                                        //false indicates it has only Location and no direction.
                _placementPoints.Add(ppBranchPort);                                                                 //This is Used to draw the BranchPipe upto the TTeeElement.

            }

            LengthAdjustment();
        }
        #region CenterLineTraversal

        /// <summary>
        /// Returns null unless all three ports are bound. Otherwise it builds three segments that
        /// share the junction: one from the main port, and one out to each of the run and branch
        /// ports. Each point goes through TransformPointWorld with scaleToUORs before the tap-port
        /// segments are appended.
        /// </summary>
        public override CenterlineTraversal GetCenterlineTraversal(bool scaleToUORs)
        {
            CenterlineTraversal returnValue = null;

            if (mainPort != null && runPort != null && branchPort != null)
            {
                returnValue = new CenterlineTraversal();

                double engagement = BMEndPrepHelper.GetEngagementLength(mainPort);

                // The junction is recomputed with the same formula portsinitialization used, so
                // the centerline meets the point the port positions were measured from.
                double x = (_mainLength) - engagement;
                double y = 0;
                double z = 0;
                DPoint3d newPoint = new DPoint3d(x, y, z);
                
                DPoint3d middlePoint = TransformPointWorld(mainPort.Location, scaleToUORs);
                DPoint3d middlePoint02 = TransformPointWorld(runPort.Location, scaleToUORs);
                DPoint3d middlePoint03 = TransformPointWorld(branchPort.Location, scaleToUORs);
                DPoint3d newPoint2 = TransformPointWorld(newPoint, scaleToUORs);
                returnValue.AddSegment(new CenterlineTraversalSegment(middlePoint, newPoint2));
                returnValue.AddSegment(new CenterlineTraversalSegment(newPoint2, middlePoint02));
                returnValue.AddSegment(new CenterlineTraversalSegment(newPoint2, middlePoint03));

                AddSegmentsForTapPortConnectionsToCenterlineTraversal(returnValue, scaleToUORs);

            }
            
            return returnValue;
        }

        #endregion
    }

}
