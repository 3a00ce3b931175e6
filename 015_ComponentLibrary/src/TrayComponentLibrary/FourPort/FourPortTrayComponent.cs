/*
 * Base for four-port tray fittings that lay out their ports in the XY plane around a center point.
 * A derived Setup calls this Setup to look up ports with IDs 1 to 4. It then calls
 * portInitializationSetup with its lengths and branch angle, which stores them and runs
 * portsinitialization. That method puts the main port at the origin facing -X and the center at
 * (mainLength, 0, 0). The run, branch and branch-run ports go at their lengths from the center
 * along 0°, +branchAngle and -branchAngle.
 */
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;




namespace Bentley.Building.Mechanical.ComponentLibrary.Tray
{
    public abstract class FourPortTrayComponent : TrayComponent
    {
        protected double _mainLength;
        protected double _runLength;
        protected double _branchLength;
        protected Angle _runAngle;
        protected Angle _branchAngle;
        protected Angle _branchRunAngle;
        protected double _portOffset;

        protected TrayPort mainPort;
        protected TrayPort runPort;
        protected TrayPort branchPort;
        protected TrayPort branchRunPort;
        /// <summary>
        /// Adds four TrayPort objects to _ports, which Setup later looks up by ID.
        /// </summary>
        public FourPortTrayComponent()
        {
            _ports.Add(new TrayPort());
            _ports.Add(new TrayPort());
            _ports.Add(new TrayPort());
            _ports.Add(new TrayPort());
        }

        public override void Setup()
        {
            base.Setup();
            // Each as cast leaves its field null when the lookup yields no TrayPort, and
            // portsinitialization then skips that port.
            mainPort = GetPortByID(_ports, 1) as TrayPort;
            runPort = GetPortByID(_ports, 2) as TrayPort;
            branchPort = GetPortByID(_ports, 3) as TrayPort;
            branchRunPort = GetPortByID(_ports, 4) as TrayPort;
        }

        protected void portInitializationSetup(double mainLength, double runLength, double branchLength, double branchAngle)
        {
            _mainLength = mainLength;
            _runLength = runLength;
            _branchLength = branchLength;
            // The run direction is fixed at 0°, and the branch-run port mirrors the branch across
            // the main axis.
            _runAngle.Degrees = 0;
            _branchAngle.Degrees = branchAngle;
            _branchRunAngle.Degrees = -branchAngle;
            portsinitialization();
        }

        protected void portsinitialization()
        {
            // Every port gets +Z as Orientation, while Direction points away from the center.
            DVector3d defaultPortDirection = DVector3d.FromXYZ( 0, 0, 1);
            // mainEnd is the fitting center, one main length from the main port at the origin.
            DPoint3d mainEnd = DPoint3d.FromXYZ(_mainLength, 0, 0);
            PlacementPoint plPt = null;
            //Main port
            if (mainPort != null)
            {
                mainPort.Orientation = defaultPortDirection;
                mainPort.Direction = DVector3d.FromXYZ(-1, 0, 0);
                mainPort.Location = DVector3d.FromXYZ(mainEnd.x - _mainLength, mainEnd.y, mainEnd.z);
                plPt = new PlacementPoint( mainPort);
                plPt.IsPort = true;
                _placementPoints.Add(plPt);
            }

            //Run port
            if (runPort != null)
            {
                Angle rotationInY;
                rotationInY = new Angle();
                rotationInY.Degrees = _runAngle.Degrees + 90;
                runPort.Orientation = defaultPortDirection;
                runPort.Direction = DVector3d.FromXYZ(_runAngle.Cos, _runAngle.Sin, 0);
                // Example: main 300, run 300, branch 200 and angle 90 give main (0,0,0), run
                // (600,0,0) facing +X, branch (300,200,0) facing +Y and branch run (300,-200,0)
                // facing -Y. Values are up to rounding, because cos 90° is not exactly zero.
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
                branchPort.Orientation = defaultPortDirection;
                branchPort.Direction = DVector3d.FromXYZ(_branchAngle.Cos, _branchAngle.Sin, 0);
                branchPort.Location = DVector3d.FromXYZ(mainEnd.x + _branchLength * _branchAngle.Cos, mainEnd.y + _branchLength * _branchAngle.Sin, mainEnd.z);
                plPt = new PlacementPoint(branchPort);
                plPt.IsPort = true;
                _placementPoints.Add(plPt);
            }

            //Branch Run Port
            if (branchRunPort != null)
            {
                Angle branchRunRotation;
                branchRunRotation = new Angle();
                branchRunRotation.Degrees = _branchRunAngle.Degrees + 90;
                branchRunPort.Orientation = defaultPortDirection;
                branchRunPort.Direction = DVector3d.FromXYZ(_branchRunAngle.Cos, _branchRunAngle.Sin, 0);
                // Uses the branch length with the negated branch angle.
                branchRunPort.Location = DVector3d.FromXYZ(mainEnd.x + _branchLength * _branchRunAngle.Cos, mainEnd.y + _branchLength * _branchRunAngle.Sin, mainEnd.z);
            }
            
            // The center is appended last as a placement point with IsPort false.
            plPt = new PlacementPoint(mainEnd);
            plPt.IsPort = false;
            _placementPoints.Add(plPt);
        }


    }
}
