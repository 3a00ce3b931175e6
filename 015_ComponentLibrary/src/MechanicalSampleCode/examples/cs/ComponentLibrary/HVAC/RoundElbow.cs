/*
 * Builds a plain round HVAC elbow with a main and a run port. Setup reads and clamps the
 * diameters, angle and radius ratio, derives the bend radius, converts the angle field to radians
 * and positions both ports. Create3DElements runs Setup, converts the angle back to degrees and
 * draws the bend, then appends end preparations, the centerline and, for a nonzero insulation
 * thickness, an insulation bend. The angle field changes units between these steps, and
 * CreateInsulation relies on being called after the conversion back to degrees.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;
using Bentley.ECObjects.Instance;
namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    /// <summary>
    /// Defines a Generic Round Elbow
    /// </summary>
    public class RoundElbow : HvacComponent
    {
        private bool _initialized;
        private double maindiameter;
        private double rundiameter;
        /// <summary>
        /// Holds degrees when read, radians after Setup, and degrees again once Create3DElements
        /// has passed its conversion.
        /// </summary>
        private double angle;
        private double radius;
        private double radtodia;
        /// <summary>
        /// Checked by Create3DElements to decide whether to run Setup; Setup sets it to false.
        /// </summary>
        private bool creatingInsulation;
        // Declare Ports
        protected RoundGasPort mainPort;
        protected RoundGasPort runPort;
        // constructor
        public RoundElbow()
            :base()
        {
            _discipline = 0;

            mainPort = new RoundGasPort();
            mainPort.ID = 1;
            mainPort.Name = "MAIN_PORT";

            runPort = new RoundGasPort();
            runPort.ID = 2;
            runPort.Name = "RUN_PORT";

            _ports.Add(mainPort);
            _ports.Add(runPort);
        }
        /// <summary>
        /// Validates the Property Value
        /// </summary>
        public void ValidateProperties()
        {
            double ang_min = 15;
            double ang_max = 90;
            // The minimum diameter here is the plain value 1, with no unit conversion.
            double dia_min = 1;

            // Angle must be at least ang_min
            if (angle < ang_min)
            {
                angle = ang_min;
                _bmECObject.SetDoubleValue("ANGLE", angle);
            }
            // Angle must not be greater than 90 deg
            else if (this.angle > ang_max)
            {
                this.angle = ang_max;
                _bmECObject.SetDoubleValue("ANGLE", angle);
            }
            // Round duct Diameter must be at least 1
            if (maindiameter < dia_min)
            {
                maindiameter = dia_min;
                _bmECObject.SetDoubleValue("MAIN_DIAMETER", maindiameter);
            }
            // The run diameter always follows the main diameter.
            if (rundiameter != maindiameter)
            {
                rundiameter = maindiameter;
                _bmECObject.SetDoubleValue("RUN_DIAMETER", rundiameter);
            }

            // The radius-to-diameter ratio is kept between 1 and 6.
            if (radtodia < 1)
            {
                radtodia = 1;
                _bmECObject.SetDoubleValue("RADIUS_TO_DIAMETER", radtodia);
            }
            if (radtodia > 6)
            {
                radtodia = 6;
                _bmECObject.SetDoubleValue("RADIUS_TO_DIAMETER", radtodia);
            }

        }


        public override void Setup()
        {
            if (!_initialized)
            {
                _initialized = true;
            }

            base.Setup();
            // Ports are re-read by position, and the run lookup is guarded by the list count.
            mainPort = _ports[0] as RoundGasPort;
            if (_ports.Count > 1)
            {
                runPort = _ports[1] as RoundGasPort;
            }
            maindiameter = _bmECObject.GetDoubleValue("MAIN_DIAMETER");
            rundiameter = _bmECObject.GetDoubleValue("RUN_DIAMETER");
            angle = _bmECObject.GetDoubleValue("ANGLE");
            radtodia = _bmECObject.GetDoubleValue("RADIUS_TO_DIAMETER");
            ValidateProperties();

            string type = GetPropertyAsString("COMPONENT_TYPE", false);
            type = type.ToLower();

            //Determine Radius based on if the component is doublewall or singlewall
            if (type.Contains("doublewall"))
            {
                // For doublewall types the radius is measured to the outer insulation: main 12,
                // insulation 1 and ratio 1 give 14 instead of 12.
                radius = (maindiameter + 2 * _insulationThickness) * radtodia;
            }
            else
            {
                radius = maindiameter * radtodia;
            }

            //Set radius as a property
            _bmECObject.SetDoubleValue("RADIUS", radius);

            // From here on the angle is in radians (45 becomes about 0.7854); Create3DElements
            // multiplies it back before drawing.
            angle *= Math.PI / 180;

            creatingInsulation = false;

            DVector3d oriVector = DVector3d.FromXYZ(0, 0, 1);

            if (mainPort != null)
            {
                mainPort.Location = DPoint3d.FromXYZ(0, 0, 0);
                mainPort.Orientation = oriVector;
                mainPort.Direction = DVector3d.FromXYZ(-1, 0, 0);
                mainPort.Diameter = maindiameter;
            }

            if (runPort != null)
            {
                BMCursor newcursor = new BMCursor();
                newcursor.Rotate(BMdCursorDirection.kAxis2, -angle);
                DVector3d x_axis = newcursor.Orientation.GetColumn(0);
                oriVector = newcursor.Orientation.GetColumn(2);

                oriVector.NormalizeInPlace();
                x_axis.NormalizeInPlace();

                // The run port lies on the arc around (0, 0, radius): main 12, ratio 1 and angle
                // 45 put it at about (8.49, 0, 3.51).
                runPort.Location = DPoint3d.FromXYZ(radius * Math.Sin(angle), 0, (-radius * Math.Cos(angle) + radius));
                runPort.Orientation = oriVector;
                runPort.Direction = x_axis;
                runPort.Diameter = rundiameter;
            }

            // Each port gets a placement point flagged as a port.
            foreach (RoundGasPort port in _ports)
            {
                PlacementPoint plPt = new PlacementPoint(port);
                plPt.IsPort = true;
                _placementPoints.Add(plPt);
            }

        }

        /// <summary>
        /// Draws a centerline arc through the main and run ports, with the point one radius above
        /// the main port as the middle argument; Setup must have placed the ports first.
        /// </summary>
        public List<ElementHolder> CreateCenterLine()
        {
            List<ElementHolder> cl_elements = new List<ElementHolder>();
            DPoint3d midPoint;
            DPoint3d xyz = mainPort.Location;

            midPoint = DPoint3d.FromXYZ(xyz.X, mainPort.Location.Y, mainPort.Location.Z + radius);
            cl_elements.Add(_app.CreateArcElement(mainPort.Location, midPoint, runPort.Location));

            if (cl_elements != null)
            {
                SetTypeAndSymbology(ref cl_elements, BMdGraphicsType.kCenterLine);
            }
            return cl_elements;
        }
        /// <summary>
        /// Draws a single bend with a diameter of main plus twice the insulation, using the current
        /// angle field, which is in degrees only when called after the conversion in
        /// Create3DElements.
        /// </summary>
        public override List<ElementHolder> CreateInsulation()
        {
            List<ElementHolder> i_elements = new List<ElementHolder>();
            //Draw the ducts
            BMechEndData endData = new BMechEndData();
            endData.Width = maindiameter + (this._insulationThickness * 2);
            endData.Depth = endData.Width;
            endData.Shape = BMdEndShape.kRound;
            BMGatheredElement insulationObject = _app.CreateGatheredElement();
            insulationObject.Cursor.Initialize();
            insulationObject.Cursor.Location = DPoint3d.Zero;
            insulationObject.AddRadiusBend(endData, radius, angle, DPoint3d.FromXYZ(0, -1, 0), BMdComponentType.kDuct, BMdGraphicsType.kInsulation);
            i_elements.Add(insulationObject.Create());
            if (i_elements != null)
            {
                SetTypeAndSymbology(ref i_elements, BMdGraphicsType.kInsulation);
            }
            return i_elements;
        }
        public override List<ElementHolder> Create3DElements()
        {
            this.surfaceArea = 0;
            List<ElementHolder> eh = new List<ElementHolder>();
            // Setup runs while creatingInsulation is false, re-reading ANGLE in degrees and
            // converting it to radians; the conversion below assumes this just happened, or it
            // would scale a degree value again.
            if (!creatingInsulation)
            {
                Setup();
            }
            BMechEndData endData = new BMechEndData();
            endData.Width = maindiameter;
            endData.Depth = endData.Width;
            endData.Shape = BMdEndShape.kRound;
            BMGatheredElement ductObject = _app.CreateGatheredElement();
            ductObject.isHVAC = true;
            ductObject.Cursor.Initialize();
            ductObject.Cursor.Location = DPoint3d.Zero;
            // Converts the radian angle from Setup back to degrees for AddRadiusBend, so 0.7854
            // returns to 45.
            angle *= 180 / Math.PI;
            ductObject.AddRadiusBend(endData, radius, angle, DPoint3d.FromXYZ(0, -1, 0), BMdComponentType.kDuct, BMdGraphicsType.kLinear);
            eh.Add(ductObject.Create());

            SetTypeAndSymbology(ref eh, BMdGraphicsType.kLinear);

            // Surface area comes from the duct bend only; the insulation bend does not add to it.
            CalculateOutsideSurfaceArea(ductObject.SurfaceArea);
            eh.AddRange(CreateHvacEndPreps());
            eh.AddRange(CreateCenterLine());
            if (this._insulationThickness != 0)
            {
                eh.AddRange(CreateInsulation());
            }
            return eh;
        }

    }
}
