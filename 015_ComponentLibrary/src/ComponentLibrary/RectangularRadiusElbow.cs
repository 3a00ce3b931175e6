/*
 * Builds the 3D geometry of a rectangular HVAC elbow whose inner throat follows a circular arc,
 * with optional turning vanes, a routing centerline and an insulation envelope. Setup reads the
 * size, angle, radius ratio and vane properties, lets ValidateProperties clamp them and write any
 * corrections back, converts the angle to radians and positions the main and run ports.
 * Create3DElements runs Setup and picks a profile layout, through GetBestReducingForm when the run
 * height is smaller than the main height. It then has CalculateElbowPoints compute the near-side
 * profile, mirrors that profile to the far side and lofts walls between the two. Last it appends
 * vanes, end preps, centerline and insulation. All these methods share the dimension fields, and
 * CreateInsulation widens them and sets creatingInsulation so that the nested build does not
 * reload them.
 */
using System;
using System.Collections.Generic;

using Bentley.Geometry;
using Bentley.Building.Mechanical.Components;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    #region RectangularRadiusElbow
    /// <summary>
    /// The local frame puts the main port center at the origin and the bend center at (0, 0,
    /// mainheight/2 + radius1), with the duct sides at y = ±mainwidth/2. A point at radius r from
    /// the bend center and sweep t lies at x = r sin t, z = mainheight/2 + radius1 - r cos t, and
    /// every point computation in the class follows this rule.
    /// </summary>
    public class RectangularRadiusElbow : HvacComponent
    {
        #region RectangularRadiusElbow
        private bool _initialized = false;
        #endregion

        #region Dimensions
        /// <summary>
        /// Element's Height for the main side
        /// </summary>
        private double mainheight;

        /// <summary>
        /// Element's Width for the main side
        /// </summary>
        private double mainwidth;

        /// <summary>
        /// Element's Height for the run side
        /// </summary>
        private double runheight;

        /// <summary>
        /// Element's Width for the run side
        /// </summary>
        private double runwidth;

        /// <summary>
        /// Element's bend Angle
        /// </summary>
        private double angle;

        /// <summary>
        /// The radius to diameter ratio
        /// </summary>
        private double m_rad_To_Dia;

        /// <summary>
        /// The inside radius
        /// </summary>
        private double radius1;

        /// <summary>
        /// The number of vanes. If the number of vanes is zero, we do not build vanes.
        /// </summary>
        private int numberOfVanes;

        /// <summary>
        /// The vane type. "SHORT_RADIUS","LONG_RADIUS","SHORT_ANGLE","LONG_ANGLE"
        /// </summary>
        private string vaneType;

        /// <summary>
        /// vaneSizes string. Separated by ';'
        /// </summary>
        private string vaneSizes;

        /// <summary>
        /// The distance to the bend vertex from the end ports location
        /// </summary>
        private double distanceToLocalOrigin;

        /// <summary>
        /// Are we Building Insulation Elements?
        /// </summary>
        private bool creatingInsulation = false;
        /// <summary>
        /// This is the smallest throat radius for which Create3DElements draws the inner arc; below
        /// it the profile starts at the run face, giving a sharp inner corner, and the loft indices
        /// shift by one. ValidateProperties can produce radius1 = 0: mainheight 10 with ratio 0.5
        /// gives 10 * 0.5 - 5 = 0.
        /// </summary>
        private double m_insideThroatRadiusLowLimit = 1E-3;

        /// <summary>
        /// Is it a reducer
        /// </summary>
        private bool m_reducer;
        #endregion

        #region Ports
        /// <summary>
        /// Rectangular Port at the Main end.
        /// </summary>

        protected RectangularGasPort mainPort;

        /// <summary>
        /// Setup places this port on the bend circle at the full sweep and sizes it from runwidth
        /// and runheight; CreateCenterLine ends the centerline at its location.
        /// </summary>
        protected RectangularGasPort runPort;

        #endregion

        #region Constructor
        /// <summary>
        /// Both ports go into _ports in a fixed order, main first, because Setup later takes them
        /// back by index 0 and 1.
        /// </summary>
        public RectangularRadiusElbow()
        {
            _discipline = (ushort)BMdDiscipline.Hvac;

            mainPort = new RectangularGasPort();
            mainPort.ID = 1;
            mainPort.Name = "MAIN_PORT";

            runPort = new RectangularGasPort();
            runPort.ID = 2;
            runPort.Name = "RUN_PORT";

            _ports.Add(mainPort);
            _ports.Add(runPort);



        }
        #endregion




        /// <summary>
        /// Fills profile points on the near side face (y = -mainwidth/2). Index 0 and 5 are the top
        /// and bottom of the main face, and 2 and 3 are the inner and outer ends of the run face.
        /// Cases 0 and 1 need an array of at least 6 points and case 2 at least 7; any other case
        /// leaves the array unchanged.
        /// </summary>
        private void CalculateElbowPoints(ref DPoint3d[] pPtns, int iCase)
        {
            double xVal = 0.0;
            double yVal =  -mainwidth / 2.0;
            double zVal = mainheight / 2.0;

            // In case 0, points 1 and 4 are both set to the bend center itself rather than to
            // mid-sweep points.
            if (iCase == 0)
            {
                // Reducing from a vertex below the main inlet

                //Main Inlet Points
                pPtns[0] = DPoint3d.FromXYZ(xVal, yVal, zVal);

                pPtns[5] = DPoint3d.FromXYZ(xVal, yVal, -zVal);

                //Inlet Vertex
                zVal = mainheight / 2.0 + radius1;

                pPtns[1] = DPoint3d.FromXYZ(xVal, yVal, zVal);

                pPtns[4] = DPoint3d.FromXYZ(xVal, yVal, zVal);

                // This is the inner throat point at the full sweep, at radius radius1; for radius1
                // 5 and 90° it is (5, y, mainheight/2 + 5).
                xVal = radius1 * Math.Sin(angle);
                zVal = mainheight / 2.0 + radius1 * (1 - Math.Cos(angle));

                // Tangent to arc
                pPtns[2] = DPoint3d.FromXYZ(xVal, yVal, zVal);

                // Run Outlet Points
                // Outlet vertex
                xVal = (radius1 + runheight) * Math.Sin(angle);
                // This is the outer corner of the run face, at radius radius1 + runheight;
                // mainheight 10, radius1 5, runheight 10 and 90° give x = 15, z = 5 + 5 - 15 * 0 =
                // 10.
                zVal = mainheight / 2.0 + radius1 - (radius1 + runheight) * Math.Cos(angle);

                pPtns[3] = DPoint3d.FromXYZ(xVal, yVal, zVal);

            }
            else if (iCase == 1)
            {
                // At it's best form at a 45 degree angle

                pPtns[0] = DPoint3d.FromXYZ(xVal, yVal, zVal);

                pPtns[5] = DPoint3d.FromXYZ(xVal, yVal, -zVal);

                xVal = radius1 * Math.Sin(angle);
                zVal = mainheight / 2.0 + radius1 * (1 - Math.Cos(angle));

                // Tangent to arc
                pPtns[2] = DPoint3d.FromXYZ(xVal, yVal, zVal);

                xVal = (radius1 + runheight) * Math.Sin(angle);
                zVal = mainheight / 2.0 + radius1 - (radius1 + runheight) * Math.Cos(angle);

                pPtns[3] = DPoint3d.FromXYZ(xVal, yVal, zVal);

                // Point 1 is the mid-sweep point on the throat arc at half the angle, so 0-1-2
                // defines the inner arc through three points.
                xVal = radius1 * Math.Sin(angle * .5);
                zVal = mainheight / 2.0 + radius1 * (1 - Math.Cos(angle * .5));

                pPtns[1] = DPoint3d.FromXYZ(xVal, yVal, zVal);

                // The outer mid-sweep radius is the mean of the main outer radius radius1 +
                // mainheight and the run outer radius radius1 + runheight. For a non-reducer it
                // lies exactly on the outer arc; for a reducer it bends the 3-4-5 arc between the
                // two radii. Example: radius1 5, mainheight 10, runheight 6 gives 5 + 8 = 13.
                double offSet = radius1 + (mainheight + runheight) * .5;

                xVal = offSet * Math.Sin(angle * .5);
                zVal = mainheight / 2.0 + radius1 - offSet * Math.Cos(angle * .5);

                pPtns[4] = DPoint3d.FromXYZ(xVal, yVal, zVal);


            }
            else if (iCase == 2)
            {
                // the Run side is at a radius of 90 degrees height mismatch 

                pPtns[0] = DPoint3d.FromXYZ(xVal, yVal, zVal);

                pPtns[5] = DPoint3d.FromXYZ(xVal, yVal, -zVal);

                xVal = radius1 * Math.Sin(angle);
                zVal = mainheight / 2.0 + radius1 * (1 - Math.Cos(angle));

                // Tangent to arc
                pPtns[2] = DPoint3d.FromXYZ(xVal, yVal, zVal);

                xVal = (radius1 + runheight) * Math.Sin(angle);
                zVal = mainheight / 2.0 + radius1 - (radius1 + runheight) * Math.Cos(angle);

                pPtns[3] = DPoint3d.FromXYZ(xVal, yVal, zVal);

                xVal = radius1 * Math.Sin(angle * .5);
                zVal = mainheight / 2.0 + radius1 * (1 - Math.Cos(angle * .5));

                pPtns[1] = DPoint3d.FromXYZ(xVal, yVal, zVal);

                // offSetZ, the main outer radius, is the length of two construction lines. One
                // runs from the run outer corner back along the run's flow direction (-cos, -sin)
                // into the elbow; the other runs from the main bottom corner forward along +x.
                double offSetZ = radius1 + mainheight;

                DPoint3d tlep1 = pPtns[3];
                DPoint3d tlep2 = pPtns[3];
                tlep2.X -= offSetZ * Math.Cos(angle);
                tlep2.Z -= offSetZ * Math.Sin(angle);

                DPoint3d tlep3 = pPtns[5];
                DPoint3d tlep4 = pPtns[5];
                tlep4.X += offSetZ;



                ElementHolder[] lines = new ElementHolder[2];
                lines[0] = _app.CreateLineElement(tlep1, tlep2);
                lines[1] = _app.CreateLineElement(tlep3, tlep4);


                DPoint3d tDPoint3d = pPtns[3];

                // A 0 return is taken as an intersection found. tDPoint3d then holds the meeting
                // point of the two straight outer walls, and its X places point 4 at x = X(1 + cos
                // angle), z = main bottom + X sin angle.
                if (0 == _app.PathIntersect(ref tDPoint3d, lines[0], lines[1], IsectMethod.IsectMethodProjected))
                {
                    double len = pPtns[5].Distance(ref tDPoint3d);
                    double xVal1 = tDPoint3d.X;
                    xVal = xVal1 + xVal1 * Math.Cos(angle);
                    zVal = tlep3.Z + xVal1 * Math.Sin(angle);

                    pPtns[4] = DPoint3d.FromXYZ(xVal, yVal, zVal);
                    len = pPtns[5].Distance(ref pPtns[4]);
                    double angFrag = angle * 0.5;
                    // Point 6 is then set from the chord between points 5 and 4: halfLen =
                    // (chord/2) / sin(angle/2), and point 6 is offset from point 5 by halfLen
                    // sin(angle/2) in x and halfLen(1 - cos(angle/2)) in z, giving the mid point
                    // for the 4-6-5 outer arc.
                    double halfLen = (len * 0.5) / Math.Sin(angFrag);
                    pPtns[6] = pPtns[5];
                    pPtns[6].X += (halfLen) * Math.Sin(angFrag);
                    pPtns[6].Z += halfLen - halfLen * Math.Cos(angFrag);
                }
                else
                {
                    // When no intersection is reported, points 4 and 6 are placed 1% of runheight
                    // from points 3 and 5 (0.06 for runheight 6). The 3-4 segment is then very
                    // short, and all seven indices are still filled for Create3DElements.
                    double tincrementValue = runheight * 0.01;
                    pPtns[4] = pPtns[3];
                    pPtns[4].X -= (tincrementValue) * Math.Cos(angle);
                    pPtns[4].Z -= (tincrementValue) * Math.Sin(angle);
                    pPtns[6] = pPtns[5];
                    pPtns[6].X += (tincrementValue);
                }




            }

        }


        /// <summary>
        /// Picks the profile layout for a reducer, using the radian angle set by Setup. It returns
        /// 1 for sweeps under 15° and 2 for sweeps within 0.001 rad of 90°. Otherwise it tests
        /// where the run's outer wall, extended back along the run direction, crosses the vertical
        /// line x = 0 below the main top. A crossing below the main bottom gives 2 and any other
        /// crossing gives 1. When no intersection is reported it returns 0, which Create3DElements
        /// builds with the layout 1 points.
        /// </summary>
        private int GetBestReducingForm()
        {
            if (angle < Math.PI / 12.0)
                return 1;

            double ninetyDeg = Math.PI * .5;

            if (ninetyDeg - angle < 0.001)
                return 2;

            // intOffset is a construction length long enough for both test lines: the run outer
            // radius divided by cos(angle), since sin(90° - angle) equals cos(angle), plus
            // mainheight.
            double intOffset = ((runheight + radius1) / Math.Sin(ninetyDeg - angle)) + mainheight;

            DPoint3d topdp0 = DPoint3d.FromXYZ(0, 0, mainheight * .5);
            DPoint3d topdp1 = DPoint3d.FromXYZ(0, 0, -intOffset);


            double xVal = (radius1 + runheight) * Math.Sin(angle);
            double zVal = mainheight / 2.0 + radius1 - (radius1 + runheight) * Math.Cos(angle);

            DPoint3d so0 = DPoint3d.FromXYZ(xVal, 0, zVal);
            xVal -= intOffset * Math.Cos(angle);
            zVal -= intOffset * Math.Sin(angle);

            DPoint3d so1 = DPoint3d.FromXYZ(xVal, 0, zVal);

            ElementHolder[] lineArr = new ElementHolder[2];
            lineArr[0] = _app.CreateLineElement(topdp0, topdp1);
            lineArr[1] = _app.CreateLineElement(so0, so1);

            DPoint3d ipttt = DPoint3d.FromXYZ(0, 0, 0);

            // Example: mainheight 10, runheight 6, radius1 5, 45°. intOffset = 11/0.7071 + 10 ≈
            // 25.56. The run corner (7.78, 0, 2.22), stepped back along (-0.707, -0.707), reaches
            // x = 0 after 11 units at z ≈ -5.56. That is below -5, so the result is 2.
            if (0 == _app.PathIntersect(ref ipttt, lineArr[0], lineArr[1], IsectMethod.IsectMethodProjected))
            {
                if (ipttt.Z < (-mainheight * 0.5))
                    return 2;
                else
                    return 1;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Counts the ';'-separated entries that parse as a non-negative double under the current
        /// culture; the empty catch skips empty and unparsable entries. Example: "2;abc;;3;-1"
        /// gives 2, and null or "" gives 0. ValidateProperties uses a count below 1 to switch vanes
        /// off.
        /// </summary>
        private int checkVaneSizesFromString(string vaneSizes)
        {
            int noOfSizes = 0;

            if (vaneSizes != null && vaneSizes.Length > 0)
            {
                string[] size = vaneSizes.Split(';');

                if (size.Length > 0)
                {
                    for (int i = 0; i < size.Length; i++)
                    {
                        try
                        {
                            if (size[i] != "")
                            {
                                double tsize = Double.Parse(size[i]);
                                if (tsize >= 0.0)
                                    noOfSizes++;
                            }

                        }
                        catch
                        {
                        }
                    }
                }

            }

            return noOfSizes;
        }

        #region ValidateProperties

        /// <summary>
        /// Clamps the values Setup read and writes each corrected value back to the EC object, so
        /// the stored properties match what gets drawn; it also derives RADIUS1 and RADIUS2. It
        /// must run after the fields are loaded and before the angle is converted to radians, as
        /// Setup does, because the 15-90 limits are in degrees.
        /// </summary>
        public void ValidateProperties()
        {

            double minAngle = 15.0;
            double maxAngle = 90.0;

            double constMinValue = 1.0; // This could be any value.

            if (mainheight < constMinValue)
            {
                mainheight = constMinValue;
                _bmECObject.SetDoubleValue("MAIN_HEIGHT", mainheight);
            }

            if (mainwidth < constMinValue)
            {
                mainwidth = constMinValue;
                _bmECObject.SetDoubleValue("MAIN_WIDTH", mainwidth);
            }
            // The Run height can be between the size of the Main 
            // height and can only be 1/2 the main size.

            if (runheight > mainheight || runheight < constMinValue)
            {
                runheight = mainheight;
                _bmECObject.SetDoubleValue("RUN_HEIGHT", runheight);
            }
            // After both checks runheight lies in [mainheight/2, mainheight]. With main 10, a run
            // of 3 passes the first check and then becomes 5, a run of 12 becomes 10, and a run
            // under 1.0 becomes 10.
            if (runheight < mainheight *.5)
            {
                runheight = mainheight*.5;
                _bmECObject.SetDoubleValue("RUN_HEIGHT", runheight);
            }
            // The run width always follows the main width; only the height may reduce.
            if (mainwidth != runwidth)
            {
                _bmECObject.SetDoubleValue("RUN_WIDTH", mainwidth);
                runwidth = mainwidth;
            }


            if (angle < minAngle)
            {
                angle = minAngle;
                _bmECObject.SetDoubleValue("ANGLE", angle);
            }
            else if (angle > maxAngle)
            {
                angle = maxAngle;
                _bmECObject.SetDoubleValue("ANGLE", angle);
            }


            // The radius-to-diameter ratio is kept in [0.5, 6]. Setup replaces a ratio of 0 with 1
            // before calling this.
            if (m_rad_To_Dia < 0.5)
            {
                m_rad_To_Dia = 0.5;
                _bmECObject.SetDoubleValue("RADIUS_TO_DIAMETER", m_rad_To_Dia);
            }
            if (m_rad_To_Dia > 6.0)
            {
                m_rad_To_Dia = 6.0;
                _bmECObject.SetDoubleValue("RADIUS_TO_DIAMETER", m_rad_To_Dia);
            }
            // totalHeight is the centerline radius at the main end, so radius1 = totalHeight -
            // mainheight/2. Example: mainheight 10 and ratio 1.5 give 15 and radius1 10; ratio 0.5
            // gives radius1 0.
            double totalHeight = mainheight * m_rad_To_Dia;

            string tempStr = GetPropertyAsString("COMPONENT_TYPE", false);

            // A COMPONENT_TYPE containing "doublewall" in any letter case adds twice the
            // insulation, scaled by the ratio, and radius1 and RADIUS2 are then shifted by the
            // thickness. Example: mainheight 10, ratio 1, thickness 1 gives totalHeight 12,
            // radius1 12 - 5 - 1 = 6 and RADIUS2 6 + 10 + 1 = 17.
            if (tempStr.ToLower().Contains("doublewall"))
            {
                totalHeight = totalHeight + (2.0 * _insulationThickness * m_rad_To_Dia);
            }
            // Get the Radius1 For this element. This can be any number not
            // less then 0.0
            radius1 = totalHeight - (mainheight * 0.5);
            // If this is a doublewall, we need and incline it . 
            if (tempStr.ToLower().Contains("doublewall"))
            {
                radius1 = radius1 - _insulationThickness;
            }
            // A negative radius1 is clamped to 0, which later drops the throat arc in
            // Create3DElements.
            if (radius1 < 0) radius1 = 0.0;

            _bmECObject.SetDoubleValue("RADIUS1", radius1);
            // Radius2 is the Radius1 plus the main height
            double tRadiusTwo = radius1 + mainheight;

            // If this is a doublewall, we need and incline it . 
            if (tempStr.ToLower().Contains("doublewall"))
            {
                tRadiusTwo = tRadiusTwo + _insulationThickness;
            }
            _bmECObject.SetDoubleValue("RADIUS2", tRadiusTwo);

            // CHECK VANE SIZES
            if (checkVaneSizesFromString(this.vaneSizes) < 1)
            {
                // With no usable size entry the vane count is set to 0 and stored, so
                // Create3DElements does not call CreateVanes.
                if (this.numberOfVanes > 0)
                {
                    numberOfVanes = 0;
                    _bmECObject.SetIntValue("ELBOW_NUMBEROF_VANES", numberOfVanes);
                }

            }
            if (numberOfVanes > 30)
            {
                numberOfVanes = 30;
                _bmECObject.SetIntValue("ELBOW_NUMBEROF_VANES", numberOfVanes);
            }
        }
        #endregion

        #region Setup
        /// <summary>
        /// Loads the dimensions from the EC object, validates them, converts the angle to radians
        /// and positions both ports. Create3DElements calls it on every build except insulation
        /// builds, so the shared fields are refreshed from the stored properties each time.
        /// </summary>
        public override void Setup()
        {
            if (!_initialized)
            {
                _initialized = true;
            }

            base.Setup();

            // We need to fetch the ports from the list associated at compile time
            // Cannot do this in the constructor.

            mainPort = _ports[0] as RectangularGasPort;
            // With a single entry in _ports, runPort keeps its previous instance. The "as" cast
            // leaves a port null when its entry is another type, and the port setup below checks
            // for null.
            if (_ports.Count > 1)
            {
                runPort = _ports[1] as RectangularGasPort;
            }



            mainheight = _bmECObject.GetDoubleValue("MAIN_HEIGHT");
            mainwidth = _bmECObject.GetDoubleValue("MAIN_WIDTH");

            runheight = _bmECObject.GetDoubleValue("RUN_HEIGHT");
            runwidth = _bmECObject.GetDoubleValue("RUN_WIDTH");

            angle = _bmECObject.GetDoubleValue("ANGLE");

            numberOfVanes = _bmECObject.GetIntValue("ELBOW_NUMBEROF_VANES");
            this.vaneType = this.GetPropertyAsString("ELBOW_VANE_TYPES", false);
            // An empty vane type falls back to SHORT_RADIUS. Text matching none of the four names
            // makes CreateVanes build no vane geometry.
            if (vaneType == "")
            {
                vaneType = "SHORT_RADIUS";
            }
            // Sizes are read only when vanes are requested, so with zero vanes vaneSizes is empty
            // and the count stays 0 through validation.
            if (this.numberOfVanes == 0)
            {
                vaneSizes = "";
            }
            else
            {
                vaneSizes = this.GetPropertyAsString("ELBOW_VANE_SIZES", false);
            }

            m_rad_To_Dia = GetPropertyAsDouble("RADIUS_TO_DIAMETER", false);
            // A ratio of 0 is treated as unset and replaced with 1 before validation.
            if (m_rad_To_Dia == 0.0)
            {
                m_rad_To_Dia = 1.0;
            }

            m_reducer = false;
            ValidateProperties();
            // Reducer status is decided after validation, on the clamped run height.
            if (runheight < mainheight)
            {
                m_reducer = true;
            }
            // Convert bend angle to radians
            angle = angle * 0.017453292519943295;
            // From here on angle is in radians; the factor above is π/180, so the 15-90° range
            // becomes about 0.262-1.571. Clearing the insulation flag makes later calls build the
            // full element set.
            creatingInsulation = false;
            DVector3d z = DVector3d.FromXYZ(0, 0, 1);

            // Port Setup
            if (mainPort != null)
            {
                // The main port sits at the local origin with direction -x and orientation +z;
                // every profile point assumes this placement.
                mainPort.Location = DPoint3d.FromXYZ(0, 0, 0);
                mainPort.Orientation = z;
                mainPort.Direction = DVector3d.FromXYZ(-1, 0, 0);
                mainPort.Width = mainwidth;
                mainPort.Height = mainheight;
            }

            // Run Port
            distanceToLocalOrigin = mainheight / 2.0 + radius1;
            // distanceToLocalOrigin is the height of the bend center above the main port center,
            // and distToOnPort is the radius of the run port center from the bend center. Example:
            // mainheight 10, radius1 5, runheight 10 and 90° give 10 and 10, so the run port sits
            // at (10, 0, 10).
            double distToOnPort = (radius1 + (runheight) / 2.0);
            BMCursor mbmcursor = new BMCursor();

            // The run port's direction and orientation are columns 0 and 2 of a cursor rotated
            // about X by minus the bend angle, normalized before use.
            mbmcursor.Rotate(BMdCursorDirection.RotateX, -angle);
            DVector3d y = mbmcursor.Orientation.GetColumn(0);
            z = mbmcursor.Orientation.GetColumn(2);
            z.NormalizeInPlace();
            y.NormalizeInPlace();
            if (runPort != null)
            {
                runPort.Orientation = z;
                runPort.Direction = y;
                runPort.Location = DPoint3d.FromXYZ(distToOnPort * Math.Sin(angle), 0, -distToOnPort * Math.Cos(angle) + distanceToLocalOrigin);
                runPort.Width = runwidth;
                runPort.Height = runheight;
            }

            // Cannot change ports. As we use it at other locations like CREATE_3D etc.

            foreach (RectangularGasPort hvacPort in _ports)
            {
                // A port placement point is added for each entry in _ports; the foreach cast
                // requires every entry to be a RectangularGasPort.
                PlacementPoint placementPoint;
                placementPoint = new PlacementPoint(hvacPort);
                placementPoint.IsPort = true;
                _placementPoints.Add(placementPoint);
            }


        }

        #endregion
        #region CreateCenterLine
        /// <summary>
        /// Builds the routing centerline as one arc from the main port location, through a
        /// mid-sweep point, to the run port location, so Setup must have placed both ports first.
        /// The mid point's radius is the mean of the two port center radii, radius1 + (mainheight +
        /// runheight)/4; for example 5 + (10 + 6)/4 = 9.
        /// </summary>
        public List<ElementHolder> CreateCenterLine()
        {
            List<ElementHolder> newElements = new List<ElementHolder>();

            DPoint3d tstart = mainPort.Location;
            DPoint3d tend = runPort.Location;


            double distToOnPort = (radius1 + ((mainheight + runheight) * 0.25));


            double xVal = distToOnPort * Math.Sin(angle * .5);
            double zVal = mainheight / 2.0 + radius1 - distToOnPort * Math.Cos(angle * .5);

            DPoint3d onArc = DPoint3d.FromXYZ(xVal, 0, zVal);



            newElements.Add(this._app.CreateArcElementByPoints(tstart, onArc, tend));

            if (newElements != null) SetTypeAndSymbology(ref newElements, BMdGraphicsType.ELbowCenterLine);

            return newElements;

        }
        #endregion

        #region Create Insulation
        /// <summary>
        /// Builds an insulation envelope by widening the shared dimension fields by the thickness
        /// on every side and lowering radius1 by it, so the outer radius grows by the same amount.
        /// Example: mainheight 10, radius1 5, thickness 1 gives 12 and 4, which moves the outer
        /// radius from 15 to 4 + 12 = 16.
        /// </summary>
        public override List<ElementHolder> CreateInsulation()
        {
            List<ElementHolder> newElements = new List<ElementHolder>();

            // Increment the height and width to take account of the Insulation thickness
            mainheight = mainheight + (2.0 * _insulationThickness);
            mainwidth = mainwidth + (2.0 * _insulationThickness);

            runheight = runheight + (2.0 * _insulationThickness);
            runwidth = runwidth + (2.0 * _insulationThickness);

            radius1 = radius1 - _insulationThickness;


            // While the flag is set, this class's Create3DElements skips Setup, which would reload
            // the unwidened values, and it also skips vanes, end preps, centerline and nested
            // insulation.
            creatingInsulation = true;

            newElements.AddRange(base.Create3DElements());
            creatingInsulation = false;
            if (newElements != null)
            {
                SetTypeAndSymbology(ref newElements, BMdGraphicsType.Insulation);

            }
            // The thickness is zeroed after the envelope is built. The widened dimension fields
            // stay in place until the next Setup reloads them.
            _insulationThickness = 0;

            // A null first element is reported as a null result, which Create3DElements skips.
            if (newElements.Count > 0 && newElements[0] == null)
            {
                return null;
            }

            return newElements;
        }
        #endregion
        #region Create Vanes
        /// <summary>
        /// Builds turning vanes along the half-sweep radial line. It expands the size string to one
        /// size per vane, spaces vane anchors evenly across the run height on that line, checks the
        /// vanes in order for a fit with the chosen type, and then lofts each vane across the duct
        /// width as a gathered element. It relies on the radian angle, radius1 and
        /// distanceToLocalOrigin set by Setup.
        /// </summary>
        public List<ElementHolder> CreateVanes()
        {
            List<ElementHolder> newElements = new List<ElementHolder>();
            List<ElementHolder> tempPath = new List<ElementHolder>();

            List<double> tvaneSizes = new List<double>();

            DPoint3d v1, v2;

            // tiny (0.001) is the length below which radii and segments are treated as absent.
            double tiny = 0.001;
            // Initialize the tvaneSizes vector with something.
            string vaneSizesTrim = vaneSizes.Trim();
            string[] mVaneSizes = vaneSizesTrim.Split(';');

            double mSize = 0.0;
            // An entry that is empty, unparsable or beyond the list keeps the previous size,
            // starting from 0. Example: "4;;6" with four vanes gives 4, 4, 6, 6.
            for (int i = 0; i < numberOfVanes; i++)
            {
                if (i < mVaneSizes.Length)
                {
                    try
                    {
                        if (mVaneSizes[i] != "")
                        {
                            mSize = Double.Parse(mVaneSizes[i]);
                        }
                    }
                    catch
                    {

                    }
                }
                tvaneSizes.Add(mSize);
            }
            // With no vanes nothing is drawn and the stored sizes are left untouched.
            if (numberOfVanes <= 0) return null;
            // The size string is rebuilt with one entry per vane and a trailing ';', for example
            // "4;4;6;6;", formatted with the current culture.
            this.vaneSizes = "";
            for (int i = 0; i < numberOfVanes; i++)
            {
                if (i == 0)
                {
                    vaneSizes = tvaneSizes[i].ToString();
                }
                else
                {
                    vaneSizes = vaneSizes + ";" + tvaneSizes[i].ToString();
                }
            }

            vaneSizes = vaneSizes + ";";
            _bmECObject.SetStringValue("ELBOW_VANE_SIZES", vaneSizes);

            // Find the initial starting point

            double infa = 0.1;

            double xVal = 0.0;
            // Vanes start 0.1 inside the near side wall and are mirrored to 0.1 inside the far
            // side wall.
            double yVal = -mainwidth / 2.0 + infa;
            double zVal = mainheight / 2.0;

            xVal = (radius1) * Math.Sin((angle * .5));
            zVal = -radius1 * Math.Cos((angle * .5)) + distanceToLocalOrigin;

            // v1 lies on the throat arc and v2 on the run outer radius, both at half the sweep, so
            // their distance equals runheight.
            v1 = DPoint3d.FromXYZ(xVal, yVal, zVal);

            double talp = radius1 + runheight;

            xVal = (talp) * Math.Sin((angle * .5));
            zVal = -talp * Math.Cos((angle * .5)) + distanceToLocalOrigin;

            v2 = DPoint3d.FromXYZ(xVal, yVal, zVal);

            double ianLen = v1.Distance(ref v2);

            // Anchors divide that span into numberOfVanes + 1 equal gaps. Example: runheight 12
            // with 3 vanes gives spacing 3 and anchors 3, 6 and 9 from the throat.
            double incrementalLen = ianLen / (numberOfVanes + 1);

            DVector3d dv0 = DVector3d.FromXYZ(v2.X - v1.X, v2.Y - v1.Y, v2.Z - v1.Z);
            dv0.NormalizeInPlace();

            // protoDv0 is the unit outward radial direction. dv0 is reset from it before each use
            // because ScaleInPlace scales dv0 itself.
            DVector3d protoDv0 = dv0;

            // we may conclude that the vanes do not fit
            bool fails = false;
            for (int i = 0; i < numberOfVanes; i++)
            {
                DPoint3d vpt0 = default(DPoint3d), vpt1 = default(DPoint3d), vpt2 = default(DPoint3d);
                // vpt0 and vpt 1 are the two attach points through which the arc passes through
                // vpt2 is the center of the arc.
                // However for the vanes, we may concider vpt0 the center. hence the vptc is the original center
                // in case of short radius vane.

                double vpt12 = (double)(tvaneSizes[i]);

                // A vane size is capped at the anchor's distance from the bend center, radius1 +
                // (i + 1) * spacing, so moving the anchor inward by the size stops at the bend
                // center at most.
                double maxPossibleVal = radius1 + ((i + 1) * incrementalLen);

                if (vpt12 > maxPossibleVal) vpt12 = maxPossibleVal;

                dv0 = protoDv0;
                vpt0.Init(ref v1);
                dv0.ScaleInPlace(((double)(i + 1) * incrementalLen));
                vpt0.AddInPlace(ref dv0);

                dv0 = protoDv0;
                vpt1.Init(ref v1);
                dv0.ScaleInPlace(((double)(i) * incrementalLen));
                vpt1.AddInPlace(ref dv0);

                dv0 = protoDv0;

                vpt2.Init(ref vpt0);
                dv0.ScaleInPlace(-vpt12);
                vpt2.AddInPlace(ref dv0);

                // vptcap lies the size straight below vpt2, and chorda lies the size from vpt2 at
                // the full sweep angle. vptcap, vpt0 and chorda therefore all sit on the circle of
                // that radius about vpt2, at sweeps 0, half and full, so each vane copies the
                // elbow's bend.
                DPoint3d vptcap = DPoint3d.FromXYZ(vpt2.X, vpt2.Y, vpt2.Z - vpt12);
                DPoint3d chorda = DPoint3d.FromXYZ(vpt12 * Math.Sin(angle) + vpt2.X, vptcap.Y, -vpt12 * Math.Cos(angle) + vpt2.Z);

                if ("SHORT_RADIUS" == vaneType)
                {
                    // For short radius vane, since we are defining the vpt2 as center, we need to make sure that the radius
                    // is greater than tiny.
                    if (radius1 < tiny)
                    {
                        fails = true;
                        break;
                    }

                    ElementHolder[] circPoints = new ElementHolder[2];

                    circPoints[0] = _app.CreateArcElement(vptcap, vpt2, chorda);

                    DPoint3d[] centralArc = new DPoint3d[3];

                    centralArc[0] = DPoint3d.FromXYZ(0, yVal, mainheight / 2.0);

                    centralArc[1] = DPoint3d.FromXYZ(0, yVal, distanceToLocalOrigin);

                    centralArc[2] = DPoint3d.FromXYZ((radius1) * Math.Sin((angle)), yVal, -(radius1) * Math.Cos((angle)) + distanceToLocalOrigin);

                    circPoints[1] = _app.CreateArcElement(centralArc[0], centralArc[1], centralArc[2]);

                    DPoint3d vecInt = DPoint3d.FromXYZ(0, 0, 0);

                    if (0 != _app.PathIntersect(ref vecInt, circPoints[0], circPoints[1], IsectMethod.IsectMethodProjected))
                    {
                        fails = true;
                    }

                }
                else if ("LONG_RADIUS" == vaneType)
                {
                    // For long radius vane, since we are defining the vpt2 as center, we need vptcap to bew above the center
                    // of the main port.
                    if (vptcap.z < mainPort.Location.z + mainheight / 2.0)
                    {
                        fails = true;
                    }
                }
                else if ("SHORT_ANGLE" == vaneType)
                {
                    // Simiar to short radius vane. However, we need not worry about chorda

                    if (radius1 < tiny)
                    {
                        fails = true;
                        break;
                    }

                    ElementHolder[] circPoints = new ElementHolder[2];

                    // A short angle vane is tested as the straight plate from vptcap to the
                    // anchor, against the throat arc.
                    circPoints[0] = _app.CreateLineElement(vptcap, vpt0);

                    DPoint3d[] centralArc = new DPoint3d[3];

                    centralArc[0] = DPoint3d.FromXYZ(0, yVal, mainheight / 2.0);

                    centralArc[1] = DPoint3d.FromXYZ(0, yVal, distanceToLocalOrigin);

                    centralArc[2] = DPoint3d.FromXYZ((radius1) * Math.Sin((angle)), yVal, -(radius1) * Math.Cos((angle)) + distanceToLocalOrigin);

                    circPoints[1] = _app.CreateArcElement(centralArc[0], centralArc[1], centralArc[2]);

                    DPoint3d vecInt = DPoint3d.FromXYZ(0, 0, 0);

                    if (0 != _app.PathIntersect(ref vecInt, circPoints[0], circPoints[1], IsectMethod.IsectMethodProjected))
                    {
                        fails = true;
                    }

                }
                else if ("LONG_ANGLE" == vaneType)
                {
                    // We could attempt including radius2 also into account for vanes
                    if (radius1 < tiny)
                    {
                        fails = true;
                        break;
                    }
                    ElementHolder[] circPoints = new ElementHolder[2];
                    DPoint3d queryRunSide = DPoint3d.FromXYZ(0, 0, 0);

                    // A long angle vane is tested as the line from the anchor through vptcap,
                    // extended runheight + radius1 past vptcap, against the throat arc.
                    DVector3d dvLen = DVector3d.FromXYZ(vptcap.X - vpt0.X, vptcap.Y - vpt0.Y, vptcap.Z - vpt0.Z);

                    dvLen.NormalizeInPlace();

                    dvLen.ScaleInPlace(runheight + radius1);

                    queryRunSide.Init(ref vptcap);
                    queryRunSide.AddInPlace(ref dvLen);

                    circPoints[0] = _app.CreateLineElement(vpt0, queryRunSide);

                    DPoint3d[] centralArc = new DPoint3d[3];

                    centralArc[0] = DPoint3d.FromXYZ(0, yVal, mainheight / 2.0);

                    centralArc[1] = DPoint3d.FromXYZ(0, yVal, distanceToLocalOrigin);

                    centralArc[2] = DPoint3d.FromXYZ((radius1) * Math.Sin((angle)), yVal, -(radius1) * Math.Cos((angle)) + distanceToLocalOrigin);

                    circPoints[1] = _app.CreateArcElement(centralArc[0], centralArc[1], centralArc[2]);

                    DPoint3d vecInt = DPoint3d.FromXYZ(0, 0, 0);

                    if (0 != _app.PathIntersect(ref vecInt, circPoints[0], circPoints[1], IsectMethod.IsectMethodProjected))
                    {
                        fails = true;
                    }
                }

                // On the first failure the anchor span restarts at the previous anchor vpt1 and is
                // divided again, then checking stops. Example: span 12, 3 vanes, failure at the
                // second vane; v1 moves 3 out, the span becomes 9, and anchors fall at 5.25, 7.5
                // and 9.75 from the throat.
                if (fails == true)
                {
                    v1 = vpt1;

                    ianLen = v1.Distance(ref v2);

                    incrementalLen = ianLen / (numberOfVanes + 1);
                    break;
                }



            }

            // If the vanes fit , we may create it now.

            for (int i = 0; i < numberOfVanes; i++)
            {
                // The build loop repeats the anchor and size math with the possibly shifted v1 and
                // spacing; here vpt1 plays the role that vpt2 had in the check loop.
                DPoint3d vpt0 = default(DPoint3d), vpt1 = default(DPoint3d);

                double vpt12 = (double)(tvaneSizes[i]);

                double maxPossibleVal = radius1 + ((i + 1) * incrementalLen);
                if (vpt12 > maxPossibleVal)
                {
                    // A capped size is written back into the list.
                    tvaneSizes[i] = maxPossibleVal;
                    vpt12 = maxPossibleVal;
                }

                dv0 = protoDv0;
                vpt0.Init(ref v1);
                dv0.ScaleInPlace(((double)(i + 1) * incrementalLen));
                vpt0.AddInPlace(ref dv0);

                dv0 = protoDv0;

                vpt1.Init(ref vpt0);
                dv0.ScaleInPlace(-vpt12);
                vpt1.AddInPlace(ref dv0);

                DPoint3d vptcap = DPoint3d.FromXYZ(vpt1.X, vpt1.Y, vpt1.Z - vpt12);
                DPoint3d chorda = DPoint3d.FromXYZ(vpt12 * Math.Sin(angle) + vpt1.X, vptcap.Y, -vpt12 * Math.Cos(angle) + vpt1.Z);

                if ("SHORT_RADIUS" == vaneType)
                {
                    // Each vane profile is drawn at y = yVal, copied to y = -yVal, and the two
                    // copies are lofted into a sheet spanning the duct width; its area is added
                    // through CalculateOutsideSurfaceArea.
                    tempPath.Add(_app.CreateArcElement(vptcap, vpt1, chorda));
                    vptcap.y = -yVal;
                    vpt1.y = -yVal;
                    chorda.y = -yVal;
                    tempPath.Add(_app.CreateArcElement(vptcap, vpt1, chorda));
                    BMGatheredElement vaneWrap = _app.CreateGatheredElement();
                    vaneWrap.isHVAC = true;

                    int inLi = tempPath.Count - 2;

                    vaneWrap.AddLoftingSurface(tempPath[inLi], tempPath[inLi + 1], BMdGraphicsType.ELbowStandard);
                    newElements.Add(vaneWrap.Create());
                    CalculateOutsideSurfaceArea(vaneWrap.SurfaceArea);
                    tempPath.Clear();

                }
                else if ("LONG_RADIUS" == vaneType)
                {
                    // inlc counts the lofted pieces. The arc always counts, so a long radius vane
                    // is always created.
                    int inlc = 0;
                    tempPath.Add(_app.CreateArcElement(vptcap, vpt1, chorda));
                    vptcap.y = -yVal;
                    vpt1.y = -yVal;
                    chorda.y = -yVal;
                    tempPath.Add(_app.CreateArcElement(vptcap, vpt1, chorda));
                    int inLi = tempPath.Count - 2;
                    BMGatheredElement vaneWrapLargeRadius = _app.CreateGatheredElement();
                    vaneWrapLargeRadius.isHVAC = true;
                    vaneWrapLargeRadius.AddLoftingSurface(tempPath[inLi], tempPath[inLi + 1], BMdGraphicsType.ELbowStandard);
                    // Inner Circle
                    vptcap.y = -vptcap.y;
                    vpt1.y = -vpt1.y;
                    chorda.y = -chorda.y;
                    inlc++;
                    // The lead-in is a straight piece from vptcap horizontally back to the main
                    // port plane x = 0, added only when longer than tiny.
                    DPoint3d vptcap1 = DPoint3d.FromXYZ(0, vptcap.Y, vptcap.Z);
                    double dimensionm = vptcap1.Distance(ref vptcap);
                    if (dimensionm > tiny)
                    {
                        tempPath.Add(_app.CreateLineElement(vptcap, vptcap1));

                        vptcap.y = -vptcap.y;
                        vptcap1.y = -vptcap1.y;

                        tempPath.Add(_app.CreateLineElement(vptcap, vptcap1));
                        inLi = tempPath.Count - 2;
                        vaneWrapLargeRadius.AddLoftingSurface(tempPath[inLi], tempPath[inLi + 1], BMdGraphicsType.ELbowStandard);
                        inlc++;
                    }

                    DPoint3d ptLineEnd = DPoint3d.FromXYZ(0, 0, 0);
                    DPoint3d ptIntersect = DPoint3d.FromXYZ(0, 0, 0);
                    DPoint3d ptParam = DPoint3d.FromXYZ(0, 0, 0);
                    int indd;

                    // For the lead-out, chorda is projected perpendicularly onto the run port's
                    // near-side face line, from the inner to the outer run corner. A 0 return is
                    // taken as success, and ptLineEnd is used as the foot point.
                    DPoint3d port1 = DPoint3d.FromXYZ(((radius1 + runheight) * Math.Sin(angle)), yVal, -(radius1 + runheight) * Math.Cos(angle) + distanceToLocalOrigin);
                    DPoint3d port0 = DPoint3d.FromXYZ((radius1) * Math.Sin((angle)), yVal, -(radius1) * Math.Cos((angle)) + distanceToLocalOrigin);

                    if (0 == _app.ProjectPerpendicular(ref ptLineEnd, ref ptIntersect, ref ptParam, _app.CreateLineElement(port0, port1), ref chorda, IsectMethod.IsectMethodProjected))
                    {
                        dimensionm = ptLineEnd.Distance(ref chorda);
                        if (dimensionm > tiny)
                        {
                            tempPath.Add(_app.CreateLineElement(chorda, ptLineEnd));
                            chorda.y = -chorda.y;
                            ptLineEnd.y = -ptLineEnd.y;
                            tempPath.Add(_app.CreateLineElement(chorda, ptLineEnd));
                            indd = tempPath.Count - 2;
                            vaneWrapLargeRadius.AddLoftingSurface(tempPath[indd], tempPath[indd + 1], BMdGraphicsType.ELbowStandard);
                            inlc++;
                        }
                    }
                    if (inlc > 0)
                    {
                        newElements.Add(vaneWrapLargeRadius.Create());
                        CalculateOutsideSurfaceArea(vaneWrapLargeRadius.SurfaceArea);
                    }
                    tempPath.Clear();

                }
                else if ("SHORT_ANGLE" == vaneType)
                {

                    // We need two angle points
                    BMGatheredElement vaneWrapShortAngle = _app.CreateGatheredElement();
                    vaneWrapShortAngle.isHVAC = true;
                    // Short angle vanes are two flat plates, vptcap to anchor and anchor to
                    // chorda. Only iter, raised by the first plate, decides whether the gathered
                    // element is created.
                    int iter = 0;
                    double tst = vpt0.Distance(ref vptcap);
                    if (tst > tiny)
                    {
                        tempPath.Add(_app.CreateLineElement(vptcap, vpt0));

                        vptcap.y = -yVal;
                        vpt0.y = -yVal;
                        tempPath.Add(_app.CreateLineElement(vptcap, vpt0));

                        // The points are restored to the near side before the second plate is
                        // built.
                        vptcap.y = vptcap.y * -1;
                        vpt0.y = vpt0.y * -1;

                        int inLi = tempPath.Count - 2;

                        vaneWrapShortAngle.AddLoftingSurface(tempPath[inLi], tempPath[inLi + 1], BMdGraphicsType.ELbowStandard);

                        iter++;
                    }

                    tst = vpt0.Distance(ref chorda);
                    if (tst > tiny)
                    {
                        tempPath.Add(_app.CreateLineElement(chorda, vpt0));

                        vpt0.y = -yVal;
                        chorda.y = -yVal;

                        tempPath.Add(_app.CreateLineElement(chorda, vpt0));

                        int inLi1 = tempPath.Count - 2;

                        vaneWrapShortAngle.AddLoftingSurface(tempPath[inLi1], tempPath[inLi1 + 1], BMdGraphicsType.ELbowStandard);



                    }


                    if (iter > 0)
                    {
                        newElements.Add(vaneWrapShortAngle.Create());
                        CalculateOutsideSurfaceArea(vaneWrapShortAngle.SurfaceArea);
                    }
                    tempPath.Clear();


                }
                else if ("LONG_ANGLE" == vaneType)
                {
                    // We need two lines that intersect the run side
                    int iter = 0;

                    ElementHolder[] lineTest = new ElementHolder[2];

                    BMGatheredElement vaneWrapLongAngle = _app.CreateGatheredElement();
                    vaneWrapLongAngle.isHVAC = true;

                    DPoint3d queryRunSide = DPoint3d.FromXYZ(0, 0, 0);

                    // The first long angle plate runs from the anchor, along the direction toward
                    // vptcap, to where that line crosses the main port face at x = 0. The
                    // construction line extends runheight + radius1 past vptcap so that it reaches
                    // that face.
                    DVector3d dvLen = DVector3d.FromXYZ(vptcap.X - vpt0.X, vptcap.Y - vpt0.Y, vptcap.Z - vpt0.Z);

                    dvLen.NormalizeInPlace();

                    dvLen.ScaleInPlace(runheight + radius1);

                    queryRunSide.Init(ref vptcap);
                    queryRunSide.AddInPlace(ref dvLen);

                    lineTest[0] = _app.CreateLineElement(vpt0, queryRunSide);

                    DPoint3d seg0 = DPoint3d.FromXYZ(0, yVal, mainheight / 2.0);
                    DPoint3d seg1 = DPoint3d.FromXYZ(0, yVal, -(mainheight / 2.0));

                    lineTest[1] = _app.CreateLineElement(seg0, seg1);

                    DPoint3d rspt = DPoint3d.FromXYZ(0, 0, 0);

                    if (0 == _app.PathIntersect(ref rspt, lineTest[0], lineTest[1], IsectMethod.IsectMethodProjected))
                    {
                        double tpt = vpt0.Distance(ref rspt);

                        if (tpt > tiny)
                        {
                            tempPath.Add(_app.CreateLineElement(vpt0, rspt));

                            vptcap.y = -vptcap.y;
                            rspt.y = -rspt.y;
                            vpt0.y = -vpt0.y;

                            tempPath.Add(_app.CreateLineElement(vpt0, rspt));

                            // Only vpt0 is restored to the near side; vptcap and rspt are not used
                            // again.
                            vpt0.y = -vpt0.y;

                            int iner = tempPath.Count - 2;

                            vaneWrapLongAngle.AddLoftingSurface(tempPath[iner], tempPath[iner + 1], BMdGraphicsType.ELbowStandard);

                            iter++;

                        }
                    }

                    // Sequential Test

                    DPoint3d xvpt0 = default(DPoint3d);
                    DPoint3d xvpt1 = default(DPoint3d);
                    // The second plate runs from the anchor toward chorda, on a line extended
                    // mainheight + radius1 past chorda, to where that line crosses the run port's
                    // near-side face line.
                    DVector3d xdvLen = DVector3d.FromXYZ(chorda.X - vpt0.X, chorda.Y - vpt0.Y, chorda.Z - vpt0.Z);

                    xdvLen.NormalizeInPlace();

                    xdvLen.ScaleInPlace(mainheight + radius1);

                    xvpt0.Init(ref chorda);
                    xvpt0.AddInPlace(ref xdvLen);

                    lineTest[0] = _app.CreateLineElement(vpt0, xvpt0);

                    DPoint3d port1 = DPoint3d.FromXYZ(((radius1 + runheight) * Math.Sin(angle)), yVal, -(radius1 + runheight) * Math.Cos(angle) + distanceToLocalOrigin);
                    DPoint3d port0 = DPoint3d.FromXYZ((radius1) * Math.Sin((angle)), yVal, -(radius1) * Math.Cos((angle)) + distanceToLocalOrigin);
                    lineTest[1] = _app.CreateLineElement(port0, port1);

                    if (0 == _app.PathIntersect(ref xvpt1, lineTest[0], lineTest[1], IsectMethod.IsectMethodProjected))
                    {
                        double tpt = vpt0.Distance(ref xvpt1);

                        if (tpt > tiny)
                        {
                            tempPath.Add(_app.CreateLineElement(vpt0, xvpt1));

                            chorda.y = -chorda.y;
                            xvpt1.y = -xvpt1.y;
                            vpt0.y = -vpt0.y;
                            tempPath.Add(_app.CreateLineElement(vpt0, xvpt1));

                            int inerc = tempPath.Count - 2;

                            vaneWrapLongAngle.AddLoftingSurface(tempPath[inerc], tempPath[inerc + 1], BMdGraphicsType.ELbowStandard);

                            iter++;
                        }
                    }

                    // The vane is created when at least one of the two plates was added.
                    if (iter > 0)
                    {
                        newElements.Add(vaneWrapLongAngle.Create());
                        CalculateOutsideSurfaceArea(vaneWrapLongAngle.SurfaceArea);
                    }
                    tempPath.Clear();

                }


            }

            // A null first vane gives a null result, which Create3DElements ignores.
            if (newElements.Count > 0 && newElements[0] == null)
            {
                return null;
            }
            if (newElements != null)
            {
                SetTypeAndSymbology(ref newElements, BMdGraphicsType.ELbowStandard);
            }

            return newElements;
        }
        #endregion
        #region Create 3D Elements

        /// <summary>
        /// Creates the geometry for the element. Main function.
        /// </summary>
        /// <returns>Array of ElementHolders or null. If this array is not NULL, 
        /// it must always return these elements in the following order.
        /// ITEM:0 - Internal Flow Geometry (or data holder)
        /// ITEM:1 - External Shape Geometry.
        /// If any other elements must be created, they may be appended to this list.</returns>
        /// 
        public override List<ElementHolder> Create3DElements()
        {
            // surfaceArea is reset on each build; the area passed to CalculateOutsideSurfaceArea
            // below is this value plus the lofted walls' area.
            surfaceArea = 0.0;

            List<ElementHolder> _elements = new List<ElementHolder>();
            List<ElementHolder> _mchnPath = new List<ElementHolder>();
            List<ElementHolder> _inPath = new List<ElementHolder>();

            // Setup is skipped during an insulation build so the widened dimensions set by
            // CreateInsulation are not reloaded.
            if (creatingInsulation == false)
            {
                Setup();
            }

            // Non-reducers always use layout 1. A reducer's layout comes from GetBestReducingForm,
            // and a 0 result is built with the layout 1 points as well.
            int iCase = 1;
            if (m_reducer)
            {
                iCase = GetBestReducingForm();
            }
            if (iCase == 1 || iCase == 0)
            {
                DPoint3d[] endPoints = new DPoint3d[6];

                CalculateElbowPoints(ref endPoints, 1);

                // The 0 and 5 indices are on the main port, the 2 and 3 on the run port.
                // The 1 and 4 are on the plane that parses the elbow into equl halves.

                if (radius1 >= m_insideThroatRadiusLowLimit)
                {
                    _mchnPath.Add(_app.CreateArcElementByPoints(endPoints[0], endPoints[1], endPoints[2]));
                }
                _mchnPath.Add(_app.CreateLineElement(endPoints[2], endPoints[3]));
                _mchnPath.Add(_app.CreateArcElementByPoints(endPoints[3], endPoints[4], endPoints[5]));
                _mchnPath.Add(_app.CreateLineElement(endPoints[5], endPoints[0]));

                // convert to left handed for SBends
                endPoints[0].y *= -1;
                endPoints[1].y *= -1;
                endPoints[2].y *= -1;
                endPoints[3].y *= -1;
                endPoints[4].y *= -1;
                endPoints[5].y *= -1;

                if (radius1 >= m_insideThroatRadiusLowLimit)
                {
                    _inPath.Add(_app.CreateArcElementByPoints(endPoints[0], endPoints[1], endPoints[2]));
                }
                _inPath.Add(_app.CreateLineElement(endPoints[2], endPoints[3]));
                _inPath.Add(_app.CreateArcElementByPoints(endPoints[3], endPoints[4], endPoints[5]));
                _inPath.Add(_app.CreateLineElement(endPoints[5], endPoints[0]));

            }
            else if (iCase == 2)
            {
                // Case II Where run is closer than the main. The run side is at a radius of 90.
                DPoint3d[] endpoints = new DPoint3d[7];
                // Layout 2 adds a straight outer segment 3-4 before the outer arc, which runs
                // 4-6-5 with point 6 as its mid point.
                CalculateElbowPoints(ref endpoints, iCase);
                if (radius1 >= this.m_insideThroatRadiusLowLimit)
                {
                    _mchnPath.Add(_app.CreateArcElementByPoints(endpoints[0], endpoints[1], endpoints[2]));
                }
                _mchnPath.Add(_app.CreateLineElement(endpoints[2], endpoints[3]));
                _mchnPath.Add(_app.CreateLineElement(endpoints[3], endpoints[4]));
                _mchnPath.Add(_app.CreateArcElementByPoints(endpoints[4], endpoints[6], endpoints[5]));
                _mchnPath.Add(_app.CreateLineElement(endpoints[5], endpoints[0]));


                // convert to left handed for SBends

                endpoints[0].y *= -1;
                endpoints[1].y *= -1;
                endpoints[2].y *= -1;
                endpoints[3].y *= -1;
                endpoints[4].y *= -1;
                endpoints[5].y *= -1;
                endpoints[6].y *= -1;


                if (radius1 >= this.m_insideThroatRadiusLowLimit)
                {
                    _inPath.Add(_app.CreateArcElementByPoints(endpoints[0], endpoints[1], endpoints[2]));
                }

                _inPath.Add(_app.CreateLineElement(endpoints[2], endpoints[3]));

                _inPath.Add(_app.CreateLineElement(endpoints[3], endpoints[4]));

                _inPath.Add(_app.CreateArcElementByPoints(endpoints[4], endpoints[6], endpoints[5]));

                _inPath.Add(_app.CreateLineElement(endpoints[5], endpoints[0]));


            }

            // mchnPara is the near-side profile and inPara its mirror on the far side; their
            // segments line up index by index, and the lofts below rely on that.
            ElementHolder[] mchnPara = _mchnPath.ToArray();
            ElementHolder[] inPara = _inPath.ToArray();

            // The two closed profiles are added first, in the item order the summary requires.
            _elements.Add(_app.CreateComplexShapeElement(mchnPara, 0));
            _elements.Add(_app.CreateComplexShapeElement(inPara, 0));

            BMGatheredElement gee = _app.CreateGatheredElement();
            gee.isHVAC = true;
            // Only the inner and outer walls are lofted, never the port face lines, so both port
            // ends stay open. With the throat arc, indices 0 and 2 are lofted, plus 3 for layout
            // 2. Without it every index shifts down by one, giving 1, plus 2 for layout 2.
            if (radius1 >= this.m_insideThroatRadiusLowLimit)
            {

                gee.AddLoftingSurface(mchnPara[0], inPara[0], BMdGraphicsType.ELbowStandard);
                gee.AddLoftingSurface(mchnPara[2], inPara[2], BMdGraphicsType.ELbowStandard);
                if (iCase == 2)
                {
                    gee.AddLoftingSurface(mchnPara[3], inPara[3], BMdGraphicsType.ELbowStandard);
                }

            }
            else
            {
                gee.AddLoftingSurface(mchnPara[1], inPara[1], BMdGraphicsType.ELbowStandard);
                if (iCase == 2)
                {
                    gee.AddLoftingSurface(mchnPara[2], inPara[2], BMdGraphicsType.ELbowStandard);
                }
            }

            _elements.Add(gee.Create());
            CalculateOutsideSurfaceArea(surfaceArea + gee.SurfaceArea);
            if (_elements != null) SetTypeAndSymbology(ref _elements, BMdGraphicsType.ELbowStandard);

            // Vanes, end preps and the centerline are added only on normal builds, never while
            // building insulation.
            if (!this.creatingInsulation && this.numberOfVanes > 0)
            {
                List<ElementHolder> _vanes = new List<ElementHolder>();
                _vanes = CreateVanes();
                if (_vanes != null)
                {
                    _elements.AddRange(_vanes);
                }
            }

            if (!creatingInsulation)
            {
                // Create End conditions (Prep) if any exist
                _elements.AddRange(CreateHvacEndPreps());
            }

            if (!creatingInsulation && _addcenterline) // Required for routing
            {
                _elements.AddRange(CreateCenterLine());
            }


            // Create Insulation Geometry

            if (!creatingInsulation && _insulationThickness != 0)
            {
                // Insulation is built last because CreateInsulation widens the shared dimension
                // fields and zeroes the thickness; anything built after it would use the widened
                // values.
                List<ElementHolder> _insulation = new List<ElementHolder>();
                _insulation = CreateInsulation();
                if (_insulation != null)
                {
                    _elements.AddRange(_insulation);
                }
            }

            return _elements;
        }
        #endregion
    }
    #endregion
}
