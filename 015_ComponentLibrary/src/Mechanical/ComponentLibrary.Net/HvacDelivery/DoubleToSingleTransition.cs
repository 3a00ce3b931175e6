/*
 * Builds a straight reducing duct fitting with two round ports: a main end at the origin facing -x
 * and a run end at x = length facing +x. Setup reads the length and the two diameters from the
 * component's property object and replaces any non-positive value with 1.0 through
 * ValidateProperties. It then positions and sizes the ports and registers a placement point for
 * each entry in _ports. Create3DElements calls Setup first and then builds, in order, the lofted
 * body, the end preparations, the center line and, when the insulation thickness is nonzero, an
 * insulation shell. CreateCenterLine and CreateInsulation rely on the port and size fields that
 * Setup fills.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bentley.Geometry;
using Bentley.Building.Mechanical.Components;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    public class DoubleToSingleTransition : HvacComponent
    {
        bool _initialized  = false;
        double length;
        double maindiameter;
        double rundiameter;
        /// <summary>
        /// Sideways and vertical displacement of the run end from the main axis; Setup sets both to
        /// zero, so the run end stays centred on the x axis.
        /// </summary>
        double runoffset;
        double riseoffset;
        /// <summary>
        /// While false, Create3DElements re-runs Setup before building geometry; Setup itself
        /// resets it to false.
        /// </summary>
        bool creatingInsulation;
        double mainConnectionLength;
        double runConnectionLength;
        /// <summary>
        /// Created in the constructor but reassigned from _ports in Setup, so the geometry methods
        /// work with the list's entries.
        /// </summary>
        protected RoundGasPort mainPort;
        protected RoundGasPort runPort;

        public DoubleToSingleTransition()
        {
            _discipline = (ushort)BMdDiscipline.Mechanical;
            // IDs 1 and 2 and the add order matter: Setup reads _ports[0] as the main port and
            // _ports[1] as the run port.
            mainPort = new RoundGasPort();
            mainPort.ID = 1;
            mainPort.Name = "MAIN_PORT";
            runPort = new RoundGasPort();
            runPort.ID = 2;
            runPort.Name = "RUN_PORT";

            //Add the ports to the port list
            _ports.Add(mainPort);
            _ports.Add(runPort);
        }

        /// <summary>
        /// Replaces a zero or negative length or diameter with 1.0 and writes that value back to
        /// the property object, so the stored value matches what is drawn; a length of -2 becomes
        /// 1.0 in both places. Positive values are left as read.
        /// </summary>
        public void ValidateProperties()
        {
            if (length <= 0.0)
            {
                length = 1.0;
                _bmECObject.SetDoubleValue(HvacProperties.LENGTH, length);
            }
            if (maindiameter <= 0.0)
            {
                maindiameter = 1.0;
                _bmECObject.SetDoubleValue(HvacProperties.MAIN_DIAMETER, maindiameter);
            }
            if (rundiameter <= 0.0)
            {
                rundiameter = 1.0;
                _bmECObject.SetDoubleValue(HvacProperties.RUN_DIAMETER, rundiameter);
            }
        }

        #region UpdateModel methods

        public override void Setup()
        {
            if (!_initialized)
            {
                _initialized = true;
            }

            // Ports are re-read after base.Setup; if the list holds only one port, runPort keeps
            // its previous reference.
            base.Setup();
            //Get run and main ports
            mainPort = _ports[0] as RoundGasPort;
            if (_ports.Count > 1)
            {
                runPort = _ports[1] as RoundGasPort;
            }
            
            // The values must be in the fields before ValidateProperties runs, because it only
            // corrects what is already stored there.
            length = _bmECObject.GetDoubleValue(HvacProperties.LENGTH);
            maindiameter = _bmECObject.GetDoubleValue(HvacProperties.MAIN_DIAMETER);
            rundiameter = _bmECObject.GetDoubleValue(HvacProperties.RUN_DIAMETER);
            runoffset = 0;
            riseoffset = 0;
            mainConnectionLength = _bmECObject.GetDoubleValue(HvacProperties.MAIN_CONNECTION_LENGTH);
            runConnectionLength = _bmECObject.GetDoubleValue(HvacProperties.RUN_CONNECTION_LENGTH);
            string coupling = "CONCENTRIC";
            coupling = coupling.ToUpper();

            string manufacturer = this.GetPropertyAsString(HvacProperties.MANUFACTURER);

            ValidateProperties();

            creatingInsulation = false;
            DVector3d Zaxis = DVector3d.FromXYZ(0.0, 0.0, 1.0);
            if (mainPort != null)
            {
                // The main port's location is not set here; only the device-code branch below
                // moves it.
                mainPort.Orientation = Zaxis;
                mainPort.Direction = DVector3d.FromXYZ(-1.0, 0.0, 0.0);
                mainPort.Diameter = maindiameter;
            }
            if (runPort != null)
            {
                // The run end sits length units along +x, so a length of 10 with zero offsets puts
                // it at (10, 0, 0).
                runPort.Location = DPoint3d.FromXYZ(length, runoffset, riseoffset);
                runPort.Orientation = Zaxis;
                runPort.Direction = DVector3d.FromXYZ(1.0, 0.0, 0.0);
                runPort.Diameter = rundiameter;
            }
            // Only when a manufacturer is set and the device type code contains RCKFU does the
            // inherited flag get set and the main port move back along -x by its end preparation
            // length. With an end preparation of 2 and a length of 10, the center line then spans
            // x = -2 to x = 10.
            if (manufacturer != "")
            {
                string device_type_code = GetPropertyAsString(HvacProperties.DEVICE_TYPE_CODE);
                if (device_type_code.Contains("RCKFU"))
                {
                    LindabFemaleFlag = true;
                    mainPort.Location = DPoint3d.FromXYZ(-mainPort.EndPreparationLength, 0, 0);
                }
            }
            PlacementPoint placementPoint;
            // Each entry in _ports, not just the two port fields, gets a placement point marked as
            // a port.
            foreach (RoundGasPort port in _ports)
            {
                placementPoint = new PlacementPoint(port);
                placementPoint.IsPort = true;
                _placementPoints.Add(placementPoint);
            }
        }

        /// <summary>
        /// Draws one line from the main port to the run port, so Setup must already have set both
        /// ports; the line is tagged as Build graphics.
        /// </summary>
        public List<ElementHolder> CreateCenterLine()
        {
            List<ElementHolder> centerLines = new List<ElementHolder>();
            centerLines.Add(this._app.CreateLineElement(mainPort.Location, runPort.Location));

            if (centerLines != null)
                this.SetTypeAndSymbology(ref centerLines, BMdGraphicsType.Build);

            return centerLines;
        }
        
        /// <summary>
        /// Builds a shell over the body whose end sections are each diameter plus twice the
        /// insulation thickness; a main diameter of 10 with a thickness of 1 gives a 12 by 12 start
        /// section.
        /// </summary>
        public override List<ElementHolder> CreateInsulation()
        {
            List<ElementHolder> elements = new List<ElementHolder>();
            BMechEndData startEnd = new BMechEndData();
            BMechEndData endEnd = new BMechEndData();
            startEnd.Width = maindiameter + 2 * _insulationThickness;
            startEnd.Depth = startEnd.Width;
            startEnd.Shape = BMdEndShape.rBlock;

            endEnd.Width = rundiameter + 2 * _insulationThickness;
            endEnd.Depth = endEnd.Width;
            endEnd.Shape = BMdEndShape.rBlock;

            BMGatheredElement surface = this._app.CreateGatheredElement();
            if (Math.Abs(runoffset) > 0.0 || Math.Abs(riseoffset) > 0.0)
            {
                surface.IsoLines = 4;
            }
            surface.AddSurface(startEnd, endEnd, DPoint3d.FromXYZ(0, runoffset, riseoffset), BMdGraphicsType.Insulation,
                BMdComponentType.Longitudinal, length);

            elements.Add(surface.Create());

            if (elements != null)
                this.SetTypeAndSymbology(ref elements, BMdGraphicsType.Insulation);

            return elements;
        }

        public override List<ElementHolder> Create3DElements()
        {
            // Reset before CalculateOutsideSurfaceArea is given the area of the newly built body.
            surfaceArea = 0;
            //Create the elements.
            List<ElementHolder> elements = new List<ElementHolder>();
            if (!creatingInsulation)
            {
                this.Setup();
            }
            BMechEndData startEnd = new BMechEndData();
            BMechEndData endEnd = new BMechEndData();
            startEnd.Width = maindiameter;
            startEnd.Depth = startEnd.Width;
            startEnd.Shape = BMdEndShape.rBlock;

            endEnd.Width = rundiameter;
            endEnd.Depth = endEnd.Width;
            endEnd.Shape = BMdEndShape.rBlock;

            BMGatheredElement surface = this._app.CreateGatheredElement();
            surface.isHVAC = true;
            if (Math.Abs(runoffset) > 0.0 || Math.Abs(riseoffset) > 0.0)
            {
                surface.IsoLines = 4;
            }
            // Lofts from the main-diameter section to the run-diameter section over length, with
            // the run end displaced by the two offsets.
            surface.AddSurface(startEnd, endEnd, DPoint3d.FromXYZ(0, runoffset, riseoffset), BMdGraphicsType.Model,
                BMdComponentType.Longitudinal, length);

            elements.Add(surface.Create());

            CalculateOutsideSurfaceArea(surface.SurfaceArea);

            if (elements != null)
                this.SetTypeAndSymbology(ref elements, BMdGraphicsType.Model);

            // Symbology is applied to the body before the end preparations, center line and
            // insulation are appended; each of those methods sets its own graphics type.
            elements.AddRange(this.CreateHvacEndPreps());
            elements.AddRange(this.CreateCenterLine());
            if (_insulationThickness != 0.0)
            {
                elements.AddRange(this.CreateInsulation());
            }

            return elements;
        }
        #endregion
    }
}
