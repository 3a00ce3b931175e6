/*
 * Models a roof curb as an HVAC component with two flanged rectangular ports. Setup() reads the
 * sizes, style, pitch and connection type from the object's properties and passes them through
 * ValidateProperties(), which clamps bad values and writes many of them back. It then turns the
 * pitch into radians and a vertical rise, and places both ports according to the connection type.
 * Create3DElements() calls Setup() and builds one gathered solid from those fields: a sloped outer
 * box, an optional cant and raised block, an inner duct box and a negative cut through it. The
 * flange end preparations are appended after that solid.
 */
using System;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;
using System.IO;
using System.Collections.Generic;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    public class RoofCurb : HvacComponent
    {
        #region Constructors

        bool _initialized = false;
        /// <summary>
        /// Port objects filled by the constructor; Setup() re-reads them from _ports, so these
        /// references track whatever objects the list holds at that point.
        /// </summary>
        protected RectangularGasPort mainPort;
        protected RectangularGasPort runPort;

        /// <summary>
        /// Sizes read from properties in Setup(). pitch holds degrees while ValidateProperties()
        /// runs and radians once Setup() has converted it; Create3DElements() reads it in radians.
        /// </summary>
        double mainheight;
        double mainwidth;
        double runheight;
        double runwidth;
        double outerwidth;
        double outerdepth;
        double height;
        double cantheight;
        double raisedheight;
        double pitch;

        /// <summary>
        /// Vertical rise of the sloped curb bottom across the full outer width, outerwidth *
        /// tan(pitch). The geometry splits it as +half on the left edge and -half on the right
        /// edge.
        /// </summary>
        double pitchzvalue;

        /// <summary>
        /// All but pitchstr are upper-cased in Setup(), so the string comparisons further down
        /// ignore case; pitchstr keeps its raw text for parsing.
        /// </summary>
        string roofcurbtype;
        string pitchtype;
        string connectiontype;
        string pitchstr;


        /// <summary>
        /// Builds the main port (ID 1) and the run port (ID 2), both with a fixed flange end
        /// preparation of zero length and size. Their order in _ports matters because Setup() takes
        /// index 0 as the main port and index 1 as the run port.
        /// </summary>
        public RoofCurb()
        {
            _discipline = (ushort)BMdDiscipline.HVAC;
            mainPort = new RectangularGasPort();
            mainPort.ID = 1;
            mainPort.Name = "MAIN_PORT";
            mainPort.isFixedEndprep = true;
            mainPort.EndPreparation = "HVAC_FLANGE_END";
            mainPort.EndPreparationLength = 0;
            mainPort.EndPreparationSize = 0;
            

            runPort = new RectangularGasPort();
            runPort.ID = 2;
            runPort.Name = "RUN_PORT";
            runPort.isFixedEndprep = true;
            runPort.EndPreparation = "HVAC_FLANGE_END";
            runPort.EndPreparationLength = 0;
            runPort.EndPreparationSize = 0;
           

            _ports.Add(mainPort);
            _ports.Add(runPort);

        }
        #endregion Constructors
        #region
        /// <summary>
        /// Clamps the fields loaded by Setup() in place and writes most corrections back to the
        /// property object. Only strictly negative sizes are reset to 1, so a zero size passes
        /// through unchanged. The method ends with pitch in degrees for Setup() to convert.
        /// </summary>
        public void ValidateProperties()
        {
            if (mainheight < 0)
            {
                mainheight = 1;
                _bmECObject.SetDoubleValue("MAIN_HEIGHT", mainheight);
            }
            if (mainwidth < 0)
            {
                mainwidth = 1;
                _bmECObject.SetDoubleValue("MAIN_WIDTH", mainwidth);
            }
            // The run opening is always forced to the main opening's size, so the curb passes the
            // duct straight through at one size.
            if (runheight != mainheight)
            {
                runheight = mainheight;
                _bmECObject.SetDoubleValue("RUN_HEIGHT", runheight);
            }
            if (runwidth != mainwidth)
            {
                runwidth = mainwidth;
                _bmECObject.SetDoubleValue("RUN_WIDTH", runwidth);
            }
            if (outerdepth < 0)
            {
                outerdepth = 1;
                _bmECObject.SetDoubleValue("OUTER_DEPTH", outerdepth);
            }
            // Outer depth is compared with the main height because the inner box is extruded
            // mainheight along the same Y axis as the outer box. Example: mainheight 10 with
            // outerdepth 8 gives outerdepth 15.
            if (mainheight > outerdepth)
            {
                outerdepth = mainheight + 5;
                _bmECObject.SetDoubleValue("OUTER_DEPTH", outerdepth);
            }
            if (outerwidth < 0)
            {
                outerwidth = 1;
                _bmECObject.SetDoubleValue("OUTER_WIDTH", outerwidth);
            }
            // Same rule across the width. Example: mainwidth 20 with outerwidth 18 gives
            // outerwidth 25.
            if (mainwidth > outerwidth)
            {
                outerwidth = mainwidth + 5;
                _bmECObject.SetDoubleValue("OUTER_WIDTH", outerwidth);
            }
            if (height < 0)
            {
                height = 1;
                _bmECObject.SetDoubleValue("HEIGHT", height);
            }
            if (cantheight < 0)
            {
                cantheight = 1;
                _bmECObject.SetDoubleValue("CANT_HEIGHT", cantheight);
            }
            if (raisedheight < 0)
            {
                raisedheight = 1;
                _bmECObject.SetDoubleValue("RAISED_HEIGHT", raisedheight);
            }
            
            // These style resets change only the fields used for geometry. They are not written
            // back, so the stored CANT_HEIGHT and RAISED_HEIGHT keep the user's values.
            if (roofcurbtype == "STRAIGHT_STYLE")
            {
                cantheight = 0;
                raisedheight = 0;
            }
            else if (roofcurbtype == "CANT_STYLE")
            {
                raisedheight = 0;
            }
            // ANGLE takes pitchstr as plain degrees, for example "30". A valid value in range is
            // not written back, and a value outside 0 to 89 is clamped and stored.
            if (pitchtype == "ANGLE")
            {
                try
                {
                    // Double.Parse uses the current culture, so decimal separators follow the
                    // machine's settings. Any parse failure, including null, leaves pitch at 0.
                    pitch = Double.Parse(pitchstr);
                }
                catch
                {
                    pitch = 0;
                    _bmECObject.SetStringValue("PITCH", "0");
                }
                if(pitch < 0)
                {
                    pitch = 0;
                    _bmECObject.SetStringValue("PITCH", "0");
                    return;
                }
                if(pitch > 89)
                {
                    pitch = 89;
                    _bmECObject.SetStringValue("PITCH", "89");
                    return;
                }

            }
            else if (pitchtype == "PERCENT")
            {
                // PERCENT uses the number before the first space, so "50 %" reads 50. The value is
                // clamped to 0 through 100, stored back in the "N %" form and then turned into
                // degrees.
                try
                {
                    string[] pitchs = pitchstr.Split(' ');
                    pitch = Double.Parse(pitchs[0]);
                }
                catch
                {
                    pitch = 0;
                    _bmECObject.SetStringValue("PITCH", "0 %");
                }
                if(pitch < 0)
                {
                    pitch = 0;
                    _bmECObject.SetStringValue("PITCH", "0 %");
                }
                else if(pitch > 100)
                {
                    pitch = 100;
                    _bmECObject.SetStringValue("PITCH", "100 %");
                }
                else
                {
                    _bmECObject.SetStringValue("PITCH", pitch + " %");
                }

                // Converts rise per 100 of run into an angle in degrees. Example: 50 gives
                // atan(0.5) = 26.57 degrees, and 100 gives 45 degrees.
                pitch = System.Math.Atan(pitch / 100) * (180 / System.Math.PI);
            }
            else if (pitchtype == "SU_MU")
            {
                // SU_MU expects "rise:run", and the rise may be a fraction, as in "3/4:1". A
                // missing part after the colon throws inside the try and is caught there, so pitch
                // becomes 0.
                string[] pitchs = pitchstr.Split(':');

                double su = 0;
                double mu = 0;

                if (pitchs[0].Contains("/"))
                {
                    string[] mus = pitchs[0].Split('/');
                    try
                    {
                        double first = Double.Parse(mus[0]);
                        double second = Double.Parse(mus[1]);

                        // A fractional rise is divided out first. Example: "3/4:1" gives su =
                        // 0.75, then 0.0625 after the division by 12, and atan(0.0625) is about
                        // 3.58 degrees.
                        su = first / second;
                        mu = Double.Parse(pitchs[1]);

                        su /= 12;


                        // With mu of zero and a positive rise, su/mu is positive infinity and atan
                        // gives 90 degrees, which the check below clamps to 89.
                        pitch = System.Math.Atan(su / mu) * (180 / System.Math.PI);

                        if(pitch < 0)
                        {
                            pitch = 0;
                            _bmECObject.SetStringValue("PITCH", "0:1");
                        }
                        else if(pitch > 89)
                        {
                            pitch = 89;
                            _bmECObject.SetStringValue("PITCH", "0:1");
                        }
                    }
                    catch
                    {
                        pitch = 0;
                        _bmECObject.SetStringValue("PITCH", "0:1");
                    }
                }
                else
                {
                    try
                    {
                        // Whole-number form. Example: "6:1" gives su = 6 / 12 = 0.5, and atan(0.5)
                        // is about 26.57 degrees.
                        su = Double.Parse(pitchs[0]);
                        mu = Double.Parse(pitchs[1]);

                        su /= 12;


                        pitch = System.Math.Atan(su / mu) * (180 / System.Math.PI);

                        if (pitch < 0)
                        {
                            pitch = 0;
                            _bmECObject.SetStringValue("PITCH", "0:1");
                        }
                        else if (pitch > 89)
                        {
                            pitch = 89;
                            _bmECObject.SetStringValue("PITCH", "0:1");
                        }
                    }
                    catch
                    {
                        pitch = 0;
                        _bmECObject.SetStringValue("PITCH", "0:1");
                    }
                }

            }
            else
            {
                // Any other pitch type is treated as flat, and the stored PITCH is reset to "0".
                pitch = 0;
                _bmECObject.SetStringValue("PITCH", "0");
            }
        }
        #endregion

        
        /// <summary>
        /// Refreshes ports, fields and placement points before geometry is built.
        /// Create3DElements() calls it every time, and the values it leaves behind are what that
        /// method reads.
        /// </summary>
        public override void Setup()
        {
            if (!_initialized)
            {
                _initialized = true;
            }
            base.Setup();

            // Ports are taken from _ports after base.Setup() so that position and size settings
            // land on the objects the list holds. If the list has one entry, runPort keeps its
            // earlier reference.
            mainPort = _ports[0] as RectangularGasPort;
            mainPort.isFixedEndprep = true;
            mainPort.EndPreparation = "HVAC_FLANGE_END";

            if (_ports.Count > 1)
            {
                runPort = _ports[1] as RectangularGasPort;
                runPort.isFixedEndprep = true;
                runPort.EndPreparation = "HVAC_FLANGE_END";
            }

            mainheight = _bmECObject.GetDoubleValue("MAIN_HEIGHT");
            mainwidth = _bmECObject.GetDoubleValue("MAIN_WIDTH");
            runheight = _bmECObject.GetDoubleValue("RUN_HEIGHT");
            runwidth = _bmECObject.GetDoubleValue("RUN_WIDTH");
            roofcurbtype = GetPropertyAsString("TYPE", false);
            roofcurbtype = roofcurbtype.ToUpper();
            outerwidth = _bmECObject.GetDoubleValue("OUTER_WIDTH");
            outerdepth = _bmECObject.GetDoubleValue("OUTER_DEPTH");
            height = _bmECObject.GetDoubleValue("HEIGHT");
            cantheight = _bmECObject.GetDoubleValue("CANT_HEIGHT");
            raisedheight = _bmECObject.GetDoubleValue("RAISED_HEIGHT");
            pitchtype = GetPropertyAsString("PITCH_TYPE", false);
            pitchtype = pitchtype.ToUpper();
            pitchstr = GetPropertyAsString("PITCH", false);
            connectiontype = GetPropertyAsString("CONNECTION_TYPE", false);
            connectiontype = connectiontype.ToUpper();
            // Reset so that an unrecognized pitch type, or a parse that never assigns, leaves the
            // pitch at zero.
            pitch = 0;

            ValidateProperties();

            // Degrees to radians. Example: 45 degrees becomes about 0.785.
            pitch *= System.Math.PI / 180;

            // Example: outerwidth 40 at 45 degrees gives pitchzvalue 40, which is a 40-unit drop
            // from the left bottom edge to the right bottom edge.
            pitchzvalue = outerwidth * System.Math.Tan(pitch);



            BMCursor curs = new BMCursor();
            System.Double bm_PI = System.Math.PI;
            // The main port's frame is a quarter turn one way about the pitch axis. The run port
            // below gets the opposite quarter turn about the same axis, and each takes its
            // direction from column 0 and its orientation from column 2.
            curs.Rotate(BMdCursorDirection.Shape_Pitch_Axis, -bm_PI / 2);

            DVector3d maindirection;
            DVector3d mainorientation;

            maindirection = curs.Orientation.GetColumn(0);
            mainorientation = curs.Orientation.GetColumn(2);
            mainorientation.NormalizeInPlace();
            maindirection.NormalizeInPlace();

            DVector3d rundirection;
            DVector3d runorientation;


            curs = new BMCursor();
            curs.Rotate(BMdCursorDirection.Shape_Pitch_Axis, bm_PI / 2);

            rundirection = curs.Orientation.GetColumn(0);
            runorientation = curs.Orientation.GetColumn(2);
            runorientation.NormalizeInPlace();
            rundirection.NormalizeInPlace();




            // The top of the curb sits at pitchzvalue/2 + raisedheight + cantheight + height.
            // Example: height 12, cant 3, raised 0 and a flat pitch give 15, so INLINE_TOP places
            // both ports at z = 15 and INLINE_CENTER at 7.5.
            if(connectiontype == "INLINE_BOTTOM")
            {
                mainPort.Location = DPoint3d.FromXYZ(0, 0, 0);
                mainPort.Orientation = mainorientation;
                mainPort.Direction = maindirection;

                runPort.Location = mainPort.Location;
                runPort.Orientation = runorientation;
                runPort.Direction = rundirection;
            }
            else if(connectiontype == "INLINE_TOP")
            {
                mainPort.Location = DPoint3d.FromXYZ(0, 0, pitchzvalue/2 + raisedheight + cantheight + height);
                mainPort.Orientation = mainorientation;
                mainPort.Direction = maindirection;

                runPort.Location = mainPort.Location;
                runPort.Orientation = runorientation;
                runPort.Direction = rundirection;
            }
            else if(connectiontype == "INLINE_CENTER")
            {
                mainPort.Location = DPoint3d.FromXYZ(0, 0, (pitchzvalue / 2 + raisedheight + cantheight + height)/2);
                mainPort.Orientation = mainorientation;
                mainPort.Direction = maindirection;

                runPort.Location = mainPort.Location;
                runPort.Orientation = runorientation;
                runPort.Direction = rundirection;
            }
            else
            {
                mainPort.Location = DPoint3d.FromXYZ(0, 0, 0);
                mainPort.Orientation = mainorientation;
                mainPort.Direction = maindirection;

                runPort.Location = DPoint3d.FromXYZ(0, 0, pitchzvalue / 2 + raisedheight + cantheight + height);
                runPort.Orientation = runorientation;
                runPort.Direction = rundirection;
            }

            mainPort.Width = mainwidth;
            mainPort.Height = mainheight;

            runPort.Width = runwidth;
            runPort.Height = runheight;
            // Placement points are rebuilt each time, one per port, so their count follows _ports.
            _placementPoints.Clear();
            foreach (RectangularGasPort r in _ports)
            {

                PlacementPoint pp = new PlacementPoint(r);
                pp.IsPort = true;
                _placementPoints.Add(pp);
            }
        }


        /// <summary>
        /// Builds the solid as a single gathered element. The order is outer box, cant and raised
        /// parts for those styles, inner box, then the negative cut that is saved as the cutting
        /// set. It then applies solid symbology and appends the end preparations.
        /// </summary>
        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> returnVal = new List<ElementHolder>();
            List<ElementHolder> mainlines = new List<ElementHolder>();
            ElementHolder mainshape;

            // Computed before Setup() runs, so it uses the pitch left by the previous Setup()
            // call, already in radians, or 0 on a new instance.
            double calculatedmainheight = mainwidth * System.Math.Tan(pitch);
            Setup();

            List<DPoint3d> boundPoints = new List<DPoint3d>();

            BMechEndData startend = new BMechEndData();
            BMechEndData endend = new BMechEndData();


            // Profiles are drawn in the XZ plane at y = -depth/2 and projected by the full depth
            // along +Y, so each box is centred on y = 0.
            double outerdepthoffset = -(outerdepth / 2);
            BMGatheredElement outerSurface = _app.CreateGatheredElement();
           
            
            // The bottom edge slopes while the top edge is flat. Example: outerwidth 40,
            // pitchzvalue 40, height 12 and no cant or raise give a left bottom at z 20, a top at
            // z 32 and a right bottom at z -20.
            boundPoints.Add(DPoint3d.FromXYZ(-outerwidth/2, outerdepthoffset, pitchzvalue/2 + cantheight + raisedheight));
            boundPoints.Add(DPoint3d.FromXYZ(-outerwidth / 2, outerdepthoffset, boundPoints[0].z + height));
            boundPoints.Add(DPoint3d.FromXYZ(outerwidth / 2, outerdepthoffset, boundPoints[0].z + height));
            boundPoints.Add(DPoint3d.FromXYZ(outerwidth / 2, outerdepthoffset, -(pitchzvalue/2) + cantheight + raisedheight));

            mainlines.Add(_app.CreateLineElement(boundPoints[0], boundPoints[1]));
            mainlines.Add(_app.CreateLineElement(boundPoints[1], boundPoints[2]));
            mainlines.Add(_app.CreateLineElement(boundPoints[2], boundPoints[3]));
            mainlines.Add(_app.CreateLineElement(boundPoints[3], boundPoints[0]));
            mainshape = _app.CreateComplexShapeElement(mainlines.ToArray(), 0);
            outerSurface.Cursor.Initialize();
            outerSurface.AddProjectedSurfaceWithFaceRemoval(mainshape, null, BMdGraphicsType.Solid, BMdComponentType.Solid, outerdepth, DPoint3d.FromXYZ(0, 1, 0));


            if (roofcurbtype == "CANT_STYLE" || roofcurbtype == "RAISED_CANT_STYLE")
            {
                DPoint3d first = boundPoints[0];
                DPoint3d last = boundPoints[3];

                // Length of the sloped bottom edge, for example about 56.57 for the 40 by 40 drop.
                // It becomes the depth of the cant's starting rectangle.
                double distance = first.Distance(ref last);
                // Equals cantheight * cos(pitch) and is the extrusion length of the cant. Example:
                // cant 3 at a flat pitch gives 3.
                double topdepthoffset = cantheight * System.Math.Sin(System.Math.PI / 2 - pitch);
                startend.Width = outerdepth;
                startend.Depth = distance;
                startend.Shape = BMdEndShape.Rect;

                // The end rectangle grows by one cantheight on every side, so the cant flares out
                // from the curb footprint.
                endend.Width = outerdepth + 2 * cantheight;
                endend.Depth = distance + 2 * cantheight;
                endend.Shape = BMdEndShape.Rect;

                outerSurface.Cursor.Initialize();
                // The cursor is tilted by pitch so that the cant follows the sloped bottom edge,
                // and it starts at the cant-plus-raise height.
                outerSurface.Cursor.Rotate(BMdCursorDirection.Shape_Pitch_Axis, System.Math.PI / 2 + pitch);
                outerSurface.Cursor.Location = DPoint3d.FromXYZ(0, 0, cantheight + raisedheight);
                outerSurface.AddSurface(startend, endend, DPoint3d.FromXYZ(0, 0, 0), BMdGraphicsType.Solid, BMdComponentType.Cant, topdepthoffset);


                if (roofcurbtype == "RAISED_CANT_STYLE")
                {
                    boundPoints.Clear();
                    mainlines.Clear();
                    //pt1
                    DVector3d normal = DVector3d.FromXYZ(first.X - mainPort.Location.X, 0, first.Z - (cantheight + raisedheight));
                    normal.NormalizeInPlace();
                    double normaloffset = cantheight * System.Math.Cos(pitch);
                    DPoint3d start = DPoint3d.FromXYZ(0,0,0);
                    start.Init(ref first);
                    // Shifting y by -cantheight puts the profile at -(outerdepth/2 + cantheight).
                    // The projection of outerdepth + 2*cantheight below then spans symmetrically
                    // to match the flared cant.
                    start.y = start.y - cantheight;
                    normal.ScaleInPlace(cantheight);
                    start.AddInPlace(ref normal);
                    double temp = normal.X;
                    // Rotates the direction a quarter turn within the XZ plane, (x, z) to (-z, x),
                    // and moves the point by cantheight * cos(pitch) along it. The right corner
                    // below uses the opposite turn.
                    normal.X = -normal.Z;
                    normal.Z = temp;
                    normal.NormalizeInPlace();
                    normal.ScaleInPlace(normaloffset);
                    start.AddInPlace(ref normal);

                    boundPoints.Add(DPoint3d.FromXYZ(start.x, start.y, start.z));
                    boundPoints.Add(DPoint3d.FromXYZ(boundPoints[0].x, boundPoints[0].y, boundPoints[0].z - raisedheight));
                 

                    //pt2
                    normal = DVector3d.FromXYZ(last.X - mainPort.Location.X, 0, last.Z - (cantheight + raisedheight));
                    normal.NormalizeInPlace();
                    start.Init(ref last);
                    start.y = start.y - cantheight;
                    normal.ScaleInPlace(cantheight);
                    start.AddInPlace(ref normal);
                    temp = normal.X;
                    normal.X = normal.Z;
                    normal.Z = -temp;
                    normal.NormalizeInPlace();
                    normal.ScaleInPlace(normaloffset);
                    start.AddInPlace(ref normal);
                    boundPoints.Add(DPoint3d.FromXYZ(start.x, start.y, start.z));
                    boundPoints.Add(DPoint3d.FromXYZ(boundPoints[2].x, boundPoints[2].y, boundPoints[2].z - raisedheight));


                    // Corners are linked 0-1-3-2 because points 0 and 2 are the upper corners and
                    // 1 and 3 sit raisedheight below them. This order traces the edge of the
                    // quadrilateral and keeps it from crossing itself.
                    mainlines.Add(_app.CreateLineElement(boundPoints[0], boundPoints[1]));
                    mainlines.Add(_app.CreateLineElement(boundPoints[1], boundPoints[3]));
                    mainlines.Add(_app.CreateLineElement(boundPoints[3], boundPoints[2]));
                    mainlines.Add(_app.CreateLineElement(boundPoints[2], boundPoints[0]));
                    mainshape = _app.CreateComplexShapeElement(mainlines.ToArray(), 0);
                    outerSurface.Cursor.Initialize();
                    outerSurface.AddProjectedSurfaceWithFaceRemoval(mainshape, null, BMdGraphicsType.Solid, BMdComponentType.Solid, outerdepth + 2 * cantheight, DPoint3d.FromXYZ(0, 1, 0));
                }
            }

            boundPoints.Clear();
            mainlines.Clear();


         

            // The inner box is the duct opening, mainwidth wide and mainheight deep. Its bottom
            // slopes by calculatedmainheight and its top matches the outer top.
            double innerdepthoffset = -(mainheight / 2);
            boundPoints.Add(DPoint3d.FromXYZ(-mainwidth / 2, innerdepthoffset, calculatedmainheight/2));
            boundPoints.Add(DPoint3d.FromXYZ(-mainwidth / 2, innerdepthoffset, pitchzvalue / 2 + cantheight +raisedheight + height));
            boundPoints.Add(DPoint3d.FromXYZ(mainwidth / 2, innerdepthoffset, pitchzvalue / 2 + cantheight +raisedheight + height));
            boundPoints.Add(DPoint3d.FromXYZ(mainwidth / 2, innerdepthoffset, -(calculatedmainheight/2)));

            mainlines.Add(_app.CreateLineElement(boundPoints[0], boundPoints[1]));
            mainlines.Add(_app.CreateLineElement(boundPoints[1], boundPoints[2]));
            mainlines.Add(_app.CreateLineElement(boundPoints[2], boundPoints[3]));
            mainlines.Add(_app.CreateLineElement(boundPoints[3], boundPoints[0]));
            mainshape = _app.CreateComplexShapeElement(mainlines.ToArray(), 0);
            outerSurface.Cursor.Initialize();
            outerSurface.AddProjectedSurfaceWithFaceRemoval(mainshape, null, BMdGraphicsType.Solid, BMdComponentType.Solid, mainheight, DPoint3d.FromXYZ(0, 1, 0));


            BMechEndData shape = new BMechEndData();
            shape.Shape = BMdEndShape.Rect;
            // The cutter profile is 0.0001 smaller than the opening in each dimension, with width
            // paired with mainheight and depth with mainwidth to suit the rotated cursor frame.
            shape.Width = mainheight - .0001;
            shape.Depth = mainwidth - .0001;
            //create negative cut
            DPoint3d straight = new DPoint3d();
            // The same point, at y = mainheight/2 on the inner box's far face, is given to
            // SaveBodySet and to SetCuttingToolSubsetKeepPoint.
            straight = DPoint3d.FromXYZ(0, mainheight / 2, 0);
            outerSurface.SaveBodySet(straight, 0);
            outerSurface.Cursor.Initialize();
            // The cut starts at the lowest bottom height, -pitchzvalue/2. It is extruded 20 times
            // the curb height, for example 240 for a height of 12, so that its length far exceeds
            // the body's height.
            outerSurface.Cursor.Location = DPoint3d.FromXYZ(0, 0, -( pitchzvalue / 2));
            outerSurface.Cursor.Rotate(BMdCursorDirection.Shape_Pitch_Axis, 3 * System.Math.PI/2);

            outerSurface.AddSurface(shape, shape, DPoint3d.Zero, BMdGraphicsType.Solid, BMdComponentType.Negative, 20 * height);

            outerSurface.SetCuttingToolSubsetKeepPoint(straight, 0);
            outerSurface.SaveCuttingToolSet(outerSurface.Cursor.Location, 0);
            returnVal.Add(outerSurface.Create());

            SetTypeAndSymbology(ref returnVal, BMdGraphicsType.Solid);

            // End preparations come after the solid, so the solid is always the first element
            // returned.
            returnVal.AddRange(CreateHvacEndPreps());

            return returnVal;
        }
    }
}
