using System;
using System.Collections.Generic;
using System.Linq;
using Bentley.Geometry;
using Bentley.Building.Mechanical.Components;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    /// <summary>
    /// This class is the code to generate a rectangular takeoff from an oval duct.
    /// </summary>
    public class OvalToRectangularTakeoff : HvacComponent
    {
        /// <summary>
        /// A flag so that the component only initializes once.
        /// </summary>
        private bool _initialized;

        //Private variables used for the geometry.
        private double ductheight;
        private double ductwidth;
        private double runheight;
        private double runwidth;
        private double inlinelength;
        private double angle;
        private double angleExtension;
        private bool creatingInsulation;
        private double mainPortOffset;
        private double centerOffset;
        private bool m_OnTopOrBottom;
        private double m_ductHalfFlat;

        // The ports must be declared as protected instances so that the generation classes which use 
        //non-default ports can access their locations
        protected OvalGasPort mainPort;
        protected RectangularGasPort runPort;

        public OvalToRectangularTakeoff()
        {

            this._discipline = (ushort)BMdDiscipline.HVAC;
            //Instantiates a oval model port, with a name of MAIN_PORT, location,
            //default branch message, and orientation.
            mainPort = new OvalGasPort();
            mainPort.ID = 1;
            mainPort.Name = "MAIN_PORT";
            mainPort.EndPreparation = "HVAC_PLAIN_END";
            mainPort.isFixedEndprep = true;
            mainPort.EndPreparationLength = 0;
            mainPort.EndPreparationSize = 0;

            runPort = new RectangularGasPort();
            runPort.ID = 2;
            runPort.Name = "RUN_PORT";

            //Add ports to the list of ports for this item to add to the tree.
            _ports.Add(mainPort);
            _ports.Add(runPort);
        }

        /// <summary>
        /// Clamps the values read in Setup and writes corrections back to the EC object. Here the
        /// run is limited only by the duct's larger side, not by each main dimension.
        /// </summary>
        public void ValidateProperties()
        {
            //Setting minimum distance between main and run port
            double minDis = 1.0;
            double temp = 0.0;
            double ductdiameter = 0.0;

            if (ductheight < minDis)
            {
                ductheight = minDis;
                _bmECObject.SetDoubleValue("DUCT_HEIGHT", ductheight);
            }
            if (ductwidth < minDis)
            {
                ductwidth = minDis;
                _bmECObject.SetDoubleValue("DUCT_WIDTH", ductwidth);
            }
            // Equal sides are pulled apart by 0.001 so the section stays oval; 10 by 10 becomes
            // height 9.999, width 10.
            if (Math.Abs(ductheight - ductwidth) < 0.001)
            {
                ductheight = ductwidth - 0.001;
                _bmECObject.SetDoubleValue("DUCT_HEIGHT", ductheight);
            }
            
            if (runheight < minDis)
            {
                runheight = minDis;
                _bmECObject.SetDoubleValue("RUN_HEIGHT", runheight);
            }
            if (runwidth < minDis)
            {
                runwidth = minDis;
                _bmECObject.SetDoubleValue("RUN_WIDTH", runwidth);
            }
            if (inlinelength < minDis)
            {
                //Set minimum length.
                inlinelength = minDis;
                _bmECObject.SetDoubleValue("LENGTH", inlinelength);
            }
            if (angle < 0)
            {
                angle = 0;
                _bmECObject.SetDoubleValue("ANGLE", angle);
            }
            else if (angle > 75.00)
            {
                angle = 75.00;
                _bmECObject.SetDoubleValue("ANGLE", angle);
            }

            // mainPortOffset is half the side across the run direction, and m_ductHalfFlat is half
            // the straight part of that side. It stays zero when that side is the shorter one.
            if (m_OnTopOrBottom)
            {
                mainPortOffset = ductheight / 2.0;
                if (ductwidth < ductheight)
                {
                    m_ductHalfFlat = (ductheight - ductwidth) / 2.0;
                }
            }
            else
            {
                mainPortOffset = ductwidth / 2.0;
                if (ductwidth > ductheight)
                {
                    m_ductHalfFlat = (ductwidth - ductheight) / 2.0;
                }
            }

            // Validate the center offset of the runPort so it doesn't poke through the 
            // mainPort
            if (ductwidth > ductheight)
                ductdiameter = ductwidth;
            else
                ductdiameter = ductheight;

            // Clamping the run height first keeps temp at zero or above, so the offset range is
            // never inverted. A larger side of 20 and a run height of 8 hold the offset between -6
            // and 6.
            if (runheight > ductdiameter)
            {
                runheight = ductdiameter;
                _bmECObject.SetDoubleValue("RUN_HEIGHT", runheight);
            }
            temp = (ductdiameter - runheight) / 2;
            if (centerOffset < -temp)
            {
                centerOffset = -temp;
                _bmECObject.SetDoubleValue("CENTER_OFFSET", centerOffset);
            }
            else
            {
                if (centerOffset > temp)
                {
                    centerOffset = temp;
                    _bmECObject.SetDoubleValue("CENTER_OFFSET", centerOffset);
                }
            }
        }

        /// <summary>
        /// Do the actual setup and initialization of the object, port locations, element creation.
        /// </summary>
        public override void Setup()
        {

            //HvacComponent Setup
            if (!this._initialized)
            {
                this._initialized = true;
            }
            //Do default set up.
            base.Setup();

            mainPort = this._ports[0] as OvalGasPort;
            if (_ports.Count > 1)
            {
                runPort = this._ports[1] as RectangularGasPort;
            }

            //Get the values from the BoundECObject into sketch variables.
            this.ductheight = this._bmECObject.GetDoubleValue("DUCT_HEIGHT");
            this.ductwidth = this._bmECObject.GetDoubleValue("DUCT_WIDTH");
            this.runheight = this._bmECObject.GetDoubleValue("RUN_HEIGHT");
            this.runwidth = this._bmECObject.GetDoubleValue("RUN_WIDTH");
            this.inlinelength = this._bmECObject.GetDoubleValue("LENGTH");
            this.angle = this._bmECObject.GetDoubleValue("ANGLE");
            // A WIDTH_OFFSET of zero puts the takeoff on the top or bottom; any other value puts
            // it on a side.
            this.m_OnTopOrBottom = this._bmECObject.GetIntValue("WIDTH_OFFSET") == 0;
            this.centerOffset = this._bmECObject.GetDoubleValue("CENTER_OFFSET");

            //Validate Values.
            this.mainPortOffset = 0;
            this.m_ductHalfFlat = 0;
            this.ValidateProperties();

            // keep the original small and large sides in an unmoving EC variable
            // so the original continues to grow when a shrink wrap is applied
            this._bmECObject.SetDoubleValue("MAIN_HEIGHT", ductheight);
            this._bmECObject.SetDoubleValue("MAIN_WIDTH", ductwidth);

            // Converted only after validation. A length of 10, an offset of 5 and 45 degrees give
            // an extension of 15.
            angle = angle * Math.PI / 180;
            angleExtension = (inlinelength + mainPortOffset) * Math.Tan(angle);

            //Mark the flag for creating insulation.
            creatingInsulation = false;

            DVector3d orientUp = DVector3d.FromXYZ(0.0, 0.0, 1.0);
            PlacementPoint placementPoint = null;
            // The as casts give null when a port in the list is not of the expected type, so each
            // port is set only if present.
            if (null != mainPort)
            {
                // The main port is sized from the run section widened by the extension, not from
                // the duct's own sides. It is raised by centerOffset like the run port.
                mainPort.Location = DPoint3d.FromXYZ(0, 0, centerOffset);
                mainPort.Orientation = orientUp;
                mainPort.Direction = DVector3d.FromXYZ(0, -1, 0);
                mainPort.Width = runwidth + angleExtension;
                mainPort.Height = runheight;
                mainPort.isFixedEndprep = true;

                placementPoint = new PlacementPoint(mainPort);
                placementPoint.IsPort = true;
                this._placementPoints.Add(placementPoint);
            }

            if (null != runPort)
            {
                runPort.Location = DPoint3d.FromXYZ(0, mainPortOffset + inlinelength, centerOffset);
                runPort.Orientation = orientUp;
                runPort.Direction = DVector3d.FromXYZ(0, 1, 0);
                runPort.Width = runwidth;
                runPort.Height = runheight;

                placementPoint = new PlacementPoint(runPort);
                placementPoint.IsPort = true;
                this._placementPoints.Add(placementPoint);
            }
        }

        /// <summary>
        /// Uses the port locations from the latest Setup call.
        /// </summary>
        public List<ElementHolder> CreateCenterLine()
        {
            //Create empty list to be returned.
            List<ElementHolder> centerElements = new List<ElementHolder>();

            //Need the points again in this method.
            DPoint3d pointLocation = mainPort.Location;
            DPoint3d endLocation = runPort.Location;
            
            //Create the actual line.
            centerElements.Add(this._app.CreateLineElement(pointLocation, endLocation));
 
            SetTypeAndSymbology(ref centerElements, BMdGraphicsType.HVACCENTERLINE);

            return centerElements;
        }

        /// <summary>
        /// Create the insulation block of the takeoff.
        /// </summary>
        public override List<ElementHolder> CreateInsulation()
        {
            //Create empty list to be returned.
            List<ElementHolder> insulationElements = new List<ElementHolder>();

            // Only the run sizes grow, because the body and both ports are built from them; a
            // thickness of 1 turns a 10 by 8 run into 12 by 10. Setup is skipped on the insulation
            // pass, so these padded values are used.
            runheight += 2.0 * _insulationThickness;
            runwidth += 2.0 * _insulationThickness;

            //Set our flag for construction so that it will display correctly.
            this.creatingInsulation = true;

            //Add the 3d model to the returned list.
            insulationElements.AddRange(Create3DElements());

            //Set our flag back so that the default 3D objects are build correctly.
            this.creatingInsulation = false;

            SetTypeAndSymbology(ref insulationElements, BMdGraphicsType.HVACINSULATION);

            _insulationThickness = 0; // don't create twice by mistake

            return insulationElements;
        }

        public override List<ElementHolder> Create3DElements()
        {
            this.surfaceArea = 0;

            //Create empty list to be returned.
            List<ElementHolder> geometryElements = new List<ElementHolder>();
            List<ElementHolder> lines = new List<ElementHolder>();

            //Setup the values.
            //If we are not creating the insulation layer, then setup needs to be called.
            if (!this.creatingInsulation)
            {
                // Skipped on the insulation pass so the padded run sizes are not reloaded.
                Setup();
            }

            // prepare some random stuff so the DMap4D works good
            double zcoord;
            // The outline is drawn at the top of the run, runheight / 2 above centerOffset. It is
            // later projected down by runheight, so the body is centered on centerOffset.
            zcoord = runheight / 2 + centerOffset;
            List<DPoint3d> points = new List<DPoint3d>();
            // The corners make a trapezoid whose -X side is straight. The edge at the main side is
            // runwidth + angleExtension wide, and the edge at the run port is runwidth wide. For
            // runwidth 10 and an extension of 4, the near edge runs from X -7 to 7 and the far
            // edge from -7 to 3.
            points.Add(DPoint3d.FromXYZ(_centerOffset.X - (angleExtension / 2) - runwidth / 2, _centerOffset.Y + m_ductHalfFlat, _centerOffset.Z + zcoord));
            points.Add(DPoint3d.FromXYZ(_centerOffset.X - (angleExtension / 2) + runwidth / 2 + angleExtension, _centerOffset.Y + m_ductHalfFlat, _centerOffset.Z + zcoord));
            points.Add(DPoint3d.FromXYZ(_centerOffset.X - (angleExtension / 2) + runwidth / 2, _centerOffset.Y + (mainPortOffset + inlinelength), _centerOffset.Z + zcoord));
            points.Add(DPoint3d.FromXYZ(_centerOffset.X - (angleExtension / 2) - runwidth / 2, _centerOffset.Y + (mainPortOffset + inlinelength), _centerOffset.Z + zcoord));

            lines.Add(this._app.CreateLineElement(points[0], points[1])); 
            lines.Add(this._app.CreateLineElement(points[1], points[2])); 
            lines.Add(this._app.CreateLineElement(points[2], points[3])); 
            lines.Add(this._app.CreateLineElement(points[3], points[0]));

            ElementHolder outline = _app.CreateComplexShapeElement(lines.ToArray(), 0);

            // define the BMGatheredElement element and initialize the cursor
            BMGatheredElement takeoff = this._app.CreateGatheredElement();
            takeoff.isHVAC = true;
            
            // do this so the dmap works good
            DPoint3d[] ductMainPoint = new DPoint3d[2];
            ductMainPoint[0] = DPoint3d.FromXYZ(_centerOffset.X + mainPort.Location.X, _centerOffset.Y + mainPort.Location.Y, _centerOffset.Z + mainPort.Location.Z);
            // otherhalf is minus half the extension, so the second point lands at the middle of
            // the far edge; in the example above it is -2.
            double otherhalf = (points[2].X - points[1].X)* 0.5;
            ductMainPoint[1] = DPoint3d.FromXYZ(_centerOffset.X + runPort.Location.X + otherhalf, _centerOffset.Y + runPort.Location.Y, _centerOffset.Z + runPort.Location.Z);
            takeoff.Cursor.Location = DPoint3d.FromXYZ(angleExtension / 2, 0, 0);
            takeoff.AddProjectedSurfaceWithFaceRemoval(outline, ductMainPoint, BMdGraphicsType.HVACBODY, BMdComponentType.HVACDUCTWORK, runheight, DPoint3d.FromXYZ(0, 0, -1));

            // create the end for the subtraction form added to main to trim it where 
            // the run attaches
            BMechEndData takeoffEnd = new BMechEndData();
            takeoffEnd.Shape = BMdEndShape.Oval;

            // find location for the center point of the added form
            DPoint3d subtractPoint;
            subtractPoint = new DPoint3d();
            subtractPoint = DPoint3d.FromXYZ(runPort.Location.x, runPort.Location.y, runheight / 2);
            
            // force the sizes to small
            double largerthansmall = 0.0;

            // The cutting form takes the main duct's section, with width and depth swapped to
            // match the orientation. largerthansmall is zero, so no margin is added.
            if (m_OnTopOrBottom)
            {
                takeoffEnd.Width = ductheight + largerthansmall;
                takeoffEnd.Depth = ductwidth + largerthansmall;
            }
            else
            {
                takeoffEnd.Width = ductwidth + largerthansmall;
                takeoffEnd.Depth = ductheight + largerthansmall;
            }


            // save the location of the subtraction form for use in clipping
            takeoff.SaveBodySet(subtractPoint, 0);

            // set up the cursor for creating a prism intersecting the branch elements
            takeoff.Cursor.Initialize();
            // The prism starts behind the origin and runs far past it so it spans the whole body.
            // A 10 by 8 run starts it at X -72, and a 20 by 10 duct gives it a length of 240.
            takeoff.Cursor.Location = DPoint3d.FromXYZ(-4 * (runheight + runwidth), 0, 0);
            takeoff.AddSurface(takeoffEnd, takeoffEnd, DPoint3d.Zero, BMdGraphicsType.HVACBODY, BMdComponentType.CUTTINGTOOL, 8 * (ductwidth + ductheight));

            // set the cutting tool subset to correspond with the point saved above
            takeoff.SetCuttingToolSubsetKeepPoint(subtractPoint, 0);
            // save off the cutting tool set
            takeoff.SaveCuttingToolSet(takeoff.Cursor.Location, 0);


            //Create the element from the above gathered element.
            geometryElements.Add(takeoff.Create());
            CalculateOutsideSurfaceArea(takeoff.SurfaceArea);
            //Run the negateOffsett function.
            this.NegateOffset(geometryElements);
            SetTypeAndSymbology(ref geometryElements, BMdGraphicsType.HVACBODY);

            // End preparations and the center line are added only on the main pass.
            if (!creatingInsulation)
                geometryElements.AddRange(CreateHvacEndPreps());

            if (!creatingInsulation && this._addcenterline)
                geometryElements.AddRange(this.CreateCenterLine());


            // Insulation is built only from the main pass. CreateInsulation zeroes the thickness,
            // so a repeat call adds nothing.
            if (this.creatingInsulation == false && this._insulationThickness != 0.0)
            {
                //get the insulation geometry
                geometryElements.AddRange(this.CreateInsulation());
            }

            return geometryElements;
        }
    }
}
