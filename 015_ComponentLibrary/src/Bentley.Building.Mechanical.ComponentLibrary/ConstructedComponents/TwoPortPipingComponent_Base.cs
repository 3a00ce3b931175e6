/*
 * Lays out a two-port fitting, straight or bent, in local coordinates. The constructor creates two
 * fluid ports, and Setup binds IDs 1 and 2 to the main and run fields. A portInitializationSetup
 * overload stores lengths, bend angle, direction angle, offset or radius and then calls
 * portsinitialization. That method fixes the main port at the origin facing -X and places the run
 * port out from a junction at X = _mainLength minus the main port's engagement. When the run
 * port's direction differs from the bend angle, it moves the port onto an arc-line intersection.
 * GetCenterlineTraversal draws one segment or two through the junction, depending on whether the
 * ports are aligned.
 */
namespace Bentley.Building.Mechanical.ComponentLibrary.Common
{
    using System;

    using Bentley.Geometry;

    using Bentley.Building.Mechanical.Components;
    using Bentley.Building.Mechanical.ComponentLibrary.Common;
    using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;

    public abstract class TwoPortPipingComponent : PipingComponent
    {     
        protected double _mainLength = 0.0;
        protected double _runLength = 0.0;
        protected double _portOffset = 0.0;
        protected FluidPort mainPort;
        protected FluidPort runPort;
        protected double _radius = 0.0;
        protected Angle _angle = new Angle();
        /// <summary>
        /// _angleDir is the angle the run port points along; portsinitialization treats 0 as unset
        /// and then uses the bend angle _angle instead.
        /// </summary>
        protected Angle _angleDir = new Angle();

        public TwoPortPipingComponent()
        {
            _angleDir.Degrees = 0.0;

            _ports.Add(new FluidPort());
            _ports.Add(new FluidPort());
        }

        public override void Setup()
        {
            base.Setup();

            mainPort = BMEndPrepHelper.GetPortByID(_ports, 1) as FluidPort;
            runPort = BMEndPrepHelper.GetPortByID(_ports, 2) as FluidPort;

        }

        /// <summary>
        /// Straight piece: the length is split in half, so 10 gives 5 and 5.
        /// </summary>
        public virtual void portInitializationSetup(double length)
        {
            _mainLength = length / 2.0;
            _runLength = length / 2.0;
            _angle.Degrees = 0.0;
            _angleDir.Degrees = 0.0;
            _portOffset = 0.0;

            portsinitialization();

        }

        public virtual void portInitializationSetup(double mainLength, double runLength, double angle)
        {
            _mainLength = (mainLength);
            _runLength = (runLength);
            _angle.Degrees = (angle);
            _angleDir.Degrees = 0.0;
            _portOffset = 0.0;

            portsinitialization();
        }

        public virtual void portInitializationSetup(double mainLength, double runLength, double angle, double angleDir, double radius)
        {
            _mainLength = (mainLength);
            _runLength = (runLength);
            _angle.Degrees = (angle);
            _angleDir.Degrees = (angleDir);
            _radius = radius;

            portsinitialization();
        }

        /// <summary>
        /// Stores offset as given, so portsinitialization lowers the run port's Z by it; _angleDir
        /// and _radius keep their previous values.
        /// </summary>
        public virtual void portInitializationSetup(double length, double offset)
        {
            _mainLength = length / 2.0;
            _runLength = length / 2.0;
            _angle.Degrees = 0.0;
            _portOffset = offset;

            portsinitialization();
        }

        public virtual void portInitializationSetup(double mainLength, double runLength, double angle, double offset)
        {
            _mainLength = mainLength;
            _runLength = runLength;
            _angle.Degrees = angle;
            _angleDir.Degrees = 0.0;
            // Negated here while portsinitialization subtracts _portOffset, so an offset of 2
            // raises the run port's Z by 2.
            _portOffset = -offset;

            portsinitialization();
        }

