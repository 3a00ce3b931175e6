/*
 * Builds an oval wye as two radius bends sharing the main end. The run bend turns through angle1
 * toward +Z from the origin, and the branch bend turns through angle2 toward -Z from a start point
 * shifted along Z by the centerline offset. Setup calls setFittingDefaults to read, clamp and
 * write back the EC inputs, then places the three ports from the radius and angles.
 * Create3DElements then sweeps both bends and overwrites the run and branch port locations with
 * where each sweep ended. CreateCenterLine relies on those locations.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
    {
    public class OvalWye1 : HvacComponent
        {
        #region Members
        bool m_initialized = false;
        double m_angle1;
        double m_angle2;
        double m_centerLine_Offset;
        /// <summary>
        /// Arc lengths of the run and branch bends, written to the design-length properties.
        /// </summary>
        double m_CTR_M_R1;
        double m_CTR_M_R2;
        double m_main_Height;
        double m_main_Width;
        double m_radius;
        double m_run1_Height;
        double m_run1_Width;
        double m_run2_Height;
        double m_run2_Width;
        protected OvalGasPort mainPort;
        protected OvalGasPort runPort1;
        protected OvalGasPort runPort2;
        #endregion
        /// <summary>
        /// Ports are added as main, run, branch, and Setup reads them back in that order.
        /// </summary>
        public OvalWye1()
            {
            _discipline = 0; //set discipline to mechanical
            mainPort = new OvalGasPort { ID = 1, Name = "MAIN_PORT"};
            runPort1 = new OvalGasPort { ID = 2, Name = "RUN_PORT" };
            runPort2 = new OvalGasPort { ID = 3, Name = "BRANCH_PORT" };

            _ports.Add(mainPort);
            _ports.Add(runPort1);
            _ports.Add(runPort2);

            }
        public override void Setup()
            {
            if (!m_initialized)
                {
                m_initialized = true;
                }
            base.Setup();

            mainPort = _ports[0] as OvalGasPort;
            // The run and branch fields are re-bound only when all three ports exist; otherwise
            // the constructor's objects are kept.
            if (_ports.Count == 3)
                {
                runPort1 = _ports[1] as OvalGasPort;
                runPort2 = _ports[2] as OvalGasPort;
                }

            // Update inputs to valid ranges.
            setFittingDefaults();
            //works for this fitting to have Main go East to West Location of Main should be East End(x-axis + , Radius should be up (-z direction)
            //Run should be up, and should go back wards, Run2 should be on the cernter(Main)Line and go the opposite way of Run
            mainPort.Location = DPoint3d.FromXYZ(0, 0, 0);
            mainPort.Orientation = DVector3d.FromXYZ(0,0,1);   //Vertical Port
            mainPort.Direction = DVector3d.FromXYZ(-1,0,0);    //Pointed West
            mainPort.Height = m_main_Height;
            mainPort.Width = m_main_Width;

            // Rotate our cursor 
            double thetaRad = m_angle1 * Math.PI / 180;
            // Run port position at the end of an arc of radius R turned through angle1: X = R·sin
            // θ, Z = R·(1 − cos θ). For R 10, angle 90 gives (10, 0, 10).
            double xOffset = m_radius * Math.Sin(thetaRad);
            double yOffset = m_radius - m_radius * Math.Cos(thetaRad);

            var cursor = new BMCursor();
            // The cursor is turned by −θ about its right axis. Column 0 of its matrix becomes the
            // port direction and column 2 its orientation.
            cursor.Rotate(BMdCursorDirection.Right, -thetaRad);

            DVector3d directionVector, orientationVector;
            directionVector = cursor.Orientation.GetColumn(0);
            orientationVector = cursor.Orientation.GetColumn(2);

            orientationVector.NormalizeInPlace();
            directionVector.NormalizeInPlace();

            runPort1.Location = DPoint3d.FromXYZ(xOffset, 0, yOffset); ;
            runPort1.Orientation = orientationVector;
            runPort1.Direction = directionVector;
            runPort1.Height = m_run1_Height;
            runPort1.Width = m_run1_Width;

            // Rotate our cursor
            thetaRad = m_angle2 * Math.PI / 180;

            xOffset = m_radius * Math.Sin(thetaRad);
            // The branch mirrors the run below the axis, with Z = −R·(1 − cos θ) and a +θ turn.
            // This position ignores the centerline offset; Create3DElements replaces it.
            yOffset = -m_radius + m_radius * Math.Cos(thetaRad);

            cursor = new BMCursor();
            cursor.Rotate(BMdCursorDirection.Right, thetaRad);

            directionVector = cursor.Orientation.GetColumn(0);
            orientationVector = cursor.Orientation.GetColumn(2);
            orientationVector.NormalizeInPlace();
            directionVector.NormalizeInPlace();

            runPort2.Location = DPoint3d.FromXYZ(xOffset, 0, yOffset);;
            runPort2.Orientation = orientationVector;
            runPort2.Direction = directionVector;
            runPort2.Height = m_run2_Height;
            runPort2.Width = m_run2_Width;

            // Cleared first so repeated Setup calls keep one placement point per port.
            _placementPoints.Clear();
            var pp = new PlacementPoint(mainPort); pp.IsPort = true;
            _placementPoints.Add(pp);
            var pp1 = new PlacementPoint(runPort1); pp1.IsPort = true;
            _placementPoints.Add(pp1);
            var pp2 = new PlacementPoint(runPort2); pp2.IsPort = true;
            _placementPoints.Add(pp2);
            }
        /// <summary>
        /// There is no exception handling here, so any failing geometry call reaches the caller.
        /// </summary>
        public override List<ElementHolder> Create3DElements()
            {
            surfaceArea = 0;
            var thisElement = new List<ElementHolder>();
            Setup();

            var mainEndData = new BMechEndData();
            // In this fitting, Depth takes the width and Width takes the height.
            mainEndData.Depth = m_main_Width;
            mainEndData.Width = m_main_Height;
            mainEndData.Shape = BMdEndShape.Oval;

            var branchEndData = new BMechEndData();
            branchEndData.Depth = m_run2_Width;
            branchEndData.Width = m_run2_Height;
            branchEndData.Shape = BMdEndShape.Oval;

            var _bMGatheredElement = _app.CreateGatheredElement();
            _bMGatheredElement.isHVAC = true;

            // Start out at the main origin point
            _bMGatheredElement.Cursor.Initialize();
            _bMGatheredElement.Cursor.Location = DPoint3d.Zero;

            // Create the Run Bend at the main origin
            DPoint3d bendAxis = DPoint3d.FromXYZ(0, -1, 0);
            _bMGatheredElement.AddRadiusBend(mainEndData, m_radius, m_angle1, bendAxis, BMdComponentType.Component, BMdGraphicsType.Surface);

            _bMGatheredElement.SaveBodySet(_bMGatheredElement.Cursor.Location, 0);

            // Set the ouput run port location to the main origin
            runPort1.Location = _bMGatheredElement.Cursor.Location;

            // Reset the origin
            _bMGatheredElement.Cursor.Initialize();
            // Restarts the cursor at the clamped centerline offset for the branch. For example,
            // main height 20 and run2 height 10 allow offsets from −5 to 5.
            _bMGatheredElement.Cursor.Location = DPoint3d.FromXYZ(0, 0, m_centerLine_Offset);

            // Create the Branch Bend at the centerLine offset
            bendAxis = DPoint3d.FromXYZ(0, 1, 0);
            // The opposite bend axis turns the branch away from the run.
            _bMGatheredElement.AddRadiusBend(branchEndData, m_radius, m_angle2, bendAxis, BMdComponentType.Component, BMdGraphicsType.Surface);

            _bMGatheredElement.SaveBodySet(_bMGatheredElement.Cursor.Location, 0);

            // Set branch port location to the centerLine offset
            runPort2.Location = _bMGatheredElement.Cursor.Location;

            _bMGatheredElement.Cursor.Location = DPoint3d.Zero;
            thisElement.Add(_bMGatheredElement.Create());
            // Only the bare body's area is recorded; CreateInsulation adds none.
            CalculateOutsideSurfaceArea(_bMGatheredElement.SurfaceArea);
            SetTypeAndSymbology(ref thisElement, BMdGraphicsType.Surface);

            //Check Insulation Thickness if it is greater than zero, create insulation
            if (_insulationThickness != 0)
                {
                List<ElementHolder> ins = CreateInsulation();
                if (ins != null)
                    {
                    thisElement.AddRange(ins);
                    }
                }
            //Add Hvac End Prep
            thisElement.AddRange(CreateHvacEndPreps());

            //Add Center Line
            if (_addcenterline)
                {
                thisElement.AddRange(CreateCenterLine());
                }
            return thisElement;
            }
        /// <summary>
        /// Repeats both bends with each section grown by twice the thickness, using the same
        /// radius, angles and offset, and moves no port. Thickness 1 turns a 20 x 10 main section
        /// into 22 x 12.
        /// </summary>
        public override List<ElementHolder> CreateInsulation()
            {
            var thisInsulationElement = new List<ElementHolder>();

            var mainEndData = new BMechEndData();
            mainEndData.Depth = m_main_Width + (_insulationThickness * 2);
            mainEndData.Width = m_main_Height + (_insulationThickness * 2);
            mainEndData.Shape = BMdEndShape.Oval;

            var branchEndData = new BMechEndData();
            branchEndData.Depth = m_run2_Width + (_insulationThickness * 2);
            branchEndData.Width = m_run2_Height + (_insulationThickness * 2);
            branchEndData.Shape = BMdEndShape.Oval;

            var _bMGatheredElement = _app.CreateGatheredElement();

            // Start out at the main origin point
            _bMGatheredElement.Cursor.Initialize();
            _bMGatheredElement.Cursor.Location = DPoint3d.Zero;

            // Create the Run Bend at the main origin
            DPoint3d bendAxis = DPoint3d.FromXYZ(0, -1, 0);
            _bMGatheredElement.AddRadiusBend(mainEndData, m_radius, m_angle1, bendAxis, BMdComponentType.Component, BMdGraphicsType.Surface);

            _bMGatheredElement.SaveBodySet(_bMGatheredElement.Cursor.Location, 0);

            // Reset the origin
            _bMGatheredElement.Cursor.Initialize();
            _bMGatheredElement.Cursor.Location = DPoint3d.FromXYZ(0, 0, m_centerLine_Offset);

            // Create the Branch Bend at the centerLine offset
            bendAxis = DPoint3d.FromXYZ(0, 1, 0);
            _bMGatheredElement.AddRadiusBend(branchEndData, m_radius, m_angle2, bendAxis, BMdComponentType.Component, BMdGraphicsType.Surface);

            _bMGatheredElement.SaveBodySet(_bMGatheredElement.Cursor.Location, 0);

            _bMGatheredElement.Cursor.Location = DPoint3d.Zero;
            thisInsulationElement.Add(_bMGatheredElement.Create());

            if (thisInsulationElement != null)
                {
                SetTypeAndSymbology(ref thisInsulationElement, BMdGraphicsType.Insulation);
                }

            return thisInsulationElement;
            }
        /// <summary>
        /// Draws two arcs. The first goes from the main port to the run port, with a middle point R
        /// above the main port. The second goes from the offset start to the branch port, with a
        /// middle point R below that start. For R 10 and angle 90, the run arc goes from (0,0,0) to
        /// (10,0,10) through (0,0,10), which is 10 from both ends. It needs the port locations set
        /// in Create3DElements.
        /// </summary>
        public List<ElementHolder> CreateCenterLine()
            {
            DPoint3d midPoint;
            var thisCenterLine = new List<ElementHolder>();

            DPoint3d start = mainPort.Location;
            midPoint = DPoint3d.FromXYZ(start.X, mainPort.Location.Y, mainPort.Location.Z + m_radius);
            thisCenterLine.Add(_app.CreateArcElement(mainPort.Location, midPoint, runPort1.Location));

            start = mainPort.Location;
            start = DPoint3d.FromXYZ(start.X, 0, mainPort.Location.Z + m_centerLine_Offset);

            midPoint = DPoint3d.FromXYZ(start.X, mainPort.Location.Y, mainPort.Location.Z - m_radius + m_centerLine_Offset);
            thisCenterLine.Add(_app.CreateArcElement(start, midPoint, runPort2.Location));

            if (thisCenterLine != null)
                {
                SetTypeAndSymbology(ref thisCenterLine, BMdGraphicsType.Centerline);
                }
            return thisCenterLine;
            }

        /// <summary>
        /// Reads every input as an absolute value, clamps it and writes corrections back. The
        /// branch radius floor uses m_run2_Height before the clamps that follow it.
        /// </summary>
        public void setFittingDefaults()
            {
            const double minHeight = 1.0;
            const double minWidth = 1.0;
            const double maxAngle = 90.0;
            const double minAngle = 45.0;
            double minRadius = 0.0;
            double cosAngle = 0.0;

            //Get ECData
            m_angle1 = Math.Abs(_bmECObject.GetDoubleValue("ANGLE1"));
            m_angle2 = Math.Abs(_bmECObject.GetDoubleValue("ANGLE2"));
            m_centerLine_Offset = _bmECObject.GetDoubleValue("CENTERLINE_OFFSET");
            m_main_Height = Math.Abs(_bmECObject.GetDoubleValue("MAIN_HEIGHT"));
            m_main_Width = Math.Abs(_bmECObject.GetDoubleValue("MAIN_WIDTH"));
            m_radius = Math.Abs(_bmECObject.GetDoubleValue("RADIUS"));
            m_run1_Height = Math.Abs(_bmECObject.GetDoubleValue("RUN1_HEIGHT"));
            m_run1_Width = Math.Abs(_bmECObject.GetDoubleValue("RUN1_WIDTH"));
            m_run2_Height = Math.Abs(_bmECObject.GetDoubleValue("RUN2_HEIGHT"));
            m_run2_Width = Math.Abs(_bmECObject.GetDoubleValue("RUN2_WIDTH"));
            // Apply default values to all of the inputs.
            if (m_angle1 < minAngle)
                {
                m_angle1 = minAngle;
                _bmECObject.SetDoubleValue("ANGLE1", m_angle1);
                }
            if (m_angle1 > maxAngle)
                {
                m_angle1 = maxAngle;
                _bmECObject.SetDoubleValue("ANGLE1", m_angle1);
                }
            if (m_angle2 < minAngle)
                {
                m_angle2 = minAngle;
                _bmECObject.SetDoubleValue("ANGLE2", m_angle2);
                }
            if (m_angle2 > maxAngle)
                {
                m_angle2 = maxAngle;
                _bmECObject.SetDoubleValue("ANGLE2", m_angle2);
                }
            if (m_main_Height < minHeight)
                {
                m_main_Height = minHeight;
                _bmECObject.SetDoubleValue("MAIN_HEIGHT", m_main_Height);
                }
            if (m_main_Width < minWidth)
                {
                m_main_Width = minWidth;
                _bmECObject.SetDoubleValue("MAIN_WIDTH", m_main_Width);
                }
            cosAngle = Math.Cos(Bentley.Geometry.Angle.DegreesToRadians(m_angle1));
            // Radius floor: (half height + insulation)·cos θ/(1 − cos θ) + 0.1. For height 10, no
            // insulation and 45 degrees, this is about 12.17; at 90 degrees it is 0.1. Since θ is
            // at least 45, the divisor is never zero.
            minRadius = ((m_main_Height / 2.0) + _insulationThickness) * cosAngle / (1.0 - cosAngle) + 0.1;
            if (m_radius < minRadius)
                {
                m_radius = minRadius;
                _bmECObject.SetDoubleValue("RADIUS", m_radius);
                }
            cosAngle = Math.Cos(Bentley.Geometry.Angle.DegreesToRadians(m_angle2));
            // The radius is only raised, so the larger of the two floors wins.
            minRadius = ((m_run2_Height / 2.0) + _insulationThickness) * cosAngle / (1.0 - cosAngle) + 0.1;
            if (m_radius < minRadius)
                {
                m_radius = minRadius;
                _bmECObject.SetDoubleValue("RADIUS", m_radius);
                }
            // Any difference in either dimension copies both main sizes onto the run.
            if (Math.Abs(m_main_Width - m_run1_Width) > 0 || Math.Abs(m_main_Height - m_run1_Height) > 0)
                {
                m_run1_Height = m_main_Height;
                _bmECObject.SetDoubleValue("RUN1_HEIGHT", m_run1_Height);
                m_run1_Width = m_main_Width;
                _bmECObject.SetDoubleValue("RUN1_WIDTH", m_run1_Width);
                }
            if (m_run2_Height < minHeight)
                {
                m_run2_Height = minHeight;
                _bmECObject.SetDoubleValue("RUN2_HEIGHT", m_run2_Height);
                }
            if (m_run2_Height > m_main_Height)
                {
                m_run2_Height = m_main_Height;
                _bmECObject.SetDoubleValue("RUN2_HEIGHT", m_run2_Height);
                }
            if (m_run2_Width < minWidth)
                {
                m_run2_Width = minWidth;
                _bmECObject.SetDoubleValue("RUN2_WIDTH", m_run2_Width);
                }
            if (m_run2_Width > m_main_Width)
                {
                m_run2_Width = m_main_Width;
                _bmECObject.SetDoubleValue("RUN2_WIDTH", m_run2_Width);
                }
            // Keeps the branch within the main's height: the offset is clamped to ±(main height −
            // run2 height)/2. Since run2 height is at most the main height, this range never
            // inverts.
            if (m_centerLine_Offset > (m_main_Height - m_run2_Height) * 0.5)
                {
                m_centerLine_Offset = (m_main_Height - m_run2_Height) * 0.5;
                _bmECObject.SetDoubleValue("CENTERLINE_OFFSET", m_centerLine_Offset);
                }
            if (m_centerLine_Offset < (m_run2_Height - m_main_Height) * 0.5)
                {
                m_centerLine_Offset = (m_run2_Height - m_main_Height) * 0.5;
                _bmECObject.SetDoubleValue("CENTERLINE_OFFSET", m_centerLine_Offset);
                }

            //Calculate designlength to main to run 1
            m_CTR_M_R1 = 2.0 * m_radius * Math.PI * m_angle1 / 360.0;
            _bmECObject.SetDoubleValue("DESIGN_LENGTH_MAIN_TO_RUN1", m_CTR_M_R1);

            //Calculate designlength to main to run 2
            m_CTR_M_R2 = 2.0 * m_radius * Math.PI * m_angle2 / 360.0;
            _bmECObject.SetDoubleValue("DESIGN_LENGTH_MAIN_TO_RUN2", m_CTR_M_R2);

            }
        }
    }
