/*
 * Builds the 3D solid geometry for an oval flat inline damper from three properties read in Setup:
 * width, height and blade angle. Create3DElements runs Setup, derives 98% blade dimensions into
 * fields, then gathers three pieces: the oval blade outline from GetDamperShape, the hinge and
 * actuator bars from PlaceDamperAssembly_2D, and the handle from GetWrenchBody. All pieces are
 * rotated together by the blade angle and given solid symbology. PlaceDamperAssembly_2D reads the
 * 98% fields, so it only gives sized bars after Create3DElements has set them. One oval port at
 * the origin is created in the constructor and sized to the full width and height in Setup.
 */
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    // This class is used to create an Oval Flat Inline Damper
    public class OvalFlatInlineDamper : HvacComponent
    {
        #region private variables
        /// <summary>
        /// Initialized
        /// </summary>
        bool _initialized = false;
        /// <summary>
        /// Damper Width
        /// </summary>
        double damperWidth;
        /// <summary>
        /// Damper Depth
        /// </summary>
        double damperDepth;
        /// <summary>
        /// Damper Angle
        /// </summary>
        double damperAngle;
        /// <summary>
        /// Temp Damper Width
        /// </summary>
        double tempDamperWidth;
        /// <summary>
        /// Temp Damper Depth
        /// </summary>
        double tempDamperDepth;
        /// <summary>
        /// Main Port
        /// </summary>
        OvalGasPort mainPort;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="OvalFlatInlineDamper"/> class.
        /// </summary>
        public OvalFlatInlineDamper()
        {
            //Initialize the discipline to Mechanical
            _discipline = (ushort)BMdDiscipline.Mechanical;

            //Initialize BMApplication object
            _app = new BMApplication();



            #region Ports
            // The port gets a fixed plain end preparation with zero length and size; it becomes
            // _ports[0], which Setup reads back.
            mainPort = new OvalGasPort();
            mainPort.isFixedEndprep = true;
            mainPort.EndPreparation = "HVAC_PLAIN_END";
            mainPort.EndPreparationLength = 0;
            mainPort.EndPreparationSize = 0;
            _ports.Add(mainPort);
            #endregion
        }

        /// <summary>
        /// Creates the 3D elements.
        /// </summary>
        /// <returns>
        /// List of ElementHolder that represent the component
        /// </returns>
        public override List<ElementHolder> Create3DElements()
        {
            // Setup must run first, since it loads the width, depth and angle that every helper
            // below uses.
            Setup();

            tempDamperWidth = 0.98 * damperWidth;
            tempDamperDepth = 0.98 * damperDepth;

            List<ElementHolder> elements = new List<ElementHolder>();
            BMGatheredElement ductStripElementHolder = PlaceDamperAssembly_2D();

            elements.AddRange(GetDamperShape(tempDamperWidth, tempDamperDepth));
            // Create is called here because PlaceDamperAssembly_2D returns the gathered element
            // without finishing it.
            elements.Add(ductStripElementHolder.Create());
            elements.AddRange(this.GetWrenchBody());

            //Rotating Wrench body
            Bentley.Geometry.DMatrix3d RotationMatrix = new DMatrix3d();
            // The field is overwritten with radians. This does not compound over repeated calls,
            // because Setup rereads BLADE_ANGLE in degrees each time.
            damperAngle = Bentley.Geometry.Angle.DegreesToRadians(damperAngle);
            Angle Angle = Bentley.Geometry.Angle.FromRadians(damperAngle);
            RotationMatrix.InitRotation(1, Angle);

            // The same rotation with zero offset is applied to blade, bars and handle, so they all
            // turn as one about the origin.
            _app.TranslateElement(elements, RotationMatrix, DPoint3d.Zero);


            //Set Symbology
            SetTypeAndSymbology(ref elements,BMdGraphicsType.Solid);

            return elements;

        }

        /// <summary>
        /// Places the damper assembly_2 d.
        /// </summary>
        /// <returns></returns>
        public BMGatheredElement PlaceDamperAssembly_2D()
        {

            double angle = Angle.DegreesToRadians(90);
            double depthFactor;
            depthFactor = 0.01 * damperDepth;

            BMGatheredElement ductStripElementHolder = _app.CreateGatheredElement();

            ductStripElementHolder.Cursor.Initialize();
            ductStripElementHolder.Cursor.Rotate(BMdCursorDirection.AlongX, angle);

            double assumptionFactor;
            assumptionFactor = 0.395;   // factor for offset distance

            // The offset is 0.395 of the blade width, so blade width 490 places it 193.55 from the
            // center.
            ductStripElementHolder.Cursor.Translate(DPoint3d.FromXYZ(assumptionFactor * tempDamperWidth, 0, 0));

            assumptionFactor = 0.1;     // factor for height
            // The first bar has a square section of 0.1 × blade depth and a length of 0.1 × blade
            // width.
            double height = assumptionFactor * tempDamperDepth;
            double length = assumptionFactor * tempDamperWidth;

            BMechEndData endData = new BMechEndData();
            endData.Width = height;
            endData.Depth = height;
            endData.Shape = BMdEndShape.Rectangle;

            ductStripElementHolder.AddSolid(endData, endData,DPoint3d.Zero, BMdGraphicsType.Solid, BMdComponentType.Rigid, length);

            assumptionFactor = 0.1;
            // The step subtracts the first bar's length from 0.1 × blade width; with the values
            // above these two products are equal.
            ductStripElementHolder.Cursor.Translate(DPoint3d.FromXYZ(assumptionFactor * tempDamperWidth - length, 0, 0));

            // This is 0.495 of the 2% gap between duct and blade, which is 0.0099 × width; width
            // 500 gives 4.95.
            double hingeDistance = 0.495 * damperWidth - 0.495 * tempDamperWidth;

            double height1;
            double lenght1;

            // The second bar is thinner, with a side of 0.02 × width and a length of 0.1 × width
            // plus the hinge distance; width 500 gives side 10 and length 54.95.
            height1 = 0.2 * assumptionFactor * damperWidth;
            lenght1 = assumptionFactor * damperWidth + hingeDistance;

            BMechEndData endData1 = new BMechEndData();
            endData1.Width = height1;
            endData1.Depth = height1;
            endData1.Shape = BMdEndShape.Rectangle;

            ductStripElementHolder.AddSolid(endData1, endData1, DPoint3d.Zero, BMdGraphicsType.Solid, BMdComponentType.Rigid, lenght1);

            assumptionFactor = 0.005;       // factor for actuator length
            // The offset adds 0.005 × width, the hinge distance and 0.01 × depth, minus the rod
            // length; width 500 and depth 300 give 2.5 + 4.95 + 3 − 54.95 = −44.5.
            ductStripElementHolder.Cursor.Translate(DPoint3d.FromXYZ(assumptionFactor * damperWidth + hingeDistance + depthFactor - lenght1, 0, 0));

            assumptionFactor = 0.1;
            // The actuator block has a square side of 0.04 × depth and a length of 0.025 × width.
            double height2 = 0.4 * assumptionFactor * damperDepth;
            double lenght2 = 0.25 * assumptionFactor * damperWidth;

            BMechEndData endData2 = new BMechEndData();
            endData2.Width = height2;
            endData2.Depth = height2;
            endData2.Shape = BMdEndShape.Rectangle;

            ductStripElementHolder.AddSolid(endData2, endData2, DPoint3d.Zero, BMdGraphicsType.Solid, BMdComponentType.Rigid, lenght2);

            // The cursor is reset before the mirrored side, so its transforms start from the
            // origin and not from the first side's end position.
            ductStripElementHolder.Cursor.Initialize();
            ductStripElementHolder.Cursor.Rotate(BMdCursorDirection.AlongX, -angle);

            assumptionFactor = 0.395;   // factor for offset distance

            ductStripElementHolder.Cursor.Translate(DPoint3d.FromXYZ(assumptionFactor * tempDamperWidth, 0, 0));

            assumptionFactor = 0.1;     // factor for height
            height = assumptionFactor * tempDamperDepth;
            length = assumptionFactor * tempDamperWidth;

            ductStripElementHolder.AddSolid(endData, endData, DPoint3d.Zero, BMdGraphicsType.Solid, BMdComponentType.Rigid, length);

            assumptionFactor = 0.1;
            ductStripElementHolder.Cursor.Translate(DPoint3d.FromXYZ(assumptionFactor * tempDamperWidth - length, 0, 0));

            // On this side the rod side is taken from depth and its length is 0.02 × width plus
            // the hinge distance; depth 300 and width 500 give 6 and 14.95. The same endData1
            // instance is given the new values.
            height1 = 0.2 * assumptionFactor * damperDepth;
            lenght1 = 0.2 * assumptionFactor * damperWidth + hingeDistance;

            endData1.Width = height1;
            endData1.Depth = height1;
            endData1.Shape = BMdEndShape.Rectangle;

            ductStripElementHolder.AddSolid(endData1, endData1, DPoint3d.Zero, BMdGraphicsType.Solid, BMdComponentType.Rigid, lenght1);
            
            // The element is returned without Create, and Create3DElements finishes it.
            return ductStripElementHolder;
        }

        /// <summary>
        /// Gets the wrench body.
        /// </summary>
        /// <returns></returns>
        public List<ElementHolder> GetWrenchBody()
        {
            List<ElementHolder> elements = new List<ElementHolder>();
            double depthFactor = 0.01 * damperDepth;

            DPoint3d[] points = new DPoint3d[8];
            // The outline lies in the plane z = −0.03 × depth and starts at y = 0.5001 × width,
            // just past the duct's half-width.
            points[0] = DPoint3d.FromXYZ(-0.04 * damperDepth, 0.5001 * damperWidth, -0.03 * damperDepth);

            // Points 0 to 3 trace one edge: a flat 0.08 × depth run, a rise of 0.055 × depth in
            // both x and y, then a 0.3 × depth arm. Points 4 to 7 return along an edge offset 0.01
            // × depth in y, which closes the strip.
            points[1] = DPoint3d.FromXYZ(points[0].x + 0.08 * damperDepth, points[0].y, points[0].z);

            points[2] = DPoint3d.FromXYZ(0.055 * damperDepth + points[1].x, points[1].y + 0.055 * damperDepth, points[1].z);

            points[3] = DPoint3d.FromXYZ(points[2].x + 0.3 * damperDepth, points[2].y, points[2].z);

            points[4] = DPoint3d.FromXYZ(points[3].x, points[3].y + depthFactor, points[3].z);

            points[5] = DPoint3d.FromXYZ(points[2].x - depthFactor, points[4].y, points[3].z);

            points[6] = DPoint3d.FromXYZ(points[1].x - depthFactor, points[1].y + depthFactor, points[2].z);

            points[7] = DPoint3d.FromXYZ(points[0].x, points[0].y + depthFactor, points[0].z);

            ElementHolder makeShape = null;

            DMatrix3d RotationMatrix = new DMatrix3d();
            double angle1 = Angle.DegreesToRadians(0);
            Angle Angle1 = Bentley.Geometry.Angle.FromRadians(angle1);
            RotationMatrix.InitRotation(1, Angle1);


            makeShape = _app.CreateShapeElement(points, 0);

            elements.Add(makeShape);

            DPoint3d[] pointArray = new DPoint3d[0];

            BMGatheredElement damperWrenchGlobe = this._app.CreateGatheredElement();

            DPoint3d Normal = (DPoint3d)Bentley.Geometry.DVector3d.FromXYZ(0, 0, -1);

            // The outline is projected 0.06 × depth along −Z, with an empty point array passed.
            damperWrenchGlobe.AddProjectedSurfaceWithFaceRemoval(makeShape, pointArray, BMdGraphicsType.Solid, BMdComponentType.Rigid, 0.06 * damperDepth, Normal);

            elements.Add(damperWrenchGlobe.Create());

            // The flat shape and the solid both shift; depth 300 moves the profile from z −9 to
            // +9.
            _app.TranslateElement(elements, RotationMatrix, DPoint3d.FromXYZ(0.0, 0.0, 0.06 * damperDepth));

            return elements;

        }

        /// <summary>
        /// Gets the damper shape.
        /// </summary>
        /// <param name="Width1">The width1.</param>
        /// <param name="Depth1">The depth1.</param>
        /// <returns></returns>
        public List<ElementHolder> GetDamperShape(double Width1,double Depth1)
        {
            double tempWidDep;
            List<ElementHolder> elements = new List<ElementHolder>();
            ElementHolder[] fullPoints = new ElementHolder[4];

            ElementHolder makeShape = null;
            ElementHolder makeLine = null;
            ElementHolder makeArc = null;

            double rotAngle = Angle.DegreesToRadians(180);
            DMatrix3d RotationMatrix = new DMatrix3d();

            double angle1 = Angle.DegreesToRadians(90);
            Angle Angle1 = Bentley.Geometry.Angle.FromRadians(angle1);
            RotationMatrix.InitRotation(2, Angle1);

            // This chooses which axis carries the straight sides. Equal width and depth take the
            // else branch with zero-length lines, which gives a circle.
            if (Width1 > Depth1)
            {
                tempWidDep = (Width1 - Depth1) / 2;

                #region Straight lines and arcs drawing---- Above condition for	rectangular : top and bottom lines

                // With W 490 and D 294, t is 98: the lines lie at x = ±147 from y −98 to 98, and
                // the arcs have radius 147 centered at (0, ±98).
                makeLine = _app.CreateLineElement(DPoint3d.FromXYZ(Depth1 / 2, -tempWidDep, 0), DPoint3d.FromXYZ(Depth1 / 2, tempWidDep, 0));
                fullPoints[0] = makeLine;

                makeArc = _app.CreateArcElement(DPoint3d.FromXYZ(0, tempWidDep, 0), Depth1 / 2, Depth1 / 2, DMatrix3d.Identity, 0.0, rotAngle);
                fullPoints[1] = makeArc;

                makeLine = _app.CreateLineElement(DPoint3d.FromXYZ(-Depth1 / 2, tempWidDep, 0), DPoint3d.FromXYZ(-Depth1 / 2, -tempWidDep, 0));
                fullPoints[2] = makeLine;

                // A start of 180 degrees and a sweep of 180 degrees run the bottom arc from (−D/2,
                // −t) back to the first line's start. The four pieces are ordered end to end, so
                // the loop closes.
                makeArc = _app.CreateArcElement(DPoint3d.FromXYZ(0, -tempWidDep, 0), Depth1 / 2, Depth1 / 2, DMatrix3d.Identity, rotAngle, rotAngle);
                fullPoints[3] = makeArc;
                #endregion drawing
            }
            else
            {
                tempWidDep = (Depth1 - Width1) / 2;

                #region Straight lines and arcs drawing---- Else condition
                // The arcs start at −90 and +90 degrees, so each half-circle meets the horizontal
                // lines at y = ±W/2.
                makeArc = _app.CreateArcElement(DPoint3d.FromXYZ(tempWidDep, 0, 0), Width1 / 2, Width1 / 2, DMatrix3d.Identity, -rotAngle / 2, rotAngle);
                fullPoints[0] = makeArc;

                makeLine = _app.CreateLineElement(DPoint3d.FromXYZ(tempWidDep, Width1 / 2, 0), DPoint3d.FromXYZ(-tempWidDep, Width1 / 2, 0));
                fullPoints[1] = makeLine;

                makeArc = _app.CreateArcElement(DPoint3d.FromXYZ(-tempWidDep, 0, 0), Width1 / 2, Width1 / 2, DMatrix3d.Identity, rotAngle / 2, rotAngle);
                fullPoints[2] = makeArc;

                makeLine = _app.CreateLineElement(DPoint3d.FromXYZ(-tempWidDep, -Width1 / 2, 0), DPoint3d.FromXYZ(tempWidDep, -Width1 / 2, 0));
                fullPoints[3] = makeLine;
                #endregion drawing
            }
            makeShape = _app.CreateComplexShapeElement(fullPoints, 0);
            elements.Add(makeShape);

            return elements;
        }
        /// <summary>
        /// Custom setup method for this damper
        /// </summary>
        public override void Setup()
        {
            // The flag is set here, but nothing in this class reads it.
            if (!_initialized)
            {
                _initialized = true;
            }

            // base.Setup runs before _ports[0] and _bmECObject are read here.
            base.Setup();

            mainPort = _ports[0] as OvalGasPort;

            // Read damper properties
            damperWidth = _bmECObject.GetDoubleValue("MAIN_WIDTH");
            damperDepth = _bmECObject.GetDoubleValue("MAIN_HEIGHT");
            damperAngle = _bmECObject.GetDoubleValue("BLADE_ANGLE");

            // Compute port properties
            DVector3d portOrientation = DVector3d.FromXYZ(0, 0, 1);

            #region Port Initialization
            
            mainPort.ID = 1;
            mainPort.Name = "MAIN_PORT";
            mainPort.Location = DPoint3d.FromXYZ(0,0,0);
            mainPort.Orientation = portOrientation;
            // The port faces −X and takes the full duct width and height, not the 98% blade size.
            mainPort.Direction = DVector3d.FromXYZ(-1, 0, 0);
            mainPort.Width = damperWidth;
            mainPort.Height = damperDepth;
            mainPort.isFixedEndprep = true;


            #endregion
            // Set port placement points for this damper
            foreach (OvalGasPort port in _ports)
            {
                // Each port becomes a placement point; the foreach cast throws
                // InvalidCastException if _ports holds anything other than an OvalGasPort.
                PlacementPoint portPlacement = new PlacementPoint(port);
                portPlacement.IsPort = true;
                _placementPoints.Add(portPlacement);
            }            
        }
    }
}
