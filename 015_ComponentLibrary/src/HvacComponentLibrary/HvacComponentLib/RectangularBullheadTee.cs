using System;
using System.Collections.Generic;

using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    public class RectangularBullheadTee : HvacComponent
    {
        #region Private members
        protected RectangularGasPort mainPort; protected RectangularGasPort runPort; protected RectangularGasPort branchPort;

        private bool _initialized;
        private bool creatingInsulation;
        private double length;
        private double mainheight;
        private double width;
        private double angle;
        private double mainConnectionLength;
        private double runConnectionLength;
        private double branchlength;
        private double branchheight;
        private double branchoffset;
        private double branchConnectionLength;
        #endregion
        #region Construction
        public RectangularBullheadTee()
        {
            _discipline = 0; // HVAC

            mainPort = new RectangularGasPort();
            mainPort.ID = 1;
            mainPort.Name = "MAIN_PORT";

            runPort = new RectangularGasPort();
            runPort.ID = 2;
            runPort.Name = "RUN_PORT";

            branchPort = new RectangularGasPort();
            branchPort.ID = 3;
            branchPort.Name = "BRANCH_PORT";

            _ports.Add(mainPort);
            _ports.Add(runPort);
            _ports.Add(branchPort);
        }
        #endregion

        #region Public methods...
        //	This function validates all the properties of the Bullhead Tee.
        public void ValidateProperties()
        {
            double minHeight = 1.0;
            double minWidth = 1.0;
            double minConnLength = 1.0;
            double minConnAngle = 30.0;
            double maxConnAngle = 90.0;
            double minConnOff = 0.0; // Since the connection length is a fixed amount, the connection offsets can be 0
            double minbranchlength = 0.0;
            double minbranchOffset = 0.0;
            double maxbranchOffset = 0.0;


            double ins_thickness = _insulationThickness;
            double epislon = 0.0; // Used to round up to get a valid length!

            // Each clamp writes the corrected value back to the ECObject, so the stored properties
            // match the geometry drawn.
            if (mainheight < minHeight)    // Can not have a height of 0 as that will error in the creating elements code...
            {
                mainheight = minHeight;
                _bmECObject.SetDoubleValue("MAIN_HEIGHT", mainheight);
            }

            if (width < minWidth)      // Can not have a width of 0 as that will error in the creating elements code...
            {
                width = minWidth;
                _bmECObject.SetDoubleValue("WIDTH", width);
            }

            if (mainConnectionLength < minConnOff)       // The mainline connection length can not be less than 0...
            {
                mainConnectionLength = minConnOff;
                _bmECObject.SetDoubleValue("MAIN_CONNECTION_LENGTH", mainConnectionLength);
            }

            if (runConnectionLength < minConnOff)        // The run connection length can not be less than 0...
            {
                runConnectionLength = minConnOff;
                _bmECObject.SetDoubleValue("RUN_CONNECTION_LENGTH", runConnectionLength);
            }      

            if (branchheight < minHeight)    // Can not have aheight of 0 as that will error in the creating elements code...
            {
                branchheight = minHeight;
                _bmECObject.SetDoubleValue("BRANCH_HEIGHT", branchheight);
            }

            if (branchConnectionLength < minConnOff)           // The branch connection length can not be less than 0...
            {
                branchConnectionLength = minConnOff;
                _bmECObject.SetDoubleValue("BRANCH_CONNECTION_LENGTH", branchConnectionLength);
            }

            if (angle < minConnAngle)        // The main to branch angle can not be less than 30...
            {
                angle = minConnAngle;
                _bmECObject.SetDoubleValue("ANGLE", angle);
            }

            if (angle > maxConnAngle)        // The mainline to branch angle can not go beyond 90
            {
                angle = maxConnAngle;
                _bmECObject.SetDoubleValue("ANGLE", angle);
            }

            // cos(90 - angle) equals sin(angle): 1.0 at 90 degrees and 0.5 at 30 degrees. Below 90
            // degrees the epsilon pushes clamped values just inside their limits.
            double rad = Math.Cos(Bentley.Geometry.Angle.DegreesToRadians(90.0 - angle));

            if (rad < 1.0)
            {
                epislon = 0.001;
            }

            // Example: angle 30 and insulation 0.5 give (1 + 1) / 0.5 = 4.0, so a shorter length
            // is raised to 4.001.
            minConnLength = (minHeight + ins_thickness * 2) / rad;    // To avoid crossing of the lines at the corner, The connection length shouldn't less than this minimum length expression.

            if (length < minConnLength)   //   The connection length can not lese than x if the length set is less x
            {
                length = minConnLength + epislon;
                _bmECObject.SetDoubleValue("LENGTH", length);
            }

            // Example: main height 10, branch height 6 and angle 90 give xDistance 5 and a minimum
            // branch length of 5 / 1 + 1 = 6. This uses branchheight before the clamp below can
            // lower it.
            double xDistance = mainheight / 2 + branchheight / 2 * Math.Cos(angle * Math.PI / 180);
            minbranchlength = (1 / Math.Sin(angle * Math.PI / 180) * xDistance) + 1;
            if (branchlength < minbranchlength)             // Minimum branchlength should be greater than branchheight because the slots are removed.
            {
                branchlength = minbranchlength + epislon;   
                _bmECObject.SetDoubleValue("BRANCH_LENGTH", branchlength); 
            }

            // Keeps the branch footprint on the main top, which is branchheight / sin(angle) long,
            // within length.
            if (branchheight > (length - 2 * epislon) * Math.Sin(angle * Math.PI / 180))          // The branch height can not exceed the length.
            {
                branchheight = (length - 2 * epislon) * Math.Sin(angle * Math.PI / 180);
                _bmECObject.SetDoubleValue("BRANCH_HEIGHT", branchheight);
            }

            // Half the branch footprint along the main top. Example: branch height 6 at 30 degrees
            // gives 6 / 2 / 0.5 = 6.
            minbranchOffset = (branchheight / 2 / Math.Sin(angle * Math.PI / 180));

            if (branchoffset < minbranchOffset)                     // The branch offset can not lese than minimum start offset
            {
                branchoffset = minbranchOffset + epislon;
                _bmECObject.SetDoubleValue("BRANCH_OFFSET", branchoffset);
            }

            // When length is less than twice the minimum offset the range is empty. The upper
            // clamp runs last, so it wins.
            maxbranchOffset = length - minbranchOffset;

            if (branchoffset > maxbranchOffset)                    // The branch offset can not exceed maximum end offset
            {
                branchoffset = maxbranchOffset - epislon;
                _bmECObject.SetDoubleValue("BRANCH_OFFSET", branchoffset);
            }
        }
        #endregion
        #region HVAC
        // This function is called before an element is created, sets the member variables...
        public override void Setup()
        {
            if (_initialized == false)
            {
                _initialized = true;
            }

            base.Setup();              //resets port collection...


            // base.Setup resets the port collection, so the fields are rebound by index. This
            // relies on the constructor adding main, run and branch in that order.
            mainPort = _ports[0] as RectangularGasPort;
            runPort = _ports[1] as RectangularGasPort;
            branchPort = _ports[2] as RectangularGasPort;


            length = _bmECObject.GetDoubleValue("LENGTH");
            mainheight = _bmECObject.GetDoubleValue("MAIN_HEIGHT");
            width = _bmECObject.GetDoubleValue("WIDTH");
            mainConnectionLength = _bmECObject.GetDoubleValue("MAIN_CONNECTION_LENGTH");
            runConnectionLength = _bmECObject.GetDoubleValue("RUN_CONNECTION_LENGTH");
            angle = _bmECObject.GetDoubleValue("ANGLE");
            branchheight = _bmECObject.GetDoubleValue("BRANCH_HEIGHT");
            branchlength = _bmECObject.GetDoubleValue("BRANCH_LENGTH");
            branchoffset = _bmECObject.GetDoubleValue("BRANCH_OFFSET");
            branchConnectionLength = _bmECObject.GetDoubleValue("BRANCH_CONNECTION_LENGTH");

            ValidateProperties();
            // ValidateProperties works in degrees, so this conversion must come after it. The
            // angle is reloaded from ANGLE on every Setup, so the radians value is never converted
            // twice.
            angle = angle * Math.PI / 180.0;                      //Change the deg to radians for easy computations...

            creatingInsulation = false;


            // Rectangular Outlet Location...
            DVector3d ortVector = DVector3d.FromXYZ(0.0, 0.0, 1.0);
            DVector3d dirVector = DVector3d.FromXYZ(0.0, 0.0, 0.0);
            DPoint3d  location = DPoint3d.FromXYZ(0.0, 0.0, 0.0);


            BMCursor cursor = new BMCursor();


            if (mainPort != null)                // mainPort orientation and size...
            {
                mainPort.Location = DPoint3d.FromXYZ(0.0, 0.0, 0.0);      //Constant...
                mainPort.Orientation = ortVector;
                mainPort.Direction = DVector3d.FromXYZ(-1.0, 0.0, 0.0);   //Constant...
                mainPort.Height = mainheight;
                mainPort.Width = width;
            }

            if (runPort != null)               // runPort orientation and size...
            {
                runPort.Location = DPoint3d.FromXYZ(length, 0.0, 0.0);     //Contstant...
                runPort.Orientation = ortVector;
                runPort.Direction = DVector3d.FromXYZ(1.0, 0.0, 0.0);      //Constant...
                runPort.Height = mainheight;
                runPort.Width = width;
            }

            double cosOff;
            double sinOff;

            if (branchPort != null)                 // branchPort orientation and size...
            {
                cosOff = Math.Cos(angle);
                sinOff = Math.Sin(angle);                               //Get the cos and Sin components...

                location = DPoint3d.FromXYZ(0.0, 0.0, 0.0);
                // At 90 degrees the branch port sits at (branchoffset, 0, branchlength). Smaller
                // angles lean it toward the run port.
                location.X += branchoffset + (branchlength * cosOff);
                location.Z  += branchlength * sinOff;
				
				branchPort.Location = location;
				
				cursor = new BMCursor();
                // Rotating by the negative angle about the right-hand axis turns the cursor's X
                // column from the run direction up along the branch. Column 0 is the flow
                // direction and column 2 is the port orientation.
                cursor.Rotate(BMdCursorDirection.RightHand, -angle);
				
                    // don't use orientationEx; need to get matrix column that describes direction along
                dirVector = cursor.Orientation.GetColumn(0);
                ortVector = cursor.Orientation.GetColumn(2);
				
                ortVector.NormalizeInPlace();
		        dirVector.NormalizeInPlace();
				
                branchPort.Orientation = ortVector;
                branchPort.Direction = dirVector;
                branchPort.Height = branchheight;
                branchPort.Width = width;
			}
			
            foreach(RectangularGasPort port in _ports)
            {
                PlacementPoint pt = new PlacementPoint(port);
                pt.IsPort = true;
                _placementPoints.Add(pt);
            }
        }
		
        // Create Center-line...
        public List<ElementHolder> CreateCenterLine()
        {
            List<ElementHolder> ehList = new List<ElementHolder>();

            ehList.Add(_app.CreateLineElement(mainPort.Location, runPort.Location));   //main line....

            // The branch centerline starts on the main axis at branchoffset, where the branch axis
            // meets it.
            DPoint3d startLocation = DPoint3d.FromXYZ(branchoffset, 0.0, 0.0);
            ehList.Add(_app.CreateLineElement(startLocation, branchPort.Location)); 

            if (ehList != null)
            {
                SetTypeAndSymbology(ref ehList, BMdGraphicsType.CenterLine);
            }
            return ehList;
        }

        // Create Insulation...
        public override List<ElementHolder> CreateInsulation()
        {
            List<ElementHolder> ehList = new List<ElementHolder>();

            // Grows each section by one insulation thickness on every side. These fields stay
            // inflated until the next Setup reloads them.
            mainheight = mainheight + (2 * _insulationThickness);      // Increasing height by twice the insulation thickness(one on top and one below bottom)
            width = width + (2 * _insulationThickness);                // Increasing width by twice the insulation thickness(one on right and one on left)
            branchheight = branchheight + (2 * _insulationThickness);  // Increasing height by twice the insulation thickness(one on top and one below bottom)   

            creatingInsulation = true;
            // Setup is skipped while creatingInsulation is true, so the inflated sizes above carry
            // into the insulation geometry instead of being reloaded from the properties.
            ehList.AddRange(Create3DElements());                       // Create hvac geometry while insulating
            creatingInsulation = false;
            
            if (ehList != null)                                        // Set type and symbology...
            {
                SetTypeAndSymbology(ref ehList, BMdGraphicsType.Insulation);
            }
            // Zeroing the thickness stops the Create3DElements call that follows from building
            // insulation a second time.
            _insulationThickness = 0.0;
            return ehList;
        }

        // Create Elements...
        public override List<ElementHolder> Create3DElements()
        {
            surfaceArea = 0.0;
            List<ElementHolder> ehList = new List<ElementHolder>();     // This list contains the elements that will be returned

            // The eight lines form one closed outline in the x-z plane at y = -width/2, walked 0,
            // 1, 7, 6, 5, 4, 3, 2 and back to 0.
            ElementHolder[] newEleHldList = new ElementHolder[8];        // This array contains untransformed geometry for the 3D shape last item array is an ehlist.

            if (creatingInsulation == false)                      // if not insulating, setup member variables with new values...
            {
                Setup();
            }   

            double w = -width/2;
            //////////////////////////////////// Storing the points in the way of "clockwise".....take x-z plane....
            DPoint3d[] ptList = new DPoint3d[8];         // This array contains the points used to create the branch shape s, 1, 2, 3, 4, 5, 6, 7...6 and 7 => s for short and normal legs

            ptList[0] = DPoint3d.FromXYZ(0.0, w, -mainheight / 2);

            ptList[1] = DPoint3d.FromXYZ(length, w, -mainheight / 2);

            ptList[2] = DPoint3d.FromXYZ(0.0, w, mainheight / 2);

            ptList[3] = DPoint3d.FromXYZ(branchoffset - branchheight / 2, w, mainheight/2);

            //need to calculate the px and pz
            double px = (branchheight / 2) * Math.Cos(Math.PI / 2 - angle);
            double pz = (branchheight / 2) * Math.Sin(Math.PI / 2 - angle);

            
            if (creatingInsulation)   //  Calculate porperly if insulation is required
            {
                DPoint3d branchPtloc = DPoint3d.FromXYZ(0.0, 0.0, 0.0);
                DVector3d branchVector = branchPort.Direction;
                DPoint3d getBLowLoc = branchPort.Location;

                branchVector.NormalizeInPlace();
                branchVector.NegateInPlace();
                branchVector.ScaleInPlace(branchConnectionLength);

                branchPtloc.X = getBLowLoc.X;
                branchPtloc.Y = getBLowLoc.Y;
                branchPtloc.Z = (branchPort.Location).Z;
                branchPtloc.AddInPlace(ref branchVector);

                ptList[4] = DPoint3d.FromXYZ(branchPtloc.x - px, w, branchPtloc.z + pz);

                ptList[5] = DPoint3d.FromXYZ(branchPtloc.x + px, w, branchPtloc.z - pz);

            }   
            else
            {
                ptList[4] = DPoint3d.FromXYZ((branchPort.Location).x - px, w, (branchPort.Location).z + pz);

                ptList[5] = DPoint3d.FromXYZ((branchPort.Location).x + px, w, (branchPort.Location).z - pz);
            }
            // increasing the lenght is blind plate top height is grater than lenght of parent.x

            if (ptList[5].X > length)                     //increasing lenght when branc length is height...
            {
                length = ptList[5].X;
                _bmECObject.SetDoubleValue("LENGTH", length);
                runPort.Location = DPoint3d.FromXYZ(length, 0.0, 0.0);

                ptList[1].X = length;
            }

            ptList[6] = DPoint3d.FromXYZ(branchoffset + branchheight / 2, w, mainheight / 2);
            ptList[7] = DPoint3d.FromXYZ(length, w, mainheight / 2);

            DPoint3d slotPoint = DPoint3d.FromXYZ(0.0, 0.0, 0.0);          // adjusting the if slot removed..,/
            DVector3d slotVector = branchPort.Direction;

            slotVector.NormalizeInPlace();
            slotVector.NegateInPlace();
            // The line from point 4 runs back along the branch, twice branchlength, far enough to
            // cross the main top line. Where it crosses, the crossing replaces point 3 so the
            // corner meets the main top exactly. A nonzero result keeps the default point.
            slotVector.ScaleInPlace(2 * branchlength);

            slotPoint.Init(ref ptList[4]);
            slotPoint.AddInPlace(ref slotVector);
            ElementHolder[] skeletonList = new ElementHolder[2];

            skeletonList[0] = _app.CreateLineElement(ptList[4], slotPoint);                          // line between branch top
            skeletonList[1] = _app.CreateLineElement(ptList[2], ptList[7]);                     // line between bypass top

            DPoint3d retPoint = DPoint3d.FromXYZ(0.0, 0.0, 0.0);
                                               // check for interstection b/w parent top and branch bot.
            if (_app.PathIntersect(ref retPoint, skeletonList[0], skeletonList[1], 5) == 0)       // since slots are removed.
            {
                ptList[3] = retPoint;                                                          // replace when there is intersection
            }

            slotPoint = DPoint3d.FromXYZ(0.0, 0.0, 0.0);              // adjusting the if slot removed..,/
            slotVector = branchPort.Direction;

            slotVector.NormalizeInPlace();
            slotVector.NegateInPlace();
            // Same check for the other branch side; the crossing replaces point 6.
            slotVector.ScaleInPlace(branchlength + 1);

            slotPoint.Init(ref ptList[5]);
            slotPoint.AddInPlace(ref slotVector);

            skeletonList[0] = _app.CreateLineElement(ptList[5], slotPoint);                          // line between branch top
            skeletonList[1] = _app.CreateLineElement(ptList[2], ptList[7]);                     // line between bypass top

            retPoint = DPoint3d.FromXYZ(0.0, 0.0, 0.0);
                                               // check for interstection b/w parent top and branch bot.
            if (_app.PathIntersect(ref retPoint, skeletonList[0], skeletonList[1], 5) == 0)       // since slots are removed.
            {
                ptList[6] = retPoint;                                                          // replace when there is intersection
            }

            newEleHldList[0] = _app.CreateLineElement(ptList[0], ptList[1]);
            newEleHldList[1] = _app.CreateLineElement(ptList[1], ptList[7]);
            newEleHldList[2] = _app.CreateLineElement(ptList[7], ptList[6]);
            newEleHldList[3] = _app.CreateLineElement(ptList[6], ptList[5]);
            newEleHldList[4] = _app.CreateLineElement(ptList[5], ptList[4]);
            newEleHldList[5] = _app.CreateLineElement(ptList[4], ptList[3]);
            newEleHldList[6] = _app.CreateLineElement(ptList[3], ptList[2]);
            newEleHldList[7] = _app.CreateLineElement(ptList[2], ptList[0]);
           
            ElementHolder shape3D = _app.CreateComplexShapeElement(newEleHldList, MsdFillType.NotFilled);   // create 3D shape.
			
			 // make gathered element and project port faces on it for figuring rectangular outlets

			BMGatheredElement gatheredElement = _app.CreateGatheredElement();   // create gathered element
			gatheredElement.isHVAC = true;
			
			// Sized for exactly the three ports added in the constructor; more ports would overrun
			// the array.
			DPoint3d[] portLocSet = new DPoint3d[3];
			int i=0;
			foreach(RectangularGasPort port in _ports)
				portLocSet[i++] = port.Location;
			
			// The outline is swept by width along +Y, from y = -width/2 to width/2. Faces at the
			// three port locations are removed to leave openings.
			gatheredElement.AddProjectedSurfaceWithFaceRemoval(shape3D, portLocSet, BMdGraphicsType.Silhouette, BMdComponentType.Dynamic, width, DPoint3d.FromXYZ(0.0,1.0,0.0));
			
            ehList.Add(gatheredElement.Create());

            CalculateOutsideSurfaceArea(gatheredElement.SurfaceArea);

            SetTypeAndSymbology(ref ehList, BMdGraphicsType.Silhouette);                               // Set type and Symbology

            if (!creatingInsulation)                                           // Code for Hvac End Preps
            {
                ehList.AddRange(CreateHvacEndPreps());
            }

            if (!creatingInsulation && _addcenterline)
            {
                ehList.AddRange(CreateCenterLine());
            }

            // CreateInsulation calls back into Create3DElements with creatingInsulation set, so
            // this branch does not recurse. End preps and the centerline are likewise drawn only
            // for the bare duct.
            if (!creatingInsulation && _insulationThickness != 0)              // Code for Hvac Insulation
            {
               ehList.AddRange(CreateInsulation());
            }
            return ehList;
        }
        #endregion
    }
}
