/*
 * Builds a rectangular HVAC duct fitting with a straight path from the main port to the run port
 * and two curved branches, one bending toward -Z and one toward +Z. The constructor creates four
 * ports. Setup reads the dimensions from the EC object, clamps the angles, equalises the widths,
 * and places the ports and their placement points. Create3DElements draws a closed side profile in
 * the XZ plane from arcs and lines. Where that profile would not meet, it lengthens the fitting or
 * widens a branch angle, stores the change and rebuilds; it then projects the profile across the
 * shared width. CreateInsulation inflates the dimension fields and reruns Create3DElements with a
 * flag that skips Setup, end preps, centre lines and further insulation.
 */
using System;
using System.Collections.Generic;
using Bentley.Geometry;
using Bentley.Building.Mechanical.Components;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
    {
    /// <summary>
    /// The geometry assumes the main port is at the origin facing -X and the run port is at x =
    /// length. Branch1 bends about a centre at z = -(mainheight/2 + branch1radius), and branch2
    /// bends about a centre at z = +(mainheight/2 + branch2radius).
    /// </summary>
    public class RectangularNested : HvacComponent
        {
        private bool _initialized = false;


        /// <summary>
        /// This is the straight distance from the main face at x = 0 to the run face.
        /// Create3DElements may grow it and write it back to LENGTH.
        /// </summary>
        private double length;
        private double mainheight;
        private double mainwidth;
        private double runheight;
        private double runwidth;
        private double branch1height;
        private double branch1width;
        /// <summary>
        /// The angle is held in degrees until Setup converts it to radians; every geometry formula
        /// below expects radians.
        /// </summary>
        private double branch1angle;
        /// <summary>
        /// This is the radius of the branch's inner bend edge. The outer edge uses radius + height
        /// about the same centre.
        /// </summary>
        private double branch1radius;
        private double branch2height;
        private double branch2width;
        private double branch2angle;
        private double branch2radius;

        /// <summary>
        /// Shared scratch value holding the distance from z = 0 to the current branch's bend centre
        /// (mainheight/2 + radius). Each block that uses it recomputes it first.
        /// </summary>
        private double distanceToLocalOrigin;
        private double padding;
        /// <summary>
        /// This flag is true only while CreateInsulation runs Create3DElements. It stops Setup from
        /// reloading the inflated dimensions and suppresses end preps, centre lines and nested
        /// insulation.
        /// </summary>
        private bool creatingInsulation;
        private string endtype;

        private double mainConnectionLength;
        private double runConnectionLength;
        private double branch1ConnectionLength;
        private double branch2ConnectionLength;

        /// <summary>
        /// Setup rebinds these fields from _ports by position. CreateCenterLine and
        /// Create3DElements dereference them directly, so Setup must have run first.
        /// </summary>
        protected RectangularGasPort mainPort;
        protected RectangularGasPort runPort;
        protected RectangularGasPort branch1Port;
        protected RectangularGasPort branch2Port;

        public RectangularNested()
            {
            _discipline = 0;

            //creating 4 ports for elbows
            mainPort = new RectangularGasPort();
            // The IDs and the add order below fix each port's index in _ports (main 0, run 1,
            // branch1 2, branch2 3), which Setup and Create3DElements rely on.
            mainPort.ID = 1;
            mainPort.Name = "MAIN_PORT";

            runPort = new RectangularGasPort();
            runPort.ID = 2;
            runPort.Name = "RUN_PORT";

            branch1Port = new RectangularGasPort();
            branch1Port.ID = 3;
            branch1Port.Name = "BRANCH1_PORT";            

            branch2Port = new RectangularGasPort();
            branch2Port.ID = 4;
            branch2Port.Name = "BRANCH2_PORT";

            _ports.Add(mainPort);            
            _ports.Add(runPort);
            _ports.Add(branch1Port);
            _ports.Add(branch2Port);
            }

        /// <summary>
        /// Validate properites in attributes to ensure component can be built
        /// </summary>
        public void ValidateProperties()
            {
            // Angles are still in degrees here. Any value outside (0, 90] becomes 90 in both the
            // field and the stored property, so later Setup calls read the clamped value; for
            // example, 120 or -15 become 90 while 90 is kept.
            if (branch1angle > 90 || branch1angle <= 0)
                {
                //limiting angle to 90 so model will not fail
                branch1angle = 90;
                _bmECObject.SetDoubleValue("BRANCH1_ANGLE", branch1angle);
                }
            if (branch2angle > 90 || branch2angle <= 0)
                {
                //limiting angle to 90 so model will not fail
                branch2angle = 90;
                _bmECObject.SetDoubleValue("BRANCH2_ANGLE", branch2angle);
                }
            // The profile is projected once by mainwidth, so every port must share that width. Any
            // mismatch is overwritten with mainwidth in both the fields and the stored properties.
            if ( (mainwidth != runwidth) || (mainwidth != branch1width) || (mainwidth != branch2width) )
                {
                //setting the width of each port equal to each other befor creating the 3d geometry
                _bmECObject.SetDoubleValue("RUN_WIDTH", mainwidth);
                _bmECObject.SetDoubleValue("BRANCH1_WIDTH", mainwidth);
                _bmECObject.SetDoubleValue("BRANCH2_WIDTH", mainwidth);
                runwidth = mainwidth;
                branch1width = mainwidth;
                branch2width = mainwidth;
                }
            }
        /// <summary>
        /// Setup the ECProperties on the Component.  Get ECProperties, setup ports, setup place points, etc.
        /// </summary>
        public override void Setup()
            {
            if (_initialized == false)
                {
                _initialized = true;
                }
            // The base setup runs before the port fields are rebound, and the rebinding reads
            // _ports by index.
            base.Setup();

            mainPort = _ports[0] as RectangularGasPort;
            // The run and branch fields are rebound only when exactly four ports are present;
            // otherwise they keep their earlier references.
            if (_ports.Count == 4)
                {
                runPort = _ports[1] as RectangularGasPort;
                branch1Port = _ports[2] as RectangularGasPort;
                branch2Port = _ports[3] as RectangularGasPort;
                }
            // Every call rereads all dimensions, which discards in-memory changes such as the
            // insulation inflation. Only values written back through SetDoubleValue survive a
            // rebuild.
            length = _bmECObject.GetDoubleValue("LENGTH");
            mainheight = _bmECObject.GetDoubleValue("MAIN_HEIGHT");
            mainwidth = _bmECObject.GetDoubleValue("MAIN_WIDTH");
            runheight = _bmECObject.GetDoubleValue("RUN_HEIGHT");
            runwidth = _bmECObject.GetDoubleValue("RUN_WIDTH");
            endtype = _bmECObject.GetStringValue("END_TYPE");
            mainConnectionLength = _bmECObject.GetDoubleValue("MAIN_CONNECTION_LENGTH");
            runConnectionLength = _bmECObject.GetDoubleValue("RUN_CONNECTION_LENGTH");

            branch1height = _bmECObject.GetDoubleValue("BRANCH1_HEIGHT");
            branch1width = _bmECObject.GetDoubleValue("BRANCH1_WIDTH");
            branch1angle = _bmECObject.GetDoubleValue("BRANCH1_ANGLE");
            branch1radius = _bmECObject.GetDoubleValue("BRANCH1_RADIUS");
            branch1ConnectionLength = _bmECObject.GetDoubleValue("BRANCH1_CONNECTION_LENGTH");

            branch2height = _bmECObject.GetDoubleValue("BRANCH2_HEIGHT");
            branch2width = _bmECObject.GetDoubleValue("BRANCH2_WIDTH");
            branch2angle = _bmECObject.GetDoubleValue("BRANCH2_ANGLE");
            branch2radius = _bmECObject.GetDoubleValue("BRANCH2_RADIUS");
            branch2ConnectionLength = _bmECObject.GetDoubleValue("BRANCH2_CONNECTION_LENGTH");

            // Validation must come before the radian conversion because its limits are in degrees.
            ValidateProperties();

            // For example, 45 degrees becomes about 0.785 radians.
            branch1angle *= (System.Math.PI / 180);
            branch2angle *= (System.Math.PI / 180);

            creatingInsulation = false;
            //if someone has a very small thickness then the insulation volume will be negative due to rounding errors
            padding = 0.0001;

            DVector3d defaultOrientation = DVector3d.FromXYZ(0, 0, 1);
            if (mainPort != null)
                {
                mainPort.Location = DPoint3d.FromXYZ(0, 0, 0);
                mainPort.Orientation = defaultOrientation;
                mainPort.Direction = DVector3d.FromXYZ(-1, 0, 0);
                mainPort.Width = mainwidth;
                mainPort.Height = mainheight;
                }
            if (runPort != null)
                {
                runPort.Location = DPoint3d.FromXYZ(length, 0, 0);
                runPort.Orientation = defaultOrientation;
                runPort.Direction = DVector3d.FromXYZ(1, 0, 0);
                runPort.Width = runwidth;
                runPort.Height = runheight;
                }

            if (branch1Port != null)
                {
                // The port sits at the middle of the branch end, radius + height/2 from the bend
                // centre (0, 0, -distanceToLocalOrigin). Since sin(π−a) = sin a and −cos(π−a) =
                // cos a, the port is d·sin a along X and d·cos a above that centre. Example:
                // mainheight 10, radius 5, height 10 and angle 90° give a centre at z −10 and d =
                // 10, so the port is at (10, 0, −10) facing (0, 0, −1).
                distanceToLocalOrigin = (mainheight / 2) + branch1radius;
                double distToPortFromLocalOrigin = branch1radius + (branch1height / 2);                                
                branch1Port.Location = DPoint3d.FromXYZ(distToPortFromLocalOrigin * System.Math.Sin(System.Math.PI - branch1angle), 0, -distToPortFromLocalOrigin * System.Math.Cos(System.Math.PI - branch1angle) - distanceToLocalOrigin);
                                
                branch1Port.Orientation = defaultOrientation;
                branch1Port.Direction = DVector3d.FromXYZ(System.Math.Cos(branch1angle), 0, -System.Math.Sin(branch1angle));
                branch1Port.Width = branch1width;
                branch1Port.Height = branch1height;
                }
            if (branch2Port != null)
                {
                // This mirrors branch1 about z = 0. The centre is at +distanceToLocalOrigin and
                // the port lies d·cos a below it, so at 90° the port faces +Z.
                distanceToLocalOrigin = (mainheight / 2) + branch2radius;                
                double distToPortFromLocalOrigin = branch2radius + (branch2height / 2);
                branch2Port.Location = DPoint3d.FromXYZ(distToPortFromLocalOrigin * System.Math.Sin(branch2angle), 0, -distToPortFromLocalOrigin * System.Math.Cos(branch2angle) + distanceToLocalOrigin);
                
                branch2Port.Orientation = defaultOrientation;
                
                branch2Port.Direction = DVector3d.FromXYZ(System.Math.Cos(branch2angle), 0, System.Math.Sin(branch2angle));
                branch2Port.Width = branch2width;
                branch2Port.Height = branch2height;
                }            

            //set up placement points. event handlers in Hvac Component class
            foreach (RectangularGasPort port in _ports)
                {
                // Each Setup call appends one port-based placement point per port.
                PlacementPoint pp = new PlacementPoint(port);
                pp.IsPort = true;
                _placementPoints.Add(pp);
                }
            }
        /// <summary>
        /// Creates the center line elboow geometry.
        /// </summary>
        /// <returns></returns>
        public List<ElementHolder> CreateCenterLine()
            {
            var returnList = new List<ElementHolder>();

            // The centre line of the straight path runs from the main port to the run port.
            returnList.Add(_app.CreateLineElement(mainPort.Location, runPort.Location));

            // Each branch arc starts a quarter of mainheight off the main port, takes the branch's
            // bend centre as its middle point and ends at that branch's port.
            var mainCPoint1 = DPoint3d.FromXYZ(mainPort.Location.X, mainPort.Location.Y, mainPort.Location.Z - (mainheight / 2 + branch1radius));
            var mainCPoint2 = DPoint3d.FromXYZ(mainPort.Location.X, mainPort.Location.Y, mainPort.Location.Z - (mainheight / 4));
            returnList.Add(_app.CreateArcElement(mainCPoint2, mainCPoint1, branch1Port.Location));
            mainCPoint1 = DPoint3d.FromXYZ(mainPort.Location.X, mainPort.Location.Y, mainPort.Location.Z + (mainheight / 2 + branch2radius));
            mainCPoint2 = DPoint3d.FromXYZ(mainPort.Location.X, mainPort.Location.Y, mainPort.Location.Z + (mainheight / 4));
            returnList.Add(_app.CreateArcElement(mainCPoint2, mainCPoint1, branch2Port.Location));
            if (returnList != null)
                SetTypeAndSymbology(ref returnList, BMdGraphicsType.SYMBOLOGY_SHOW_CENTERLINE);

            return returnList;
            }

        public override List<ElementHolder> CreateInsulation()
            {

            // Each height and width grows by the thickness on both sides, and each bend radius
            // shrinks by one thickness. The bend centre therefore stays put while both curved
            // edges move outward. Example: thickness 1 turns mainheight 10 into 12 and
            // branch1radius 5 into 4, so the centre stays at z = −(6 + 4) = −10.
            var returnList = new List<ElementHolder>();

            //setting "dimensions" to their altered value. this is only done when creating insulation
            mainheight += 2 * _insulationThickness;
            mainwidth += 2 * _insulationThickness;
            runheight += 2 * _insulationThickness;
            runwidth += 2 * _insulationThickness;
            branch1height += 2 * _insulationThickness;
            branch1width += 2 * _insulationThickness;
            branch1radius -= _insulationThickness;
            branch2height += 2 * _insulationThickness;
            branch2width += 2 * _insulationThickness;
            branch2radius -= _insulationThickness;
            creatingInsulation = true;
            // With the flag set, Create3DElements keeps these inflated values instead of reloading
            // them through Setup.
            returnList.AddRange(Create3DElements());
            creatingInsulation = false;
            if (returnList != null)
                SetTypeAndSymbology(ref returnList, BMdGraphicsType.SYMBOLOGY_INSULATION);
            // With the thickness cleared, a later Create3DElements adds no insulation unless the
            // thickness is set again.
            _insulationThickness = 0;
            return returnList;
            }

        public override List<ElementHolder> Create3DElements()
            {
            // The total is reset because CalculateOutsideSurfaceArea is fed again on every build,
            // including the recursive restarts.
            surfaceArea = 0;

            var returnList = new List<ElementHolder>();
            ElementHolder[] elementArray = new ElementHolder[10];            



            // During an insulation pass Setup is skipped, so the inflated fields and radian angles
            // from the earlier pass are used as they are.
            if (!creatingInsulation)
                Setup();

            // The profile lies in the plane y = −mainwidth/2 and is later projected along +Y by
            // mainwidth, which centres the body on y = 0.
            double distance = -1 * mainwidth / 2;            

            DPoint3d[] pointArray = new DPoint3d[14];
            distanceToLocalOrigin = (mainheight / 2) + branch1radius;            
            // Points [0] and [13] sit padding behind the main face, so the main end closes
            // slightly past x = 0.
            pointArray[0] = DPoint3d.FromXYZ(-padding, distance, -mainheight / 2);
            // Points [1] and [4] are the branch1 bend centre. [2] is the inner edge end at
            // branch1radius and [3] the outer edge end at branch1radius + branch1height, both at
            // the branch angle measured from +Z.
            pointArray[1] = DPoint3d.FromXYZ(0, distance, -distanceToLocalOrigin);
            
            pointArray[2] = DPoint3d.FromXYZ(branch1radius * System.Math.Sin(System.Math.PI - branch1angle), distance, -branch1radius * System.Math.Cos(System.Math.PI - branch1angle) - distanceToLocalOrigin);
            double dist = branch1radius + branch1height;
            pointArray[3] = DPoint3d.FromXYZ(dist * System.Math.Sin(System.Math.PI - branch1angle), distance, -dist * System.Math.Cos(System.Math.PI - branch1angle) - distanceToLocalOrigin);
            pointArray[4] = DPoint3d.FromXYZ(0, distance, -distanceToLocalOrigin);
            pointArray[5] = DPoint3d.FromXYZ(0, distance, -runheight / 2);
            pointArray[6] = DPoint3d.FromXYZ(length, distance, -runheight / 2);
            DPoint3d out0 = new DPoint3d();
            ElementHolder[] intersect = new ElementHolder[2];
            // The outer arc (radius dist about [4]) is intersected with the run's bottom line at z
            // = −runheight/2. When PathIntersect returns 0, out0 replaces [5] so the outer bend
            // meets the run edge. Example: mainheight and runheight 10, radius 5 and height 10
            // give a centre z of −10 and dist 15, so [5].x = √(15² − 5²) ≈ 14.14.
            intersect[0] = _app.CreateArcElement(DPoint3d.FromXYZ(dist, distance, -distanceToLocalOrigin), pointArray[4], DPoint3d.FromXYZ(0, distance, dist - distanceToLocalOrigin));
            intersect[1] = _app.CreateLineElement(pointArray[5], DPoint3d.FromXYZ(dist, pointArray[6].y, pointArray[6].z));
            if( _app.PathIntersect(ref out0, intersect[0], intersect[1], 5) == 0)
                {
                pointArray[5] = out0;
                }


            // If the meeting point lies past the run face, the fitting is lengthened to reach it,
            // the new LENGTH is stored, and [6] and the run port move with it. With the numbers
            // above, a length of 12 becomes about 14.14.
            if (pointArray[5].x > length)
                {
                length = pointArray[5].x;
                _bmECObject.SetDoubleValue("LENGTH", length);

                pointArray[6] = DPoint3d.FromXYZ(length, pointArray[6].y, pointArray[6].z);
                runPort.Location = DPoint3d.FromXYZ(length, 0, 0);
                }

            // dif is the angle at the bend centre between straight up, toward the main port's
            // centre, and the meeting point [5]; in the example it is about 70.5°.
            double x = mainPort.Location.x;
            double z = mainPort.Location.z;
            DPoint3d check0 = DPoint3d.FromXYZ(x, distance, z);
            DVector3d distVecA = DVector3d.FromXYZ(check0.x - pointArray[1].x, check0.y - pointArray[1].y, check0.z - pointArray[1].z);            
            DVector3d distVecB = DVector3d.FromXYZ(pointArray[5].x - pointArray[1].x, pointArray[5].y - pointArray[1].y, pointArray[5].z - pointArray[1].z);
            distVecA.NormalizeInPlace();
            distVecB.NormalizeInPlace();
            Angle dif = distVecA.AngleTo(ref distVecB);
            // When the branch angle is below dif and dif + 0.001° still fits within 90°, the angle
            // is raised to just past dif, stored, and the whole build restarts. In the example,
            // 45° becomes about 70.53°. Outside insulation the restart reloads through Setup, so
            // the stored property carries the change.
            if (branch1angle < dif.Radians && dif.Degrees + 0.001 <= 90)
                {
                //changing the angle in case the select angle cannot create a valid model
                _bmECObject.SetDoubleValue("BRANCH1_ANGLE", dif.Degrees + 0.001);
                branch1angle = (dif.Degrees + 0.001) * (System.Math.PI / 180);
                return Create3DElements();
                }
            //setting remaining points to proper location
            pointArray[7] = DPoint3d.FromXYZ(length, distance, runheight / 2);
            pointArray[8] = DPoint3d.FromXYZ(0, distance, runheight / 2);

            // Branch2 repeats the branch1 steps mirrored: its centre [9] is above the main, and
            // [10] is the outer edge end at branch2radius + branch2height.
            distanceToLocalOrigin = (mainheight / 2) + branch2radius;
            double dist2 = branch2radius + branch2height;
            pointArray[9] = DPoint3d.FromXYZ(0, distance, distanceToLocalOrigin);                       
            pointArray[10] = DPoint3d.FromXYZ(dist2 * System.Math.Sin(branch2angle), distance, -dist2 * System.Math.Cos(branch2angle) + distanceToLocalOrigin);

            DPoint3d out1 = new DPoint3d();
            ElementHolder[] intersect2 = new ElementHolder[2];
            // The run's top line is intersected with branch2's outer arc; when the call returns 0,
            // [8] moves to the point where they meet.
            intersect2[0] = _app.CreateLineElement(DPoint3d.FromXYZ(dist2, pointArray[7].y, pointArray[7].z), pointArray[8]);
            intersect2[1] = _app.CreateArcElement(DPoint3d.FromXYZ(0, distance, distanceToLocalOrigin - dist2), pointArray[9], DPoint3d.FromXYZ(dist2, distance, distanceToLocalOrigin));
            if (_app.PathIntersect(ref out1, intersect2[1], intersect2[0], 5) == 0)
                {
                pointArray[8] = out1;
                }


            // Both [6] and [7] move here because the run face is a vertical edge at x = length.
            if (pointArray[8].x > length)
                {
                length = pointArray[8].x;
                _bmECObject.SetDoubleValue("LENGTH", length);

                pointArray[6] = DPoint3d.FromXYZ(length, pointArray[6].y, pointArray[6].z);
                pointArray[7] = DPoint3d.FromXYZ(length, pointArray[7].y, pointArray[7].z);
                runPort.Location = DPoint3d.FromXYZ(length, 0, 0);
                }

            //calculate the angle to see if it's greater than the selected angle
            DVector3d distVecC = DVector3d.FromXYZ(check0.x - pointArray[9].x, check0.y - pointArray[9].y, check0.z - pointArray[9].z);                        
            DVector3d distVecD = DVector3d.FromXYZ(pointArray[8].x - pointArray[9].x, pointArray[8].y - pointArray[9].y, pointArray[8].z - pointArray[9].z);
            distVecC.NormalizeInPlace();
            distVecD.NormalizeInPlace();
            Angle dif2 = distVecC.AngleTo(ref distVecD);
            // Same rule as branch1: a too-small angle is raised just past dif2, stored, and the
            // build restarts.
            if (branch2angle < dif2.Radians && dif2.Degrees + .001 <= 90)
                {
                _bmECObject.SetDoubleValue("BRANCH2_ANGLE", dif2.Degrees+.001);
                branch2angle = (dif2.Degrees + .001) * (System.Math.PI / 180);
                return Create3DElements();
                }
            //setting remaining points
            pointArray[11] = DPoint3d.FromXYZ(branch2radius * System.Math.Sin(branch2angle), distance, -branch2radius * System.Math.Cos(branch2angle) + distanceToLocalOrigin);
            pointArray[12] = DPoint3d.FromXYZ(0, distance, distanceToLocalOrigin);
            pointArray[13] = DPoint3d.FromXYZ(-padding, distance, mainheight / 2);


            //create the area for the complex shape
            elementArray[0] = _app.CreateArcElement(pointArray[0], pointArray[1], pointArray[2]);
            elementArray[1] = _app.CreateLineElement(pointArray[2], pointArray[3]);
            elementArray[2] = _app.CreateArcElement(pointArray[3], pointArray[4], pointArray[5]);
            elementArray[3] = _app.CreateLineElement(pointArray[5], pointArray[6]);
            elementArray[4] = _app.CreateLineElement(pointArray[6], pointArray[7]);
            elementArray[5] = _app.CreateLineElement(pointArray[7], pointArray[8]);
            elementArray[6] = _app.CreateArcElement(pointArray[8], pointArray[9], pointArray[10]);
            elementArray[7] = _app.CreateLineElement(pointArray[10], pointArray[11]);
            elementArray[8] = _app.CreateArcElement(pointArray[11], pointArray[12], pointArray[13]);
            elementArray[9] = _app.CreateLineElement(pointArray[13], pointArray[0]);

            ElementHolder closedShape = _app.CreateComplexShapeElement(elementArray, 0);            

            BMGatheredElement gathered = _app.CreateGatheredElement();
            gathered.isHVAC = true;
            // The array holds one location per port and is sized for the four ports the
            // constructor adds.
            DPoint3d[] locations = new DPoint3d[4];
            int count = 0;
            foreach (RectangularGasPort port in _ports)
                {
                locations[count++] = port.Location;
                }
            //adding the surfaces, removing the face vertices if a port connects to that surface
            gathered.AddProjectedSurfaceWithFaceRemoval(closedShape, locations, BMdGraphicsType.SYMBOLOGY_3D, BMdComponentType.Elbow, mainwidth, DPoint3d.FromXYZ(0, 1, 0));
            returnList.Add(gathered.Create());
            //calculating surface area. positive
            CalculateOutsideSurfaceArea(gathered.SurfaceArea);
            if (returnList != null)
                SetTypeAndSymbology(ref returnList, BMdGraphicsType.SYMBOLOGY_3D);

            //create end preps if not creating insulation
            if (!creatingInsulation)
                returnList.AddRange(CreateHvacEndPreps());

            //add centerlines if they are requested
            if (!creatingInsulation && _addcenterline)
                returnList.AddRange(CreateCenterLine());

            //create insulation, if wanted
            if (!creatingInsulation && _insulationThickness != 0)
                returnList.AddRange(CreateInsulation());

            return returnList;
            }
        }
    }
