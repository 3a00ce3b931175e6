/*
 * Models a rectangular transition that joins a main-sized end to a run-sized end, with optional
 * sideways and vertical shifts. Setup reads the sizes, length and offsets, lets the length be
 * recalculated from the maximum angle, and limits each offset so its slope stays within that
 * angle. It then lets the offset calculator adjust the offsets for the TYPE method, writing
 * changed values back to the properties. Finally it places the main port at the origin and the run
 * port at the far, offset end. Create3DElements runs Setup, then lofts the metal body and any
 * insulation between the two end sizes.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.ComponentLibrary;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    /// <summary>
    /// Customized script class for Rectangular Transition components.
    /// </summary>
    public class RectangularTransition : HvacComponent
    {
        private bool _initialized;
        private double length;
        /// <summary>
        /// The rise offset is the run port's shift along Z.
        /// </summary>
        private double riseoffset;
        /// <summary>
        /// The run offset is the run port's shift along Y.
        /// </summary>
        private double runoffset;
        private double mainwidth;
        private double mainheight;
        private double runwidth;
        private double runheight;
        private RectangularGasPort mainPort;
        private RectangularGasPort runPort;
        /// <summary>
        /// Length of main port connection.
        /// </summary>
        private double mainConnectionLength;

        /// <summary>
        /// Length of run port connection.
        /// </summary>
        private double runConnectionLength;

        /// <summary>
        /// Default Constructor
        /// </summary>
        public RectangularTransition()
        {
            _discipline = (ushort)BMdDiscipline.HVAC;
            mainPort = new RectangularGasPort();
            mainPort.ID = 1;
            mainPort.Name = "MAIN_PORT";
            runPort = new RectangularGasPort();
            runPort.ID = 2;
            runPort.Name = "RUN_PORT";
            // The main port must come first, because Setup and CreateCenterLine index _ports[0] as
            // main and _ports[1] as run.
            _ports.Add(mainPort);
            _ports.Add(runPort);
        }
        /// <summary>
        /// Populate properties and perform calculations.
        /// </summary>
        public override void Setup()
        {
            if (!_initialized)
            {
                _initialized = true;
            }

            base.Setup();
            mainwidth = _bmECObject.GetDoubleValue("MAIN_WIDTH");
            mainheight = _bmECObject.GetDoubleValue("MAIN_HEIGHT");
            runwidth = _bmECObject.GetDoubleValue("RUN_WIDTH");
            runheight = _bmECObject.GetDoubleValue("RUN_HEIGHT");
            length = _bmECObject.GetDoubleValue("LENGTH");
            riseoffset = _bmECObject.GetDoubleValue("RISE_OFFSET");
            runoffset = _bmECObject.GetDoubleValue("RUN_OFFSET");
            mainConnectionLength = _bmECObject.GetDoubleValue("MAIN_CONNECTION_LENGTH");
            runConnectionLength = _bmECObject.GetDoubleValue("RUN_CONNECTION_LENGTH");

            // An empty TYPE falls back to CONCENTRIC. The method is upper-cased so the offset
            // calculator sees one casing.
            string method = GetPropertyAsString("TYPE", false);
            if (method == string.Empty)
            {
                method = "CONCENTRIC";
            }

            method = method.ToUpper();

            double maxAngle = _bmECObject.GetDoubleValue("MAXIMUM_ANGLE_LIMIT");
            // Length is passed by ref and may be replaced from the end sizes and the maximum
            // angle. Whatever comes back is written back to LENGTH.
            getTransitionLengthFromAngle(mainwidth, mainheight, runwidth, runheight, maxAngle, ref length);
            _bmECObject.SetDoubleValue("LENGTH", length);

            if (Math.Abs(riseoffset) > 0 || Math.Abs(runoffset) > 0)
            {
                // Offsets are clamped only for a positive length. At zero or below they are left
                // as read.
                if (length > 0)
                {
                    // The limit is treated as degrees, since it goes through DegreesToRadians
                    // below. Its absolute value is used so a negative limit still caps the slope.
                    double lengthFactor = Math.Abs(_bmECObject.GetDoubleValue("MAXIMUM_ANGLE_LIMIT"));
                    if (Math.Abs(riseoffset) > 0 && Angle.RadiansToDegrees(Math.Atan2(Math.Abs(riseoffset), length)) > lengthFactor)
                    {
                        // The sign is kept and the size is cut to length·tan(limit). For example,
                        // with length 10, rise offset -8 and a 30° limit, atan(8/10) ≈ 38.7°
                        // exceeds 30°, so the rise offset becomes -10·tan 30° ≈ -5.77.
                        riseoffset = (riseoffset / Math.Abs(riseoffset)) * length * Math.Tan(Angle.DegreesToRadians(lengthFactor));
                        _bmECObject.SetDoubleValue("RISE_OFFSET", riseoffset);
                    }
                    if (Math.Abs(runoffset) > 0 && Angle.RadiansToDegrees(Math.Atan2(Math.Abs(runoffset), length)) > lengthFactor)
                    {
                        runoffset = (runoffset / Math.Abs(runoffset)) * length * Math.Tan(Angle.DegreesToRadians(lengthFactor));
                        _bmECObject.SetDoubleValue("RUN_OFFSET", runoffset);
                    }
                }
            }
            // The calculator may rewrite both offsets for the chosen method. The new values are
            // stored only when it returns true.
            if (TransionOffsetCalculator.Offset(mainwidth, mainheight, runwidth, runheight, method, ref runoffset, ref riseoffset))
            {
                _bmECObject.SetDoubleValue("RUN_OFFSET", runoffset);
                _bmECObject.SetDoubleValue("RISE_OFFSET", riseoffset);
            }
            // The port fields are re-read from _ports after base.Setup. A non-RectangularGasPort
            // entry gives null, which the checks below skip.
            mainPort = _ports[0] as RectangularGasPort;
            if (_ports.Count > 1)
            {
                runPort = _ports[1] as RectangularGasPort;
            }

            DVector3d xAxis = DVector3d.FromXYZ(0, 0, 1);
            if (mainPort != null)
            {
                mainPort.Location = DPoint3d.FromXYZ(0, 0, 0);
                mainPort.Orientation = xAxis;
                mainPort.Direction = DVector3d.FromXYZ(-1, 0, 0);
                mainPort.Width = _bmECObject.GetDoubleValue("MAIN_WIDTH");
                mainPort.Height = _bmECObject.GetDoubleValue("MAIN_HEIGHT");
            }
            // The run port sits at the clamped length, shifted by the run offset in Y and the rise
            // offset in Z, and faces +X. The main port stays at the origin facing -X.
            DPoint3d runLocation = DPoint3d.FromXYZ(length, runoffset, riseoffset);
            DVector3d runAxis = DVector3d.FromXYZ(1, 0, 0);
            if (runPort != null)
            {
                runPort.Location = runLocation;
                runPort.Orientation = xAxis;
                runPort.Direction = runAxis;
                runPort.Width = _bmECObject.GetDoubleValue("RUN_WIDTH");
                runPort.Height = _bmECObject.GetDoubleValue("RUN_HEIGHT");
            }
            // Create port placement points for the ports.
            foreach (RectangularGasPort port in _ports)
            {
                PlacementPoint pp = new PlacementPoint(port);
                pp.IsPort = true;
                _placementPoints.Add(pp);
            }
        }

        /// <summary>
        /// Creates an element representing the insulation of the rectangular transition.
        /// </summary>
        /// <returns></returns>
        public override List<ElementHolder> CreateInsulation()
        {
            List<ElementHolder> outElms = new List<ElementHolder>();
            BMechEndData end1 = new BMechEndData();
            // Each end grows by one insulation thickness per side. A main width of 20 with a
            // thickness of 1 gives 22.
            end1.Width = mainwidth + 2 * _insulationThickness;
            end1.Depth = mainheight + 2 * _insulationThickness;
            end1.Shape = BMdEndShape.Rectangular;

            BMechEndData end2 = new BMechEndData();
            end2.Width = runwidth + 2 * _insulationThickness;
            end2.Depth = runheight + 2 * _insulationThickness;
            end2.Shape = BMdEndShape.Rectangular;
            BMGatheredElement gatheredElement = _app.CreateGatheredElement();
            // The same (0, run offset, rise offset) point as the metal body is passed here, so the
            // insulation follows the same shift.
            gatheredElement.AddSurface(end1, end2, DPoint3d.FromXYZ(0, runoffset, riseoffset), BMdGraphicsType.Insulation, BMdComponentType.Duct, length);
            outElms.Add(gatheredElement.Create());

            SetTypeAndSymbology(ref outElms, BMdGraphicsType.Insulation);
            return outElms;
        }
        /// <summary>
        /// Creates a center line based on its current length in order for connections to be properly calculated.
        /// </summary>
        /// <returns></returns>
        public List<ElementHolder> CreateCenterLine()
        {
            List<ElementHolder> outElms = new List<ElementHolder>();
            // The line joins the two port locations, so with offsets it runs diagonally to the
            // shifted run end.
            if (_ports.Count > 1)
            {
                outElms.Add(_app.CreateLineElement(_ports[0].Location, _ports[1].Location));
            }

            if (outElms != null)
            {
                SetTypeAndSymbology(ref outElms, BMdGraphicsType.CenterLine);
            }
            return outElms;
        }
        /// <summary>
        /// Creates the 3d elements and returns the list of elements created.
        /// </summary>
        /// <returns></returns>
        public override List<ElementHolder> Create3DElements()
        {
            // The surface area is reset before each build so it holds only this body's area.
            surfaceArea = 0.0;
            List<ElementHolder> outElms = new List<ElementHolder>();
            // Setup must run first, because it may change the length and offsets that the loft and
            // ports use.
            Setup();
            BMechEndData end1 = new BMechEndData();
            BMechEndData end2 = new BMechEndData();
            end1.Width = mainwidth;
            end1.Depth = mainheight;
            end1.Shape = BMdEndShape.Rectangular;

            end2.Width = runwidth;
            end2.Depth = runheight;
            end2.Shape = BMdEndShape.Rectangular;
            BMGatheredElement gatheredElement = _app.CreateGatheredElement();
            gatheredElement.isHVAC = true;
            // Lofts from the main-sized end to the run-sized end over the adjusted length.
            gatheredElement.AddSurface(end1, end2, DPoint3d.FromXYZ(0, runoffset, riseoffset), BMdGraphicsType.Metal, BMdComponentType.Duct, length);
            outElms.Add(gatheredElement.Create());
            CalculateOutsideSurfaceArea(gatheredElement.SurfaceArea);
            SetTypeAndSymbology(ref outElms, BMdGraphicsType.Metal);
            if (_insulationThickness != 0)
            {
                List<ElementHolder> insulationElms = CreateInsulation();
                outElms.AddRange(insulationElms);
            }
            outElms.AddRange(CreateHvacEndPreps());
            if (_addcenterline)
            {
                outElms.AddRange(CreateCenterLine());
            }

            return outElms;
        }
    }
}
