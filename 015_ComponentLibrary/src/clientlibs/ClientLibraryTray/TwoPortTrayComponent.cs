/*
 * Base for tray components with a main and a run port. The constructor creates both ports, and
 * Setup looks them up again after the base setup. Each derived Setup then calls one
 * portInitializationSetup overload, which stores leg lengths, bend angle, bend axis and side
 * offset, then calls portsinitialization. That method puts the main port at the origin facing -X
 * and places the run port at the end of the second leg, turned by the angle about the axis. It
 * adds a port placement point for each port.
 */
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;

using Bentley.Building.Mechanical.Api;
using Bentley.Geometry;


namespace Bentley.Building.Mechanical.ComponentLibrary.Tray
{
    public abstract class TwoPortTrayComponent : TrayComponent
    {
        /// <summary>
        /// These are the leg lengths from the main port to the bend point and from there to the run
        /// port; derived classes may overwrite them after port placement to drive their geometry.
        /// </summary>
        protected double _mainLength;
        protected double _runLength;
        protected Angle _angle;
        protected DVector3d _axis;
        protected double _portOffset;

        protected TrayPort mainPort;
        protected TrayPort runPort;

        /// <summary>
        /// IDs 1 and 2 and the port names are set once here; Setup fetches the ports again by ePort
        /// value.
        /// </summary>
        public TwoPortTrayComponent() : base() 
        {
            _ports.Add(new TrayPort());
            _ports.Add(new TrayPort());

            _ports[0].ID = 1;
            _ports[0].Name = "MAIN_PORT";

            _ports[1].ID = 2;
            _ports[1].Name = "RUN_PORT";
        }

        public override void Setup()
        {
            base.Setup();
            // If a lookup does not yield a TrayPort, the field stays null and portsinitialization
            // skips that port.
            mainPort = GetPortByID(_ports, (int)ePort.Main) as TrayPort;
            runPort = GetPortByID(_ports, (int)ePort.Run) as TrayPort;
        }

        protected void portInitializationSetup(double length)
        {
            _mainLength = length / 2;
            _runLength = length / 2;
            // The straight overloads use zero angle and axis (0,-1,0), for which the frame matrix
            // below works out to the identity.
            _angle.Degrees = 0.0;
            _axis = DVector3d.FromXYZ(0, -1, 0);
            _portOffset = 0.0;
            portsinitialization();
        }

        protected void portInitializationSetup(double mainLength, double runLength, double angle, DVector3d axis)
        {
            _mainLength = mainLength;
            _runLength = runLength;
            _angle.Degrees = angle;
            _axis = axis;
            _portOffset = 0.0;
            portsinitialization();
        }

        protected void portInitializationSetup(double length, double offset)
        {
            _mainLength = length / 2;
            _runLength = length / 2;
            _angle.Degrees = 0.0;
            _axis = DVector3d.FromXYZ(0, -1, 0);
            _portOffset = offset;
            portsinitialization();
        }

        protected void portInitializationSetup(double mainLength, double runLength, double angle, DVector3d axis, double offset)
        {
            _mainLength = mainLength;
            _runLength = runLength;
            _angle.Degrees = angle;
            _axis = axis;
            // This overload stores the offset negated, unlike the two-argument one.
            _portOffset = -offset;
            portsinitialization();
        }

        protected void portsinitialization()
        {
            PlacementPoint pPt = null;
            if (mainPort != null)
            {
                mainPort.Orientation = DVector3d.FromXYZ(0.0, 0.0, 1.0);
                mainPort.Direction = DVector3d.FromXYZ(-1.0, 0.0, 0.0);
                // With the main port at the origin facing -X, the component extends along +X.
                mainPort.Location = (DPoint3d)DVector3d.Zero;
             
                pPt = new PlacementPoint(mainPort);
                pPt.IsPort = true;
               _placementPoints.Add(pPt);
            }

            if (runPort != null)
            {

                // The frame is built from the bend axis: tmpVt is the reversed axis, and OX and
                // OY1 come from cross products with +X; for axis (0,-1,0) they are (0,0,1) and
                // (1,0,0), giving columns equal to the identity.
                DVector3d OZ = DVector3d.FromXYZ(_axis.x, _axis.y, _axis.z);
                DVector3d OY = DVector3d.FromXYZ(1.0, 0, 0);

                DVector3d tmpVt = DVector3d.FromXYZ(-OZ.x, -OZ.y, -OZ.z);
                DVector3d OX = DVector3d.FromCrossProduct(ref OY, ref tmpVt);
                DVector3d OY1 = DVector3d.FromCrossProduct(ref tmpVt, ref OX);

                DMatrix3d mat = DMatrix3d.Identity;
                mat.InitColumns(ref OY1, ref tmpVt, ref OX);

                DPoint3d ptLocal = DPoint3d.Zero;
                // The local run point is the main leg along x plus the run leg turned by the
                // angle, with the negated offset sideways; a straight reducer with length 400 and
                // offset 0 gives (400, 0, 0).
                ptLocal.x = _mainLength + _runLength * _angle.Cos;
                ptLocal.y = -_portOffset;
                ptLocal.z = _runLength * _angle.Sin;

                DVector3d vector = DVector3d.FromXYZ(ptLocal.x, ptLocal.y, ptLocal.z);
                mat.MultiplyInPlace(ref vector);
                runPort.Location = DPoint3d.FromXYZ(vector.x, vector.y, vector.z);

                DMatrix3d mat1 = DMatrix3d.Identity;
                // At zero angle this rotation is the identity, so the run port faces +X, opposite
                // to the main port, with +Z orientation.
                mat1.InitRotation(ref tmpVt, _angle);
                mat1.TransposeInPlace();

                runPort.Direction = mat1.ColumnX;
                runPort.Orientation = mat1.ColumnZ;

                pPt = new PlacementPoint(runPort);
                pPt.IsPort = true;
                // Placement points are appended on each call, alongside any that derived Setup
                // methods add.
                _placementPoints.Add(pPt);
            }
        }
    }
}
