/*
 * Models a straight oval duct of constant section, with two oval ports facing -x at the origin and
 * +x at x = length, joined by a lofted body of width by height. Setup reads the size and length
 * from the property object, keeps height from equalling width and enforces a minimum length. It
 * also writes the total outer sizes and an equivalent diameter back to the property object, places
 * the ports and their placement points, and may rewrite the device type code. Create3DElements
 * calls Setup on every build and then returns the body, optional insulation, the end preparations
 * and, if _addcenterline is set, the center line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bentley.Geometry;
using Bentley.Building.Mechanical.Components;


namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    /// <summary>
    /// Create Oval duct
    /// </summary>
    public class OvalDuct : HvacComponent
    {
        bool _initialized = false;
        double height;
        double width;
        double length;
        string endtype;
        double mainConnectionLength;
        double runConnectionLength;
        /// <summary>
        /// Minimum drawn length, set to 0.5 in the constructor; Setup raises shorter lengths to it
        /// but leaves the stored LENGTH property unchanged.
        /// </summary>
        private double m_lengthLowLimit;
        OvalGasPort mainPort;
        OvalGasPort runPort;

        //Constructor
        public OvalDuct()
        {
            _discipline = (ushort)BMdDiscipline.Mechanical;
            m_lengthLowLimit = 0.5;
            // Main is added to _ports first because Setup reads _ports[0] as main and _ports[1] as
            // run.
            mainPort = new OvalGasPort();
            runPort = new OvalGasPort();
            //Set the ID's of the ports correctly
            mainPort.ID = 1;
            mainPort.Name = "MAIN_PORT";
            runPort.ID = 2;
            runPort.Name = "RUN_PORT";

            //Add the ports to the port list
            _ports.Add(mainPort);
            _ports.Add(runPort);
        }

        #region UpdateModel methods

        /// <summary>
        /// Gets the variables bound to the properties table of an instantiated element, ensures minimum length, and calculates the wall thickness
        /// </summary>
        public override void Setup()
        {
            if (!_initialized)
            {
                _initialized = true;
            }

            base.Setup();
            
            mainPort = _ports[0] as OvalGasPort;
            if (_ports.Count > 1)
            {
                runPort = _ports[1] as OvalGasPort;
            }

            height = _bmECObject.GetDoubleValue(HvacProperties.MAIN_HEIGHT);
            width = _bmECObject.GetDoubleValue(HvacProperties.MAIN_WIDTH);
            // A height within 0.001 of width is pulled down to width - 0.001 and saved, so the
            // section is never a circle; width 10 with height 10.0005 becomes height 9.999.
            if (Math.Abs(height - width) < 0.001)
            {
                height = width - 0.001;
                _bmECObject.SetDoubleValue(HvacProperties.MAIN_HEIGHT, height);
            }
            length = _bmECObject.GetDoubleValue(HvacProperties.LENGTH);
            if (length < m_lengthLowLimit)
            {
                length = m_lengthLowLimit;
            }

            endtype = _bmECObject.GetStringValue("END_TYPE");
            mainConnectionLength = _bmECObject.GetDoubleValue(HvacProperties.MAIN_CONNECTION_LENGTH);
            runConnectionLength = _bmECObject.GetDoubleValue(HvacProperties.RUN_CONNECTION_LENGTH);
            // Outer sizes add the wall on both sides: a width of 10 with a wall of 0.5 stores
            // TOTAL_WIDTH 11.
            double wallThickness = this.GetWallThickness();
            _bmECObject.SetDoubleValue("TOTAL_WIDTH",width + 2 * wallThickness);
            _bmECObject.SetDoubleValue("TOTAL_HEIGHT", height + 2 * wallThickness);
            //Set the ports
            DVector3d Zaxis = DVector3d.FromXYZ(0.0, 0.0, 1.0);

            if (mainPort != null) 
            {
                mainPort.Location = DPoint3d.FromXYZ(0.0, 0.0, 0.0);
                mainPort.Orientation = Zaxis;
                mainPort.Direction = DVector3d.FromXYZ(-1.0, 0.0, 0.0);
                mainPort.Width = width;
                mainPort.Height = height;
            }
            if (runPort != null)
            {
                // The run end sits at the adjusted length, so a stored length of 0.2 puts it at x
                // = 0.5.
                runPort.Location = DPoint3d.FromXYZ(length, 0.0, 0.0);
                runPort.Orientation = Zaxis;
                runPort.Direction = DVector3d.FromXYZ(1.0, 0.0, 0.0);
                runPort.Width = width;
                runPort.Height = height;
            }

            // Only the first two entries of _ports receive placement points, however many the list
            // holds.
            int numPorts = 2;
            int ix = 0;
            foreach (OvalGasPort port in _ports)
            {
                if (ix++ < numPorts)
                {
                    PlacementPoint placementPoint = new PlacementPoint(port);
                    placementPoint.IsPort = true;
                    _placementPoints.Add(placementPoint);
                }
            }
            // Called after width and height are final, so the equivalent diameter uses the
            // adjusted height.
            this.CalculateOperatingConditions();

            string manufacturer = this.GetPropertyAsString(HvacProperties.MANUFACTURER);
            // The device code is rewritten only for imperial units and one specific manufacturer
            // name; the single & evaluates both conditions.
            if (this.imperialFlag == true & manufacturer == "Lindab")
            {
                string device_type_code = _bmECObject.GetStringValue(HvacProperties.DEVICE_TYPE_CODE);

                if (device_type_code != "")
                {
                    // Keeps the text before the first dash and appends width, height and the
                    // length rounded up; "ABC-1-2" with width 10, height 6 and length 12.3 becomes
                    // "ABC-10-6-13".
                    string[] parts = device_type_code.Split('-');
                    if (parts.Length > 0)
                    {
                        double lengthUp = Math.Ceiling(length);
                        int lengthValue = (int) lengthUp;
                        _bmECObject.SetStringValue(HvacProperties.DEVICE_TYPE_CODE, parts[0] + "-" + width.ToString() + "-" +
                            height.ToString() + "-" + lengthValue.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Calculates operating conditions for equivalent diameter for ductwork
        /// </summary>
        public void CalculateOperatingConditions()
        {
            // calculate equivalent diameter used in Reynold's number conversion from:
            // http://www.engineeringtoolbox.com/equivalent-diameter-d_175.html
            double diameterEquivalent = 0.0;
            double TOLERANCE = 0.001;
            double dminor;
            double dmajor;

            // The sides are ordered so dminor is the smaller one, which makes the result the same
            // for a wide or a tall oval.
            dminor = this.height;
            dmajor = this.width;

            if (dminor > dmajor)
            {
                dminor = this.width;
                dmajor = this.height;
            }

            // Skipped when either side is at or below 0.001, leaving the stored value untouched.
            // Otherwise it computes 1.55 A^0.625 / P^0.25, where A is the area of a rectangle with
            // semicircular ends and P is its perimeter. Height 4 and width 8 give A ≈ 28.57 and P
            // ≈ 20.57, and 5.91 is stored after rounding to two places.
            if (dminor > TOLERANCE && dmajor > TOLERANCE)
            {
                double temp1 = Math.PI * dminor * dminor * 0.25 + dminor * (dmajor - dminor);
                double temp3 = Math.Pow(temp1, 0.625);
                double temp4 = Math.PI * dminor + 2 * (dmajor - dminor);
                double temp5 = Math.Pow(temp4, 0.25);

                diameterEquivalent = 1.55 * temp3 / temp5;
                _bmECObject.SetDoubleValue(HvacProperties.EQUIVALENT_DIAMETER, Math.Round(diameterEquivalent,2)); 
            }
            return;
        }

        /// <summary>
        /// Guards on the port count, so a single-port instance yields an empty list that still
        /// passes through symbology.
        /// </summary>
        public List<ElementHolder> CreateCenterLine()
        {
            List<ElementHolder> centerLines = new List<ElementHolder>();
            //Multi-decision points might not have more than 1 port
            if (_ports.Count > 1)
                centerLines.Add(this._app.CreateLineElement(_ports[0].Location, _ports[1].Location));

            if (centerLines != null)
                this.SetTypeAndSymbology(ref centerLines, BMdGraphicsType.Build);

            return centerLines;
        }

        /// <summary>
        /// The shell keeps the body's length, with each side enlarged by twice the thickness: a 10
        /// by 6 duct with a thickness of 1 gives a 12 by 8 section.
        /// </summary>
        public override List<ElementHolder> CreateInsulation()
        {
            List<ElementHolder> elements = new List<ElementHolder>();
            //Add start cutback surfaces.
            BMechEndData endDataList = new BMechEndData();
            endDataList.Width = width + (2 * this._insulationThickness);
            endDataList.Depth = height + (2 * this._insulationThickness);
            endDataList.Shape = BMdEndShape.eBrick;
            BMGatheredElement surface = this._app.CreateGatheredElement();
            surface.AddSurface(endDataList, endDataList, DPoint3d.FromXYZ(0, 0, 0), BMdGraphicsType.Insulation,
            BMdComponentType.Round, length);

            elements.Add(surface.Create());

            if (elements != null)
                this.SetTypeAndSymbology(ref elements, BMdGraphicsType.Insulation);

            return elements;
        }

        public override List<ElementHolder> Create3DElements()
        {
            surfaceArea = 0;
            //Create the elements.
            List<ElementHolder> elements = new List<ElementHolder>();
            // Setup runs on every build, so each rebuild re-reads the properties and re-applies
            // the length and height limits.
            this.Setup();
            //Add start cutback surfaces.
            BMechEndData endDataList = new BMechEndData();
            endDataList.Width = width;
            endDataList.Depth = height;
            endDataList.Shape = BMdEndShape.eBrick;
            BMGatheredElement surface = this._app.CreateGatheredElement();
            surface.isHVAC = true;
            // Start and end use the same section object, so the loft keeps a constant section
            // along +x.
            surface.AddSurface(endDataList, endDataList, DPoint3d.FromXYZ(0, 0, 0), BMdGraphicsType.Model,
            BMdComponentType.Round, length);

            elements.Add(surface.Create());

            CalculateOutsideSurfaceArea(surface.SurfaceArea);

            if (elements != null)
                this.SetTypeAndSymbology(ref elements, BMdGraphicsType.Model);

            // Insulation is added before the end preparations here, and the center line is added
            // only when _addcenterline is set.
            if (this._insulationThickness != 0.0)
            {
                List<ElementHolder> insulationElements = this.CreateInsulation();
                elements.AddRange(insulationElements);
            }

            elements.AddRange(this.CreateHvacEndPreps());
            if (this._addcenterline)
                elements.AddRange(this.CreateCenterLine());

            return elements;
        }

        #endregion
    }
}
