/*
 * Base for three-port tray fittings with a main, run and branch port placed in the XY plane around
 * a center point. The constructor creates the ports with IDs 1 to 3 and names, and Setup finds
 * them by those IDs. A derived Setup then calls portInitializationSetup, which stores the lengths
 * and branch angle. It then runs portsinitialization to set each port's location, direction and +Z
 * orientation and to record placement points.
 */
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;




namespace Bentley.Building.Mechanical.ComponentLibrary.Tray
{
    public abstract class ThreePortTrayComponent:TrayComponent
    {
        protected double _mainLength;
        protected double _runLength;
        protected double _branchLength;
        protected Angle _runAngle;
        protected Angle _branchAngle;
        protected double _portOffset;

        protected TrayPort mainPort;
        protected TrayPort runPort;
        protected TrayPort branchPort;

        public ThreePortTrayComponent()
        {
            _ports.Add(new TrayPort());
            _ports.Add(new TrayPort());
            _ports.Add(new TrayPort());

            // These IDs match the lookups in Setup; if a lookup finds no port, that field stays
            // null and its geometry is skipped.
            _ports[0].ID = 1;
            _ports[0].Name = "MAIN_PORT";
            _ports[1].ID = 2;
            _ports[1].Name = "RUN_PORT";
            _ports[2].ID = 3;
            _ports[2].Name = "BRANCH_PORT";

        }

        public override void Setup()
        {
            base.Setup();
            mainPort = GetPortByID(_ports, 1) as TrayPort;
            runPort = GetPortByID(_ports, 2) as TrayPort;
            branchPort = GetPortByID(_ports, 3) as TrayPort;

        }

        protected void portInitializationSetup(double mainLength, double runLength, double branchLength, double branchAngle)
        {
            _mainLength = mainLength;
            _runLength = runLength;
            _branchLength = branchLength;
            _runAngle.Degrees = 0;
            _branchAngle.Degrees = branchAngle;
            portsinitialization();
        }

        protected void portsinitialization()
        {
            DVector3d orientation = DVector3d.FromXYZ(0, 0, 1);
            // The center sits one main length along +X, and the main port is at the origin facing
            // -X.
            DPoint3d mainEnd = DPoint3d.FromXYZ( _mainLength, 0, 0);
            PlacementPoint plPt = null;
            if (mainPort != null)
            {
                mainPort.Orientation = orientation;
                mainPort.Direction = DVector3d.FromXYZ(-1, 0, 0);
                mainPort.Location = DVector3d.FromXYZ(mainEnd.x - _mainLength, mainEnd.y, mainEnd.z);
                plPt = new PlacementPoint(mainPort);
                plPt.IsPort = true;
                _placementPoints.Add(plPt);
            }

            //Run port
            if (runPort != null)
            {
                Angle rotationInY;
                rotationInY = new Angle();
                rotationInY.Degrees = _runAngle.Degrees + 90;
                runPort.Orientation = orientation;
                // The run angle is 0°, so the run port sits at (main + run, 0, 0) facing +X.
                runPort.Direction = DVector3d.FromXYZ(_runAngle.Cos, _runAngle.Sin, 0);
                runPort.Location = DVector3d.FromXYZ(mainEnd.x + _runLength * _runAngle.Cos, mainEnd.y + _runLength * _runAngle.Sin, mainEnd.z);
                plPt = new PlacementPoint(runPort);
                plPt.IsPort = true;
                _placementPoints.Add(plPt);
            }

            //Branch port
            if (branchPort != null)
            {
                Angle branchRotation;
                branchRotation = new Angle();
                branchRotation.Degrees = _branchAngle.Degrees + 90;
                branchPort.Orientation = orientation;
                branchPort.Direction = DVector3d.FromXYZ(_branchAngle.Cos, _branchAngle.Sin, 0);
                // Example: main 300, branch 200 and angle 90 give (300, 200, 0) facing +Y, up to
                // rounding of cos 90°. A 45° angle would give about (441.4, 141.4, 0).
                branchPort.Location = DVector3d.FromXYZ(mainEnd.x + _branchLength * _branchAngle.Cos, mainEnd.y + _branchLength * _branchAngle.Sin, mainEnd.z);
                plPt = new PlacementPoint(branchPort);
                plPt.IsPort = true;
                _placementPoints.Add(plPt);
            }
            
            // The center is added last as a placement point with IsPort false.
            plPt = new PlacementPoint(mainEnd);
            plPt.IsPort = false;
            _placementPoints.Add(plPt);
        }

    }
}
