/*
 * Builds the geometry of a component as a native chain of element descriptors. Each Add method
 * fills a GatheredShape with a type name, its defining points and string-encoded end profiles and
 * options. It adds an estimate of the new face area to SurfaceArea and passes the shape to
 * AddElement, which creates the descriptor and appends it to the list whose head is
 * _componentDescrList->first. SaveBodySet and SaveCuttingToolSet afterwards tag the elements that
 * belong to no set yet. Create detaches the whole chain into an ElementHolder, and
 * FreeNativeResources frees only what is still attached.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.Components
    {
    /// <summary>
    /// Gathers the surfaces and solids of a component, each built in cursor coordinates and placed by the cursor,
    /// into one chain of elements that Create hands over.
    /// </summary>
    public partial class BMGatheredElement
        {
        /// <summary>
        /// Set numbers are pre-incremented before use, so the first body set and the first cutting
        /// tool set are each numbered 1.
        /// </summary>
        private int _bodySetCount = 0;
        private int _cuttingToolSetCount = 0;

        internal BMGatheredElement(SmartSurfaceDetailEnum smartSurfaceDetail, [MarshalAs(UnmanagedType.U1)] bool drawComponentDebug)
            {
            _smartSurfaceDetail = smartSurfaceDetail;
            _drawComponentDebug = drawComponentDebug;
            _cursor = new BMCursor();
            unsafe
                {
                // The head pointer is set to null straight away because FreeNativeResources,
                // SaveSet, SetCuttingToolSubsetKeepPoint and Create all treat a null head as an
                // empty chain.
                _componentDescrList = (componentdescrlists*)Marshal.AllocHGlobal(sizeof(componentdescrlists)).ToPointer();
                _componentDescrList->first = null;
                _componentBodyLists = (componentbodylists*)Marshal.AllocHGlobal(sizeof(componentbodylists)).ToPointer();
                }
            }

        #region Private Functions
        unsafe private void FreeNativeResources([MarshalAs(UnmanagedType.U1)] bool disposing)
            {
            if (null != _componentDescrList)
                {
                // A chain already taken by Create has had its head cleared, so only elements never
                // handed over are freed here.
                if (null != _componentDescrList->first)
                    Mdl.mdlElmdscr_freeAll(&_componentDescrList->first);
                Marshal.FreeHGlobal(new IntPtr(_componentDescrList));
                _componentDescrList = null;
                }
            if (null != _componentBodyLists)
                {
                Marshal.FreeHGlobal(new IntPtr(_componentBodyLists));
                _componentBodyLists = null;
                }
            }
        /// <summary>The type, points and named values of an element being gathered.</summary>
        private class GatheredShape
            {
            /// <summary>
            /// Type names the kind of geometry, Points holds x, y, z triples in insertion order,
            /// and Properties holds every option as text.
            /// </summary>
            public string Type;
            public List<double[]> Points = new List<double[]>();
            public Dictionary<string, string> Properties = new Dictionary<string, string>();
            }
        private unsafe int AddElement(GatheredShape element, BMdGraphicsType graphicsType, BMdComponentType componentType)
            {
            // Enum values are written as invariant-culture integers, so the text does not depend
            // on the current locale.
            element.Properties["graphicsType"] = ((int)graphicsType).ToString(CultureInfo.InvariantCulture);
            element.Properties["componentType"] = ((int)componentType).ToString(CultureInfo.InvariantCulture);
            // isoLines is written only when _nIsoLines is positive.
            if (0 < _nIsoLines)
                element.Properties["isoLines"] = _nIsoLines.ToString(CultureInfo.InvariantCulture);
            msElementDescr* pEd = Mdl.mdlElmdscr_new(element.Type, element.Points);
            foreach (KeyValuePair<string, string> property in element.Properties)
                Mdl.mdlElmdscr_getProperties(pEd)[property.Key] = property.Value;
            // The graphics type is kept both as a property and in userData as an integer.
            pEd->userData = (int)graphicsType;
            return addToComponentDescrLists(pEd, componentType);
            }
        private static DPoint3d ToPoint(DVector3d vector)
            {
            return DPoint3d.FromXYZ(vector.X, vector.Y, vector.Z);
            }
        private static void AddPoint(GatheredShape element, double x, double y, double z)
            {
            element.Points.Add(new double[] { x, y, z });
            }
        private static void SetEnd(GatheredShape element, string name, BMechEndData endData)
            {
            element.Properties[name + "Shape"] = ((int)endData.Shape).ToString(CultureInfo.InvariantCulture);
            // The "0.###" format keeps at most three decimals and drops trailing zeros: 12.34567
            // becomes "12.346" and 2.0 becomes "2".
            element.Properties[name + "Width"] = endData.Width.ToString("0.###", CultureInfo.InvariantCulture);
            element.Properties[name + "Depth"] = endData.Depth.ToString("0.###", CultureInfo.InvariantCulture);
            }
        /// <summary>The perimeter of an end profile (round ends: Width is the diameter).</summary>
        private static double Perimeter(BMechEndData endData)
            {
            double width = endData.Width, depth = endData.Depth;
            switch (endData.Shape)
                {
                // Round ends use Width alone as the diameter, so Depth is ignored.
                case BMdEndShape.bmdRound:
                    return Math.PI * width;
                case BMdEndShape.bmdFlatOval:
                    // A flat oval is two semicircles of the smaller dimension plus two straight
                    // sides, each as long as the difference. Example: 10 by 4 gives π·4 + 2·6 ≈
                    // 24.57.
                    return Math.PI * Math.Min(width, depth) + 2.0 * Math.Abs(width - depth);
                default:
                    // Rectangular and any other shape fall through to the rectangle perimeter.
                    return 2.0 * (width + depth);
                }
            }
        /// <summary>The area of an end profile.</summary>
        private static double Area(BMechEndData endData)
            {
            double width = endData.Width, depth = endData.Depth;
            switch (endData.Shape)
                {
                case BMdEndShape.bmdRound:
                    return Math.PI * width * width / 4.0;
                case BMdEndShape.bmdFlatOval:
                    // A circle of the smaller dimension plus the straight middle part. Example: 10
                    // by 4 gives π·16/4 + 4·6 ≈ 36.57.
                    double small = Math.Min(width, depth);
                    return Math.PI * small * small / 4.0 + small * Math.Abs(width - depth);
                default:
                    return width * depth;
                }
            }
        private void SaveSet(string kind, int number, DPoint3d keepPoint)
            {
            unsafe
                {
                // Elements that already carry either set tag are skipped. An element therefore
                // joins only the first set saved after it was added, and a later save picks up
                // only newer elements.
                foreach (IntPtr d in Mdl.Chain(_componentDescrList->first))
                    {
                    IDictionary<string, string> properties = Mdl.mdlElmdscr_getProperties((msElementDescr*)d);
                    if (properties.ContainsKey("bodySet") || properties.ContainsKey("cuttingToolSet"))
                        continue;
                    properties[kind] = number.ToString(CultureInfo.InvariantCulture);
                    // The keep point is given in cursor coordinates and stored in world
                    // coordinates through the current cursor, as its ToString text.
                    DPoint3d keep = Cursor.TransformPoint(keepPoint);
                    properties[kind + "KeepPoint"] = keep.ToString();
                    }
                }
            }
        #endregion

        #region Public Functions
        public int AddSurface(BMechEndData end1Data, BMechEndData end2Data, DPoint3d offsetVec, BMdGraphicsType graphicsType, BMdComponentType componentType, Double length, Double shellThickness)
            {
            return AddSurface(end1Data, end2Data, offsetVec, graphicsType, componentType, length, shellThickness, 0.0, 0.0);
            }
        /// <summary>
        /// Adds the ruled surface from the end 1 profile at the cursor origin to the end 2 profile at length along the
        /// primary direction, moved by offsetVec. When axialLength is false the length is measured between the end
        /// centres; checkProfileRotation lets a rectangular profile turn to its end's orientation.
        /// </summary>
        public int AddSurface(BMechEndData end1Data, BMechEndData end2Data, DPoint3d offsetVec, BMdGraphicsType graphicsType, BMdComponentType componentType, Double length, Double shellThickness, double end1TrimAngle, double end2TrimAngle, [MarshalAs(UnmanagedType.U1)] bool axialLength, [MarshalAs(UnmanagedType.U1)] bool checkProfileRotation)
            {
            return AddRuledBody(end1Data, end2Data, offsetVec, graphicsType, componentType, length, shellThickness, end1TrimAngle, end2TrimAngle, axialLength, checkProfileRotation, false);
            }
        private int AddRuledBody(BMechEndData end1Data, BMechEndData end2Data, DPoint3d offsetVec, BMdGraphicsType graphicsType, BMdComponentType componentType, Double length, Double shellThickness, double end1TrimAngle, double end2TrimAngle, bool axialLength, bool checkProfileRotation, bool capEnds)
            {
            double along = length;
            // When axialLength is false, length is the straight distance between the end centres,
            // so the axial part is recovered with Pythagoras. Example: length 5 with offset
            // (0,3,0) gives along 4 and an end centre at (4,3,0). A lateral offset longer than
            // length clamps along to 0 instead of producing NaN.
            if (!axialLength)
                {
                double lateral = offsetVec.Y * offsetVec.Y + offsetVec.Z * offsetVec.Z;
                along = Math.Sqrt(Math.Max(0.0, length * length - lateral));
                }
            GatheredShape element = new GatheredShape { Type = capEnds ? "Solid" : "Surface" };
            // Only the two end centres are stored: the cursor origin and the end 2 centre. The
            // profiles travel as properties.
            AddPoint(element, 0.0, 0.0, 0.0);
            AddPoint(element, along + offsetVec.X, offsetVec.Y, offsetVec.Z);
            SetEnd(element, "end1", end1Data);
            SetEnd(element, "end2", end2Data);
            // shellThickness, profileRotation and trimAngles are written only when they differ
            // from their defaults, which are 0, a rotating profile and no trim.
            if (0.0 != shellThickness)
                element.Properties["shellThickness"] = shellThickness.ToString("0.###", CultureInfo.InvariantCulture);
            if (!checkProfileRotation)
                element.Properties["profileRotation"] = "fixed";
            if (0.0 != end1TrimAngle || 0.0 != end2TrimAngle)
                element.Properties["trimAngles"] = end1TrimAngle.ToString("0.###", CultureInfo.InvariantCulture) + "," + end2TrimAngle.ToString("0.###", CultureInfo.InvariantCulture);
            double slant = Math.Sqrt((along + offsetVec.X) * (along + offsetVec.X) + offsetVec.Y * offsetVec.Y + offsetVec.Z * offsetVec.Z);
            // The side area is estimated as the slant length times the mean end perimeter, as for
            // a frustum. Example: round ends of diameter 2 and slant 4 give 4·(2π+2π)/2 ≈ 25.13.
            // Capped bodies add both end areas.
            SurfaceArea += slant * (Perimeter(end1Data) + Perimeter(end2Data)) / 2.0;
            if (capEnds)
                SurfaceArea += Area(end1Data) + Area(end2Data);
            return AddElement(element, graphicsType, componentType);
            }
        public int AddSurface(BMechEndData end1Data, BMechEndData end2Data, DPoint3d offsetVec, BMdGraphicsType graphicsType, BMdComponentType componentType)
            {
            return AddSurface(end1Data, end2Data, offsetVec, graphicsType, componentType, 0.0);
            }
        public int AddSurface(BMechEndData end1Data, BMechEndData end2Data, DVector3d offsetVec, BMdGraphicsType graphicsType, BMdComponentType componentType, Double length)
            {
            // The DVector3d overloads copy the vector into a point with ToPoint and forward the
            // call unchanged.
            return AddSurface(end1Data, end2Data, ToPoint(offsetVec), graphicsType, componentType, length);
            }
        public int AddSurface(BMechEndData end1Data, BMechEndData end2Data, DVector3d offsetVec, BMdGraphicsType graphicsType, BMdComponentType componentType, Double length, Double shellThickness)
            {
            return AddSurface(end1Data, end2Data, ToPoint(offsetVec), graphicsType, componentType, length, shellThickness);
            }
        public int AddSurface(BMechEndData end1Data, BMechEndData end2Data, DVector3d offsetVec, BMdGraphicsType graphicsType, BMdComponentType componentType, Double length, Double shellThickness, double end1TrimAngle, double end2TrimAngle, [MarshalAs(UnmanagedType.U1)] bool axialLength)
            {
            return AddSurface(end1Data, end2Data, ToPoint(offsetVec), graphicsType, componentType, length, shellThickness, end1TrimAngle, end2TrimAngle, axialLength);
            }
        public int AddSurface(BMechEndData end1Data, BMechEndData end2Data, DVector3d offsetVec, BMdGraphicsType graphicsType, BMdComponentType componentType, Double length, Double shellThickness, double end1TrimAngle, double end2TrimAngle, [MarshalAs(UnmanagedType.U1)] bool axialLength, [MarshalAs(UnmanagedType.U1)] bool checkProfileRotation)
            {
            return AddSurface(end1Data, end2Data, ToPoint(offsetVec), graphicsType, componentType, length, shellThickness, end1TrimAngle, end2TrimAngle, axialLength, checkProfileRotation);
            }
        /// <summary>
        /// Adds the ruled surface between two point profiles (each point of the first joined to the same of the second).
        /// </summary>
        public int AddSurface(DPoint3d[] profile1, DPoint3d[] profile2, BMdGraphicsType graphicsType, BMdComponentType componentType)
            {
            // The points of profile2 follow those of profile1 in one list, and profilePoints
            // records where the split falls. This shape adds nothing to SurfaceArea.
            GatheredShape element = new GatheredShape { Type = "RuledSurface" };
            foreach (DPoint3d point in profile1)
                AddPoint(element, point.X, point.Y, point.Z);
            foreach (DPoint3d point in profile2)
                AddPoint(element, point.X, point.Y, point.Z);
            element.Properties["profilePoints"] = profile1.Length.ToString(CultureInfo.InvariantCulture);
            return AddElement(element, graphicsType, componentType);
            }
        /// <summary>
        /// Adds a cylinder of that diameter from location along direction (closed when solid).
        /// </summary>
        public int AddCylinder(double diameter, double length, DPoint3d location, DVector3d direction, [MarshalAs(UnmanagedType.U1)] bool solid, BMdGraphicsType graphicsType, BMdComponentType componentType)
            {
            // The end point is location plus the unit direction times length. Example: location
            // (0,0,0), direction (0,0,2) and length 3 give (0,0,3). Equal diameters make the cone
            // a cylinder.
            return AddEccentricCone(diameter, diameter, location, location + direction.Normalize() * length, direction, solid, graphicsType, componentType);
            }
        /// <summary>
        /// Adds a flexible tube of that diameter swept along the path element from start.
        /// </summary>
        public int createFlex(ElementHolder pathElement, DPoint3d start, double diameter)
            {
            GatheredShape element = new GatheredShape { Type = "Sweep" };
            List<double[]> path = pathElement.Points;
            // The start point is added only when the path is empty or does not already begin
            // there, so the first segment is never duplicated.
            if (0 == path.Count || DPoint3d.FromXYZ(path[0][0], path[0][1], path[0][2]) != start)
                AddPoint(element, start.X, start.Y, start.Z);
            double length = 0.0;
            foreach (double[] point in path)
                {
                // The first path point is measured from the start point when one was added, or
                // from itself, which adds zero. Example: start (0,0,0) and path (0,0,0),(3,4,0)
                // give a length of 5.
                double[] last = element.Points.Count > 0 ? element.Points[element.Points.Count - 1] : point;
                length += DPoint3d.FromXYZ(last[0], last[1], last[2]).Distance(DPoint3d.FromXYZ(point[0], point[1], point[2]));
                AddPoint(element, point[0], point[1], point[2]);
                }
            BMechEndData profile = new BMechEndData();
            profile.Shape = BMdEndShape.bmdRound;
            profile.Width = profile.Depth = diameter;
            SetEnd(element, "profile", profile);
            SurfaceArea += length * Perimeter(profile);
            // Flex tubes are always added as edge graphics of the body, whatever the callers
            // elsewhere pass.
            return AddElement(element, BMdGraphicsType.bmdGraphicsTypeEdge, BMdComponentType.bmdComponentTypeBody);
            }
        /// <summary>
        /// Adds a cone of that length from location along direction: the top diameter at location (closed when solid).
        /// </summary>
        public int AddCone(double baseDiameter, double topDiameter, double length, DPoint3d location, DVector3d direction, [MarshalAs(UnmanagedType.U1)] bool solid, BMdGraphicsType graphicsType, BMdComponentType componentType)
            {
            return AddEccentricCone(baseDiameter, topDiameter, location, location + direction.Normalize() * length, direction, solid, graphicsType, componentType);
            }
        /// <summary>
        /// Adds a cone from the top diameter at location to the base diameter at end (closed when solid).
        /// </summary>
        public int AddEccentricCone(double baseDiameter, double topDiameter, DPoint3d location, DPoint3d end, DVector3d direction, [MarshalAs(UnmanagedType.U1)] bool solid, BMdGraphicsType graphicsType, BMdComponentType componentType)
            {
            BMechEndData baseEnd = new BMechEndData(), topEnd = new BMechEndData();
            baseEnd.Shape = topEnd.Shape = BMdEndShape.bmdRound;
            baseEnd.Width = baseEnd.Depth = baseDiameter;
            topEnd.Width = topEnd.Depth = topDiameter;
            GatheredShape element = new GatheredShape { Type = solid ? "Solid" : "Surface" };
            AddPoint(element, location.X, location.Y, location.Z);
            AddPoint(element, end.X, end.Y, end.Z);
            // end1 is the top profile at location and end2 the base profile at end, so the order
            // matches AddSurface's end 1 and end 2.
            SetEnd(element, "end1", topEnd);
            SetEnd(element, "end2", baseEnd);
            // Uses the same frustum estimate as AddRuledBody, with the distance between the two
            // centres as the slant. Caps are added only when solid.
            SurfaceArea += location.Distance(end) * (Perimeter(baseEnd) + Perimeter(topEnd)) / 2.0 + (solid ? Area(baseEnd) + Area(topEnd) : 0.0);
            return AddElement(element, graphicsType, componentType);
            }
        /// <summary>
        /// Adds a box of width (secondary), length (primary) and height from the cursor origin.
        /// </summary>
        public int AddRectangularSolid(double width, double length, double height, BMdGraphicsType graphicsType, BMdComponentType componentType)
            {
            BMechEndData end = new BMechEndData();
            end.Shape = BMdEndShape.bmdRectangular;
            end.Width = width;
            end.Depth = height;
            // width becomes the profile Width and height its Depth. Both ends share one profile
            // with no offset, so this is a straight box. Example: 2 by 4 by 3 gives 4·10 + 6 + 6 =
            // 52, the exact box area.
            return AddSolid(end, end, DPoint3d.Zero, graphicsType, componentType, length);
            }
        /// <summary>
        /// Adds an HVAC end connection (flange, male or female end): a sleeve of the bore profile, that long, at the cursor.
        /// </summary>
        public int AddConnection(BMechEndData endData, BMechEndData boreData, double length, BMdHvacConnectionType connectionType, BMdComponentType componentType, BMdGraphicsType graphicsType)
            {
            // The sleeve uses the bore profile at both ends with no offset, which gives a straight
            // tube of that length.
            return AddSurface(boreData, boreData, DPoint3d.Zero, graphicsType, componentType, length);
            }
        /// <summary>
        /// Adds a flange: the end profile as a solid of that thickness.
        /// </summary>
        public int AddFlange(BMechEndData endData, double thickness, BMdComponentType componentType, BMdGraphicsType graphicsType)
            {
            return AddSolid(endData, endData, DPoint3d.Zero, graphicsType, componentType, thickness);
            }
        public int AddSolid(BMechEndData end1Data, BMechEndData end2Data, DVector3d offsetVec, BMdGraphicsType graphicsType, BMdComponentType componentType, Double length)
            {
            return AddSolid(end1Data, end2Data, ToPoint(offsetVec), graphicsType, componentType, length);
            }
        public int AddDifference(BMechEndData outerData, BMechEndData innerData, DVector3d offsetVec, BMdComponentType componentType, BMdGraphicsType graphicsType)
            {
            return AddDifference(outerData, innerData, ToPoint(offsetVec), componentType, graphicsType);
            }
        /// <summary>
        /// Adds the closed solid between the two end profiles (see AddSurface).
        /// </summary>
        public int AddSolid(BMechEndData end1Data, BMechEndData end2Data, DPoint3d offsetVec, BMdGraphicsType graphicsType, BMdComponentType componentType, Double length)
            {
            // Solids always take length as axial and let the profile rotate, and they get end caps
            // in their area.
            return AddRuledBody(end1Data, end2Data, offsetVec, graphicsType, componentType, length, 0.0, 0.0, 0.0, true, true, true);
            }
        /// <summary>
        /// Adds the flat face between the outer and the inner profile (the inner one moved by offsetVec) at the cursor.
        /// </summary>
        public int AddDifference(BMechEndData outerData, BMechEndData innerData, DPoint3d offsetVec, BMdComponentType componentType, BMdGraphicsType graphicsType)
            {
            GatheredShape element = new GatheredShape { Type = "Face" };
            // The points are the outer centre at the cursor origin and the inner centre at
            // offsetVec.
            AddPoint(element, 0.0, 0.0, 0.0);
            AddPoint(element, offsetVec.X, offsetVec.Y, offsetVec.Z);
            SetEnd(element, "outer", outerData);
            SetEnd(element, "inner", innerData);
            // The face area is the outer area minus the inner area, clamped at zero. Example:
            // round 10 outer and 8 inner give π(100−64)/4 ≈ 28.27.
            SurfaceArea += Math.Max(0.0, Area(outerData) - Area(innerData));
            return AddElement(element, graphicsType, componentType);
            }
        /// <summary>
        /// Adds the end profile swept from the cursor along the primary (X) direction through angleDegrees about the bend
        /// axis (turning right-handed about it), the bend centre at radius on the side axis x X.
        /// </summary>
        public int AddRadiusBend(BMechEndData endData, double radius, double angleDegrees, DPoint3d bendAxis, BMdComponentType componentType, BMdGraphicsType graphicsType)
            {
            DVector3d axis = DVector3d.FromXYZ(bendAxis.X, bendAxis.Y, bendAxis.Z).Normalize();
            // The axis crossed with X points from the start towards the bend centre. Example:
            // bendAxis (0,0,1) gives (0,1,0), so the centre is at (0,radius,0).
            DVector3d toCenter = axis.CrossProduct(DVector3d.UnitX).Normalize();
            DMatrix3d rotation = new DMatrix3d();
            rotation.InitRotation(ref axis, Angle.FromDegrees(angleDegrees));
            // The vector from the centre back to the start is rotated by the bend angle to reach
            // the end. Example: a 90° bend about Z with radius r turns (0,−r,0) into (r,0,0), so
            // the end lies at (r,r,0).
            DVector3d fromCenter = rotation.Multiply(toCenter * -radius);
            GatheredShape element = new GatheredShape { Type = "Bend" };
            // The stored points are the start, the bend centre and the end, in that order.
            AddPoint(element, 0.0, 0.0, 0.0);
            AddPoint(element, toCenter.X * radius, toCenter.Y * radius, toCenter.Z * radius);
            AddPoint(element, toCenter.X * radius + fromCenter.X, toCenter.Y * radius + fromCenter.Y, toCenter.Z * radius + fromCenter.Z);
            SetEnd(element, "end", endData);
            // The area is the centreline arc length times the perimeter. abs keeps negative angles
            // positive. Example: 90°, radius 10 and a round end of diameter 2 give (π/2)·10·2π ≈
            // 98.7.
            SurfaceArea += Math.Abs(Angle.DegreesToRadians(angleDegrees)) * radius * Perimeter(endData);
            return AddElement(element, graphicsType, componentType);
            }
        /// <summary>
        /// Adds the surface lofted from one profile element to another.
        /// </summary>
        public int AddLoftingSurface(ElementHolder profile1, ElementHolder profile2, BMdGraphicsType graphicsType)
            {
            // The points are laid out as in the point-profile AddSurface, with profilePoints
            // marking the split. The component type is always Body and no area is added.
            GatheredShape element = new GatheredShape { Type = "LoftedSurface" };
            foreach (double[] point in profile1.Points)
                AddPoint(element, point[0], point[1], point[2]);
            foreach (double[] point in profile2.Points)
                AddPoint(element, point[0], point[1], point[2]);
            element.Properties["profilePoints"] = profile1.Points.Count.ToString(CultureInfo.InvariantCulture);
            return AddElement(element, graphicsType, BMdComponentType.bmdComponentTypeBody);
            }
        /// <summary>
        /// Adds the profile element projected by distance along direction, without the faces that hold the given points.
        /// </summary>
        public int AddProjectedSurfaceWithFaceRemoval(ElementHolder profile, DPoint3d[] faceRemovalPoints, BMdGraphicsType graphicsType, BMdComponentType componentType, double distance, DPoint3d direction)
            {
            // The step is the unit direction times distance, so only the direction, not its
            // length, matters.
            DVector3d step = DVector3d.FromXYZ(direction.X, direction.Y, direction.Z).Normalize() * distance;
            GatheredShape element = new GatheredShape { Type = "ProjectedSurface" };
            List<double[]> points = profile.Points;
            foreach (double[] point in points)
                AddPoint(element, point[0], point[1], point[2]);
            // The projected copy follows the original profile point for point, so the second half
            // of Points mirrors the first.
            foreach (double[] point in points)
                AddPoint(element, point[0] + step.X, point[1] + step.Y, point[2] + step.Z);
            // Only the number of face-removal points is stored, with 0 for a null array.
            element.Properties["removedFaces"] = (null == faceRemovalPoints ? 0 : faceRemovalPoints.Length).ToString(CultureInfo.InvariantCulture);
            return AddElement(element, graphicsType, componentType);
            }
        /// <summary>
        /// The surfaces added since the last set form a body set; the side holding keepPoint is kept.
        /// </summary>
        public int SaveBodySet(DPoint3d keepPoint, int option)
            {
            // The return value is 0 in every case.
            SaveSet("bodySet", ++_bodySetCount, keepPoint);
            return 0;
            }
        public int SaveBodySet(DPoint3d keepPoint)
            {
            return SaveBodySet(keepPoint, 0);
            }
        /// <summary>
        /// The surfaces added since the last set form a cutting tool set; the side holding keepPoint is kept.
        /// </summary>
        public int SaveCuttingToolSet(DPoint3d keepPoint, int option)
            {
            SaveSet("cuttingToolSet", ++_cuttingToolSetCount, keepPoint);
            return 0;
            }
        public int SaveCuttingToolSet(DPoint3d keepPoint)
            {
            return SaveCuttingToolSet(keepPoint, 0);
            }
        /// <summary>
        /// Of the cutting tool sets, the part holding keepPoint is kept.
        /// </summary>
        public int SetCuttingToolSubsetKeepPoint(DPoint3d keepPoint, int option)
            {
            unsafe
                {
                // The keep point is written onto every element already in a cutting tool set,
                // replacing any earlier value. Elements added afterwards are not touched.
                foreach (IntPtr d in Mdl.Chain(_componentDescrList->first))
                    {
                    IDictionary<string, string> properties = Mdl.mdlElmdscr_getProperties((msElementDescr*)d);
                    if (properties.ContainsKey("cuttingToolSet"))
                        properties["cuttingToolSubsetKeepPoint"] = Cursor.TransformPoint(keepPoint).ToString();
                    }
                }
            return 0;
            }
        public int SetCuttingToolSubsetKeepPoint(DPoint3d keepPoint)
            {
            return SetCuttingToolSubsetKeepPoint(keepPoint, 0);
            }
        /// <summary>
        /// Hands the gathered elements over in one holder; the gathered element is empty afterwards.
        /// </summary>
        public unsafe ElementHolder Create()
            {
            msElementDescr* pEd = _componentDescrList->first;
            // An empty gatherer returns null rather than an empty holder.
            if (null == pEd)
                return null;
            // The head is cleared before the holder is built, so FreeNativeResources no longer
            // frees these elements. The set counters and SurfaceArea are left as they were.
            _componentDescrList->first = null;
            return new ElementHolder(pEd);
            }
        #endregion
        }
    }
