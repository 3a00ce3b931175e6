/*
 * Builds a drip leg from a vertical plate and a pair of rectangular blocks set at an angle near
 * its lower end. Setup reads the total length, the vertical plate's length and width and the
 * angled plate width, then splits the total length into the blocks' length and the plate
 * thickness. Create3DElements places the plate half the pipe diameter out along −X and down along
 * −Z, then moves the inherited cursor to the plate's lower end. From there it offsets each block
 * by half its width along a normalised vector built from the plate sizes and gives the two blocks
 * opposite angles. It ends with a point marker at the origin and levels and colours.
 */
using System;
using System.Collections.Generic;
using Bentley.Geometry;
using Bentley.Building.Mechanical.Components;
using OPMCommon;
using Bentley.ECObjects.Instance;

namespace Bentley.Building.Mechanical.ComponentLibrary.Supports
{
    public class DripLeg : Supports
    {
        #region private  fields
        protected double totalHeight;

        protected double TotalLength;
        protected double VerticalPlateLength;
        protected double VerticalPlateWidth;
        protected double AngledPlateWidth;

        protected DPoint3d basePoint;
        protected double AngledPlateLength;
        protected double VerticalPlateThickness;



        #endregion
        #region constructor
        public DripLeg()
        {
            _app = new BMApplication();
            _placementPoints = new List<PlacementPoint>();

        }
        #endregion
        #region override methods
        /// <summary>
        /// Create 3d elements
        /// </summary>
        /// <returns></returns>
        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> _elements = new List<ElementHolder>();
            try
                {
                    // Read 
                    Setup();
                    _app.CreateGatheredElement();
                    
                    // Define Core Solid
                    currentDirX = currentDirY = 0.0;
                    currentDirZ = 1.0;

                    // helperVector1 is +X and helperVector2 is −Z; the plate runs along
                    // helperVector2, and both blocks are given helperVector1.
                    DVector3d helperVector1 = new DVector3d();
                    helperVector1.x = 1;
                    helperVector1.y = helperVector1.z = 0;

                    DVector3d helperVector2 = new DVector3d();
                    helperVector2.x = helperVector2.y = 0;
                    helperVector2.z = -1;


                    currentLocation.x = currentLocation.y = currentLocation.z = 0.0;

                    currentDir = DVector3d.FromXYZ(currentDirX, currentDirY, -currentDirZ);


                    // The plate starts at (−d/2, 0, −d/2): x uses a literal −1, while y and z use
                    // helperVector2's components, 0 and −1.
                    currentLocation.x += ((-1) * pipeDiameter * 0.5);
                    currentLocation.y += (helperVector2.y * pipeDiameter * 0.5);
                    currentLocation.z += (helperVector2.z * pipeDiameter * 0.5); 

                

                    // angle is the angle whose cosine is the width over the plate's diagonal. For
                    // length 30 and width 40 the diagonal is 50 and angle is acos(0.8) ≈ 0.6435
                    // rad, about 36.87°.
                    double hypotenuse = Math.Abs(Math.Sqrt((VerticalPlateLength*VerticalPlateLength) + (VerticalPlateWidth * VerticalPlateWidth)));
                    double angle = Math.Acos(VerticalPlateWidth / hypotenuse);

                    Plate plate1 = new Plate(VerticalPlateLength, VerticalPlateWidth, VerticalPlateThickness, 0, currentLocation, helperVector2);
                    _elements.AddRange(plate1.Create3DElements());

                    // After the plate is placed, the cursor moves down by its length, to z = −d/2
                    // − VerticalPlateLength.
                    currentLocation.x += (helperVector2.x * VerticalPlateLength); 
                    currentLocation.y += (helperVector2.y * VerticalPlateLength);
                    currentLocation.z += (helperVector2.z * VerticalPlateLength); 

                        // vector1 is the negated point (0, −W/2, L/2), normalised: for W 40 and L
                        // 30 that is (0, 20, −15)/25 = (0, 0.8, −0.6).
                        DPoint3d point1 = new DPoint3d();                   
                        point1.x = 0;
                        point1.y = -VerticalPlateWidth * 0.5; 
                        point1.z = VerticalPlateLength * 0.5; 
                    DVector3d vector1 = new DVector3d();
                    vector1.x = -(point1.x);
                    vector1.y = -(point1.y);
                    vector1.z = -(point1.z);
                    vector1.Normalize(ref vector1);


                    RectangularBlock[] blocks = new RectangularBlock[2];
                  
                    currentDir = helperVector1.CrossProduct(ref vector1); 

                    // This half-thickness shift in x is not undone, so both blocks share it.
                    currentLocation.x += (VerticalPlateThickness * 0.5);
                    // The first block starts half its width back along vector1 from the cursor.
                    currentLocation.x -= (vector1.x * AngledPlateWidth * 0.5);
                    currentLocation.y -= (vector1.y * AngledPlateWidth * 0.5);
                    currentLocation.z -= (vector1.z * AngledPlateWidth * 0.5);  

                    blocks[0] = new RectangularBlock(AngledPlateLength, AngledPlateWidth, VerticalPlateThickness, currentLocation, helperVector1, helperVector1, angle);
                    _elements.AddRange(blocks[0].Create3DElements());

                    // This restores y and z to the plate's lower end before the second offset is
                    // applied.
                    currentLocation.x += (vector1.x * AngledPlateWidth * 0.5);
                    currentLocation.y += (vector1.y * AngledPlateWidth * 0.5);
                    currentLocation.z += (vector1.z * AngledPlateWidth * 0.5); 

                        // The second vector uses the mirrored point (0, W/2, L/2), giving (0,
                        // −0.8, −0.6) for the same sizes; that block also gets −angle.
                        point1.x = 0;
                        point1.y = VerticalPlateWidth * 0.5;
                        point1.z = VerticalPlateLength * 0.5; 

                    vector1.x = -(point1.x);
                    vector1.y = -(point1.y);
                    vector1.z = -(point1.z);
                    vector1.Normalize(ref vector1);
                    

                    currentLocation.x -= (vector1.x * AngledPlateWidth * 0.5);
                    currentLocation.y -= (vector1.y * AngledPlateWidth * 0.5);
                    currentLocation.z -= (vector1.z * AngledPlateWidth * 0.5); 

                    blocks[1] = new RectangularBlock(AngledPlateLength, AngledPlateWidth, VerticalPlateThickness, currentLocation, helperVector1, helperVector1, -angle);
                    _elements.AddRange(blocks[1].Create3DElements());


                    currentLocation = DPoint3d.FromXYZ(0.0, 0.0, 0.0);
                    ElementHolder ph = _app.CreatePointStringElement(currentLocation, DVector3d.FromXYZ(-1.0, 0.0, 0.0), DVector3d.FromXYZ(0.0, 0.0, 1.0));
                    _elements.Add(ph);


                    #region Finishing commands

                    //set levels and colors
                    SetTypeAndSymbology(ref _elements);

                    #endregion

                }
                catch (Exception eX)
                {
                }
                return _elements;
                

        }
        /// <summary>
        /// Reads the four sizes only when SetPipeDiameter succeeds; otherwise the fields keep their
        /// earlier values. Any exception is caught here.
        /// </summary>
        public override void Setup()
        {
            string instanceVariable = "";

            try
            {
                // // Retrieves the pipe diameter
                if (SetPipeDiameter())
                {
                    #region read user input
                    instanceVariable = "TOTAL_LENGTH";
                    TotalLength = _bmECObject.Instance.GetPropertyValue(instanceVariable).DoubleValue;

                    instanceVariable = "SUPPORT_PLATE_LENGTH";
                    VerticalPlateLength = _bmECObject.Instance.GetPropertyValue(instanceVariable).DoubleValue;

                    instanceVariable = "SUPPORT_PLATE_WIDTH";
                    VerticalPlateWidth = _bmECObject.Instance.GetPropertyValue(instanceVariable).DoubleValue;

                    instanceVariable = "ANGLE_PLATE_WIDTH";
                    AngledPlateWidth = _bmECObject.Instance.GetPropertyValue(instanceVariable).DoubleValue;
                    #endregion
                    #region setup dimensions

                    // The total length is split 95% to the angled blocks' length and 5% to the
                    // plate thickness: 200 gives 190 and 10.
                    AngledPlateLength = TotalLength * .95;
                    VerticalPlateThickness = TotalLength - AngledPlateLength;
                    #endregion
                }                
            }
            catch (Exception eX)
            {
            }
        }
        #endregion
    }
}
