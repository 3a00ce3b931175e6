/*
 * Builds a rectangular HVAC duct fitting in which one main port splits into two bent branches, one
 * turning toward +Z and one mirrored toward -Z, each with its own height, bend angle, inner bend
 * radius and straight extension. Setup reads these values through setFittingDefaults, which clamps
 * them, runs CheckExtension, CheckRunHeight and calculateMinAngles in that order, and writes each
 * corrected value back to the object's properties; Setup then places the three ports from the bend
 * geometry. Create3DElements calls Setup, traces a closed profile of lines and arcs in the XZ
 * plane and projects it along +Y by the main width. It then appends end preps, an optional centre
 * line and, when the bends allow it, an insulation shell built the same way with the walls pushed
 * out by the insulation thickness. The point where the two bends' outer walls meet comes from
 * calculateIntersetion, which intersects two circles centred on the bend centres.
 */
using System;
using System.Collections.Generic;
using Bentley.Geometry;
using Bentley.Building.Mechanical.Components;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    // Breeching is a branch fitting, where:
    //  port[0] is the main port, and both run ports share the main port's width.
    public class RectangularBreech : HvacComponent
    {
        #region Breech Default Values

        /// <summary>
        /// Working dimensions in drawing units, with angles in degrees; these initial values are
        /// replaced whenever Setup calls setFittingDefaults, which reads all fourteen of these
        /// doubles from the object's properties.
        /// </summary>
        private double m_main_Height = 20.0;
        private double m_main_Width = 40.0;
        private double m_run1_Height = 20.0;
        private double m_run1_Width = 40.0;
        private double m_run2_Height = 20.0;
        private double m_run2_Width = 40.0;
        private double m_angle1 = 90.0;
        private double m_angle2 = 90.0;
        /// <summary>
        /// Inner bend radii: each bend centre sits at Z = ±(m_main_Height / 2 + radius), so the
        /// inner wall of each bend starts flush with the main duct's top or bottom wall.
        /// </summary>
        private double m_radius1 = 10.0;
        private double m_radius2 = 10.0;
        private bool m_initialized = false;
        /// <summary>
        /// Run extensions add a straight length along each branch's exit tangent after its bend;
        /// main extensions move each bend's start along +X, so the two bends can begin at different
        /// distances from the main port.
        /// </summary>
        private double m_run1_Extension = 0.0;
        private double m_run2_Extension = 0.0;
        private double m_main_Extension1 = 0.0;
        private double m_main_Extension2 = 0.0;

        #endregion

        #region Ports
        /// <summary>
        /// Kept as references into _ports; Setup reassigns them by index, so the list order main,
        /// run1, run2 must not change.
        /// </summary>
        protected RectangularGasPort mainPort;
        protected RectangularGasPort run1Port;
        protected RectangularGasPort run2Port;
        #endregion

        #region Public Methods
        /// <summary>
        /// Constructor.
        /// </summary>
        public RectangularBreech()
        {
            _discipline = (ushort)BMdDiscipline.HVAC;

            mainPort = new RectangularGasPort();
            mainPort.ID = 1;
            mainPort.Name = "MAIN_PORT";

            run1Port = new RectangularGasPort();
            run1Port.ID = 2;
            run1Port.Name = "RUN1_PORT";

            run2Port = new RectangularGasPort();
            run2Port.ID = 3;
            run2Port.Name = "RUN2_PORT";

            // Insertion order gives the main port index 0, run1 index 1 and run2 index 2, which
            // Setup and the port-location arrays in the profile code rely on.
            _ports.Add(mainPort);
            _ports.Add(run1Port);
            _ports.Add(run2Port);
        }

        /// <summary>
        /// This method uses either default values or values entered by the user to create the breech.
        /// Ports and placement points are created.
        /// </summary>
        public override void Setup()
        {
            if (!m_initialized)
            {
                m_initialized = true;
            }

            // Ports are read back from _ports only after the base setup has run.
            base.Setup();

            // The as casts yield null for any entry that is not a RectangularGasPort, which is why
            // each port block below is guarded; with a count other than three, the run fields keep
            // their earlier references.
            mainPort = _ports[0] as RectangularGasPort;
            if (_ports.Count == 3)
            {
                run1Port = _ports[1] as RectangularGasPort;
                run2Port = _ports[2] as RectangularGasPort;
            }

            // Must run before any geometry below, since it replaces every dimension field with
            // clamped property values.
            setFittingDefaults();

            // The cursor starts unrotated; the run1 block rotates it once and the run2 block
            // builds a fresh one, so the two yaw rotations do not add up.
            BMCursor cursor = new BMCursor();
            DVector3d portDirection = DVector3d.FromXYZ(0.0, 0.0, 0.0);
            DVector3d portOrientation = DVector3d.FromXYZ(0.0, 0.0, 0.0);
            //Main Port[0]
            if (mainPort != null)
            {
                // The main port sits at the origin facing -X, so the fitting body extends along +X
                // and its profile lies in the XZ plane.
                mainPort.Location = DPoint3d.FromXYZ(0.0, 0.0, 0.0);
                mainPort.Orientation = DVector3d.FromXYZ(0.0, 0.0, 1.0);
                mainPort.Direction = DVector3d.FromXYZ(-1.0, 0.0, 0.0);
                mainPort.Height = m_main_Height;
                mainPort.Width = m_main_Width;
            }

            // Run1's bend is centred at X = m_main_Extension1, Z = m_main_Height / 2 + m_radius1;
            // the port centre lies portRadius from it, rotated by the bend angle, then pushed
            // along the exit tangent (cos, sin) by the extension. hOffset is Z and vOffset is X.
            // Example: main height 20, radius 10, run height 10, angle 90 and no extensions give
            // portRadius 15, hOffset 20 and vOffset 15, so the port lands at (15, 0, 20), to +X of
            // the bend centre.
            double portAngle = m_angle1 * Math.PI / 180.0;
            double portRadius = m_radius1 + m_run1_Height * 0.5;
            double hOffset = m_main_Height * 0.5 + m_radius1 - portRadius * Math.Cos( portAngle) + m_run1_Extension * Math.Sin( portAngle);
            double vOffset = m_main_Extension1 + portRadius * Math.Sin( portAngle) + m_run1_Extension * Math.Cos( portAngle);

            //Run1 Port[1]
            if (run1Port != null)
            {
                // Run2 below uses the same formulas with its own values and negates Z, mirroring
                // the branch across the main axis.
                run1Port.Location = DPoint3d.FromXYZ(vOffset, 0.0, hOffset);
                // Yawing by minus the bend angle here and plus it for run2 mirrors the two
                // branches; column 0 of the rotated frame becomes the port direction and column 2
                // its orientation.
                cursor.Rotate(BMdCursorDirection.BMdCursorYaw, -portAngle);
                portDirection = cursor.Orientation.GetColumn(0);
                portOrientation = cursor.Orientation.GetColumn(2);
                portOrientation.NormalizeInPlace();
                portDirection.NormalizeInPlace();
                run1Port.Orientation = portOrientation;
                run1Port.Direction = portDirection;
                run1Port.Width = m_run1_Width;
                run1Port.Height = m_run1_Height;
            }

            //Run2 Port[2]
            if (run2Port != null)
            {
                portAngle = m_angle2 * Math.PI / 180.0;
                portRadius = m_radius2 + m_run2_Height * 0.5;
                hOffset = m_main_Height * 0.5 + m_radius2 - portRadius * Math.Cos( portAngle) + m_run2_Extension * Math.Sin( portAngle);
                vOffset = m_main_Extension2 + portRadius * Math.Sin( portAngle) + m_run2_Extension * Math.Cos( portAngle);
                run2Port.Location = DPoint3d.FromXYZ(vOffset, 0.0, -hOffset);
                cursor = new BMCursor();
                cursor.Rotate(BMdCursorDirection.BMdCursorYaw, portAngle);
                portDirection = cursor.Orientation.GetColumn(0);
                portOrientation = cursor.Orientation.GetColumn(2);
                portOrientation.NormalizeInPlace();
                portDirection.NormalizeInPlace();
                run2Port.Orientation = portOrientation;
                run2Port.Direction = portDirection;
                run2Port.Width = m_run2_Width;
                run2Port.Height = m_run2_Height;
            }

            // Adds one placement point for each entry in _ports, each flagged as a port.
            foreach (RectangularGasPort port in _ports)
            {
                PlacementPoint pp = new PlacementPoint(port);
                pp.IsPort = true;
                _placementPoints.Add(pp);
            }
        }

        /// <summary>
        /// Creates the breech's center line.
        /// </summary>
        /// <returns>List of Element Holders</returns>
        public List<ElementHolder> CreateCenterLine()
        {
            // Builds a main segment plus, for each branch, an optional straight segment and an
            // arc, then tags them all as centre line graphics; it reads port locations, so Setup
            // must have run first.
            List<ElementHolder> elements = new List<ElementHolder>();
            double offset;

            #region Center Line
            DPoint3d mainStart = mainPort.Location;
            DPoint3d mainStop = DPoint3d.FromXYZ(mainStart.X, mainPort.Location.Y, mainPort.Location.Z);
            // The main segment is drawn only when an extension exceeds 0.1, and it runs from the
            // origin along +X to the larger of the two main extensions.
            if (m_main_Extension1 > 0.1 || m_main_Extension2 > 0.1)
            {
                if (m_main_Extension1 > m_main_Extension2)
                {
                    mainStop.X += m_main_Extension1;
                }
                else
                {
                    mainStop.X += m_main_Extension2;
                }
                elements.Add(_app.CreateLineElement(mainPort.Location, mainStop));
            }

            //Run1 Port
            offset = m_main_Height * 0.5 + m_radius1;
            // arcPoint1Start lies at run1's bend centre, the point Setup measured portRadius from;
            // after subtracting m_run1_Height / 2 + m_radius1, arcPoint1Middle lies portRadius
            // below it, where run1's centreline leaves the main duct. Example: main 20, run 10,
            // radius 10 give centre Z 20 and start Z 5.
            DPoint3d arcPoint1Start = DPoint3d.FromXYZ(m_main_Extension1, mainPort.Location.Y, offset);
            offset -= m_run1_Height * 0.5 + m_radius1;
            DPoint3d arcPoint1Middle = DPoint3d.FromXYZ(m_main_Extension1, mainPort.Location.Y, offset);

            DPoint3d run1center = run1Port.Location;
            DPoint3d run1Stop = DPoint3d.FromXYZ(run1center.X, run1Port.Location.Y, run1Port.Location.Z);
            // run1Stop backs out the extension Setup added: with run1Angle = 90 degrees minus
            // angle1, the sine and cosine equal cos(angle1) and sin(angle1), the tangent Setup
            // used, so run1Stop lands on the arc end; at 0.1 or less the arc runs to the port
            // itself.
            if (m_run1_Extension > 0.1)
            {
                double run1Angle = Math.PI * 0.5 - m_angle1 * Math.PI / 180.0;

                run1Stop.X -= (m_run1_Extension) * Math.Sin( run1Angle);
                run1Stop.Z -= (m_run1_Extension) * Math.Cos( run1Angle);
                elements.Add(_app.CreateLineElement(run1Port.Location, run1Stop));
            }
            // The bend centre is passed as the middle argument, as the profile code also does with
            // points 9 and 10.
            elements.Add(_app.CreateArcElement(arcPoint1Middle, arcPoint1Start, run1Stop));

            //Run2 Port
            offset = m_main_Height * 0.5 + m_radius2;
            // Mirror of run1 with Z negated, so the centre and start points lie below the main
            // axis.
            DPoint3d arcPoint2Start = DPoint3d.FromXYZ(m_main_Extension2, mainPort.Location.Y, -offset);
            offset -= m_run2_Height * 0.5 + m_radius2;
            DPoint3d arcPoint2Middle = DPoint3d.FromXYZ(m_main_Extension2, mainPort.Location.Y, -offset);
            
            DPoint3d run2center = run2Port.Location;
            DPoint3d run2Stop = DPoint3d.FromXYZ(run2center.X, run2Port.Location.Y, run2Port.Location.Z);
            if (m_run2_Extension > 0.1)
            {
                double run2Angle = Math.PI * 0.5 - m_angle2 * Math.PI / 180.0;
                run2Stop.X -= (m_run2_Extension) * Math.Sin(run2Angle);
                // Z is added here because run2 bends downward, so Setup applied its extension with
                // a negative Z component.
                run2Stop.Z += (m_run2_Extension) * Math.Cos(run2Angle);
                elements.Add(_app.CreateLineElement(run2Port.Location, run2Stop));
            }
            elements.Add(_app.CreateArcElement(arcPoint2Middle , arcPoint2Start, run2Stop));
            #endregion

            if (elements != null)
            {
                SetTypeAndSymbology(ref elements, BMdGraphicsType.Centerline);
            }

            return elements;
        }

        /// <summary>
        /// Creates the insulation for the break.
        /// </summary>
        /// <returns>A List of Element Holders</returns>
        public override List<ElementHolder> CreateInsulation()
        {
            // Uses the same fifteen-point profile as Create3DElements, but moves the main walls
            // and each bend's inner and outer walls out by _insulationThickness before projecting
            // across the main width plus twice the thickness.
            List<ElementHolder> elements = new List<ElementHolder>();

            DPoint3d[] flatPoints = new DPoint3d[15];

            #region pts
            double pX = 0.0;
            double pY = -m_main_Width * 0.5;
            double pZ = m_main_Height * 0.5;

            double offset1 = m_main_Height * 0.5 + m_radius1;
            double offset2 = m_main_Height * 0.5 + m_radius2;
            double angle1 = m_angle1 * Math.PI / 180.0;
            double angle2 = m_angle2 * Math.PI / 180.0;

            // Moving the start Y out by the thickness and projecting by width plus twice the
            // thickness centres the shell on the duct; raising pZ moves the main top and bottom
            // walls out.
            pY -= _insulationThickness;
            pZ += _insulationThickness;

            //flatPoints[0]
            flatPoints[0] = DPoint3d.FromXYZ(pX, pY, pZ);
            //flatPoints[1]
            flatPoints[1] = DPoint3d.FromXYZ(pX, pY, -pZ);
            //flatPoints[2]
            flatPoints[2] = DPoint3d.FromXYZ(m_main_Extension2, pY, -pZ);

            // Points 9 and 10 are the bend centres of run2 and run1 and are not shifted, so the
            // insulation arcs stay concentric with the duct arcs.
            flatPoints[8] = DPoint3d.FromXYZ(m_main_Extension1, pY, pZ);
            flatPoints[9] = DPoint3d.FromXYZ(m_main_Extension2, pY, -offset2);
            flatPoints[10] = DPoint3d.FromXYZ(m_main_Extension1, pY, offset1);

            // The inner wall radius becomes m_radius2 minus the thickness, which stays positive
            // because Create3DElements calls this method only when each radius exceeds the
            // thickness.
            pX = m_main_Extension2 + (m_radius2 - _insulationThickness) * Math.Sin(angle2);
            pZ = -offset2 + (m_radius2 - _insulationThickness) * Math.Cos( angle2);
            //flatPoints[3]
            flatPoints[3] = DPoint3d.FromXYZ(pX, pY, pZ);

            // The outer point sits at radius m_radius2 + m_run2_Height + thickness, the same
            // radius calculateIntersetion uses for height2 when given this thickness, so point 5
            // lies on this arc. Example: radius 10, run height 12 and thickness 1 give an inner
            // radius of 9 and an outer radius of 23.
            pX = flatPoints[3].X + (m_run2_Height + _insulationThickness * 2.0) * Math.Sin( angle2);
            pZ = flatPoints[3].Z + (m_run2_Height + _insulationThickness * 2.0) * Math.Cos(angle2);
            //flatPoints[4]
            flatPoints[4] = DPoint3d.FromXYZ(pX, pY, pZ);

            // On entry pX and pZ hold point 4; when the two outer circles do not cross,
            // calculateIntersetion returns false without writing them, so point 5 equals point 4.
            calculateIntersetion(ref pX, ref pZ, _insulationThickness);
            flatPoints[5].X = pX;
            flatPoints[5].Y = pY;
            flatPoints[5].Z = pZ;

            // Run1 mirrors run2: Z is measured from the upper bend centre, with the cosine terms
            // subtracted instead of added.
            pX = m_main_Extension1 + (m_radius1 - _insulationThickness) * Math.Sin(angle1);
            pZ = offset1 - (m_radius1 - _insulationThickness) * Math.Cos( angle1);
            //flatPoints[7]
            flatPoints[7] = DPoint3d.FromXYZ(pX, pY, pZ);

            pX = flatPoints[7].X + (m_run1_Height + _insulationThickness * 2.0) * Math.Sin( angle1);
            pZ = flatPoints[7].Z - (m_run1_Height + _insulationThickness * 2.0) * Math.Cos( angle1);
            //flatPoints[6]
            flatPoints[6] = DPoint3d.FromXYZ(pX, pY, pZ);

            // An extension moves the branch's end face along its exit tangent, (cos, -sin) for the
            // downward run2 and (cos, sin) for run1, giving points 11 and 12 for run2 and 13 and
            // 14 for run1.
            if(  m_run2_Extension > 0.001 )
            {
                pX = flatPoints[3].X + m_run2_Extension * Math.Cos( angle2);
                pZ = flatPoints[3].Z - m_run2_Extension * Math.Sin( angle2);
                flatPoints[11] = DPoint3d.FromXYZ(pX, pY, pZ);
                pX = flatPoints[4].X + m_run2_Extension * Math.Cos(angle2);
                pZ = flatPoints[4].Z - m_run2_Extension * Math.Sin(angle2);
                flatPoints[12] = DPoint3d.FromXYZ(pX, pY, pZ);
            }

            if (m_run1_Extension > 0.001)
            {
                pX = flatPoints[7].X + m_run1_Extension * Math.Cos(angle1);
                pZ = flatPoints[7].Z + m_run1_Extension * Math.Sin(angle1);
                flatPoints[13] = DPoint3d.FromXYZ(pX, pY, pZ);
                pX = flatPoints[6].X + m_run1_Extension * Math.Cos(angle1);
                pZ = flatPoints[6].Z + m_run1_Extension * Math.Sin(angle1);
                flatPoints[14] = DPoint3d.FromXYZ(pX, pY, pZ);
            }
            #endregion
            //Create Lines
            ElementHolder[] lines;
            // The array length must equal the number of elements filled below: 7 base elements,
            // plus 1 for each main extension whose wall line is drawn, plus 2 for each extended
            // run, since an extension replaces one end line with three. Example: run1 extended and
            // only main extension 1 set give 7 + 2 + 1 = 10.
            if (m_run1_Extension > 0.001 && m_run2_Extension > 0.001)
            {
                if (m_main_Extension1 > 0.001 && m_main_Extension2 > 0.001)
                {
                    lines = new ElementHolder[13];
                }
                else if (m_main_Extension1 > 0.001 || m_main_Extension2 > 0.001)
                {
                    lines = new ElementHolder[12];
                }
                else
                {
                    lines = new ElementHolder[11];
                }
            }
            else if (m_run1_Extension > 0.001 || m_run2_Extension > 0.001)
            {
                if (m_main_Extension1 > 0.001 && m_main_Extension2 > 0.001)
                {
                    lines = new ElementHolder[11];
                }
                else if (m_main_Extension1 > 0.001 || m_main_Extension2 > 0.001)
                {
                    lines = new ElementHolder[10];
                }
                else
                {
                    lines = new ElementHolder[9];
                }
            }
            else
            {
                if (m_main_Extension1 > 0.001 && m_main_Extension2 > 0.001)
                {
                    lines = new ElementHolder[9];
                }
                else if (m_main_Extension1 > 0.001 || m_main_Extension2 > 0.001)
                {
                    lines = new ElementHolder[8];
                }
                else
                {
                    lines = new ElementHolder[7];
                }
            }

            // Walks the closed profile in order: main port face, lower main wall, run2 inner arc,
            // run2 end face, run2 outer arc to meeting point 5, run1 outer arc, run1 end face,
            // run1 inner arc and upper main wall back to point 0.
            int i = 0;
            lines[i++] = _app.CreateLineElement(flatPoints[0], flatPoints[1]);
            if (m_main_Extension2 > 0.001)
            {
                lines[i++] = _app.CreateLineElement(flatPoints[1], flatPoints[2]);
            }
            lines[i++] = _app.CreateArcElement(flatPoints[2], flatPoints[9], flatPoints[3]);
            if (m_run2_Extension > 0.001)
            {
                lines[i++] = _app.CreateLineElement(flatPoints[3], flatPoints[11]);
                lines[i++] = _app.CreateLineElement(flatPoints[11], flatPoints[12]);
                lines[i++] = _app.CreateLineElement(flatPoints[12], flatPoints[4]);
            }
            else
            {
                lines[i++] = _app.CreateLineElement(flatPoints[3], flatPoints[4]);
            }
            lines[i++] = _app.CreateArcElement(flatPoints[4], flatPoints[9], flatPoints[5]);
            lines[i++] = _app.CreateArcElement(flatPoints[5], flatPoints[10], flatPoints[6]);
            if (m_run1_Extension > 0.001)
            {
                lines[i++] = _app.CreateLineElement(flatPoints[6], flatPoints[14]);
                lines[i++] = _app.CreateLineElement(flatPoints[14], flatPoints[13]);
                lines[i++] = _app.CreateLineElement(flatPoints[13], flatPoints[7]);
            }
            else
            {
                lines[i++] = _app.CreateLineElement(flatPoints[6], flatPoints[7]);
            }
            lines[i++] = _app.CreateArcElement(flatPoints[7], flatPoints[10], flatPoints[8]);
            if (m_main_Extension1 > 0.001)
            {
                lines[i++] = _app.CreateLineElement(flatPoints[8], flatPoints[0]);
            }
            // The segments become one complex shape, which is projected together with one location
            // for each port.
            ElementHolder eh = _app.CreateComplexShapeElement(lines, 0);
            BMGatheredElement ge = _app.CreateGatheredElement();
            DPoint3d[] prts = new DPoint3d[3];
            int j = 0;
            foreach (RectangularGasPort port in _ports)
            {
                prts[j++] = port.Location;
            }

            // Projects along +Y; m_main_Width is the only width used, because setFittingDefaults
            // sets both run widths equal to it.
            ge.AddProjectedSurfaceWithFaceRemoval(eh, prts, BMdGraphicsType.Insulation, BMdComponentType.Simple, m_main_Width + _insulationThickness * 2.0, DPoint3d.FromXYZ(0.0, 1.0, 0.0));

            elements.Add(ge.Create());

            if (elements != null)
            {
                SetTypeAndSymbology(ref elements, BMdGraphicsType.Insulation);
            }

            return elements;
        }

        /// <summary>
        /// Create the breech, cap ports, insulation, center line.
        /// </summary>
        public override List<ElementHolder> Create3DElements()
        {
            // Reset before the solid is built; CalculateOutsideSurfaceArea is given the gathered
            // element's area further down.
            surfaceArea = 0.0;
            List<ElementHolder> elements = new List<ElementHolder>();
            // Setup runs first, so the dimensions are re-read and corrected and the ports
            // repositioned before the profile and port list are used.
            Setup();
            #region Create Breech
            ElementHolder[] lines;

            DPoint3d[] flatPoints = new DPoint3d[15];
            #region pts
            double pX = 0.0;
            double pY = -m_main_Width * 0.5;
            double pZ = m_main_Height * 0.5;

            double offset1 = m_main_Height * 0.5 + m_radius1;
            double offset2 = m_main_Height * 0.5 + m_radius2;
            double angle1 = m_angle1 * Math.PI / 180.0;
            double angle2 = m_angle2 * Math.PI / 180.0;

            //flatPoints[0]
            flatPoints[0] = DPoint3d.FromXYZ(pX, pY, pZ);
            //flatPoints[1]
            flatPoints[1] = DPoint3d.FromXYZ(pX, pY, -pZ);
            //flatPoints[2]
            flatPoints[2] = DPoint3d.FromXYZ(m_main_Extension2, pY, -pZ);

            flatPoints[8] = DPoint3d.FromXYZ(m_main_Extension1, pY, pZ);
            flatPoints[9] = DPoint3d.FromXYZ(m_main_Extension2, pY, -offset2);
            flatPoints[10] = DPoint3d.FromXYZ(m_main_Extension1, pY, offset1);

            // Same profile as CreateInsulation with zero thickness: inner bend walls at the bend
            // radius, outer walls at the radius plus the run height. Example: angle 90, radius 10,
            // main height 20 and no extensions put point 3 at X 10, Z -20, with point 4 one run
            // height further along +X.
            pX = m_main_Extension2 + m_radius2 * Math.Sin(angle2);
            pZ = -offset2 + m_radius2 * Math.Cos(angle2);
            //flatPoints[3]
            flatPoints[3] = DPoint3d.FromXYZ(pX, pY, pZ);

            pX = flatPoints[3].X + m_run2_Height * Math.Sin(angle2);
            pZ = flatPoints[3].Z + m_run2_Height * Math.Cos(angle2);
            //flatPoints[4]
            flatPoints[4] = DPoint3d.FromXYZ(pX, pY, pZ);

            // A zero offset makes the two circles the bare outer bend walls.
            calculateIntersetion(ref pX, ref pZ, 0.0);
            flatPoints[5] = DPoint3d.FromXYZ(pX, pY, pZ);

            pX = m_main_Extension1 + m_radius1 * Math.Sin(angle1);
            pZ = offset1 - m_radius1 * Math.Cos(angle1);
            //flatPoints[7]
            flatPoints[7] = DPoint3d.FromXYZ(pX, pY, pZ);

            pX = flatPoints[7].X + m_run1_Height * Math.Sin(angle1);
            pZ = flatPoints[7].Z - m_run1_Height * Math.Cos(angle1);
            //flatPoints[6]
            flatPoints[6] = DPoint3d.FromXYZ(pX, pY, pZ);

            if (m_run2_Extension > 0.001)
            {
                pX = flatPoints[3].X + m_run2_Extension * Math.Cos(angle2);
                pZ = flatPoints[3].Z - m_run2_Extension * Math.Sin(angle2);
                flatPoints[11] = DPoint3d.FromXYZ(pX, pY, pZ);
                pX = flatPoints[4].X + m_run2_Extension * Math.Cos(angle2);
                pZ = flatPoints[4].Z - m_run2_Extension * Math.Sin(angle2);
                flatPoints[12] = DPoint3d.FromXYZ(pX, pY, pZ);
            }

            if (m_run1_Extension > 0.001)
            {
                pX = flatPoints[7].X + m_run1_Extension * Math.Cos(angle1);
                pZ = flatPoints[7].Z + m_run1_Extension * Math.Sin(angle1);
                flatPoints[13] = DPoint3d.FromXYZ(pX, pY, pZ);
                pX = flatPoints[6].X + m_run1_Extension * Math.Cos(angle1);
                pZ = flatPoints[6].Z + m_run1_Extension * Math.Sin(angle1);
                flatPoints[14] = DPoint3d.FromXYZ(pX, pY, pZ);
            }
            #endregion
            //Create Lines
            if (m_run1_Extension > 0.001 && m_run2_Extension > 0.001)
            {
                // Both main wall lines are always drawn here, so the count is 9 plus 2 for each
                // extended run.
                lines = new ElementHolder[13];
            }
            else if (m_run1_Extension > 0.001 || m_run2_Extension > 0.001)
            {
                lines = new ElementHolder[11];
            }
            else
            {
                lines = new ElementHolder[9];
            }
            
            int i = 0;
            lines[i++] = _app.CreateLineElement(flatPoints[0], flatPoints[1]);
            lines[i++] = _app.CreateLineElement(flatPoints[1], flatPoints[2]);
            lines[i++] = _app.CreateArcElement(flatPoints[2], flatPoints[9], flatPoints[3]);
            if (m_run2_Extension > 0.001)
            {
                lines[i++] = _app.CreateLineElement(flatPoints[3], flatPoints[11]);
                lines[i++] = _app.CreateLineElement(flatPoints[11], flatPoints[12]);
                lines[i++] = _app.CreateLineElement(flatPoints[12], flatPoints[4]);
            }
            else
            {
                lines[i++] = _app.CreateLineElement(flatPoints[3], flatPoints[4]);
            }
            lines[i++] = _app.CreateArcElement(flatPoints[4], flatPoints[9], flatPoints[5]);
            lines[i++] = _app.CreateArcElement(flatPoints[5], flatPoints[10], flatPoints[6]);
            if (m_run1_Extension > 0.001)
            {
                lines[i++] = _app.CreateLineElement(flatPoints[6], flatPoints[14]);
                lines[i++] = _app.CreateLineElement(flatPoints[14], flatPoints[13]);
                lines[i++] = _app.CreateLineElement(flatPoints[13], flatPoints[7]);
            }
            else
            {
                lines[i++] = _app.CreateLineElement(flatPoints[6], flatPoints[7]);
            }
            lines[i++] = _app.CreateArcElement(flatPoints[7], flatPoints[10], flatPoints[8]);
            lines[i++] = _app.CreateLineElement(flatPoints[8], flatPoints[0]);

            ElementHolder eh = _app.CreateComplexShapeElement(lines, 0 );
            BMGatheredElement ge = _app.CreateGatheredElement();
            // Set only on the bare shape; the insulation gathered element does not set it.
            ge.isHVAC = true;
            DPoint3d [] prts = new DPoint3d[3];
            int j = 0;
            foreach (RectangularGasPort port in _ports)
            {
                prts[j++] = port.Location;
            }

            // The solid spans Y from -m_main_Width / 2 to +m_main_Width / 2, because the profile
            // lies at pY and is projected by the full width.
            ge.AddProjectedSurfaceWithFaceRemoval(eh, prts, BMdGraphicsType.Shape, BMdComponentType.Simple, m_main_Width, DPoint3d.FromXYZ(0.0, 1.0, 0.0));

            elements.Add(ge.Create());
            // Takes the surface area of the gathered element that Create has just built.
            CalculateOutsideSurfaceArea(ge.SurfaceArea);
            if (elements != null)
            {
                SetTypeAndSymbology(ref elements, BMdGraphicsType.Shape);
            }
            #endregion

            // End preps, the centre line and insulation are appended after the body, in that
            // order.
            elements.AddRange(CreateHvacEndPreps());

            if (_addcenterline)
            {
                elements.AddRange(CreateCenterLine());
            }

            // Insulation needs a nonzero thickness and both bend radii larger than it, since its
            // inner arcs use the radius minus the thickness.
            if (_insulationThickness != 0.0 && m_radius1 > _insulationThickness && m_radius2 > _insulationThickness)
            {
                elements.AddRange(CreateInsulation());
            }

            return elements;
        }

        /// <summary>
        /// Intersects a circle of radius height1 about run1's bend centre with one of radius
        /// height2 about run2's bend centre; each radius is inner radius plus run height plus
        /// offset, which is the outer wall. Returns false and leaves xP and zP unchanged when the
        /// circles are apart, nested or share a centre; otherwise it writes the point and returns
        /// true.
        /// </summary>
        public bool calculateIntersetion(ref double xP, ref double zP, double offset)
        {
            double dtmp;
            double xC;
            // radiusA and radiusB are the X and Z of run1's bend centre, and radiusC is the Z of
            // run2's bend centre, whose X is m_main_Extension2.
            double radiusA = m_main_Extension1;
            double radiusB = m_main_Height * 0.5 + m_radius1;
            double radiusC = -(m_main_Height * 0.5 + m_radius2);
            double height1 = m_run1_Height + m_radius1 + offset;
            double height2 = m_run2_Height + m_radius2 + offset;
            double d = height1 + height2;
            double d1 = height1 - height2;
            double d2 = radiusC - radiusB;
            double d0 = m_main_Extension2 - m_main_Extension1;
            // d3 is the distance between the centres and d4 the direction from run1's centre to
            // run2's; d is the sum of the radii and d1 their difference.
            double d3 = Math.Sqrt(d0 * d0 + d2 * d2);
            double d4 = Math.Atan2(d2, d0);
            double cosAngle = Math.Cos(d4);
            double sinAngle = Math.Sin(d4);

            if (d3 > d || d3 < 0.01 || d3 < Math.Abs(d1))
            {
                return false;
            }
            // Within 0.001 of touching, the single contact point lies height1 along the line
            // between the centres.
            if (Math.Abs(Math.Abs(d1) - d3) < 0.001 || d - d3 < 0.001)
            {
                xP = radiusA + height1 * cosAngle;
                zP = radiusB + height1 * sinAngle;
            }
            else
            {
                // dtmp is the distance from run1's centre to the common chord, (h1² - h2² + d3²) /
                // (2·d3), and xC is half the chord; the crossing with the larger X, farther from
                // the main port, is kept. Example: radii 22 with centres at Z 20 and -20 on X 0
                // give dtmp 20, xC √84 ≈ 9.17 and the point (9.17, 0).
                dtmp = d * d1 / (2.0 * d3) + d3 / 2.0;
                xC = Math.Sqrt(height1 * height1 - dtmp * dtmp);
                double xP2 = radiusA + dtmp * cosAngle - xC * sinAngle;
                double zP2 = radiusB + dtmp * sinAngle + xC * cosAngle;
                xP = radiusA + dtmp * cosAngle + xC * sinAngle;
                zP = radiusB + dtmp * sinAngle - xC * cosAngle;
                if (xP2 > xP)
                {
                    xP = xP2;
                    zP = zP2;
                }
            }

            return true;
        }


        /// <summary>
        /// Limits the main extensions so that neither bend starts beyond where the other branch's
        /// outer wall can reach, using outer radii that include offset; returns true when either
        /// extension changed.
        /// </summary>
        public bool CheckExtension(double offset)
        {
            bool dAdjusted = false;
            double heightX;

            // outside dimensions!
            double main_height = m_radius1 + m_radius2 + m_main_Height;
            double height1 = m_radius1 + m_run1_Height + offset;
            double height2 = m_radius2 + m_run2_Height + offset;

            // First, the extension on the side that reaches farther is capped at the other side's
            // extension plus its outer radius.
            if (height1 + m_main_Extension1 > height2 + m_main_Extension2)
            {
                if (m_main_Extension1 > height2 + m_main_Extension2)
                {
                    m_main_Extension1 = height2 + m_main_Extension2;
                    dAdjusted = true;
                }
            }
            else
            {
                if (m_main_Extension2 > height1 + m_main_Extension1)
                {
                    m_main_Extension2 = height1 + m_main_Extension1;
                    dAdjusted = true;
                }
            }

            // The vertical gap left after subtracting the leading side's outer radius gives
            // heightX, the other outer circle's horizontal reach at that gap, which caps the
            // extension lead. Example: radii 10, main height 20, run heights 12, offset 0 and
            // extensions 30 and 0: the first cap gives 22, then gap 18 and heightX √160 ≈ 12.65
            // cut extension 1 to 12.65. If the gap exceeds the radius, the root is NaN and no cap
            // applies.
            if (m_main_Extension1 > m_main_Extension2)
            {
                main_height -= height1;
                heightX = Math.Sqrt(height2 * height2 - main_height * main_height);
                if (m_main_Extension1 - m_main_Extension2 > heightX)
                {
                    m_main_Extension1 = m_main_Extension2 + heightX;
                    dAdjusted = true;
                }
            }

            // The two blocks are exclusive: after the first one, extension 1 is still at least
            // extension 2, so main_height here is the full centre distance.
            if (m_main_Extension1 < m_main_Extension2)
            {
                main_height -= height2;
                heightX = Math.Sqrt(height1 * height1 - main_height * main_height);
                if (m_main_Extension2 - m_main_Extension1 > heightX)
                {
                    m_main_Extension2 = m_main_Extension1 + heightX;
                    dAdjusted = true;
                }
            }

            return dAdjusted;
        }

        /// <summary>
        /// When one branch reaches farther along X than the other, caps its outer radius at the
        /// distance from its bend centre to the point at the other branch's furthest reach, level
        /// with that branch's bend centre, and stores the reduced run height; returns true when a
        /// height changed.
        /// </summary>
        public bool CheckRunHeight(double offset)
        {
            bool heightAdjusted = false;
            double height1 = m_radius1 + m_run1_Height + offset;
            double height2 = m_radius2 + m_run2_Height + offset;
            double minHeight = m_radius1 + m_radius2 + m_main_Height;
            double entitySize;
            double shortDistance = height1 + m_main_Extension1;
            double mainDistance = height2 + m_main_Extension2;
            double extDistance;

            if (shortDistance > mainDistance)
            {
                extDistance = mainDistance - m_main_Extension1;
                entitySize = Math.Sqrt(extDistance * extDistance + minHeight * minHeight);
                if (entitySize < height1)
                {
                    height1 = entitySize;
                    m_run1_Height = height1 - m_radius1;
                    heightAdjusted = true;
                }
            }
            else
            {
                // Equal reach on both sides leaves both heights unchanged.
                if (mainDistance > shortDistance)
                {
                    extDistance = shortDistance - m_main_Extension2;
                    entitySize = Math.Sqrt(extDistance * extDistance + minHeight * minHeight);
                    if (entitySize < height2)
                    {
                        height2 = entitySize;
                        m_run2_Height = height2 - m_radius2;
                        heightAdjusted = true;
                    }
                }
            }

            return heightAdjusted;
        }

        /// <summary>
        /// For each bend, finds the smallest turn angle at which its outer wall reaches the point
        /// where the two outer walls meet, using the law of cosines on the triangle formed by the
        /// two outer radii and the centre distance. Each bend's angle starts from the straight-down
        /// or straight-up direction at its centre, so any X offset between the centres enters as a
        /// tilt. Returns true when either angle was raised.
        /// </summary>
        public bool calculateMinAngles( double offset )
        {
            double minAngle1 = Math.PI / 2.0, minAngle2 = Math.PI / 2.0, d11;
            double height1 = m_radius1 + m_run1_Height + offset;
            double height2 = m_radius2 + m_run2_Height + offset;
            bool changed = false;
            //Outside dimensions!
            double main_height = m_radius1 + m_radius2 + m_main_Height;
            //heights are corrected with extensions, so these must be subtracted
            if (m_main_Extension1 > m_main_Extension2)
            {
                // When extension 1 leads, the reach test matches CheckExtension; if the lead is
                // larger than that reach, run1 needs no turn and run2 needs only the angle to the
                // reach point.
                double reducedHeight = main_height - height1;
                double tl2 = Math.Sqrt(height2 * height2 - reducedHeight * reducedHeight);
                if (m_main_Extension1 - m_main_Extension2 > tl2)
                {
                    minAngle1 = 0.0;
                    if (reducedHeight > 0.0)
                    {
                        minAngle2 = Math.Atan(tl2 / reducedHeight);
                    }
                    else
                    {
                        minAngle2 = Math.PI / 2.0;
                    }
                }
                else
                {
                    // Otherwise tl2 becomes the X lead, hypo the centre distance and beta the tilt
                    // of the centre line from vertical; run2's angle adds the tilt to its triangle
                    // angle and run1's subtracts it, since alpha + lfMinD2 - π/2 equals lfMinD2 -
                    // beta.
                    tl2 = m_main_Extension1 - m_main_Extension2;
                    double hypo = Math.Sqrt(tl2 * tl2 + main_height * main_height);
                    double beta = Math.Atan(tl2 / main_height);
                    double lfMinD1 = (height2 * height2 + hypo * hypo - height1 * height1) / (2.0 * height2 * hypo);
                    if (lfMinD1 >= 1.0)
                    {
                        lfMinD1 = 0.0;
                    }
                    else
                    {
                        // Atan(-x / √(1 - x²)) + π/2 equals acos(x) for |x| < 1; a cosine of 1 or
                        // more is clamped to an angle of 0.
                        lfMinD1 = Math.Atan(-lfMinD1 / Math.Sqrt(-lfMinD1 * lfMinD1 + 1.0)) + Math.PI / 2.0;
                    }
                    minAngle2 = beta + lfMinD1;
                    double alpha = Math.PI / 2.0 - beta;
                    double lfMinD2 = (height1 * height1 + hypo * hypo - height2 * height2) / (2 * height1 * hypo);
                    if (lfMinD2 >= 1.0)
                    {
                        lfMinD2 = 0.0;
                    }
                    else
                    {
                        lfMinD2 = Math.Atan(-lfMinD2 / Math.Sqrt(-lfMinD2 * lfMinD2 + 1.0)) + Math.PI / 2.0;
                    }
                    minAngle1 = alpha + lfMinD2 - Math.PI / 2.0;
                }
            }
            else
            {
                // Mirror of the branch above, with the roles of the two runs swapped.
                if (m_main_Extension1 < m_main_Extension2)
                {
                    double reducedHeight = main_height - height2;
                    double distance2 = Math.Sqrt(height1 * height1 - reducedHeight * reducedHeight);
                    if (m_main_Extension2 - m_main_Extension1 > distance2)
                    {
                        minAngle2 = 0.0;
                        if (reducedHeight > 0.0)
                        {
                            minAngle1 = Math.Atan(distance2 / reducedHeight);
                        }
                        else
                        {
                            minAngle1 = Math.PI / 2.0;
                        }
                    }
                    else
                    {
                        distance2 = m_main_Extension2 - m_main_Extension1;
                        double hypo = Math.Sqrt(distance2 * distance2 + main_height * main_height);
                        double r1 = Math.Atan(distance2 / main_height);
                        d11 = (height1 * height1 + hypo * hypo - height2 * height2) / (2.0 * height1 * hypo);
                        if (d11 >= 1.0)
                        {
                            d11 = 0.0;
                        }
                        else
                        {
                            d11 = Math.Atan(-d11 / Math.Sqrt(-d11 * d11 + 1.0)) + Math.PI / 2.0;
                        }
                        minAngle1 = r1 + d11;
                        double alpha = Math.PI / 2.0 - r1;
                        double d44 = (height2 * height2 + hypo * hypo - height1 * height1) / (2.0 * height2 * hypo);
                        if (d44 >= 1.0)
                        {
                            d44 = 0.0;
                        }
                        else
                        {
                            d44 = Math.Atan(-d44 / Math.Sqrt(-d44 * d44 + 1.0)) + Math.PI / 2.0;
                        }
                        minAngle2 = alpha + d44 - Math.PI / 2.0;
                    }
                }
                else
                {
                    // Equal extensions put run2's centre straight below run1's, so each angle is
                    // simply the triangle angle at that centre. Example: outer radii 22 and 22
                    // with centre distance 40 give a cosine of 1600 / 1760 ≈ 0.909, about 24.6
                    // degrees for both, which is below the 30-degree floor, so nothing changes.
                    double lfMinD1 = (height1 * height1 + main_height * main_height - height2 * height2) / (2.0 * height1 * main_height);
                    if (lfMinD1 >= 1.0)
                    {
                        lfMinD1 = 0.0;
                    }
                    else
                    {
                        lfMinD1 = Math.Atan(-lfMinD1 / Math.Sqrt(-lfMinD1 * lfMinD1 + 1.0)) + Math.PI / 2.0;
                    }
                    minAngle1 = lfMinD1;
                    double lfMinD2 = (height2 * height2 + main_height * main_height - height1 * height1) / (2.0 * height2 * main_height);
                    if (lfMinD2 >= 1.0)
                    {
                        lfMinD2 = 0.0;
                    }
                    else
                    {
                        lfMinD2 = Math.Atan(-lfMinD2 / Math.Sqrt(-lfMinD2 * lfMinD2 + 1.0)) + Math.PI / 2.0;
                    }
                    minAngle2 = lfMinD2;
                }
            }

            // Compared in degrees; the 0.001 margin puts the adjusted angle just past the minimum.
            if (minAngle1 * 180.0 / Math.PI > m_angle1)
            {
                m_angle1 = minAngle1 * 180.0 / Math.PI + 0.001;
                changed = true;
            }

            if (minAngle2 * 180.0 / Math.PI > m_angle2)
            {
                m_angle2 = minAngle2 * 180.0 / Math.PI + 0.001;
                changed = true;
            }

            return changed;
        }

        /// <summary>
        /// This method adjusts the geometry of the breech according to the user input or defaults if no input has been made.
        /// </summary>
        public void setFittingDefaults()
        {
            //minumum values
            double minSize = 1.0;
            double minWidth = 1.5;
            double maxAngle = 90.0;
            double minAngle = 30.0;
            double minRadius = 0.10;

            //get user input
            m_main_Height = _bmECObject.GetDoubleValue("MAIN_HEIGHT");
            // Every working field is overwritten from the object's properties, so values set
            // directly on the fields do not survive Setup; each correction below is written back
            // with SetDoubleValue so the stored property matches the value drawn.
            m_main_Width = _bmECObject.GetDoubleValue("MAIN_WIDTH");
            m_run1_Height = _bmECObject.GetDoubleValue("RUN_HEIGHT");
            m_run1_Width = _bmECObject.GetDoubleValue("RUN_WIDTH");
            m_run2_Height = _bmECObject.GetDoubleValue("BRANCH_HEIGHT");
            m_run2_Width = _bmECObject.GetDoubleValue("BRANCH_WIDTH");
            m_angle1 = _bmECObject.GetDoubleValue("BRANCH1_ANGLE");
            m_angle2 = _bmECObject.GetDoubleValue("BRANCH2_ANGLE");
            m_radius1 = _bmECObject.GetDoubleValue("BRANCH1_RADIUS");
            m_radius2 = _bmECObject.GetDoubleValue("BRANCH2_RADIUS");
            m_main_Extension1 = _bmECObject.GetDoubleValue("MAIN_EXTENSION1");
            m_main_Extension2 = _bmECObject.GetDoubleValue("MAIN_EXTENSION2");
            m_run1_Extension = _bmECObject.GetDoubleValue("BRANCH1_EXTENSION");
            m_run2_Extension = _bmECObject.GetDoubleValue("BRANCH2_EXTENSION");

            //apply defaults if input is out of range, auto-corrects may change these values
            if (m_main_Extension1 < 0.0)
            {
                m_main_Extension1 = 0.0;
                _bmECObject.SetDoubleValue("MAIN_EXTENSION1", m_main_Extension1);
            }
            if (m_main_Extension2 < 0.0)
            {
                m_main_Extension2 = 0.0;
                _bmECObject.SetDoubleValue("MAIN_EXTENSION2", m_main_Extension2);
            }
            if (m_run1_Extension < 0.0)
            {
                m_run1_Extension = 0.0;
                _bmECObject.SetDoubleValue("BRANCH1_EXTENSION", m_run1_Extension);
            }
            if (m_run2_Extension < 0.0)
            {
                m_run2_Extension = 0.0;
                _bmECObject.SetDoubleValue("BRANCH2_EXTENSION", m_run2_Extension);
            }


            // Bend angles are clamped to 30 through 90 degrees here; calculateMinAngles may still
            // raise them later.
            if (m_angle1 < minAngle)
            {
                m_angle1 = minAngle;
                _bmECObject.SetDoubleValue("BRANCH1_ANGLE", m_angle1);
            }
            if (m_angle1 > maxAngle)
            {
                m_angle1 = maxAngle;
                _bmECObject.SetDoubleValue("BRANCH1_ANGLE", m_angle1);
            }
            if (m_angle2 < minAngle)
            {
                m_angle2 = minAngle;
                _bmECObject.SetDoubleValue("BRANCH2_ANGLE", m_angle2);
            }
            if (m_angle2 > maxAngle)
            {
                m_angle2 = maxAngle;
                _bmECObject.SetDoubleValue("BRANCH2_ANGLE", m_angle2);
            }

            if (m_radius1 < minRadius)
            {
                m_radius1 = minRadius;
                _bmECObject.SetDoubleValue("BRANCH1_RADIUS", m_radius1);
            }
            if (m_radius2 < minRadius)
            {
                m_radius2 = minRadius;
                _bmECObject.SetDoubleValue("BRANCH2_RADIUS", m_radius2);
            }
            if (m_main_Height < minSize)
            {
                m_main_Height = minSize;
                _bmECObject.SetDoubleValue("MAIN_HEIGHT", m_main_Height);
            }
            if (m_main_Width < minWidth)
            {
                m_main_Width = minWidth;
                _bmECObject.SetDoubleValue("MAIN_WIDTH", m_main_Width);
            }

            // Any difference from the main width, however small, is replaced by the main width,
            // since the profile is projected by m_main_Width alone.
            if (Math.Abs(m_main_Width - m_run1_Width) > 0.0)
            {
                m_run1_Width = m_main_Width;
                _bmECObject.SetDoubleValue("RUN_WIDTH", m_run1_Width);
            }
            if (Math.Abs(m_main_Width - m_run2_Width) > 0.0)
            {
                m_run2_Width = m_main_Width;
                _bmECObject.SetDoubleValue("BRANCH_WIDTH", m_run2_Width);
            }

            if (m_run1_Height < minSize)
            {
                m_run1_Height = minSize;
                _bmECObject.SetDoubleValue("RUN_HEIGHT", m_run1_Height);
            }

            // Run heights end up between minSize and the main height before the sum check below.
            if (m_run1_Height > m_main_Height)
            {
                m_run1_Height = m_main_Height;
                _bmECObject.SetDoubleValue("RUN_HEIGHT", m_run1_Height);
            }

            if (m_run2_Height < minSize)
            {
                m_run2_Height = minSize;
                _bmECObject.SetDoubleValue("BRANCH_HEIGHT", m_run2_Height);
            }
            if (m_run2_Height > m_main_Height)
            {
                m_run2_Height = m_main_Height;
                _bmECObject.SetDoubleValue("BRANCH_HEIGHT", m_run2_Height);
            }

            // The run heights must together exceed the main height; with equal main extensions,
            // the outer bend circles would otherwise be at most tangent and calculateIntersetion
            // would find no crossing. Example: main 20, run1 8 and run2 10 sum to 18, so run2
            // becomes 12.001, or 12.101 when both main extensions are below 0.01.
            if (m_run1_Height + m_run2_Height <= m_main_Height)
            {
                m_run2_Height = m_main_Height - m_run1_Height + 0.001;
                if (m_main_Extension1 < 0.01 && m_main_Extension2 < 0.01)
                {
                    m_run2_Height += 0.1;
                }
                _bmECObject.SetDoubleValue("BRANCH_HEIGHT", m_run2_Height);
            }

            // The checks run in this order with the insulation thickness as offset: extensions are
            // limited first, then run heights against those extensions, then minimum angles
            // against both; each check writes its properties back only when it changed something.
            if (CheckExtension(_insulationThickness))
            {
                _bmECObject.SetDoubleValue("MAIN_EXTENSION1", m_main_Extension1);
                _bmECObject.SetDoubleValue("MAIN_EXTENSION2", m_main_Extension2);
            }

            if (CheckRunHeight(_insulationThickness))
            {
                _bmECObject.SetDoubleValue("RUN_HEIGHT", m_run1_Height);
                _bmECObject.SetDoubleValue("BRANCH_HEIGHT", m_run2_Height);
            }

            if (calculateMinAngles(_insulationThickness))
            {
                _bmECObject.SetDoubleValue("BRANCH1_ANGLE", m_angle1);
                _bmECObject.SetDoubleValue("BRANCH2_ANGLE", m_angle2);
            }
        }
        #endregion
    }
}