        public virtual void portsinitialization()
        {
            // engagement stays 0 without a main port, so the junction then sits at X =
            // _mainLength.
            double engagement = 0.0, engagementRun = 0.0;

            if (mainPort != null)
            {
                engagement = BMEndPrepHelper.GetEngagementLength(mainPort);

                engagementRun = BMEndPrepHelper.GetEngagementLength(runPort);

                mainPort.Orientation = new DVector3d(0, 0, 1);
                mainPort.Direction = new DVector3d(-1, 0, 0);
                mainPort.Location = new DPoint3d(0, 0, 0);
                PlacementPoint ppMainPort = new PlacementPoint(mainPort);
                ppMainPort.IsPort = true;
                _placementPoints.Add(ppMainPort);
            }

            if (runPort != null)
            {
                // Because 0 means unset, the run port then points along the bend angle itself.
                if (_angleDir.Degrees == 0.0)
                    _angleDir = _angle;

                Angle tempAngle = new Angle();
                tempAngle.Degrees = _angleDir.Degrees + 90;

                runPort.Orientation = new DVector3d(tempAngle.Cos, 0, tempAngle.Sin);
                runPort.Direction = new DVector3d(_angleDir.Cos, 0, _angleDir.Sin);

                // Example: _mainLength 6, engagement 1, _runLength 4 and _angle 90 give X = 6 - 1
                // + 0 = 5 and Z = 4 - _portOffset; with _angleDir 90 the direction is (0,0,1) and
                // the orientation is (-1,0,0).
                double x = _mainLength - engagement * 1 + (_runLength) * _angle.Cos;
                double y = 0;
                double z = _runLength * _angle.Sin - _portOffset;
                // When the port points along a different angle than the bend, the plain position
                // is replaced by the point where an arc from the origin meets a short line across
                // the main diameter near X = _mainLength. If PathIntersect does not return 0, the
                // plain X, Y and Z are kept.
                if (_angleDir.Degrees != _angle.Degrees)
                {
                    BMApplication app = new BMApplication();
                    // For _angle 90, _runLength 4 and _mainLength 6: tan 45° is 1, so distMax is
                    // 4, point2 becomes about (2.83, 0, 1.17), and the arc passes through (0,0,0),
                    // point2 and (6,0,4).
                    double distMax = ((_runLength)) / Math.Tan(Angle.DegreesToRadians(_angle.Degrees / 2.0));
                    DPoint3d ptElbow = DPoint3d.FromXYZ(0, 0, 0);
                    DPoint3d point1 = DPoint3d.FromXYZ(0, 0, 0);
                    DPoint3d point2 = DPoint3d.FromXYZ(0, 0, 0);
                    DPoint3d point3 = DPoint3d.FromXYZ(_mainLength, 0, (_runLength));
                    point2.X += distMax * Math.Sin(Angle.DegreesToRadians(_angle.Degrees / 2.0));
                    point2.Z = distMax - distMax * Math.Cos(Angle.DegreesToRadians(_angle.Degrees / 2.0));
                    ElementHolder arc1 = app.CreateArcElementByPoints(point1, point2, point3);
                    // The line spans one main diameter across X = _mainLength and is tilted by the
                    // difference of the two angles; diameter 2, _angleDir 100 and _angle 90 give
                    // (5, 0, about 3.65) to (7, 0, 4).
                    point1 = DPoint3d.FromXYZ(_mainLength - (mainPort.Diameter) / 2.0, 0, (_runLength) - (mainPort.Diameter) * Math.Tan(Angle.DegreesToRadians(_angleDir.Degrees - _angle.Degrees)));
                    point3 = DPoint3d.FromXYZ(_mainLength + (mainPort.Diameter) / 2, 0, (_runLength));
                    ElementHolder line2 = app.CreateLineElement(point1, point3);
                    if (app.PathIntersect(ref ptElbow, arc1, line2, 5) == 0)
                    {
                        x = ptElbow.X;
                        y = ptElbow.Y;
                        z = ptElbow.Z;
                    }
                }
                runPort.Location = BMEndPrepHelper.PortLocation(runPort, runPort.Direction, x, y, z);
                PlacementPoint ppRunPort = new PlacementPoint(runPort);
                ppRunPort.IsPort = true;
                _placementPoints.Add(ppRunPort);
           }
            LengthAdjustment();
        }

        /// <summary>
        /// Returns null unless both ports are bound.
        /// </summary>
        public override CenterlineTraversal GetCenterlineTraversal(bool scaleToUORs)
        {
            CenterlineTraversal returnValue = null;

            if (mainPort != null && runPort != null)
            {
                returnValue = new CenterlineTraversal();

                DVector3d runPortDirection = runPort.Direction;
                // A local copy of the run direction is passed by ref, so the call works on a local
                // rather than on the port's property.
                DVector3d test = DVector3d.FromXYZ(runPortDirection.X, runPort.Direction.Y, runPort.Direction.Z);

                // A bend, such as 90° with direction (0,0,1), gets two segments through the
                // junction at (_mainLength - engagement, 0, 0). A straight piece, whose run
                // direction (1,0,0) is opposite the main port's (-1,0,0), gets one segment.
                if (!mainPort.Direction.IsParallelOrOppositeTo(ref test))
                {
                    double engagement = BMEndPrepHelper.GetEngagementLength(mainPort);

                    double x = _mainLength - engagement;
                    double y = 0;
                    double z = 0;
                    DPoint3d newPoint = new DPoint3d(x, y, z);


                    DPoint3d middlePoint = TransformPointWorld(mainPort.Location, scaleToUORs);
                    DPoint3d middlePoint02 = TransformPointWorld(runPort.Location, scaleToUORs);
                    DPoint3d newPoint2 = TransformPointWorld(newPoint, scaleToUORs);
                    returnValue.AddSegment(new CenterlineTraversalSegment(middlePoint, newPoint2));
                    returnValue.AddSegment(new CenterlineTraversalSegment(newPoint2, middlePoint02));
                }
                else
                {
                    DPoint3d middlePoint = TransformPointWorld(mainPort.Location, scaleToUORs);
                    DPoint3d middlePoint02 = TransformPointWorld(runPort.Location, scaleToUORs);
                    returnValue.AddSegment(new CenterlineTraversalSegment(middlePoint, middlePoint02));
                }

                AddSegmentsForTapPortConnectionsToCenterlineTraversal(returnValue, scaleToUORs);

            }


            return returnValue;
        }

    }
}
