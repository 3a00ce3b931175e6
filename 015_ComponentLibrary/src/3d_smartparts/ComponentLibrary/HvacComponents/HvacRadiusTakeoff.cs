/*
 * Builds a rectangular duct takeoff with radiused corners as a smart part with two rectangular gas
 * ports. Its body is a flat outline projected downward, and it can add end preps, a centerline and
 * insulation. Create3DElements drives the flow. It calls Setup, which reads the dimensions from
 * the EC object, lets ValidateProperties correct them and write them back, and then places the
 * ports. It then traces the outline, projects it by the run height and appends the extras. The
 * dimension fields are state shared by these methods, so Setup must run before any geometry is
 * built. Insulation reruns Create3DElements with creatingInsulation set, which skips Setup so the
 * enlarged run size is kept.
 */
using System;
using System.IO;
using System.Collections.Generic;

using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Common;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    /// <summary>
    /// Class housing Data and functionality for HVAC Radiused component.
    /// </summary>
    public class HvacRadiusTakeoff : HvacComponent
    {
        #region Protected Ports

        /// <summary>
        /// Port 0 sits at the origin and faces -Y; runPort is port 1. Setup fetches both again from
        /// _ports after base.Setup.
        /// </summary>
        protected RectangularGasPort mainPort;
        protected RectangularGasPort runPort;

        #endregion

        #region Class Constructor

        /// <summary>
        /// Default Constructor for Hvac Radiused component.
        /// </summary>
        public HvacRadiusTakeoff()
        {
    		_discipline = 0;
            mainPort = new RectangularGasPort();
            mainPort.ID=1;
            mainPort.Name="MAIN_PORT";
            mainPort.EndPreparation="HVAC_PLAIN_END";
            mainPort.isFixedEndprep=true;
            mainPort.EndPreparationLength=0;
            mainPort.EndPreparationSize=0.0;

            runPort = new RectangularGasPort();
            runPort.ID = 2;
            runPort.Name = "RUN_PORT";

            // Order matters: Setup takes _ports[0] as the main port and _ports[1] as the run port,
            // and Create3DElements fills connectionPoints in this same order.
            _ports.Add(mainPort);
            _ports.Add(runPort);

        }

        #endregion

        #region Public Methods

       /// <summary>
       /// Method to validate the properties read from the ECObject and write corrected values back.
       /// </summary>
        public void ValidateProperties()
        {
            double maxCenterOffset = 0.0;
            // Height and Width of the Main Less than Zero
            if (ductheight <= 0.0)
            {
                // A negative size is replaced by its magnitude, and zero stays zero. Each
                // correction is written back so the stored property matches the value used.
                ductheight = -ductheight;
                _bmECObject.SetDoubleValue("DUCT_HEIGHT", ductheight);
            }
            if (ductwidth <= 0.0)
            {
                ductwidth = -ductwidth;
                _bmECObject.SetDoubleValue("DUCT_WIDTH", ductwidth);
            }

            // Height and Width of run less than zero
            if (runheight <= 0.0)
            {
                runheight = -runheight;
                _bmECObject.SetDoubleValue("RUN_HEIGHT", runheight);
            }

            if (runwidth <= 0.0)
            {
                runwidth = -runwidth;
                 _bmECObject.SetDoubleValue("RUN_WIDTH" ,runwidth);
            }
            if (inlinelength <= 0)
            {
                inlinelength = -inlinelength;
                _bmECObject.SetDoubleValue( "LENGTH" ,inlinelength);
            }
            // radius1 is floored at 0, and radius2 is then capped at radius1 (radius1 2, radius2 5
            // gives radius2 2). radius2 may still be negative, which is why its magnitude is used
            // below.
            if( radius1 < 0.0 )
            {
                radius1 = 0.0;
                _bmECObject.SetDoubleValue("RADIUS1",radius1);
            }

            if (radius2>radius1)
            {
                radius2=radius1;
                 _bmECObject.SetDoubleValue("RADIUS2",radius2);
            }

            // Inline length shorter than the radii
            if (radius1>inlinelength)
            {
                inlinelength =radius1;
                _bmECObject.SetDoubleValue("LENGTH",inlinelength);
            }
            if (Math.Abs(radius2)>inlinelength)
            {
                inlinelength = Math.Abs(radius2);
                _bmECObject.SetDoubleValue("LENGTH", inlinelength);
            }

            // Width Offset and Height Offset
            if (widthOffset == 0)
            {
                mainPortOffset = ductheight/2;
                maxCenterOffset = ductwidth / 2 - runheight / 2;
            }
            else
            {
                mainPortOffset = ductwidth/2;
                maxCenterOffset = ductheight / 2 - runheight / 2;
            }
            // A run taller than the available side forces the allowed offset range to the single
            // value 0.
            if (maxCenterOffset < 0)
                maxCenterOffset = 0.0;
            if (centerOffset < -maxCenterOffset)
            {
                centerOffset = -maxCenterOffset ;
                _bmECObject.SetDoubleValue("CENTER_OFFSET", centerOffset);
            }
            else if (centerOffset > maxCenterOffset)
            {
                centerOffset = maxCenterOffset ;
                _bmECObject.SetDoubleValue("CENTER_OFFSET", centerOffset);
            }
        }

        /// <summary>
        /// Reads the properties of the smart part, validates them and initializes
        /// the port positions and placement points.
        /// </summary>

        public override void Setup()
        {
            if (!this._initialized)
			{
                this._initialized = true;
            }
            // base.Setup runs before the ports are fetched again from _ports; runPort is
            // reassigned only when a second port exists.
            base.Setup();
            this.mainPort = this._ports[0] as RectangularGasPort;
            if (_ports.Count > 1) this.runPort = this._ports[1] as RectangularGasPort;

            //Reading the properties of the ECObject
            ductheight = this._bmECObject.GetDoubleValue("DUCT_HEIGHT");
            ductwidth = this._bmECObject.GetDoubleValue("DUCT_WIDTH");
            runheight = this._bmECObject.GetDoubleValue("RUN_HEIGHT");
            runwidth = this._bmECObject.GetDoubleValue("RUN_WIDTH");
            inlinelength = this._bmECObject.GetDoubleValue("LENGTH");
            widthOffset = this._bmECObject.GetDoubleValue("WIDTH_OFFSET");
            centerOffset = this._bmECObject.GetDoubleValue("CENTER_OFFSET");
            radius1 = this._bmECObject.GetDoubleValue("RADIUS1");
            radius2 = this._bmECObject.GetDoubleValue("RADIUS2");


            // Validating Properties
            ValidateProperties();
            // MAIN_HEIGHT and MAIN_WIDTH mirror the validated duct size.
            this._bmECObject.SetDoubleValue("MAIN_HEIGHT", ductheight);
            this._bmECObject.SetDoubleValue("MAIN_WIDTH", ductwidth);

            creatingInsulation = false;
            DVector3d globalz = DVector3d.FromXYZ(0, 0, 1);

            // Setting up port
            if (mainPort != null)
            {
                // The main port width is runwidth plus radius1, so it includes the flare on the
                // radius1 side of the outline.
                this.mainPort.Location = DPoint3d.FromXYZ(0, 0, 0);
                this.mainPort.Orientation = globalz;
                this.mainPort.Direction = DVector3d.FromXYZ(0, -1, 0);
                this.mainPort.Width = runwidth + radius1;
                this.mainPort.Height = runheight;
                mainPort.isFixedEndprep = true;
                mainPort.EndPreparation = "HVAC_PLAIN_END";
            }
            if (runPort != null)
            {
                // The run port sits mainPortOffset + inlinelength along +Y, shifted in Z by
                // centerOffset. For example, ductheight 10 with widthOffset 0 and length 6 gives y
                // = 11.
                this.runPort.Location = DPoint3d.FromXYZ(0, mainPortOffset + inlinelength, centerOffset);
                this.runPort.Orientation = globalz;
                this.runPort.Direction = DVector3d.FromXYZ(0, 1, 0);
                this.runPort.Width = runwidth;
                this.runPort.Height = runheight;

            }
            // Each port gets a placement point flagged as a port.
            foreach (RectangularGasPort port in this._ports)
            {
                PlacementPoint point = new PlacementPoint(port);
                point.IsPort = true;
                this._placementPoints.Add(point);
            }
        }

        /// <summary>
        /// Method to Create Centerlines
        /// </summary>
        public List<ElementHolder> CreateCenterLine()
        {
            List<ElementHolder> centerLineElements = new List<ElementHolder>();
            // A single straight line joins the two port locations, so Setup must already have
            // placed them.
            centerLineElements.Add(_app.CreateLineElement(mainPort.Location, runPort.Location));
            if ((centerLineElements != null))
            {
                SetTypeAndSymbology(ref centerLineElements, BMdGraphicsType.Centerline);
            }
            return (centerLineElements);
        }

        /// <summary>
        /// Method to Create Insulation
        /// </summary>
        public override List<ElementHolder> CreateInsulation()
        {
            List<ElementHolder> insulationElements = new List<ElementHolder>();
            // Each run dimension grows by twice the thickness (10 with thickness 1 gives 12). With
            // creatingInsulation set, Create3DElements skips Setup, so these sizes are kept, and
            // it adds no end preps, centerline or further insulation.
            runheight = runheight + 2.0 * _insulationThickness;
            runwidth = runwidth + 2.0 * _insulationThickness;
            creatingInsulation = true;
            insulationElements.AddRange(Create3DElements());
            creatingInsulation = false;
            if ((insulationElements != null))
            {
                SetTypeAndSymbology(ref insulationElements, BMdGraphicsType.Insulation);
            }
            // The thickness is cleared after use.
            _insulationThickness = 0.0;
            return (insulationElements);
        }

        /// <summary>
        /// Method to Create Surfaces
        /// </summary>
        public override List<ElementHolder> Create3DElements()
        {
            // The area is reset before CalculateOutsideSurfaceArea accumulates the body area.
            surfaceArea = 0.0;
            List<ElementHolder> cgElements = new List<ElementHolder>();
            List<ElementHolder> elements = new List<ElementHolder>();
            if (!creatingInsulation)
            {
                Setup();
            }

            // temp is the Z of the top face, half the run height above centerOffset. Projecting by
            // runheight in -Z then centres the body on centerOffset.
            double temp = runheight / 2.0 + centerOffset;
            List<DPoint3d> points = new List<DPoint3d>();
            // The points trace the outline; in each arc triple the middle point lies one radius
            // from both ends. For example, runwidth 10, mainPortOffset 5 and radius1 2 give p3
            // (7,5), p4 (7,7) and p5 (5,7).
            points.Add(DPoint3d.FromXYZ(-(runwidth / 2), mainPortOffset + Math.Abs(radius2), temp));
            points.Add(DPoint3d.FromXYZ(-(runwidth / 2) + radius2, mainPortOffset + Math.Abs(radius2), temp));
            points.Add(DPoint3d.FromXYZ(-(runwidth / 2) + radius2, mainPortOffset, temp));
            points.Add(DPoint3d.FromXYZ(runwidth / 2 + radius1, mainPortOffset, temp));
            points.Add(DPoint3d.FromXYZ(runwidth / 2 + radius1, mainPortOffset + radius1, temp));
            points.Add(DPoint3d.FromXYZ(runwidth / 2 , mainPortOffset + radius1, temp));
            points.Add(DPoint3d.FromXYZ(runwidth / 2, mainPortOffset + inlinelength, temp));
            points.Add(DPoint3d.FromXYZ(-(runwidth / 2), mainPortOffset + inlinelength, temp));

            // With radius2 zero, points 0 and 2 coincide, so the arc is dropped and the outline
            // stays closed.
            if (radius2 != 0)
            {
                elements.Add(_app.CreateArcElement(points[0], points[1], points[2]));
            }
            elements.Add(_app.CreateLineElement(points[2], points[3]));
            // With radius1 zero, point 3 lies at x = runwidth/2, and a straight line replaces the
            // arc and its following segment.
            if (radius1 != 0)
            {
                elements.Add(_app.CreateArcElement(points[3], points[4], points[5]));
                elements.Add(_app.CreateLineElement(points[5], points[6]));
            }
            else
            {
                elements.Add(_app.CreateLineElement(points[3], points[6]));
            }
            elements.Add(_app.CreateLineElement(points[6], points[7]));
            elements.Add(_app.CreateLineElement(points[7], points[0]));
            ElementHolder complexCurve = _app.CreateComplexShapeElement(elements.ToArray(), 0);

            BMGatheredElement surface = _app.CreateGatheredElement();
            surface.isHVAC = true;
            // Gets one location per port in _ports order, main port then run port, for the face
            // removal at each connection.
            DPoint3d[] connectionPoints = new DPoint3d[2];
            int i = 0;
            foreach (RectangularGasPort prts in this._ports)
            {
                connectionPoints[i++] = prts.Location;
            }
            DPoint3d extrudeDirection =DPoint3d.FromXYZ(0,0,-1);
            surface.AddProjectedSurfaceWithFaceRemoval(complexCurve, connectionPoints, BMdGraphicsType.Body, BMdComponentType.Run, runheight, extrudeDirection);
            cgElements.Add(surface.Create());
            CalculateOutsideSurfaceArea(surface.SurfaceArea);
            SetTypeAndSymbology(ref cgElements, BMdGraphicsType.Body);
            // End preps, centerline and insulation are added only for the main body, never inside
            // the insulation pass.
            if (!creatingInsulation) cgElements.AddRange(CreateHvacEndPreps());
            if (!creatingInsulation && _addcenterline) cgElements.AddRange(CreateCenterLine());
            if (!creatingInsulation && _insulationThickness != 0) cgElements.AddRange(CreateInsulation());
            return (cgElements);
        }

        #endregion

        #region Class Data Members

        /// <summary>
        /// Flag to indicate whether the class has been initialized first time or not
        /// </summary>
        private bool _initialized=false;

        /// <summary>
        /// Ductheight
        /// </summary>
        private double ductheight;

        /// <summary>
        /// Ductwidth
        /// </summary>
        private double ductwidth;   

        //     Run Height and Width
        /// <summary>
        /// Runheight
        /// </summary>
        private double runheight;

        /// <summary>
        /// Runwidth
        /// </summary>
        private double runwidth;

        /// <summary>
        /// inlinelength
        /// </summary>
        private double inlinelength;
        /// <summary>
        /// radius1 shapes the corner on the +X side; radius2, capped at radius1, shapes the corner
        /// on the -X side.
        /// </summary>
        private double radius1;
        private double radius2;


        /// <summary>
        /// Flag to indicate whether insulation is being created
        /// </summary>
        private bool creatingInsulation;

        /// <summary>
        /// The Y distance from the main port to the base of the outline, set by ValidateProperties
        /// to half the duct height or half the duct width.
        /// </summary>
        private double mainPortOffset;
        /// <summary>
        /// Zero selects the duct-height orientation in ValidateProperties; any other value selects
        /// the duct width.
        /// </summary>
        private double widthOffset;
        /// <summary>
        /// The Z shift of the run, clamped to the space left on the main duct side.
        /// </summary>
        private double centerOffset;

        #endregion
    }
}
