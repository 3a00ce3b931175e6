/*
 * Models a straight rectangular duct as an HVAC component with two rectangular gas ports. The
 * constructor creates the main and run ports. Setup reads the size and length properties, writes
 * the overall size and places the ports at the two ends along X. Create3DElements calls Setup,
 * then builds the metal body, optional insulation, end preps and an optional center line from the
 * fields Setup filled. CreateInsulation and CreateCenterLine read those fields and port locations,
 * so their results are current only after Setup has run.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.ComponentLibrary;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    /// <summary>
    /// Customized script class for Rectangular Duct components.
    /// </summary>
    public class RectangularDuct : HvacComponent
    {
        private bool _initialized;
        /// <summary>
        /// Height of Duct
        /// </summary>
        private double height;

        /// <summary>
        /// Width of Duct
        /// </summary>
        private double width;

        /// <summary>
        /// Length of Duct
        /// </summary>
        private double length;

        /// <summary>
        /// End Type
        /// </summary>
        private string endtype;

        /// <summary>
        /// Length of main port connection.
        /// </summary>
        private double mainConnectionLength;

        /// <summary>
        /// Length of run port connection.
        /// </summary>
        private double runConnectionLength;

        /// <summary>
        /// Main Port.
        /// </summary>
        private RectangularGasPort mainPort;

        /// <summary>
        /// Run Port
        /// </summary>
        private RectangularGasPort runPort;

        /// <summary>
        /// Default Constructor
        /// </summary>
        public RectangularDuct()
        {
            _discipline = (ushort)BMdDiscipline.HVAC;
            mainPort = new RectangularGasPort();
            mainPort.ID = 1;
            mainPort.Name = "MAIN_PORT";
            runPort = new RectangularGasPort();
            runPort.ID = 2;
            runPort.Name = "RUN_PORT";
            // Order matters here: Setup and CreateCenterLine treat _ports[0] as the main port and
            // _ports[1] as the run port, so the main port must be added first.
            _ports.Add(mainPort);
            _ports.Add(runPort);
        }

        /// <summary>
        /// Populate properties and perform calculations.
        /// </summary>
        public override void Setup()
        {
            double Epsilon = 0.001;
            if (!_initialized)
            {
                _initialized = true;
            }

            base.Setup();
            // Re-reads the port fields from _ports after base.Setup. The as cast yields null for
            // an entry that is not a RectangularGasPort, which the null checks below allow for.
            // _ports must hold at least one entry or indexing throws.
            mainPort = _ports[0] as RectangularGasPort;
            if (_ports.Count > 1)
            {
                runPort = _ports[1] as RectangularGasPort;
            }
            height = _bmECObject.GetDoubleValue("MAIN_HEIGHT");
            width = _bmECObject.GetDoubleValue("MAIN_WIDTH");
            length = _bmECObject.GetDoubleValue("LENGTH");

            // A zero or negative LENGTH is raised to 0.001 so the run port never lands on the main
            // port at the origin.
            if (length < Epsilon)
            {
                length = Epsilon;
            }
            endtype = _bmECObject.GetStringValue("END_TYPE");
            mainConnectionLength = _bmECObject.GetDoubleValue("MAIN_CONNECTION_LENGTH");
            runConnectionLength = _bmECObject.GetDoubleValue("RUN_CONNECTION_LENGTH");

            // The overall size adds one wall on each side. For example, a width of 12 with a wall
            // of 0.5 gives a TOTAL_WIDTH of 13.
            double wallThickness = GetWallThickness();
            _bmECObject.SetDoubleValue("TOTAL_WIDTH", width + 2 * wallThickness);
            _bmECObject.SetDoubleValue("TOTAL_HEIGHT", height + 2 * wallThickness);
            // Holds the Z unit vector, which both ports share as their orientation.
            DVector3d xAxis = DVector3d.FromXYZ(0, 0, 1);
            
            if (mainPort != null)
            {
                // The main port sits at the origin and faces -X. The run port sits at (length, 0,
                // 0) and faces +X, so a length of 60 puts it at (60, 0, 0).
                mainPort.Location = DPoint3d.FromXYZ(0, 0, 0);
                mainPort.Orientation = xAxis;
                mainPort.Direction = DVector3d.FromXYZ(-1, 0, 0);
                mainPort.Width = width;
                mainPort.Height = height;
            }
            if (runPort != null)
            {
                runPort.Location = DPoint3d.FromXYZ(length, 0, 0);
                runPort.Orientation = xAxis;
                runPort.Direction = DVector3d.FromXYZ(1, 0, 0);
                runPort.Width = width;
                runPort.Height = height;
            }

            // Create port placement points for the ports.
            int numberOfPorts = 2;
            // The post-increment lets indexes 0 and 1 through, so only the first two ports get
            // placement points even if _ports holds more.
            int index = 0;
            // Every entry in _ports must be a RectangularGasPort, or the loop's implicit cast
            // throws InvalidCastException.
            foreach (RectangularGasPort port in _ports)
            {
                if (index++ < numberOfPorts)
                {
                    PlacementPoint pp = new PlacementPoint(port);
                    pp.IsPort = true;
                    _placementPoints.Add(pp);
                }
            }

            CalculateOperatingConditions();
        }

        public void CalculateOperatingConditions()
        {
            double diameter = 0.0;
            double Epsilon = 0.001;
            // When either dimension is 0.001 or less, EQUIVALENT_DIAMETER is not written and keeps
            // its previous value.
            if (width > Epsilon && height > Epsilon)
            {
                // Uses the rectangular-duct equivalent-diameter formula 1.3·(w·h)^0.625 /
                // (w+h)^0.25. For 12 by 8: 1.3·96^0.625 ≈ 22.53 and 20^0.25 ≈ 2.115, which gives
                // about 10.65.
                double d1 = 1.3 * Math.Pow(width * height, 0.625);
                double d2 = Math.Pow(width + height, 0.25);
                diameter = d1 / d2;
                _bmECObject.SetDoubleValue("EQUIVALENT_DIAMETER", Math.Round(diameter, 2));
            }
        }
        /// <summary>
        /// Creates an element representing the insulation of the rectangular duct.
        /// </summary>
        /// <returns></returns>
        public override List<ElementHolder> CreateInsulation()
        {
            List<ElementHolder> outElms = new List<ElementHolder>();
            BMechEndData end = new BMechEndData();
            // The insulation profile grows by one thickness on each side. A width of 12 with an
            // insulation thickness of 1 gives 14. The same profile is used at both ends over the
            // full length.
            end.Width = width + 2 * _insulationThickness;
            end.Depth = height + 2 * _insulationThickness;
            end.Shape = BMdEndShape.Rectangular;
            BMGatheredElement gatheredElement = _app.CreateGatheredElement();
            gatheredElement.AddSurface(end, end, DPoint3d.FromXYZ(0, 0, 0), BMdGraphicsType.Insulation, BMdComponentType.Duct, length);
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
            // Draws a line from the main port location to the run port location. With fewer than
            // two ports the list stays empty.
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
            // The surface area is reset first so it does not carry over from an earlier build.
            surfaceArea = 0.0;
            List<ElementHolder> outElms = new List<ElementHolder>();
            // Setup runs first so the sizes, length and port positions used below come from the
            // current properties.
            Setup();

            BMechEndData end = new BMechEndData();
            end.Width = width;
            end.Depth = height;
            end.Shape = BMdEndShape.Rectangular;
            BMGatheredElement gatheredElement = _app.CreateGatheredElement();
            gatheredElement.isHVAC = true;
            gatheredElement.AddSurface(end, end, DPoint3d.FromXYZ(0, 0, 0), BMdGraphicsType.Metal, BMdComponentType.Duct, length);
            outElms.Add(gatheredElement.Create());
            // The area is taken from the metal body only, before insulation is added.
            CalculateOutsideSurfaceArea(gatheredElement.SurfaceArea);
            SetTypeAndSymbology(ref outElms, BMdGraphicsType.Metal);

            // Insulation is built only for a nonzero thickness, and it is appended after the metal
            // element.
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
