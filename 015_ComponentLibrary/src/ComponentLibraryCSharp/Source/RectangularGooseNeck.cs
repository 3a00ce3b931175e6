/*
 * Builds a rectangular goose neck. A duct rises from a main port at the origin, turns over a bend
 * of 90 to 180 degrees, runs a short straight and ends at a second port; an optional cowl box can
 * surround its base. Setup reads the properties, clamps them through ValidateProperties, converts
 * the angle to radians and places both ports. Create3DElements calls Setup, then draws one side
 * profile in the plane y = −mainwidth/2 and projects it mainwidth along +Y. The bend center sits
 * at (−xDistanceToLocalOrigin, 0, zDistanceToLocalOrigin), and every bend point and the run port
 * are measured from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    public class RectangularGooseNeck : HvacComponent
    {

        #region Public Methods
        /// <summary>
        /// Setup reads the ports back from _ports by position, main first and run second, so the
        /// add order matters.
        /// </summary>
        public RectangularGooseNeck()
        {
            _discipline = (ushort)BMdDiscipline.BMHVAC;

            mainPort = new RectangularGasPort();
            mainPort.ID = 1;
            mainPort.Name = "MAIN_PORT";
            mainPort.EndPreparation = "HVAC_FLANGE_END";
            mainPort.isFixedEndprep = true;
            mainPort.EndPreparationLength = 0;
            mainPort.EndPreparationSize = 0;

            runPort = new RectangularGasPort();
            runPort.ID = 2;
            runPort.Name = "RUN_PORT";
            runPort.EndPreparation = "HVAC_FLANGE_END";
            runPort.isFixedEndprep = true;
            runPort.EndPreparationLength = 0;
            runPort.EndPreparationSize = 0;

            _ports.Add(mainPort);
            _ports.Add(runPort);
        }

        /// <summary>
        /// Angle is still in degrees here and is clamped to 90–180; Setup converts it only after
        /// this call. Negative sizes become 1.0 (zero passes). The cowl checks run after the main
        /// sizes are fixed, so they compare against corrected values, e.g. MAIN_HEIGHT 10 with
        /// COWL_DEPTH 8 gives a cowl depth of 11.
        /// </summary>
        public void ValidateProperties()
        {
            if (angle < 90)
            {
                angle = 90;
                _bmECObject.SetDoubleValue("ANGLE", angle);
            }
            else if (angle > 180)
            {
                angle = 180;
                _bmECObject.SetDoubleValue("ANGLE", angle);
            }

            if (mainheight < 0)
            {
                mainheight = 1.0;
                _bmECObject.SetDoubleValue("MAIN_HEIGHT", mainheight);
            }
            if (mainwidth < 0)
            {
                mainwidth = 1.0;
                _bmECObject.SetDoubleValue("MAIN_WIDTH", mainwidth);
            }
            if (cowldepth < mainheight)
            {
                cowldepth = mainheight + 1;
                _bmECObject.SetDoubleValue("COWL_DEPTH", cowldepth);
            }
            if (cowlwidth < mainwidth)
            {
                cowlwidth = mainwidth + 1;
                _bmECObject.SetDoubleValue("COWL_WIDTH", cowlwidth);
            }
            if (cowllength < 0)
            {
                cowllength = 1.0;
                _bmECObject.SetDoubleValue("COWL_LENGTH", cowllength);
            }
            if (radius < 0)
            {
                radius = 1.0;
                _bmECObject.SetDoubleValue("RADIUS", radius);
            }
            // A negative transition becomes 0, which drops that straight segment.
            if (transition1 < 0)
            {
                transition1 = 0.0;
                _bmECObject.SetDoubleValue("TRANSITION1", transition1);
            }
            if (transition2 < 0)
            {
                transition2 = 0;
                _bmECObject.SetDoubleValue("TRANSITION2", transition2);
            }
        }
        /// <summary>
        /// Refreshes mainPort and runPort from _ports by index; with only one port in the list,
        /// runPort keeps its previous object.
        /// </summary>
        public override void Setup()
        {
            if (_initialized == false)
                _initialized = true;

            base.Setup();

            mainPort = _ports[0] as RectangularGasPort;
            if (_ports.Count > 1)
                runPort = _ports[1] as RectangularGasPort;

            //Get the properties associated with the component
            angle = _bmECObject.GetDoubleValue("ANGLE");
            mainheight = _bmECObject.GetDoubleValue("MAIN_HEIGHT");
            mainwidth = _bmECObject.GetDoubleValue("MAIN_WIDTH");
            cowldepth = _bmECObject.GetDoubleValue("COWL_DEPTH");
            cowlwidth = _bmECObject.GetDoubleValue("COWL_WIDTH");
            cowllength = _bmECObject.GetDoubleValue("COWL_LENGTH");
            cowlsetting = GetPropertyAsString("COWL_SETTING", false);
            // Upper-casing lets WITH_COWL match in any letter case.
            cowlsetting = cowlsetting.ToUpper();
            radius = _bmECObject.GetDoubleValue("RADIUS");
            transition1 = _bmECObject.GetDoubleValue("TRANSITION1");
            transition2 = _bmECObject.GetDoubleValue("TRANSITION2");

            ValidateProperties();

            // From here on angle is in radians; all trigonometry below and in Create3DElements
            // uses it.
            angle *= (System.Math.PI / 180);

            // Half the duct height plus the inner bend radius, e.g. height 10 and radius 4 put the
            // bend center at x = −9. With a cowl, cowllength is added so the straight rise of
            // length transition1 starts above the cowl.
            xDistanceToLocalOrigin = ((mainheight / 2) + radius);
            if (cowlsetting == "WITH_COWL")
                zDistanceToLocalOrigin = transition1 + cowllength;
            else
                zDistanceToLocalOrigin = transition1;

            // Main port at the origin pointing −Z, out of the bottom of the rising leg.
            DVector3d _ZVector = DVector3d.FromXYZ(0.0, -1.0, 0.0);
            mainPort.Location = DPoint3d.FromXYZ(0, 0, 0);
            mainPort.Orientation = _ZVector;
            mainPort.Direction = DVector3d.FromXYZ(0.0, 0.0, -1.0);
            mainPort.Width = mainwidth;
            mainPort.Height = mainheight;
            mainPort.isFixedEndprep = true;

            // Distance from the bend center to the duct centerline; the run port sits on that
            // circle at the bend angle. With height 10 and radius 4 (offset 9) at 180°, it lands
            // at x = −9 − 9 = −18, z = zDistanceToLocalOrigin, before Create3DElements shifts it
            // by transition2.
            double runPortOffset = (radius + (mainheight / 2));
            runPort.Location = DPoint3d.FromXYZ(-xDistanceToLocalOrigin + (runPortOffset * Math.Cos(angle)), 0.0, ((runPortOffset * Math.Sin(angle)) + zDistanceToLocalOrigin));
            // A fresh cursor turned about its right axis by 90° plus the bend angle supplies the
            // run port's direction (first column) and orientation (third column).
            BMCursor savedLocation = new BMCursor();
            savedLocation.Rotate(BMdCursorDirection.RIGHT, (Math.PI / 2) + angle);
            DVector3d xvect = savedLocation.Orientation.GetColumn(0);
            _ZVector = savedLocation.Orientation.GetColumn(2);
            _ZVector.NormalizeInPlace();
            xvect.NormalizeInPlace();
            runPort.Orientation = _ZVector;
            runPort.Direction = xvect;
            runPort.Width = mainwidth;
            runPort.Height = mainheight;
            runPort.isFixedEndprep = true;

            // Clearing first keeps repeated Setup calls from piling up duplicate placement points.
            _placementPoints.Clear();
            foreach (RectangularGasPort prt in _ports)
            {
                PlacementPoint point = new PlacementPoint(prt);
                point.IsPort = true;
                _placementPoints.Add(point);
            }
        }
        /// <summary>
        /// Setup runs first and resets the run port, which this method then moves by transition2;
        /// each call repeats both steps, so the shift is never applied twice.
        /// </summary>
        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> newElements = new List<ElementHolder>();
            List<ElementHolder> baseElements = new List<ElementHolder>();
            ElementHolder[] copingLines = new ElementHolder[4];

            Setup();
            // The profile lies on the y = −mainwidth/2 face and is projected mainwidth along +Y,
            // spanning the full duct width.
            double yOffset = -(mainwidth / 2);
            DPoint3d[] GProfilePoints = new DPoint3d[15];

            // Points 0 and 8 are the inner and outer walls where the bend starts; point 1, the
            // bend center, is the middle argument of every arc.
            GProfilePoints[0] = DPoint3d.FromXYZ(-(mainheight) / 2, yOffset, zDistanceToLocalOrigin);
            GProfilePoints[1] = DPoint3d.FromXYZ(-xDistanceToLocalOrigin, yOffset, zDistanceToLocalOrigin);
            // Points 2 and 4 lie at 90° on the radius and radius + mainheight circles; points 3
            // and 5 lie at the bend angle.
            GProfilePoints[2] = DPoint3d.FromXYZ(-xDistanceToLocalOrigin + (radius * Math.Cos(System.Math.PI / 2)), yOffset, radius * Math.Sin(Math.PI / 2) + zDistanceToLocalOrigin);
            GProfilePoints[3] = DPoint3d.FromXYZ(-xDistanceToLocalOrigin + (radius * Math.Cos(angle)), yOffset, radius * Math.Sin(angle) + zDistanceToLocalOrigin);

            double innerradius = radius + mainheight;
            GProfilePoints[4] = DPoint3d.FromXYZ(-xDistanceToLocalOrigin + (innerradius * Math.Cos(System.Math.PI / 2)), yOffset, innerradius * Math.Sin(Math.PI / 2) + zDistanceToLocalOrigin);
            GProfilePoints[5] = DPoint3d.FromXYZ(-xDistanceToLocalOrigin + (innerradius * Math.Cos(angle)), yOffset, innerradius * Math.Sin(angle) + zDistanceToLocalOrigin);
            // The radial vector from point 3 to 5, turned a quarter turn in the XZ plane by (x, z)
            // → (−z, x), points along the duct past the bend. At 180° the radial (−1, 0, 0)
            // becomes (0, 0, −1), so the straight runs back down.
            DVector3d transVector = DVector3d.FromXYZ(GProfilePoints[5].x - GProfilePoints[3].x, GProfilePoints[5].y - GProfilePoints[3].y, GProfilePoints[5].z - GProfilePoints[3].z);
            double swap = transVector.x;
            transVector.x = -transVector.z;
            transVector.z = swap;
            transVector.NormalizeInPlace();
            DPoint3d savedpoint = DPoint3d.FromXYZ(0.0, 0.0, 0.0);
            DPoint3d BasePoint = GProfilePoints[3];
            savedpoint.Init(ref BasePoint);
            // Points 6 and 7 are 3 and 5 moved transition2 along that direction; the vector is
            // rebuilt for each point because ScaleInPlace changes it.
            transVector.ScaleInPlace(transition2);
            savedpoint.AddInPlace(ref transVector);
            GProfilePoints[6] = savedpoint;
            transVector = DVector3d.FromXYZ(GProfilePoints[5].x - GProfilePoints[3].x, GProfilePoints[5].y - GProfilePoints[3].y, GProfilePoints[5].z - GProfilePoints[3].z);
            swap = transVector.x;
            transVector.x = -transVector.z;
            transVector.z = swap;
            transVector.NormalizeInPlace();
            savedpoint = DPoint3d.FromXYZ(0, 0.0, 0.0);
            DPoint3d basepoint2 = GProfilePoints[5];
            savedpoint.Init(ref basepoint2);
            transVector.ScaleInPlace(transition2);
            savedpoint.AddInPlace(ref transVector);
            GProfilePoints[7] = savedpoint;
            transVector = DVector3d.FromXYZ(GProfilePoints[5].x - GProfilePoints[3].x, GProfilePoints[5].y - GProfilePoints[3].y, GProfilePoints[5].z - GProfilePoints[3].z);
            swap = transVector.x;
            transVector.x = -transVector.z;
            transVector.z = swap;
            transVector.NormalizeInPlace();
            savedpoint = DPoint3d.FromXYZ(0.0, 0.0, 0.0);
            DPoint3d basepoint3 = runPort.Location;
            savedpoint.Init(ref basepoint3);
            transVector.ScaleInPlace(transition2);
            savedpoint.AddInPlace(ref transVector);
            // The run port moves by the same offset so it stays at the end of the straight.
            runPort.Location = savedpoint;

            GProfilePoints[8] = DPoint3d.FromXYZ(mainheight / 2, yOffset, zDistanceToLocalOrigin);

            // With a cowl, the rising leg stops at z = cowllength. A cowldepth-wide rectangle
            // spans z 0 to cowllength on the y = −cowlwidth/2 plane, and ValidateProperties keeps
            // it larger than the duct section.
            if (cowlsetting == "WITH_COWL")
            {
                GProfilePoints[9] = DPoint3d.FromXYZ(mainheight / 2, yOffset, cowllength);//top point and start point of the coping line
                GProfilePoints[10] = DPoint3d.FromXYZ(-(mainheight) / 2, yOffset, cowllength);//end point or final location of coping lines

                GProfilePoints[11] = DPoint3d.FromXYZ(-cowldepth / 2, -(cowlwidth / 2), cowllength);
                GProfilePoints[12] = DPoint3d.FromXYZ(-cowldepth / 2, -(cowlwidth / 2), 0);
                GProfilePoints[13] = DPoint3d.FromXYZ(cowldepth / 2, -(cowlwidth / 2), 0);
                GProfilePoints[14] = DPoint3d.FromXYZ(cowldepth / 2, -(cowlwidth / 2), cowllength);
            }
            else
            {
                // Without a cowl, the leg runs down to the main port at z = 0.
                GProfilePoints[9] = DPoint3d.FromXYZ(mainheight / 2, yOffset, 0);
                GProfilePoints[10] = DPoint3d.FromXYZ(-(mainheight) / 2, yOffset, 0);
            }


            // Above 90° the loop runs inner wall, both inner arcs, the straight, both outer arcs
            // and the outer wall, then closes at the bottom. At exactly 90°, points 3 and 5 fall
            // on 2 and 4, so the second arc pair would have no length and is left out.
            if (angle > System.Math.PI / 2)
            {
                baseElements.Add(_app.CreateArcElement(GProfilePoints[0], GProfilePoints[1], GProfilePoints[2]));
                baseElements.Add(_app.CreateArcElement(GProfilePoints[2], GProfilePoints[1], GProfilePoints[3]));
                baseElements.Add(_app.CreateLineElement(GProfilePoints[3], GProfilePoints[6]));
                baseElements.Add(_app.CreateLineElement(GProfilePoints[6], GProfilePoints[7]));
                baseElements.Add(_app.CreateLineElement(GProfilePoints[7], GProfilePoints[5]));
                baseElements.Add(_app.CreateArcElement(GProfilePoints[5], GProfilePoints[1], GProfilePoints[4]));
                baseElements.Add(_app.CreateArcElement(GProfilePoints[4], GProfilePoints[1], GProfilePoints[8]));
                baseElements.Add(_app.CreateLineElement(GProfilePoints[8], GProfilePoints[9]));
                baseElements.Add(_app.CreateLineElement(GProfilePoints[9], GProfilePoints[10]));
                baseElements.Add(_app.CreateLineElement(GProfilePoints[10], GProfilePoints[0]));

            }
            else
            {

                baseElements.Add(_app.CreateArcElement(GProfilePoints[0], GProfilePoints[1], GProfilePoints[2]));
                baseElements.Add(_app.CreateLineElement(GProfilePoints[2], GProfilePoints[6]));
                baseElements.Add(_app.CreateLineElement(GProfilePoints[6], GProfilePoints[7]));
                baseElements.Add(_app.CreateLineElement(GProfilePoints[7], GProfilePoints[4]));
                baseElements.Add(_app.CreateArcElement(GProfilePoints[4], GProfilePoints[1], GProfilePoints[8]));
                baseElements.Add(_app.CreateLineElement(GProfilePoints[8], GProfilePoints[9]));
                baseElements.Add(_app.CreateLineElement(GProfilePoints[9], GProfilePoints[10]));
                baseElements.Add(_app.CreateLineElement(GProfilePoints[10], GProfilePoints[0]));

            }

            // The cowl rectangle stays separate from the duct loop and becomes its own projected
            // solid.
            if (cowlsetting == "WITH_COWL")
            {
                copingLines[0] = _app.CreateLineElement(GProfilePoints[11], GProfilePoints[12]);
                copingLines[1] = _app.CreateLineElement(GProfilePoints[12], GProfilePoints[13]);
                copingLines[2] = _app.CreateLineElement(GProfilePoints[13], GProfilePoints[14]);
                copingLines[3] = _app.CreateLineElement(GProfilePoints[14], GProfilePoints[11]);

            }

            ElementHolder variableElement = _app.CreateComplexShapeElement(baseElements.ToArray(), 0);//complex formula is not accepting any element array list hence it is now normalised.
            BMGatheredElement gatheredElem1 = _app.CreateGatheredElement();

            // Sized for the two constructor ports, filled from _ports in order.
            DPoint3d[] PortPoints = new DPoint3d[2];
            int index = 0;

            foreach (RectangularGasPort port in _ports)
            {
                PortPoints[index++] = port.Location;
            }

            // Projects the duct loop mainwidth along +Y as a placement solid, passing both port
            // locations.
            gatheredElem1.AddProjectedSurfaceWithFaceRemoval(variableElement, PortPoints, BMdGraphicsType.Solid, BMdComponentType.Placement, mainwidth, DPoint3d.FromXYZ(0, 1.0, 0));

            if (cowlsetting == "WITH_COWL")
            {
                // The cowl is projected cowlwidth along +Y from y = −cowlwidth/2 and gets only the
                // main port location.
                PortPoints = new DPoint3d[1];
                variableElement = _app.CreateComplexShapeElement(copingLines, 0);
                PortPoints[0] = mainPort.Location;
                gatheredElem1.AddProjectedSurfaceWithFaceRemoval(variableElement, PortPoints, BMdGraphicsType.Solid, BMdComponentType.Placement, cowlwidth, DPoint3d.FromXYZ(0, 1.0, 0));
            }


            newElements.Add(gatheredElem1.Create());

            // Symbology is set before the end preps are appended, so it covers only the gathered
            // solid.
            SetTypeAndSymbology(ref newElements, BMdGraphicsType.Solid);
            newElements.AddRange(CreateHvacEndPreps());

            return newElements;
        }

        #endregion

        #region Data Members
        private bool _initialized;
        protected RectangularGasPort mainPort;
        protected RectangularGasPort runPort;
        /// <summary>
        /// Degrees until Setup converts it to radians after validation.
        /// </summary>
        private double angle;
        private double mainheight;
        private double mainwidth;
        private double cowldepth;
        private double cowllength;
        private double cowlwidth;
        private double radius;
        private double transition1;
        private double transition2;
        /// <summary>
        /// x distance from the main port to the bend center.
        /// </summary>
        private double xDistanceToLocalOrigin;
        /// <summary>
        /// Height of the bend center: transition1, plus cowllength when a cowl is drawn.
        /// </summary>
        private double zDistanceToLocalOrigin;
        private string cowlsetting;
        #endregion
    }
}
