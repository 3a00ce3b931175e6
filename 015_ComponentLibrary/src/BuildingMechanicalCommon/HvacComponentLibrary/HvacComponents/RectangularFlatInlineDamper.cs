/*
 * Draws an inline flat damper as a blade outline, keystone-section solids at both blade edges and
 * a bent wrench body, all tilted together by the blade angle. Setup reads MAIN_WIDTH, MAIN_HEIGHT
 * and BLADE_ANGLE from the object and places the single flanged port at the origin.
 * Create3DElements calls Setup, derives a slightly smaller blade size, then collects the three
 * pieces and rotates them as one set. PlaceDamperAssembly_2D reads that smaller size, so its
 * solids are only sized correctly once Create3DElements has set it. All geometry scales from the
 * two port dimensions.
 */
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    public class RectangularFlatInlineDamper : HvacComponent
    {
        #region Private Members

        private bool _initialized = false;
        private double damperWidth;
        private double damperDepth;
        /// <summary>
        /// Read in degrees from BLADE_ANGLE, then overwritten with radians in Create3DElements.
        /// </summary>
        private double damperAngle;
        /// <summary>
        /// Blade outline size, 98% of the port size; also read by PlaceDamperAssembly_2D.
        /// </summary>
        double tempDamperWidth;
        double tempDamperDepth;

        private RectangularGasPort mainPort;

        #endregion

        #region Constructor
        
        /// <summary>
        /// Uses discipline 0 and its own BMApplication, and adds one port with a fixed flange end
        /// preparation of zero length and size.
        /// </summary>
        public RectangularFlatInlineDamper() : base()
        {
            _discipline = 0;
            _app = new BMApplication();

            mainPort = new RectangularGasPort();
            mainPort.isFixedEndprep = true;
            mainPort.EndPreparation = "HVAC_FLANGE_END";
            mainPort.EndPreparationLength = 0;
            mainPort.EndPreparationSize = 0;
            _ports.Add(mainPort);
        }

        #endregion

        #region Overridden Functions

        public override List<ElementHolder> Create3DElements()
        {
            Setup();       
            // Must be set before PlaceDamperAssembly_2D, which positions its solids from these
            // values; width 500 and depth 300 give 490 and 294.
            tempDamperWidth = 0.98 * damperWidth;
            tempDamperDepth = 0.98 * damperDepth;

            List<ElementHolder> elements = new List<ElementHolder>();       

            BMGatheredElement gatheredElement = PlaceDamperAssembly_2D();

            elements.AddRange(GetDamperShape(tempDamperWidth, tempDamperDepth));
            elements.Add(gatheredElement.Create());

            elements.AddRange(GetWrenchBody());

            DMatrix3d tempMatrix = new DMatrix3d();
            // Setup restores degrees from BLADE_ANGLE at the start of each call, so this
            // conversion does not compound across calls.
            damperAngle = Angle.DegreesToRadians(damperAngle);            
            Angle ang = Angle.FromRadians(damperAngle);
            // One rotation about axis index 2 by the negative blade angle turns the blade, edge
            // solids and wrench together about the origin; 45 degrees becomes about 0.785 radians.
            tempMatrix.InitRotation(2, -ang);
            _app.TranslateElement(elements, tempMatrix, DPoint3d.Zero);

            base.SetTypeAndSymbology(ref elements, BMdGraphicsType.eDETAIL);            
            return elements;
        }

        public BMGatheredElement PlaceDamperAssembly_2D()
        {
            double temp;
            double side1, side2, side3, wrenchOffset, wrenchWidth, wrenchHeight, sideGap;
            // The cursor is rotated 90 degrees about world Z for the solids at one blade edge,
            // then reset and rotated −90 degrees for the mirrored pair at the other edge.
            double rot = Angle.DegreesToRadians(90);

            temp = 0.01;
            // One percent of depth (3 for depth 300); GetWrenchBody uses the same value as the
            // wrench thickness.
            var diskHgt = temp * damperDepth;
            BMGatheredElement gt = _app.CreateGatheredElement();

            //Place side one of damper_1 assy
            gt.Cursor.Initialize();
            gt.Cursor.Rotate(BMdCursorDirection.eWORLD_Z, rot);
                        
            temp = 0.395;
            // With width 500 this offset is 0.395 × 490 = 193.55, and the first solid is 29.4
            // square and 49 long.
            gt.Cursor.Translate(DPoint3d.FromXYZ(temp * tempDamperWidth, 0, 0));
                        
            temp = 0.1;
            side1 = temp * tempDamperDepth;
            side2 = temp * tempDamperWidth;
             //Add right side
            BMechEndData end = new BMechEndData();
            end.Width = side1; 
            end.Depth = side1;
            end.Shape = BMdEndShape.eKEYSTONE;
            gt.AddSolid(end, end, DPoint3d.Zero, BMdGraphicsType.eDETAIL,
                        BMdComponentType.eBOTH, side2);

            // Place Second side of the damper_1 assy
            temp = 0.1;           
            // side2 equals 0.1 × tempDamperWidth, so this offset is zero and the next solid starts
            // wherever the cursor stands after the first.
            gt.Cursor.Translate(DPoint3d.FromXYZ(temp * tempDamperWidth - side2, 0, 0));

            // Half the difference between port and blade width: 0.495 × (500 − 490) = 4.95. side3
            // is 2% of width (10), and wrenchOffset is 0.1 × width plus that gap (54.95).
            sideGap = 0.495 * damperWidth - 0.495 * tempDamperWidth;            
            side3 = 0.2 * temp * damperWidth;
            
            wrenchOffset = (temp * damperWidth) + (sideGap);            
            BMechEndData end1 = new BMechEndData();
            end1.Width = side3;
            end1.Depth = side3;
            end1.Shape = BMdEndShape.eKEYSTONE;
            gt.AddSolid(end1, end1, DPoint3d.Zero, BMdGraphicsType.eDETAIL,
                        BMdComponentType.eBOTH, wrenchOffset);

            // Place wrench

            temp = 0.005;
            // Net step is 0.005 × width + gap + diskHgt − wrenchOffset, which gives 2.5 + 4.95 + 3
            // − 54.95 = −44.5 for the example, a move back along the cursor axis.
            gt.Cursor.Translate(DPoint3d.FromXYZ(temp * damperWidth + sideGap + diskHgt - wrenchOffset, 0, 0));

            temp = 0.1;
            // The wrench solid is 4% of depth square (12) and 2.5% of width long (12.5).
            wrenchWidth = 0.4 * temp * damperDepth;
            wrenchHeight = 0.25 * temp * damperWidth;
            BMechEndData end2 = new BMechEndData();
            end2.Width = wrenchWidth;
            end2.Depth = wrenchWidth;
            end2.Shape = BMdEndShape.eKEYSTONE;
            gt.AddSolid(end2, end2, DPoint3d.Zero, BMdGraphicsType.eDETAIL,
                        BMdComponentType.eBOTH, wrenchHeight);
           
            // Place Third side of the disk
            gt.Cursor.Initialize();
            // Reset and rotated the opposite way so the third and fourth solids mirror the first
            // two on the other blade edge.
            gt.Cursor.Rotate(BMdCursorDirection.eWORLD_Z, -rot);

            temp = 0.395;
            gt.Cursor.Translate(DPoint3d.FromXYZ(temp * tempDamperWidth, 0, 0));
            
            temp = 0.1;
            side1 = temp* tempDamperDepth;
            side2 = temp * tempDamperWidth;
            //Add right side
            gt.AddSolid(end, end, DPoint3d.Zero, BMdGraphicsType.eDETAIL,
                BMdComponentType.eBOTH, side2);

            // Place Fourth side of the Circular Disk
            temp = 0.1;          
            gt.Cursor.Translate(DPoint3d.FromXYZ(temp * tempDamperWidth - side2, 0, 0));

            // Unlike the second solid, this section comes from depth (6 for depth 300), and its
            // length is 0.02 × width plus the gap (14.95).
            side3 = 0.2 * temp * damperDepth;            
            wrenchOffset = (0.2 * temp * damperWidth) + (sideGap);            
            end1.Width = side3;
            end1.Depth = side3;
            end1.Shape = BMdEndShape.eKEYSTONE;
            gt.AddSolid(end1, end1, DPoint3d.Zero, BMdGraphicsType.eDETAIL,
                        BMdComponentType.eBOTH, wrenchOffset);
            return gt;
        }

        public List<ElementHolder> GetWrenchBody()
        {
            // Builds the wrench as a closed prism of ten planar shapes: two 8-point profile faces
            // plus eight side faces joining their matching edges.
            double temp = 0.01;
            double diskHgt = temp * damperDepth;
            
            List<ElementHolder> elements = new List<ElementHolder>();
            DPoint3d[] endfaceCoordinates = new DPoint3d[8];
            DPoint3d[] Outerpoints = new DPoint3d[8];
            DPoint3d[] coordinates1 = new DPoint3d[4];
            DPoint3d[] coordinates2 = new DPoint3d[4];
            DPoint3d[] coordinates3 = new DPoint3d[4];
            DPoint3d[] coordinates4 = new DPoint3d[4];
            DPoint3d[] coordinates5 = new DPoint3d[4];
            DPoint3d[] coordinates6 = new DPoint3d[4];
            DPoint3d[] coordinates7 = new DPoint3d[4];
            DPoint3d[] coordinates8 = new DPoint3d[4];

            // The profile sits at z = 0.5001 × width, just beyond the blade edge at 0.49 × width.
            // For depth 300 and width 500 the points run (−12, 250.05), (12, 250.05), (28.5,
            // 266.55), (118.5, 266.55), then return diskHgt higher. The result is a strip 3 thick
            // with a flat start, a 45-degree rise and a long flat arm.
            endfaceCoordinates[0] = DPoint3d.FromXYZ(-0.04 * damperDepth, -0.03 * damperDepth, 0.5001 * damperWidth);
            endfaceCoordinates[1] = DPoint3d.FromXYZ(endfaceCoordinates[0].x + 0.08 * damperDepth, endfaceCoordinates[0].y, endfaceCoordinates[0].z);
            endfaceCoordinates[2] = DPoint3d.FromXYZ(0.055 * damperDepth + endfaceCoordinates[1].x, endfaceCoordinates[1].y, endfaceCoordinates[1].z + 0.055 * damperDepth);
            endfaceCoordinates[3] = DPoint3d.FromXYZ(endfaceCoordinates[2].x + 0.3 * damperDepth, endfaceCoordinates[2].y, endfaceCoordinates[2].z);
            endfaceCoordinates[4] = DPoint3d.FromXYZ(endfaceCoordinates[3].x, endfaceCoordinates[3].y, endfaceCoordinates[3].z + diskHgt);
            endfaceCoordinates[5] = DPoint3d.FromXYZ(endfaceCoordinates[2].x - diskHgt, endfaceCoordinates[3].y, endfaceCoordinates[4].z);
            endfaceCoordinates[6] = DPoint3d.FromXYZ(endfaceCoordinates[1].x - diskHgt, endfaceCoordinates[2].y, endfaceCoordinates[1].z + diskHgt);
            endfaceCoordinates[7] = DPoint3d.FromXYZ(endfaceCoordinates[0].x, endfaceCoordinates[0].y, endfaceCoordinates[0].z + diskHgt);
            
            // Same profile moved in y from −0.03 to −0.09 of depth, giving the handle a thickness
            // of 0.06 × depth (18 for depth 300).
            Outerpoints[0] = DPoint3d.FromXYZ(-0.04 * damperDepth, -0.09 * damperDepth, 0.5001 * damperWidth);
            Outerpoints[1] = DPoint3d.FromXYZ(Outerpoints[0].x + 0.08 * damperDepth, Outerpoints[0].y, Outerpoints[0].z);
            Outerpoints[2] = DPoint3d.FromXYZ(0.055 * damperDepth + Outerpoints[1].x, Outerpoints[1].y, Outerpoints[1].z + 0.055 * damperDepth);
            Outerpoints[3] = DPoint3d.FromXYZ(Outerpoints[2].x + 0.3 * damperDepth, Outerpoints[2].y, Outerpoints[2].z);
            Outerpoints[4] = DPoint3d.FromXYZ(Outerpoints[3].x, Outerpoints[3].y, Outerpoints[3].z + diskHgt);
            Outerpoints[5] = DPoint3d.FromXYZ(Outerpoints[2].x - diskHgt, Outerpoints[3].y, Outerpoints[4].z);
            Outerpoints[6] = DPoint3d.FromXYZ(Outerpoints[1].x - diskHgt, Outerpoints[2].y, Outerpoints[1].z + diskHgt);
            Outerpoints[7] = DPoint3d.FromXYZ(Outerpoints[0].x, Outerpoints[0].y, Outerpoints[0].z + diskHgt);

            //Defining coordinates
            coordinates1[0] = endfaceCoordinates[0];
            coordinates1[1] = endfaceCoordinates[1];
            coordinates1[2] = Outerpoints[1];
            coordinates1[3] = Outerpoints[0];

            coordinates2[0] = endfaceCoordinates[7];
            coordinates2[1] = endfaceCoordinates[6];
            coordinates2[2] = Outerpoints[6];
            coordinates2[3] = Outerpoints[7];

            coordinates3[0] = endfaceCoordinates[6];
            coordinates3[1] = endfaceCoordinates[5];
            coordinates3[2] = Outerpoints[5];
            coordinates3[3] = Outerpoints[6];

            coordinates4[0] = endfaceCoordinates[5];
            coordinates4[1] = endfaceCoordinates[4];
            coordinates4[2] = Outerpoints[4];
            coordinates4[3] = Outerpoints[5];

            coordinates5[0] = endfaceCoordinates[1];
            coordinates5[1] = endfaceCoordinates[2];
            coordinates5[2] = Outerpoints[2];
            coordinates5[3] = Outerpoints[1];

            coordinates6[0] = endfaceCoordinates[2];
            coordinates6[1] = endfaceCoordinates[3];
            coordinates6[2] = Outerpoints[3];
            coordinates6[3] = Outerpoints[2];

            coordinates7[0] = endfaceCoordinates[0];
            coordinates7[1] = endfaceCoordinates[7];
            coordinates7[2] = Outerpoints[7];
            coordinates7[3] = Outerpoints[0];

            coordinates8[0] = endfaceCoordinates[3];
            coordinates8[1] = endfaceCoordinates[4];
            coordinates8[2] = Outerpoints[4];
            coordinates8[3] = Outerpoints[3];

            // Create all elements and store them
            ElementHolder Holder1 = null;
            ElementHolder Holder2 = null;
            ElementHolder Holder3 = null;
            ElementHolder Holder4 = null;
            ElementHolder Holder5 = null;
            ElementHolder Holder6 = null;
            ElementHolder Holder7 = null;
            ElementHolder Holder8 = null;
            ElementHolder Holder9 = null;
            ElementHolder Holder10 = null;

            //Define angle of rotation; temp variable
            DMatrix3d temMatrix = new DMatrix3d();
            double ang1 = Angle.DegreesToRadians(180);
            Angle ang = Angle.FromRadians(ang1);
            // A 180-degree rotation about axis index 1, applied together with a y offset of 0.06 ×
            // depth when the shapes are transformed below.
            temMatrix.InitRotation(1, -ang);

            #region Construct elements

            Holder1 = _app.CreateShapeElement(endfaceCoordinates, 0);     
            elements.Add(Holder1);          
            Holder2 = _app.CreateShapeElement(Outerpoints, 0);
            elements.Add(Holder2);
            Holder3 = _app.CreateShapeElement(coordinates1, 0);
            elements.Add(Holder3);
            Holder4 = _app.CreateShapeElement(coordinates2, 0);
            elements.Add(Holder4);
            Holder5 = _app.CreateShapeElement(coordinates3, 0);
            elements.Add(Holder5);
            Holder6 = _app.CreateShapeElement(coordinates4, 0);
            elements.Add(Holder6);
            Holder7 = _app.CreateShapeElement(coordinates5, 0);
            elements.Add(Holder7);
            Holder8 = _app.CreateShapeElement(coordinates6, 0);
            elements.Add(Holder8);
            Holder9 = _app.CreateShapeElement(coordinates7, 0);
            elements.Add(Holder9);
            Holder10 = _app.CreateShapeElement(coordinates8, 0);
            elements.Add(Holder10);            
            #endregion


            // The offset shifts the handle's y span from −0.09…−0.03 to −0.03…0.03 of depth,
            // straddling the blade plane y = 0.
            _app.TranslateElement(elements, temMatrix, DPoint3d.FromXYZ(0, 0.06 * damperDepth, 0));
            return elements;
        }

        public List<ElementHolder> GetDamperShape(double Width1, double Depth1)
        {
            List<ElementHolder> elements = new List<ElementHolder>();
            DPoint3d[] coordinates = new DPoint3d[4];
            ElementHolder[] linesCollection = new ElementHolder[4];
            ElementHolder DamperHolder = null;

            #region Defining coordinates

            // Closed rectangle in the y = 0 plane, centred on the origin, with Depth1 along x and
            // Width1 along z; for 294 and 490 the corners are (±147, 0, ±245).
            coordinates[0] = DPoint3d.FromXYZ(-Depth1 / 2, 0, Width1 / 2);
            coordinates[1] = DPoint3d.FromXYZ(Depth1 / 2, 0, Width1 / 2);
            coordinates[2] = DPoint3d.FromXYZ(Depth1 / 2, 0, -Width1 / 2);
            coordinates[3] = DPoint3d.FromXYZ(-Depth1 / 2, 0, -Width1 / 2);                

            #endregion

            #region create the lines
            // The rotation is built from zero degrees, so the transform below leaves the outline
            // as drawn.
            DMatrix3d temMatrix = new DMatrix3d();
            double ang = Angle.DegreesToRadians(0);
            Angle ang1 = Angle.FromRadians(ang);       

            linesCollection[0] = _app.CreateLineElement(coordinates[0], coordinates[1]);
            linesCollection[1] = _app.CreateLineElement(coordinates[1], coordinates[2]);
            linesCollection[2] = _app.CreateLineElement(coordinates[2], coordinates[3]);
            linesCollection[3] = _app.CreateLineElement(coordinates[3], coordinates[0]);
            temMatrix.InitRotation(2, -ang1);
            DamperHolder = _app.CreateComplexShapeElement(linesCollection, 0);
            elements.Add(DamperHolder);                
            #endregion

            _app.TranslateElement(elements, temMatrix, DPoint3d.Zero);
            
            return elements;
        }

        public override void Setup()
        {
            base.Setup();

            // Taken by list position 0, the port the constructor added.
            mainPort = _ports[0] as RectangularGasPort;

            if (!_initialized)
            {
                _initialized = true;
            }

            //Get Fitting Defaults
            damperWidth = _bmECObject.GetDoubleValue("MAIN_WIDTH");
            damperDepth = _bmECObject.GetDoubleValue("MAIN_HEIGHT");
            damperAngle = _bmECObject.GetDoubleValue("BLADE_ANGLE");

            DVector3d up = DVector3d.FromXYZ(0, 0, 1);

            //Assume main end is at (0, 0, 0) with a reference direction of (0, 0, 1)
            mainPort.ID = 1;
            mainPort.Name = "MAIN_PORT";
            // Placed at the origin facing −X with +Z up, and sized to the damper's width and
            // height.
            mainPort.Location = DPoint3d.FromXYZ(0, 0, 0);
            mainPort.Orientation = up;
            mainPort.Direction = DVector3d.FromXYZ(-1, 0, 0);
            mainPort.Width = damperWidth;
            mainPort.Height = damperDepth;
            mainPort.isFixedEndprep = true;

            // Each port is cast to RectangularGasPort and gets a placement point flagged as a
            // port.
            foreach (RectangularGasPort port in _ports)
            {
                PlacementPoint placementPoint = new PlacementPoint(port);
                placementPoint.IsPort = true;
                _placementPoints.Add(placementPoint);
            }
        }
        #endregion
    }
}
