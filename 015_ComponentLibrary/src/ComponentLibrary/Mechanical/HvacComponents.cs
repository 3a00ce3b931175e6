/*
 * Builds the 3D geometry of a rectangular duct elbow whose main leg runs along X from a port at
 * the origin and whose run leg leaves at a user angle between 5 and 90 degrees, optionally with
 * turning vanes, insulation, end preps and a centerline. Create3DElements drives the build:
 * outside insulation mode it calls Setup, which reads the instance properties into fields, clamps
 * them in ValidateProperties, converts the angle to radians and places both ports using
 * calculateGeometryProperties and calculateRunPortLocation. It then has calculateProfilePoints
 * fill a twelve-slot point array for the side profile, turns the closed outline into one projected
 * surface and adds vanes from CreateVanes. CreateInsulation reuses the same path by widening the
 * dimension fields and raising the creatingInsulation flag, which makes Create3DElements skip
 * Setup and sends calculateProfilePoints into its insulation branch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;



namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    /// <summary>
    /// Each instance owns two rectangular gas ports and caches its instance properties in fields;
    /// every geometry method reads those fields, so Setup, or CreateInsulation's widening, has to
    /// run before the profile and vane math.
    /// </summary>
    public class RectangularMiteredElbow : HvacComponent
    {
        #region Fields
        private Boolean _initialized = false;
        
        //Properties (User-specified inputs)
        private Double mainheight;
        private Double mainwidth;
        private Double runheight;
        private Double runwidth;
        /// <summary>
        /// Holds degrees from Setup's property read until ValidateProperties has clamped it, then
        /// radians for every later method; calculateGeometryProperties, calculateProfilePoints and
        /// CreateVanes pass it straight to Math.Sin, Math.Cos and Math.Tan.
        /// </summary>
        private Double angle;
        /// <summary>
        /// Half of the validated run height, set in Setup; the LONG_RADIUS and LONG_ANGLE vanes use
        /// it as the length of the reference segment they project onto or intersect.
        /// </summary>
        private Double radius;
        /// <summary>
        /// ValidateProperties forces this to 0 when no vane size parses and caps it at 30, and
        /// Create3DElements only calls CreateVanes when it is above 0.
        /// </summary>
        private Int32 numberOfVanes;
        private String vaneType;
        /// <summary>
        /// Semicolon-separated vane lengths, one per vane in order; CreateVanes splits it the same
        /// way checkVaneSizesFromString does.
        /// </summary>
        private String vaneSizes;
        /// <summary>
        /// True only while CreateInsulation runs Create3DElements; it makes Create3DElements skip
        /// Setup, vanes, end preps, centerline and nested insulation, and switches
        /// calculateProfilePoints to its insulation branch.
        /// </summary>
        private Boolean creatingInsulation;
        /// <summary>
        /// Straight length of the main leg before the miter; profile points 2 and 11 sit this far
        /// along X from the main port face.
        /// </summary>
        private Double mainConnectionLength;
        private Double runConnectionLength;
        
        // Ports
        protected RectangularGasPort mainPort;
        /// <summary>
        /// Both ports are created in the constructor and re-fetched from _ports by position in
        /// Setup, so index 0 has to stay the main port and index 1 the run port.
        /// </summary>
        protected RectangularGasPort runPort;
        #endregion

        #region Constructors
        public RectangularMiteredElbow()
        {            
            this._discipline = (ushort)BMdDiscipline.Mechanical;

            // The ports get only IDs and names here; Setup later gives them location, orientation,
            // direction and size.
            this.mainPort = new RectangularGasPort();
            this.mainPort.ID = 1;
            this.mainPort.Name = "MAIN_PORT";

            this.runPort = new RectangularGasPort();
            this.runPort.ID = 2;
            this.runPort.Name = "RUN_PORT";

            this._ports.Add(this.mainPort);
            this._ports.Add(this.runPort);
        }
        #endregion        

        #region member functions

        /// <summary>
        /// Counts the semicolon-separated entries that parse as non-negative numbers, skipping
        /// empty and unparseable ones; for example "2;abc;;-1;3" yields 2, and null or an empty
        /// string yields 0. ValidateProperties only compares the count with 1.
        /// </summary>
        private int checkVaneSizesFromString(string vaneSizes)
        {
            int vaneInputCount = 0;
            if (vaneSizes != null && vaneSizes.Length > 0)
            {
                string[] vaneDims = vaneSizes.Split(';');
                if (vaneDims.Length > 0)
                {
                    for (int k = 0; k < vaneDims.Length; k++)
                    {
                        try
                        {
                            if (vaneDims[k] != "")
                            {
                                // Double.Parse follows the current culture, so the decimal
                                // separator in the stored string has to match it; any parse
                                // exception lands in the catch and the entry is skipped.
                                double dVal = Double.Parse(vaneDims[k]);
                                if (dVal >= 0)
                                    vaneInputCount++;
                            }
                        }
                        catch
                        {
                            continue;
                        }
                    }
                }
            }
            return vaneInputCount;
        }

        /// <summary>
        /// Clamps the cached inputs into ranges the geometry can use and, for each value it changes
        /// except the zero run connection length, writes the new value back to the instance so the
        /// stored properties match the drawn shape.
        /// </summary>
        public void ValidateProperties()
        {
            // Non-positive sizes fall back to 1 so the profile cannot collapse to a zero-height or
            // zero-width shape.
            if (mainheight <= 0)
            {
                mainheight = 1;
                _bmECObject.SetDoubleValue("MAIN_HEIGHT", this.mainheight);
            }

            if (mainwidth <= 0)
            {
                mainwidth = 1;
                _bmECObject.SetDoubleValue("MAIN_WIDTH", this.mainwidth);
            }

            if (mainConnectionLength < 0)
            {
                mainConnectionLength = 0;
                _bmECObject.SetDoubleValue("MAIN_CONNECTION_LENGTH", this.mainConnectionLength);
            }

            if (runheight <= 0)
            {
                runheight = 1;
                _bmECObject.SetDoubleValue("RUN_HEIGHT", this.runheight);
            }

            // Checked after the main height is fixed so the comparison uses a valid value; a run
            // taller than the main is cut down, e.g. main 10 and run 12 become 10 and 10.
            if (runheight > mainheight)
            {
                runheight = mainheight;
                _bmECObject.SetDoubleValue("RUN_HEIGHT", this.runheight);
            }

            if (runwidth <= 0)
            {
                runwidth = 1;
                _bmECObject.SetDoubleValue("RUN_WIDTH", this.runwidth);
            }

            if (runConnectionLength < 0)
            {
                runConnectionLength = 0;
                _bmECObject.SetDoubleValue("RUN_CONNECTION_LENGTH", this.runConnectionLength);
            }
            if (runConnectionLength == 0) // 0 length path causes exceptions
            {
                runConnectionLength = 0.0001;
            }
            // The run width is then made equal to the main width whatever RUN_WIDTH held;
            // Create3DElements projects the whole outline with mainwidth, so both legs share one
            // width.
            if (mainwidth != runwidth)
            {
                _bmECObject.SetDoubleValue("RUN_WIDTH", this.mainwidth);
                runwidth = mainwidth;
            }

            //angle has to be between 5 and 90
            if (angle < 5)
            {
                // The angle is still in degrees here because Setup validates before converting;
                // keeping it within 5 to 90 keeps Math.Sin and Math.Tan away from zero where
                // calculateGeometryProperties and calculateProfilePoints divide by them.
                angle = 5;
                _bmECObject.SetDoubleValue("ANGLE", this.angle);
            }
            else if (angle > 90)
            {
                angle = 90;
                _bmECObject.SetDoubleValue("ANGLE", this.angle);
            }

            // no. of Vanes
            if (checkVaneSizesFromString(this.vaneSizes) < 1 && numberOfVanes > 0)
            {
                // Vanes with no usable size are turned off, so the vane step in Create3DElements
                // is skipped when the size string gives no length.
                numberOfVanes = 0;
                _bmECObject.SetIntValue("ELBOW_NUMBEROF_VANES", this.numberOfVanes);
            }

            if (numberOfVanes > 30)
            {
                numberOfVanes = 30;
                _bmECObject.SetIntValue("ELBOW_NUMBEROF_VANES", this.numberOfVanes);
            }

        }

        /// <summary>
        /// Refreshes the cached state from the instance: rebinds the ports, reads and validates
        /// every input, converts the angle to radians, places both ports and appends a placement
        /// point for each port. Create3DElements calls it on every normal build, so property edits
        /// take effect on the next build.
        /// </summary>
        public override void Setup()
        {
            if (!this._initialized)
            {
                this._initialized = true;
            }

            // The base setup runs first; the ports are re-read from _ports afterwards, by
            // position, instead of relying on the fields set in the constructor.
            base.Setup();
            
            this.mainPort = this._ports[0] as RectangularGasPort;
           
            if (this._ports.Count > 1)
            {
                this.runPort = this._ports[1] as RectangularGasPort;
            }
                                    
            this.mainheight = _bmECObject.GetDoubleValue("MAIN_HEIGHT");
            this.mainwidth = _bmECObject.GetDoubleValue("MAIN_WIDTH");
            this.runheight = _bmECObject.GetDoubleValue("RUN_HEIGHT");
            this.runwidth = _bmECObject.GetDoubleValue("RUN_WIDTH");
            this.angle = _bmECObject.GetDoubleValue("ANGLE");
            this.numberOfVanes = _bmECObject.GetIntValue("ELBOW_NUMBEROF_VANES");
            // These two are read as strings; vaneType selects SHORT_RADIUS, LONG_RADIUS,
            // SHORT_ANGLE or LONG_ANGLE in CreateVanes, and any other value produces no vane
            // geometry.
            this.vaneType = this.GetPropertyAsString("ELBOW_VANE_TYPES", false);
            this.vaneSizes = this.GetPropertyAsString("ELBOW_VANE_SIZES", false);
            this.mainConnectionLength = _bmECObject.GetDoubleValue("MAIN_CONNECTION_LENGTH");
            this.runConnectionLength = _bmECObject.GetDoubleValue("RUN_CONNECTION_LENGTH");

            // Has to run before the radians conversion below, since its 5 to 90 clamp works in
            // degrees.
            ValidateProperties();
                
            // Convert angle to Radians
            this.angle = this.angle * (Math.PI / 180);
            
            // After Setup the component is back in normal, uninsulated mode.
            this.creatingInsulation = false;


            double[] dXPr = new double[4]; // X-distance for various parts. refer to geometry properties for details
            double[] dZPr = new double[4]; // Z-dimensin for various parts. refer to geometry properties for details
            double[] dLPr = new double[4]; // Length of seperate line segments. refer to geometry properties for details
            
            // The three arrays receive X offsets, Z offsets and segment lengths of the miter
            // pieces; only slots 0 and 1 of them feed the run port position computed next.
            this.calculateGeometryProperties(ref dXPr, ref dZPr, ref dLPr);
            DPoint3d pt = DPoint3d.FromXYZ(0, 0, 0); // center of rect part of run
            this.calculateRunPortLocation(ref pt, ref dXPr, ref dZPr, ref dLPr);

            DVector3d zDir = DVector3d.FromXYZ(0, 0, 1);
            if (this.mainPort != null)
            {
                // The main port sits at the origin and faces -X, so the main leg and its
                // connection length run along +X; calculateProfilePoints and CreateVanes build
                // their points in this frame.
                this.mainPort.Location = DPoint3d.FromXYZ(0, 0, 0);
                this.mainPort.Orientation = zDir;
                this.mainPort.Direction = DVector3d.FromXYZ(-1, 0, 0);
                this.mainPort.Width = this.mainwidth;
                this.mainPort.Height = this.mainheight;
            }

            // Set from the already clamped run height, so it is at most half the main height.
            this.radius = runheight / 2;
            
            if (this.runPort != null)
            {
                // This position is provisional: Create3DElements overwrites it with profile point
                // 6, the centre of the run face.
                this.runPort.Location = pt;
                BMCursor c = new BMCursor();
                // Turning a fresh cursor by the negative angle in the YZ plane gives the run
                // frame; its first column becomes the port direction and its third the
                // orientation, both normalized, so CreateVanes can step one unit along
                // runPort.Direction.
                c.Rotate(BMdCursorDirection.BMDCURSOR_YZ_PLANE, -angle);
                DVector3d vTmp;
                vTmp = c.Orientation.GetColumn(0);
                zDir = c.Orientation.GetColumn(2);
                zDir.NormalizeInPlace();
                vTmp.NormalizeInPlace();
                this.runPort.Orientation = zDir;
                this.runPort.Direction = vTmp;
                this.runPort.Width = this.runwidth;
                this.runPort.Height = this.runheight;
            }
 
            // Each port in _ports gets a placement point flagged as a port.
            foreach (RectangularGasPort port in this._ports)
            {
                PlacementPoint pp = new PlacementPoint(port);
                pp.IsPort = true;
                this._placementPoints.Add(pp);
            }

        }

        /// <summary>
        /// Draws two lines, one from each port location to midPt, and tags them as centerline
        /// graphics; Create3DElements passes profile point 9, where the run axis through the run
        /// face centre meets the X axis.
        /// </summary>
        public List<ElementHolder> CreateCenterLine(DPoint3d midPt)
        {
            List<ElementHolder> centerlineelms = new List<ElementHolder>();
            centerlineelms.Add(this._app.CreateLineElement(this.mainPort.Location, midPt));
            centerlineelms.Add(this._app.CreateLineElement(this.runPort.Location, midPt));
            if (centerlineelms != null)
            {
                SetTypeAndSymbology(ref centerlineelms, BMdGraphicsType.BMDGRAPHICS_CENTERLINE);
            }
            return centerlineelms;
        }

        /// <summary>
        /// Builds the insulation shell by rerunning Create3DElements on dimensions grown by the
        /// thickness on every side, e.g. a 10 x 8 main with thickness 1 becomes 12 x 10. The grown
        /// values stay in the fields until the next Setup re-reads the properties.
        /// </summary>
        public override List<ElementHolder> CreateInsulation()
        {
            List<ElementHolder> insulatelms = new List<ElementHolder>();
            mainheight = mainheight + (2 * this._insulationThickness);
            mainwidth = mainwidth + (2 * this._insulationThickness);
            runheight = runheight + (2 * this._insulationThickness);
            runwidth = runwidth + (2 * this._insulationThickness);
            // With the flag raised, calculateProfilePoints solves the miter for the original sizes
            // and offsets the tips by the thickness, and Create3DElements builds only the body.
            this.creatingInsulation = true;
            insulatelms.AddRange(this.Create3DElements());
            this.creatingInsulation = false;

            if(insulatelms != null)
                SetTypeAndSymbology(ref insulatelms, BMdGraphicsType.BMDGRAPHICS_INSULATION);
            this._insulationThickness = 0; // turn off insulation flag after creating insulation elements
            return insulatelms;
        }

        /// <summary>
        /// Builds turning vanes spaced along the segment from startPoint to endPoint;
        /// Create3DElements passes profile points 3 and 10, which for a 90 degree 10 x 10 elbow are
        /// (x 0, z 5) and (x 10, z -5), and the outline lines as ElbowElementList. A first pass may
        /// shorten that segment; a second pass draws each vane as lofted surfaces between curves on
        /// the start side and copies toward the far wall. Returns null when the first built vane is
        /// null.
        /// </summary>
        public List<ElementHolder> CreateVanes(DPoint3d startPoint, DPoint3d endPoint, ElementHolder[] ElbowElementList)
        {
            List<ElementHolder> allVanes = new List<ElementHolder>();
            List<ElementHolder> vaneLines = new List<ElementHolder>();
            List<double> allVaneLengths = new List<double>();

            // parse vane sizes
            string[] vaneDims = vaneSizes.Trim().Split(';');
            // Sizes are taken in order, one per vane; a missing, empty or unparseable entry
            // repeats the previous size because vaneSize is not reset, e.g. "2;3" with four vanes
            // gives 2, 3, 3, 3, and a leading bad entry gives 0.
            double vaneSize = 0;
            for (int j = 0; j < numberOfVanes; j++)
            {
                if (j < vaneDims.Length)
                {
                    try
                    {
                        if (vaneDims[j] != "")
                            vaneSize = Double.Parse(vaneDims[j]);
                    }
                    catch
                    {
                    }
                }
                // One length is added per vane even when the string has fewer entries, so
                // allVaneLengths holds numberOfVanes items for the index lookups below.
                allVaneLengths.Add(vaneSize);
            }

            double innerVaneOffset = 0.1; // offset to inner wall for vane end points
            // The second copy of each vane curve is placed at y = -vaneBottom, that is mainwidth/2
            // - 0.1.
            double vaneBottom = -(mainwidth / 2 - innerVaneOffset);

            DVector3d vaneXDirection;
            double endPtDistance = startPoint.Distance(ref endPoint);
            // The span is cut into numberOfVanes + 1 equal cells and vane i sits (i + 1) cells
            // from startPoint, so no vane lands on either end; e.g. a span of 10 with 4 vanes
            // gives cells of 2 and vanes at 2, 4, 6 and 8.
            double cellWidth = endPtDistance / (numberOfVanes + 1);

            vaneXDirection = DVector3d.FromXYZ(endPoint.X - startPoint.X, endPoint.Y - startPoint.Y, endPoint.Z - startPoint.Z);
            vaneXDirection.NormalizeInPlace();
            DVector3d offsetVector = vaneXDirection;

            // Set by the first pass when a vane passes its type's test, which also ends that pass.
            bool vaneOverlap = false;
            // First pass, from the farthest vane toward startPoint; it adds nothing to the
            // returned list. At the first vane that passes its type's test, if that vane is not
            // the farthest one, endPoint moves to that vane's position and the cell width is
            // recomputed, so the second pass spreads all vanes over the shorter span; for an
            // unrecognised vane type the span is left as given.
            for (int i = numberOfVanes - 1; i >= 0; i--)
            {
                DPoint3d startVanePt = new DPoint3d();
                DPoint3d endVanePt = new DPoint3d();

                double dVaneLength = allVaneLengths[i];
                // A vane is never longer than its distance from startPoint, so its trailing end
                // cannot pass behind the start; e.g. with cells of 2 the first vane is capped at
                // 2.
                double maxVaneLength = (i + 1) * cellWidth;
                if (dVaneLength > maxVaneLength)
                    dVaneLength = maxVaneLength;

                vaneXDirection = offsetVector;
                startVanePt.Init(ref startPoint);
                vaneXDirection.ScaleInPlace((i + 1) * cellWidth);
                startVanePt.AddInPlace(ref vaneXDirection);

                vaneXDirection = offsetVector;
                // endVanePt lies dVaneLength back from startVanePt, toward startPoint along the
                // span.
                endVanePt.Init(ref startVanePt);
                vaneXDirection.ScaleInPlace(-dVaneLength);
                endVanePt.AddInPlace(ref vaneXDirection);

                DPoint3d pt1, pt2;

                // Only an angle that converts to exactly PI/2 takes this branch, where angle types
                // get legs of the vane length along -X and +Z; at other angles the angle types
                // step one unit along each port direction instead.
                if (angle == (Math.PI / 2))
                {
                    if ("SHORT_ANGLE" == this.vaneType || "LONG_ANGLE" == this.vaneType)
                    {
                        pt1 = DPoint3d.FromXYZ(startVanePt.X - dVaneLength, startVanePt.Y, startVanePt.Z);
                        pt2 = DPoint3d.FromXYZ(startVanePt.X, startVanePt.Y, startVanePt.Z + dVaneLength);
                    }
                    else
                    {
                        // For radius types pt1 drops dVaneLength below endVanePt and pt2 lies
                        // dVaneLength from endVanePt along (sin a, 0, -cos a); these with
                        // endVanePt are the three points handed to CreateArcElement.
                        pt1 = DPoint3d.FromXYZ(endVanePt.X, endVanePt.Y, endVanePt.Z - dVaneLength);

                        pt2 = DPoint3d.FromXYZ(dVaneLength * Math.Sin(this.angle) + endVanePt.X, pt1.Y,
                                                -dVaneLength * Math.Cos(this.angle) + endVanePt.Z);
                    }
                }
                else
                {
                    if ("SHORT_ANGLE" == this.vaneType || "LONG_ANGLE" == this.vaneType)
                    {
                        vaneXDirection = this.mainPort.Direction;
                        pt1 = startVanePt;
                        pt1.AddInPlace(ref vaneXDirection);
                        vaneXDirection = this.runPort.Direction;
                        pt2 = startVanePt;
                        pt2.AddInPlace(ref vaneXDirection);
                    }
                    else

                    {
                        pt1 = DPoint3d.FromXYZ(endVanePt.X, endVanePt.Y, endVanePt.Z - dVaneLength);

                        pt2 = DPoint3d.FromXYZ(dVaneLength * Math.Sin(this.angle) + endVanePt.X, pt1.Y,
                                                -dVaneLength * Math.Cos(this.angle) + endVanePt.Z);
                    }
                }

                if ("SHORT_RADIUS" == this.vaneType)
                {
                    ElementHolder[] vaneLvLines = new ElementHolder[2];
                    vaneLvLines[0] = _app.CreateArcElement(pt1, endVanePt, pt2);
                    bool isVaneOverlap = false;
                    for (int k = 0; k < 8 && k < ElbowElementList.Length; k++)
                    {
                        DPoint3d ptIntersect = new DPoint3d();
                        vaneLvLines[1] = ElbowElementList[k];
                        // A return of 0 from PathIntersect against any listed line marks this vane
                        // as touching; only a vane with no such line ends the first pass.
                        if (_app.PathIntersect(ref ptIntersect, vaneLvLines[0], vaneLvLines[1], 5) == 0)
                        {
                            isVaneOverlap = true;
                            break;
                        }
                    }

                    if (!isVaneOverlap)
                    {
                        vaneOverlap = true;
                    }
                }
                else if ("LONG_RADIUS" == this.vaneType)
                {
                    // The main port sits at the origin, so this compares pt1 with z =
                    // -mainheight/2, the bottom edge of the main face.
                    if (pt1.z > mainPort.Location.z - (mainheight / 2))
                    {
                        vaneOverlap = true;
                    }
                }
                else if ("SHORT_ANGLE" == this.vaneType)
                {
                    ElementHolder[] vaneLvLines = new ElementHolder[2];
                    vaneLvLines[0] = _app.CreateLineElement(pt1, startVanePt);
                    bool isVaneOverlap = false;
                    for (int k = 0; k < 8 && k < ElbowElementList.Length; k++)
                    {
                        DPoint3d ptIntersect = new DPoint3d();
                        vaneLvLines[1] = ElbowElementList[k];
                        if (_app.PathIntersect(ref ptIntersect, vaneLvLines[0], vaneLvLines[1], 5) == 0)
                        {
                            isVaneOverlap = true;
                            break;
                        }
                    
                    }

                    if (!isVaneOverlap)
                    {
                        vaneOverlap = true;
                    }
                }
                else if ("LONG_ANGLE" == this.vaneType)
                {
                    ElementHolder[] vaneLvLines = new ElementHolder[2];
                    DVector3d SEPtOffset = this.mainPort.Direction;
                    // The tested line runs from startVanePt to a point past pt1 along -X by
                    // mainConnectionLength + runheight, so it spans the main leg rather than the
                    // unit step used for pt1.
                    SEPtOffset.ScaleInPlace(mainConnectionLength + runheight);
                    DPoint3d tempPt = new DPoint3d();
                    tempPt.Init(ref pt1);
                    tempPt.AddInPlace(ref SEPtOffset);
                    vaneLvLines[0] = _app.CreateLineElement(startVanePt, tempPt);
                    bool isVaneOverlap = false;
                    for (int k = 2; k < 8 && k < ElbowElementList.Length; k++)
                    {
                        DPoint3d ptIntersect = new DPoint3d();
                        vaneLvLines[1] = ElbowElementList[k];
                        if (_app.PathIntersect(ref ptIntersect, vaneLvLines[0], vaneLvLines[1], 5) == 0)
                        {
                            isVaneOverlap = true;
                            break;
                        }
                    }

                    if (!isVaneOverlap)
                    {
                        vaneOverlap = true;
                    }
                }
            
                if (vaneOverlap)
                {
                    if (i != numberOfVanes - 1)
                    {
                        // Moving endPoint to this vane shrinks the span while the divisor stays
                        // numberOfVanes + 1, so the second pass fits every vane inside it; e.g.
                        // span 10 with 4 vanes where the vane at 6 passes gives a new span of 6
                        // and cells of 1.2.
                        endPoint = startVanePt;
                        endPtDistance = startPoint.Distance(ref endPoint);
                        cellWidth = endPtDistance / (numberOfVanes + 1);
                    }
                    break;
                }
            }

            // Second pass, nearest vane first, builds the geometry with the possibly reduced cell
            // width; lengths capped here are also written back into allVaneLengths.
            for (int i = 0; i < numberOfVanes; i++)
            {


                DPoint3d startVanePt = new DPoint3d();
                DPoint3d endVanePt = new DPoint3d();

                double dVaneLength = allVaneLengths[i];
                double maxVaneLength = (i + 1) * cellWidth;
                if (dVaneLength > maxVaneLength)
                {
                    allVaneLengths[i] = maxVaneLength;
                    dVaneLength = maxVaneLength;
                }
                vaneXDirection = offsetVector;
                startVanePt.Init(ref startPoint);
                vaneXDirection.ScaleInPlace((i + 1) * cellWidth);
                startVanePt.AddInPlace(ref vaneXDirection);

                vaneXDirection = offsetVector;
                endVanePt.Init(ref startVanePt);
                vaneXDirection.ScaleInPlace(-dVaneLength);
                endVanePt.AddInPlace(ref vaneXDirection);

                DPoint3d pt1, pt2;

                if (angle == (Math.PI / 2))
                {
                    if ("SHORT_ANGLE" == this.vaneType || "LONG_ANGLE" == this.vaneType)
                    {
                        pt1 = DPoint3d.FromXYZ(startVanePt.X - dVaneLength, startVanePt.Y, startVanePt.Z);
                        pt2 = DPoint3d.FromXYZ(startVanePt.X, startVanePt.Y, startVanePt.Z + dVaneLength);
                    }
                    else
                    {
                        pt1 = DPoint3d.FromXYZ(endVanePt.X, endVanePt.Y, endVanePt.Z - dVaneLength);

                        pt2 = DPoint3d.FromXYZ(dVaneLength * Math.Sin(this.angle) + endVanePt.X, pt1.Y,
                                                    -dVaneLength * Math.Cos(this.angle) + endVanePt.Z);
                    }
                }
                else
                {
                    if ("SHORT_ANGLE" == this.vaneType || "LONG_ANGLE" == this.vaneType)
                    {
                        vaneXDirection = this.mainPort.Direction;
                        pt1 = startVanePt;
                        pt1.AddInPlace(ref vaneXDirection);
                        vaneXDirection = this.runPort.Direction;
                        pt2 = startVanePt;
                        pt2.AddInPlace(ref vaneXDirection);
                    }
                    else

                    {
                        pt1 = DPoint3d.FromXYZ(endVanePt.X, endVanePt.Y, endVanePt.Z - dVaneLength);

                        pt2 = DPoint3d.FromXYZ(dVaneLength * Math.Sin(this.angle) + endVanePt.X, pt1.Y,
                                                    -dVaneLength * Math.Cos(this.angle) + endVanePt.Z);
                    }
                }

                if ("SHORT_RADIUS" == this.vaneType)
                {
                    // The first arc keeps the y of startPoint; its copy is moved to y =
                    // -vaneBottom and the loft between the two forms the vane.
                    vaneLines.Add(_app.CreateArcElement(pt1, endVanePt, pt2));
                    pt1.y = -vaneBottom;
                    endVanePt.y = -vaneBottom;
                    pt2.y = -vaneBottom;
                    vaneLines.Add(_app.CreateArcElement(pt1, endVanePt, pt2));
                    BMGatheredElement tempSurface = _app.CreateGatheredElement();
                    tempSurface.isHVAC = true;
                    // Each SHORT_RADIUS vane adds exactly two arcs, so vane i's pair sits at
                    // indices 2i and 2i + 1 of vaneLines.
                    tempSurface.AddLoftingSurface(vaneLines[i * 2], vaneLines[(i * 2) + 1], BMdGraphicsType.BMDGRAPHICS_SURFACE);
                    allVanes.Add(tempSurface.Create());
                    CalculateOutsideSurfaceArea(tempSurface.SurfaceArea);

                }
                else if ("LONG_RADIUS" == this.vaneType)
                {
                    // count records how many of the three vane parts were built, the curved
                    // middle, the leg to the main face and the leg to the run reference segment;
                    // only a vane with all three is lofted.
                    int count = 0;
                    vaneLines.Add(_app.CreateArcElement(pt1, endVanePt, pt2));
                    pt1.y = -vaneBottom;
                    endVanePt.y = -vaneBottom;
                    pt2.y = -vaneBottom;
                    vaneLines.Add(_app.CreateArcElement(pt1, endVanePt, pt2));
                    // Negating y puts the point at vaneBottom, so the straight legs span
                    // vaneBottom to -vaneBottom, symmetric about y = 0.
                    pt1.y = -pt1.y;
                    endVanePt.y = -endVanePt.y;
                    pt2.y = -pt2.y;
                    count++;

                    // pC is pt1 moved along X to x = 0, the main port face, giving a straight leg
                    // from the curve back to the main end.
                    DPoint3d pC = DPoint3d.FromXYZ(0, pt1.Y, pt1.Z);
                    vaneLines.Add(this._app.CreateLineElement(pt1, pC));
                    pt1.y = -pt1.y;
                    pC.y = -pC.y;
                    vaneLines.Add(_app.CreateLineElement(pt1, pC));
                    count++;

                    DPoint3d rC = new DPoint3d();
                    DPoint3d rC1 = new DPoint3d();
                    DPoint3d rC2 = new DPoint3d();
                    // The reference segment starts at the top of the main connection end and runs
                    // for radius along (sin a, -cos a), parallel to the run face, with both ends
                    // shifted along the run direction by runConnectionLength; pt2 is dropped
                    // perpendicular onto it.
                    DVector3d tmp = this.runPort.Direction;
                    tmp.ScaleInPlace(runConnectionLength);
                    DPoint3d pt2Proj = DPoint3d.FromXYZ(mainConnectionLength, vaneBottom, mainheight / 2);
                    pt2Proj.AddInPlace(ref tmp);
                    DPoint3d pt2Conn = DPoint3d.FromXYZ(mainConnectionLength + this.radius * Math.Sin(this.angle), vaneBottom,
                        -this.radius * Math.Cos(this.angle) + mainheight / 2);
                    pt2Conn.AddInPlace(ref tmp);
                    // When the projection returns 0 the leg from pt2 to its foot rC and the
                    // mirrored copy are added; otherwise the vane keeps only four lines and is not
                    // lofted.
                    if (_app.ProjectPerpendicular(ref rC, ref rC1, ref rC2, _app.CreateLineElement(pt2Proj, pt2Conn), ref pt2, 5) == 0)
                    {
                        vaneLines.Add(_app.CreateLineElement(pt2, rC));
                        pt2.y = -pt2.y;
                        rC.y = -rC.y;
                        vaneLines.Add(_app.CreateLineElement(pt2, rC));
                        count++;
                    }
                    if (count == 3)
                    {
                        BMGatheredElement tempSurface = _app.CreateGatheredElement();
                        tempSurface.isHVAC = true;
                        // The number of lines per LONG_RADIUS vane depends on the projection
                        // result, so the last six are addressed from the end of the list instead
                        // of by vane index.
                        tempSurface.AddLoftingSurface(vaneLines[vaneLines.Count - 6], vaneLines[vaneLines.Count - 5], BMdGraphicsType.BMDGRAPHICS_SURFACE);
                        tempSurface.AddLoftingSurface(vaneLines[vaneLines.Count - 4], vaneLines[vaneLines.Count - 3], BMdGraphicsType.BMDGRAPHICS_SURFACE);
                        tempSurface.AddLoftingSurface(vaneLines[vaneLines.Count - 2], vaneLines[vaneLines.Count - 1], BMdGraphicsType.BMDGRAPHICS_SURFACE);
                        allVanes.Add(tempSurface.Create());
                        CalculateOutsideSurfaceArea(tempSurface.SurfaceArea);
                    }

                }
                else if ("SHORT_ANGLE" == this.vaneType)
                {
                    // A SHORT_ANGLE vane is two straight legs meeting at startVanePt, each lofted
                    // to its copy at y = -vaneBottom; with four lines per vane, vane i's lines sit
                    // at 4i to 4i + 3.
                    vaneLines.Add(_app.CreateLineElement(pt1, startVanePt));
                    vaneLines.Add(_app.CreateLineElement(pt2, startVanePt));
                    pt1.y = -vaneBottom;
                    startVanePt.y = -vaneBottom;
                    pt2.y = -vaneBottom;
                    vaneLines.Add(_app.CreateLineElement(pt1, startVanePt));
                    vaneLines.Add(_app.CreateLineElement(pt2, startVanePt));
                    BMGatheredElement tempSurface = _app.CreateGatheredElement();
                    tempSurface.isHVAC = true;
                    tempSurface.AddLoftingSurface(vaneLines[i * 4], vaneLines[i * 4 + 2], BMdGraphicsType.BMDGRAPHICS_SURFACE);
                    tempSurface.AddLoftingSurface(vaneLines[i * 4 + 1], vaneLines[i * 4 + 3], BMdGraphicsType.BMDGRAPHICS_SURFACE);
                    allVanes.Add(tempSurface.Create());
                    CalculateOutsideSurfaceArea(tempSurface.SurfaceArea);

                }
                else if ("LONG_ANGLE" == this.vaneType)
                {
                    // count reaches 2 only when both legs find their intersection, and only then
                    // are the last four lines lofted.
                    int count = 0;
                    ElementHolder[] vaneLvLines = new ElementHolder[2];
                    DPoint3d intersectPt = new DPoint3d();


                    DVector3d SEPtOffset = this.mainPort.Direction;
                    SEPtOffset.ScaleInPlace(mainConnectionLength + runheight);
                    DPoint3d tempPt = new DPoint3d();
                    tempPt.Init(ref pt1);
                    tempPt.AddInPlace(ref SEPtOffset);
                    vaneLvLines[0] = _app.CreateLineElement(startVanePt, tempPt);
                    // A vertical line across the main port face at x = 0 and y = vaneBottom; the
                    // main-side leg is cut where PathIntersect meets it.
                    DPoint3d ptTop = DPoint3d.FromXYZ(0, vaneBottom, mainheight / 2);
                    DPoint3d ptBot = DPoint3d.FromXYZ(0, vaneBottom, -mainheight / 2);
                    
                    vaneLvLines[1] = _app.CreateLineElement(ptTop, ptBot);

                    if (_app.PathIntersect(ref intersectPt, vaneLvLines[0], vaneLvLines[1], 5) == 0)
                    {
                        vaneLines.Add(_app.CreateLineElement(startVanePt, intersectPt));
                        // The mirrored copy uses negated y values; startVanePt's y is restored
                        // afterwards because the run-side leg below starts from it again.
                        pt1.y = -pt1.y;
                        intersectPt.y = -intersectPt.y;
                        startVanePt.y = -startVanePt.y;
                        vaneLines.Add(_app.CreateLineElement(startVanePt, intersectPt));
                        startVanePt.y = -startVanePt.y;
                        count++;
                    }

                    
                    DPoint3d rSEPtStart = new DPoint3d();
                    DPoint3d intersectPtRun = new DPoint3d();
                    DVector3d rSEPtOffset = this.runPort.Direction;
                    // The run-side test line runs from startVanePt past pt2 along the run
                    // direction by mainheight + runConnectionLength and is cut by the same
                    // reference segment shape the LONG_RADIUS vanes project onto.
                    rSEPtOffset.ScaleInPlace(mainheight + runConnectionLength);
                    rSEPtStart.Init(ref pt2);
                    rSEPtStart.AddInPlace(ref rSEPtOffset);
                    vaneLvLines[0] = _app.CreateLineElement(startVanePt, rSEPtStart);
                    DVector3d tmp = this.runPort.Direction;
                    tmp.ScaleInPlace(runConnectionLength);
                    DPoint3d pt2Proj = DPoint3d.FromXYZ(mainConnectionLength, vaneBottom, mainheight / 2);
                    pt2Proj.AddInPlace(ref tmp);
                    DPoint3d pt2Conn = DPoint3d.FromXYZ(mainConnectionLength + radius * Math.Sin(this.angle), vaneBottom,
                                                        -radius * Math.Cos(this.angle) + mainheight / 2);

                    pt2Conn.AddInPlace(ref tmp);
                    vaneLvLines[1] = _app.CreateLineElement(pt2Proj, pt2Conn);
                    
                    if (_app.PathIntersect(ref intersectPtRun, vaneLvLines[0], vaneLvLines[1], 5) == 0)
                    {
                        vaneLines.Add(_app.CreateLineElement(startVanePt, intersectPtRun));
                        pt2.y = -pt2.y;
                        intersectPtRun.y = -intersectPtRun.y;
                        startVanePt.y = -startVanePt.y;
                        vaneLines.Add(_app.CreateLineElement(startVanePt, intersectPtRun));
                        count++;
                    }



                    if (count == 2)
                    {
                        BMGatheredElement tempSurface = _app.CreateGatheredElement();
                        tempSurface.isHVAC = true;
                        tempSurface.AddLoftingSurface(vaneLines[vaneLines.Count - 4], vaneLines[vaneLines.Count - 3], BMdGraphicsType.BMDGRAPHICS_SURFACE);
                        tempSurface.AddLoftingSurface(vaneLines[vaneLines.Count - 2], vaneLines[vaneLines.Count - 1], BMdGraphicsType.BMDGRAPHICS_SURFACE);
                        allVanes.Add(tempSurface.Create());
                        CalculateOutsideSurfaceArea(tempSurface.SurfaceArea);
                    }

                }
            }

            // A null first vane makes the whole result null, which Create3DElements treats as no
            // vanes.
            if (allVanes.Count > 0)
            {
                if (allVanes[0] == null) return null;
            }
            SetTypeAndSymbology(ref allVanes, BMdGraphicsType.BMDGRAPHICS_SURFACE);
            return allVanes;
        }

        /// <summary>
        /// Fills three four-slot arrays with X offsets, Z offsets and lengths of the miter pieces
        /// from runheight, mainheight and runConnectionLength, with the angle already in radians.
        /// Slot 0 holds the run face's horizontal and vertical extent, slot 1 the run connection's
        /// projection, and slot 2 or 3 the extra piece needed when that vertical extent is at
        /// least, or below, the main height. Example at 90 degrees with both heights 10: Z0 is 0
        /// and X0 is 10, Z3 and L3 become 10, and L1 grows to 10.
        /// </summary>
        public void calculateGeometryProperties(ref double[] daXPr, ref double[] daZPr, ref double[] daLPr)
        {
            double tolerance = 1e-6;
            int i;
            for (i = 0; i < 4; i++)
            {
                daXPr[i] = 0;
                daZPr[i] = 0;
                daLPr[i] = 0;
            }

            daZPr[0] = runheight * Math.Cos(this.angle);
            // Values under 1e-6 are snapped to 0, so the rounding residue of cos(90 degrees) does
            // not leave a tiny non-zero offset.
            if (daZPr[0] < tolerance) { daZPr[0] = 0; }
            double dTemp = daZPr[0] - mainheight;
            if (dTemp < 0)
            {
                daZPr[3] = Math.Abs(dTemp);
                daXPr[3] = daZPr[3] / Math.Tan(this.angle);
                daLPr[3] = daZPr[3] / Math.Sin(this.angle);
                if (daLPr[3] < tolerance) { daLPr[3] = 0; }
            }
            else
            {
                daZPr[2] = Math.Abs(dTemp);
                daXPr[2] = daZPr[2] / Math.Tan(this.angle);
                daLPr[2] = daZPr[2] / Math.Sin(this.angle);
                if (daLPr[2] < tolerance) { daLPr[2] = 0; }
            }

            daXPr[3] = daLPr[3] * Math.Cos(this.angle);
            if (daXPr[3] < tolerance) { daXPr[3] = 0; }
            daXPr[0] = runheight * Math.Sin(this.angle);
            if (daXPr[0] < tolerance) { daXPr[0] = 0; }
            daXPr[2] = daLPr[2] * Math.Cos(this.angle);
            if (daXPr[2] < tolerance) { daXPr[2] = 0; }
            // Balances the horizontal runs: a negative residue is added to length 1 and a positive
            // one to length 0, and length 0 then shifts the run port along X.
            dTemp = daLPr[1] + daXPr[3] - daXPr[0] - daXPr[2] - daLPr[0];
            if (dTemp < 0)
            {
                daLPr[1] = daLPr[1] + Math.Abs(dTemp);
            }
            else if (dTemp > 0)
            {
                daLPr[0] = daLPr[0] + Math.Abs(dTemp);
            }

            // With the 0.0001 floor from ValidateProperties and no run connection, a 90 degree
            // elbow gets X1 of about 0 and Z1 of 0.0001.
            daXPr[1] = runConnectionLength * Math.Cos(this.angle);
            daZPr[1] = runConnectionLength * Math.Sin(this.angle);
        }

        /// <summary>
        /// The run port centre lies along X after the main connection, balancing length 0 and the
        /// run connection, plus half the run face's horizontal extent, and in Z at the top of the
        /// main face plus the run connection rise minus half the run face drop. Example at 90
        /// degrees, both heights 10, no connection lengths: x = 0 + 0 + ~0 + 5 = 5 and z = 5 +
        /// 0.0001 - 0 = 5.0001.
        /// </summary>
        public void calculateRunPortLocation(ref DPoint3d pts, ref double[] daXPr, ref double[] daZPr, ref double[] daLPr)
        {
            double dptx;
            double dpty;
            double dptz;

            dptx = mainConnectionLength + daLPr[0] + daXPr[1] + daXPr[0] / 2;
            dpty = 0;
            dptz = mainheight / 2 + daZPr[1] - daZPr[0] / 2;

            pts = DPoint3d.FromXYZ(dptx, dpty, dptz);
        }

        /// <summary>
        /// Fills pts[0..11] with the elbow's side profile on the wall y = -mainwidth/2 plus two
        /// helpers at y = 0: point 6, the centre of the run face, and point 9, where the run axis
        /// through point 6 crosses the X axis. Create3DElements joins 0-1-2-3-4-5-7-8-10-11 into a
        /// closed outline, skipping near-zero edges. The first part solves the miter offsets, the
        /// second lays out the points, with an early-returning branch for insulation.
        /// </summary>
        public void calculateProfilePoints(ref DPoint3d[] pts)
        {
            double tolerance = 0.000001;
            double x1 = 0;
            double x2 = 0;
            double x3 = 0;
            double x4 = 0;
            double z1 = 0;
            double i1 = 0;
            double dTemp = 0;
            double z3 = 0;           
            double z4 = 0;
            double i3 = 0;
            double i4 = 0;
            double insulationoffset = 0;

            // In insulation mode the heights were already widened by twice this offset, so
            // subtracting it twice below solves the miter for the original duct sizes.
            if (this.creatingInsulation && this._insulationThickness != 0)
            {
                insulationoffset = this._insulationThickness;
            }

            int iChkCounter = 3; //to prevent unnecessary indefinite looping
            bool bsolved = true;
            double calculatedTipHeight;
            double calculatedTipBase;

            // Repeats until both balances hold within tolerance: the vertical one, i1 + x1 - z1
            // equal to the main height, and the horizontal one, z4 + x4 equal to x2 + x3 + z3; the
            // counter starting at 3 allows at most four passes. Example at 90 degrees with both
            // heights 10: the first pass sets i1 = 10 and z4 = 10, both residues are 0 and the
            // loop stops.
            while (bsolved)
            {
                if (z3 < tolerance) { z3 = 0; }
                if (z4 < tolerance) { z4 = 0; }
                if (i3 < tolerance) { i3 = 0; }
                if (i4 < tolerance) { i4 = 0; }
                i1 = i4 * Math.Sin(angle);
                if (i1 < tolerance) { i1 = 0; }
                x1 = (runheight - insulationoffset * 2) * Math.Cos(angle);
                if (x1 < tolerance) { x1 = 0; }
                z1 = i3 * Math.Sin(angle);
                if (z1 < tolerance) { z1 = 0; }
                // When the run face drops less than the main height the shortfall goes to i1 on
                // the bottom wall, with its run x4 and slant i4; when it drops more, the excess
                // goes to z1 on the top wall with x3 and i3.
                dTemp = i1 + x1 - z1 - (mainheight - insulationoffset * 2);
                if (dTemp < 0)
                {
                    i1 = i1 + Math.Abs(dTemp);
                    x4 = i1 / Math.Tan(angle);
                    i4 = i1 / Math.Sin(angle);
                    if (i4 < tolerance) { i4 = 0; }
                }
                else if (dTemp > 0)
                {
                    z1 = z1 + Math.Abs(dTemp);
                    x3 = z1 / Math.Tan(angle);
                    i3 = z1 / Math.Sin(angle);
                    if (i3 < tolerance) { i3 = 0; }
                }

                x4 = i4 * Math.Cos(angle);
                if (x4 < tolerance) { x4 = 0; }
                x2 = (runheight - insulationoffset * 2) * Math.Sin(angle);
                if (x2 < tolerance) { x2 = 0; }
                x3 = i3 * Math.Cos(angle);
                if (x3 < tolerance) { x3 = 0; }
                // Horizontal residue: a shortfall lengthens z4, the flat stretch on the bottom
                // wall, and an excess lengthens z3 on the top wall.
                dTemp = z4 + x4 - x2 - x3 - z3;
                if (dTemp < 0)
                {
                    z4 = z4 + Math.Abs(dTemp);
                }
                else if (dTemp > 0)
                {
                    z3 = z3 + Math.Abs(dTemp);
                }

                calculatedTipHeight = z4 + x4 - x2 - x3 - z3;
                calculatedTipBase = i1 + x1 - z1 - (mainheight - insulationoffset * 2);

                if (Math.Abs(calculatedTipHeight) < tolerance && Math.Abs(calculatedTipBase) < tolerance)
                {
                    bsolved = false;
                }
                else
                {
                    iChkCounter--;
                    if (iChkCounter < 0) { bsolved = false; }
                }
            }

            // xproj: projection of runConnectionLength in x-direction 
            // zproj: projection of runConnectionLength in z-direction
            double xproj;
            double zproj;
            xproj = runConnectionLength * Math.Cos(this.angle);
            zproj = runConnectionLength * Math.Sin(this.angle);

            double px = 0;
            // Every outline point sits on the wall y = -mainwidth/2; pz starts at the top of the
            // main face.
            double py = -(mainwidth / 2);
            double pz = mainheight / 2;
            double insX = 0;
            double insTipOffset = 0;
            double insZ = 0;

            //Points on main-connection wall
            pts[0] = DPoint3d.FromXYZ(px, py, -pz);
            pts[1] = DPoint3d.FromXYZ(px, py, pz);

            // A connection length within tolerance of zero keeps points 2 and 11 on the main face,
            // so their edges to points 1 and 0 are dropped as zero length in Create3DElements.
            if (mainConnectionLength > tolerance)
            {
                px = mainConnectionLength;
            }

            pts[2] = DPoint3d.FromXYZ(px, py, pz);
            pts[11] = DPoint3d.FromXYZ(px, py, -pz);

            // If Insulation is Happening, take care of tip lines
            if (this.creatingInsulation && this._insulationThickness != 0)
            {
                // Miter tip offsets for the shell: t·sin a and t·cos a shift the run face start,
                // and t·tan(a/2) moves the tips along X; at 90 degrees the tip offset equals the
                // thickness.
                insX = insulationoffset * Math.Sin(this.angle);
                insTipOffset = insulationoffset * Math.Tan(this.angle / 2);
                insZ = insulationoffset * Math.Cos(this.angle);

                if (z4 > 0)
                {
                    pts[10] = DPoint3d.FromXYZ(mainConnectionLength + z4, py, -pz);
                }
                else
                {
                    pts[10] = DPoint3d.FromXYZ(px, py, -pz);
                }

                pts[10].X = pts[10].X + insTipOffset;

                if (z3 > tolerance)
                {
                    px = px + z3;
                }

                //Point on top MITER corner inner curvature
                // this happens right after the curvature is over and horizontal section begins

                pts[3] = DPoint3d.FromXYZ(px, py, pz);
                // The bottom tip moves outward and the top tip inward by the tip offset, the
                // latter floored at x = 0, and point 2 is pulled back to it if it would lie ahead.
                pts[3].X = pts[3].X - insTipOffset;
                if (pts[3].X < 0) { pts[3].X = 0; }

                if (pts[3].X < pts[2].X) { pts[2].X = pts[3].X; }

                if (x3 > tolerance || z1 > tolerance)
                {
                    if (x3 > tolerance)
                    {
                        px = px + x3;
                    }
                    if (z1 > tolerance)
                    {
                        pz = pz + z1;
                    }
                    pts[4] = DPoint3d.FromXYZ(px, py, pz);
                }
                else
                {
                    pts[4] = pts[3];
                }

                //Point on MITER corner outer curvature
                px = px + xproj - insX;
                pz = pz + zproj - insulationoffset + insZ;

                pts[5] = DPoint3d.FromXYZ(px, py, pz);

                // Point 5 may not fall behind the main face, and points 2 to 4 may not pass it in
                // X, so the outline stays ordered.
                if (pts[5].X < pts[1].X) { pts[5].X = pts[1].X; }

                if (pts[2].X > pts[5].X) { pts[2].X = pts[5].X; }
                if (pts[3].X > pts[5].X) { pts[3].X = pts[5].X; }
                if (pts[4].X > pts[5].X) { pts[4].X = pts[5].X; }

                // The run face uses the full widened run height here, not the reduced one used in
                // the solve, so it spans the insulated opening.
                x2 = runheight * Math.Sin(this.angle);
                x1 = runheight * Math.Cos(this.angle);

                px = px + x2 / 2;
                pz = pz - x1 / 2;
                pts[6] = DPoint3d.FromXYZ(px, 0, pz);
                px = px + x2 / 2;
                pz = pz - x1 / 2;

                pts[7] = DPoint3d.FromXYZ(px, py, pz);
                // Point 8 is point 7 stepped back by the run connection projection, unlike the
                // uninsulated layout, which places it from point 10.
                px = px - xproj;
                pz = pz - zproj;

                pts[8] = DPoint3d.FromXYZ(px, py, pz);

                px = pts[6].X - pts[6].Z / Math.Tan(this.angle);
                pts[9] = DPoint3d.FromXYZ(px, 0, 0);

                // Insulation mode ends here; the steps below build only the uninsulated profile.
                return;
            }

            // Point 10 ends the bottom flat stretch z4 past the main connection; with no stretch
            // it shares point 11's X.
            if (z4 > 0)
            {
                pts[10] = DPoint3d.FromXYZ(mainConnectionLength + z4, py, -pz);
            }
            else
            {
                pts[10] = DPoint3d.FromXYZ(px, py, -pz);
            }

            if (pts[10].X < pts[11].X) { pts[10].X = pts[11].X; }

            //point on main connection wall vertical plane
            if (z3 > tolerance)
            {
                px = px + z3;
            }

            //Point on top MITER corner inner curvature
            // this happens right after the curvature is over and horizontal section begins
            pts[3] = DPoint3d.FromXYZ(px, py, pz);
            if (pts[3].X < pts[2].X) { pts[3].X = pts[2].X; }

            //Point on MITER corner outer curvature
            if (x3 > tolerance)
            {
                px = px + x3;
            }

            if (z1 > tolerance)
            {
                pz = pz + z1;
            }

            pts[4] = DPoint3d.FromXYZ(px, py, pz);

            //if the connection lengths are large enough, the extra components will be added in 
            if (xproj > tolerance)
            {
                px = px + xproj;
            }
            if (zproj > tolerance)
            {
                pz = pz + zproj;
            }

            // The run connection projection is added only where it exceeds tolerance; at 90
            // degrees that leaves x unchanged and raises z by 0.0001.
            pts[5] = DPoint3d.FromXYZ(px, py, pz);

            //Point in the middle of vertical height across whole run profile
            px = px + x2 / 2;
            // Points 6 and 7 step across the run face in halves along (x2, -x1), so point 6 is its
            // centre; in the 90 degree 10 x 10 example points 5, 6 and 7 are at x 0, 5 and 10, all
            // with z 5.0001.
            pz = pz - x1 / 2;

            pts[6] = DPoint3d.FromXYZ(px, 0, pz);

            px = px + x2 / 2;
            pz = pz - x1 / 2;

            pts[7] = DPoint3d.FromXYZ(px, py, pz);

            // Point 8 closes the run face back toward the bottom wall, x4 past point 10 and i1
            // above the bottom; in the 90 degree example it is (x 10, z 5), so the outline is the
            // square from (0, -5) to (10, 5.0001).
            px = pts[10].X + x4;
            pz = mainheight / 2 - i1;

            pts[8] = DPoint3d.FromXYZ(px, py, -pz);

            // Find Rotated Plane of Symmetry Slope
            px = pts[6].X - pts[6].Z / Math.Tan(this.angle);
            // Example: point 6 at (x 5, z 5.0001) gives x = 5 - 5.0001/tan(90 degrees), about 5,
            // so the centerlines meet at (5, 0, 0).
            pts[9] = DPoint3d.FromXYZ(px, 0, 0);
        }

        /// <summary>
        /// Full build of the elbow: in normal mode it runs Setup, turns the profile into one
        /// surface and adds vanes, end preps, the centerline and insulation as enabled; in
        /// insulation mode it builds only the widened body. surfaceArea restarts at 0 on each call
        /// and every created surface adds to it.
        /// </summary>
        public override List<ElementHolder> Create3DElements()
        {
            this.surfaceArea = 0;
            List<ElementHolder> ect = new List<ElementHolder>();
            // Setup is skipped in insulation mode because it would re-read the properties and undo
            // CreateInsulation's widened sizes.
            if (!this.creatingInsulation)
            {
                this.Setup();
            }

            DPoint3d[] pts = new DPoint3d[12];

            this.calculateProfilePoints(ref pts);

            List<ElementHolder> lvrtlines = new List<ElementHolder>();

            // The run port moves to the run face centre from the profile, replacing the position
            // Setup computed.
            this.runPort.Location = pts[6];

            // Line sets to define surfaces
            lvrtlines.Add(this._app.CreateLineElement(pts[0], pts[1]));
            // Edges of 0.0001 or less are left out so the complex shape gets no degenerate
            // segments; edges 0-1 and 5-7 are always added, and points 6 and 9 are not part of the
            // outline.
            if (pts[1].Distance(ref pts[2]) > .0001)
            {
                lvrtlines.Add(this._app.CreateLineElement(pts[1], pts[2]));
            }

            if (pts[2].Distance(ref pts[3]) > .0001)
            {
                lvrtlines.Add(this._app.CreateLineElement(pts[2], pts[3]));
            }

            if (pts[3].Distance(ref pts[4]) > .0001)
            {
                lvrtlines.Add(this._app.CreateLineElement(pts[3], pts[4]));
            }

            if (pts[4].Distance(ref pts[5]) > .0001)
            {
                lvrtlines.Add(this._app.CreateLineElement(pts[4], pts[5]));
            }

            lvrtlines.Add(_app.CreateLineElement(pts[5], pts[7]));

            if (pts[7].Distance(ref pts[8]) > .0001)
            {
                lvrtlines.Add(_app.CreateLineElement(pts[7], pts[8]));
            }

            if (pts[8].Distance(ref pts[10]) > .0001)
            {
                lvrtlines.Add(_app.CreateLineElement(pts[8], pts[10]));
            }

            if (pts[10].Distance(ref pts[11]) > .0001)
            {
                lvrtlines.Add(_app.CreateLineElement(pts[10], pts[11]));
            }

            if (pts[11].Distance(ref pts[0]) > .0001)
            {
                lvrtlines.Add(_app.CreateLineElement(pts[11], pts[0]));
            }
                      
            ElementHolder[] lvrtlinesarray = lvrtlines.ToArray();
            ElementHolder eh = _app.CreateComplexShapeElement(lvrtlinesarray, 0);
			BMGatheredElement tempSurface = this._app.CreateGatheredElement();
            tempSurface.isHVAC = true;

            DPoint3d[] rcenterline = new DPoint3d[2];
            rcenterline[0] = this.mainPort.Location; rcenterline[1] = pts[6];
            // The closed outline goes in with the centerline from the main port to point 6, the
            // main width and the +Y vector; one width serves both legs because ValidateProperties
            // made them equal.
            tempSurface.AddProjectedSurfaceWithFaceRemoval(eh, rcenterline, BMdGraphicsType.BMDGRAPHICS_SURFACE,
                BMdComponentType.BMDCOMPONENT_RECTANGULARDUCT, mainwidth, DPoint3d.FromXYZ(0, 1, 0));
            
            ect.Add(tempSurface.Create());
            this.CalculateOutsideSurfaceArea(tempSurface.SurfaceArea);
            
            // Only the body is in ect at this point, so the vanes, end preps and other parts
            // appended later keep whatever types their own methods gave them.
            this.SetTypeAndSymbology(ref ect, BMdGraphicsType.BMDGRAPHICS_SURFACE);

            // Vanes are only created when the vane number is neither zero nor negative
            if (!this.creatingInsulation && this.numberOfVanes > 0)
            {
                List<ElementHolder> vanes = new List<ElementHolder>();                
                // Vanes run between profile points 3 and 10 and are tested against this same
                // outline array.
                vanes = this.CreateVanes(pts[3], pts[10], lvrtlinesarray);
                if (vanes != null)
                {
                    ect.AddRange(vanes);
                }
            }
     
					
			if (!this.creatingInsulation)
            {
                ect.AddRange(this.CreateHvacEndPreps());
            }

            if (!this.creatingInsulation && this._addcenterline)
            {
                ect.AddRange(this.CreateCenterLine(pts[9]));
            }

            // Insulation is built only when a thickness is set and both connection lengths are at
            // least that thickness; CreateInsulation then widens the fields and rebuilds through
            // this method in insulation mode.
            if (!this.creatingInsulation && this._insulationThickness != 0 && mainConnectionLength >= _insulationThickness && runConnectionLength >= _insulationThickness)
            {
                List<ElementHolder> insulation = new List<ElementHolder>();
                insulation = this.CreateInsulation();

                if (insulation != null)
                {
                    ect.AddRange(insulation);
                }
            }
            return ect;
        }

        #endregion


    }

}
