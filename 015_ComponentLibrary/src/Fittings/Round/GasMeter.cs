/*
 * Models a gas meter as a box with two pipe connections on its top and a dial gauge on its -Y
 * face. Setup reads the box and gauge sizes and corrects them through ValidateProperties. It then
 * places both ports from the corrected sizes and adds a placement point per port. Create3DElements
 * calls Setup and gathers the box, the connection stubs, the gauge stub and any male end stubs
 * into one solid. It adds the dial ring and needle as separate elements. The run port always takes
 * the main port's diameter and socket depth.
 */
using Bentley.Building.Mechanical.Components;
using System.Collections.Generic;
using Bentley.Geometry;
using Bentley.Building.Mechanical.ComponentLibrary.Common;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.Fittings.Round
{
	public class GasMeter : PipingComponent
	{
		#region Member Fields

		private double box_height;
		private double box_width;
		private double box_depth;
		private double gauge_diameter;
		
		private double mainConnectionLength;
		private double mainDiameter;
		private double runConnectionLength;
		private double runDiameter;
		
		FluidPort mainPort_rnd;
		FluidPort runPort_rnd;
		
		bool _initialized;

        #endregion

        #region Constructor
        /// <summary>
        /// Creates the main and run ports of the meter.
        /// </summary>
        public GasMeter()
		{
			// The main port gets ID 1 and the run port ID 2. Setup looks both ports up again by
			// these IDs, not by position.
			mainPort_rnd = new FluidPort();
			mainPort_rnd.ID = 1;
			mainPort_rnd.Name = "MAIN_PORT";					
			_ports.Add(mainPort_rnd);
			
			runPort_rnd = new FluidPort();
			runPort_rnd.ID = 2;
			runPort_rnd.Name = "RUN_PORT";					
			_ports.Add(runPort_rnd);
		}
		#endregion

		#region Overridden Methods

		public override void Setup()
		{		
			if (!_initialized)
			{
				_initialized = true;
			}
			base.Setup();
			
			mainPort_rnd = BMEndPrepHelper.GetPortByID(_ports, 1) as FluidPort;
			runPort_rnd = BMEndPrepHelper.GetPortByID(_ports, 2) as FluidPort;			
			
			mainDiameter = mainPort_rnd.Diameter;
			runDiameter = mainDiameter;

			mainConnectionLength = mainPort_rnd.SocketDepth;
			runConnectionLength = mainConnectionLength;

			box_height = _bmECObject.GetDoubleValue("BOX_HEIGHT");
			box_width = _bmECObject.GetDoubleValue("BOX_WIDTH");
			box_depth = _bmECObject.GetDoubleValue("BOX_DEPTH");
			gauge_diameter = _bmECObject.GetDoubleValue("GAUGE_DIAMETER");

			// Must run before the port locations below, which depend on the corrected box width
			// and height.
			ValidateProperties();
         
			DVector3d outputVector = DVector3d.FromXYZ(1, 0, 0);

			//Port Setup:
			if (null != mainPort_rnd)
			{
              
				// The port sits flush with the box side and 10% of the box height above the top
				// face. Width 9, height 10 and diameter 2 give x = -3.5 and z = 6; the run port
				// mirrors this at x = 3.5.
				mainPort_rnd.Location = DPoint3d.FromXYZ(-(box_width / 2) + mainDiameter / 2,
						0,
						(box_height / 2) + (box_height * .1));
							mainPort_rnd.Orientation = outputVector;
				mainPort_rnd.Direction = DVector3d.FromXYZ(0, 0, (double)1);				
				mainPort_rnd.Diameter = mainDiameter;
			}
			if (null != runPort_rnd)
			{           
				
				runPort_rnd.Location = DPoint3d.FromXYZ((box_width / 2) - runDiameter / 2,
						0,
						(box_height / 2) + (box_height * .1));
							runPort_rnd.Orientation = outputVector;
				runPort_rnd.Direction = DVector3d.FromXYZ(0, 0, (double)1);				
				runPort_rnd.Diameter = runDiameter;
			}
			foreach (FluidPort port in _ports)
			{
				PlacementPoint placementPoint = new PlacementPoint(port);
				placementPoint.IsPort = true;
				_placementPoints.Add(placementPoint);
			}
		}

		public override List<ElementHolder> Create3DElements()
		{
			List<ElementHolder> elements = new List<ElementHolder>();

			//Initialize Member Variables.
			Setup();

			BMGatheredElement elem = _app.CreateGatheredElement();
    
			//Outside Box
			ElementHolder temp;
			//4 points to make up the shape polygon
			DPoint3d[] points = new DPoint3d[4];
			// A rectangle on the -Y face spanning the full box width and height, centred on the
			// origin in X and Z.
			points[0] = DPoint3d.FromXYZ(((box_width / 2)*(-1)), ((box_depth / 2)*(-1)), (box_height / 2));
			points[1] = DPoint3d.FromXYZ(((box_width / 2)), ((box_depth / 2)*(-1)), (box_height / 2));
			points[2] = DPoint3d.FromXYZ(((box_width / 2)), ((box_depth / 2)*(-1)),  ((box_height / 2)*(-1)));
			points[3] = DPoint3d.FromXYZ(((box_width / 2)*(-1)), ((box_depth / 2)*(-1)), ((box_height / 2)*(-1)));
		
			temp = _app.CreateShapeElement(points, 0);
            // The cursor is initialised before each added surface and then rotated and located for
            // that surface alone. The projection runs by box_depth, so the solid spans y =
            // -depth/2 to +depth/2.
            elem.Cursor.Initialize();
            //Project the shape along the y axis by the depth of the box as a solid
            elem.AddProjectedSurfaceWithFaceRemoval(temp, null, BMdGraphicsType.Solid, BMdComponentType.Undefined, box_depth, DPoint3d.FromXYZ(0, 1, 0));

			//Main Connection:
			BMechEndData mainConn = new BMechEndData();
			// Width and Depth are both set to the diameter, so the circular end has no distortion.
			mainConn.Width = mainDiameter;
			mainConn.Depth = mainDiameter;
			mainConn.Shape = BMdEndShape.Circle;
			
			elem.Cursor.Initialize();
			elem.Cursor.Rotate(BMdCursorDirection.Project, Bentley.Geometry.Angle.DegreesToRadians(-90));
			// The stub starts at the top face directly under the main port. Its length is 20% of
			// the box height, twice the 10% lift used for the port location.
			elem.Cursor.Location = DPoint3d.FromXYZ(-(box_width / 2) + mainDiameter / 2,
					0,
					(box_height / 2));
		
			elem.AddSurface(mainConn, mainConn, DPoint3d.Zero, BMdGraphicsType.Solid, BMdComponentType.Undefined, (box_height * .1 * 2));

			//Run Connection:
			BMechEndData runConn = new BMechEndData();
			runConn.Width = mainDiameter;
			runConn.Depth = mainDiameter;
			runConn.Shape = BMdEndShape.Circle;
			

			elem.Cursor.Initialize();
			elem.Cursor.Rotate(BMdCursorDirection.Project, Bentley.Geometry.Angle.DegreesToRadians(-90));
			elem.Cursor.Location = DPoint3d.FromXYZ((box_width / 2) - runDiameter / 2,
					0,
					(box_height / 2));

			elem.AddSurface(runConn, runConn, DPoint3d.Zero, BMdGraphicsType.Solid, BMdComponentType.Undefined, (box_height * .1 * 2));

			//Gauge 
			BMechEndData gaugeConn = new BMechEndData();
			gaugeConn.Width = gauge_diameter;
			gaugeConn.Depth = gauge_diameter;
			gaugeConn.Shape = BMdEndShape.Circle;
			

			elem.Cursor.Initialize();
			elem.Cursor.Rotate(BMdCursorDirection.Right, Bentley.Geometry.Angle.DegreesToRadians(-90));
			// The gauge stub sits on the -Y face at a quarter of the box height (h/8*2 = h/4). It
			// is a quarter of the gauge diameter long.
			elem.Cursor.Location = DPoint3d.FromXYZ((double)0,
					(box_depth / 2)*(-1),
					(box_height / 8*2));
		
			elem.AddSurface(gaugeConn, gaugeConn, DPoint3d.Zero, BMdGraphicsType.Solid, BMdComponentType.Undefined, (gauge_diameter * .25));

			//circle
			DMatrix3d rotPanelTransMatrix;
			
			rotPanelTransMatrix = new DMatrix3d();
			
			double rotPanelRad = Bentley.Geometry.Angle.DegreesToRadians(90.0);
			Bentley.Geometry.Angle rotPanelDeg = Bentley.Geometry.Angle.FromRadians(rotPanelRad);
			
			// Ellipses created with this matrix are turned 90 degrees about axis 0 from their
			// default plane.
			rotPanelTransMatrix.InitRotation(0, rotPanelDeg);
			ElementHolder holder = null;

			// The dial face sits at the outer end of the gauge stub, y = -depth/2 - gauge/4. Its
			// radii are equal, so it is a circle. It is listed as its own element, not added to
			// the gathered solid.
			holder = _app.CreateEllipseElement(DPoint3d.FromXYZ((double)0,
					(box_depth / 2)*(-1) - ((gauge_diameter * .25)),
					(box_height / 4)), gauge_diameter / 2, gauge_diameter / 2, rotPanelTransMatrix, 0);
			
			elements.Add(holder);
			
			//circle hole
			double secGausgeDiameter = (gauge_diameter * 0.95);
			
			// The inner circle at 95% of the gauge diameter forms a thin ring with the outer one;
			// a gauge of 4 gives radii 2 and 1.9.
			holder = _app.CreateEllipseElement (DPoint3d.FromXYZ((double)0,
					(box_depth / 2)*(-1) - ((gauge_diameter * .25)),
					(box_height / 4)), secGausgeDiameter / 2, secGausgeDiameter / 2, rotPanelTransMatrix, 0);

			elements.Add(holder);
			
			//link
			ElementHolder shapeHelper;
				
			DPoint3d[] shapePoints = new DPoint3d[4];
					
			// The needle is a rectangle 2% of the box width wide, centred on x = 0, rising from
			// the dial centre by 85% of the gauge radius. A gauge of 4 gives a needle 1.7 high.
			shapePoints[0] = DPoint3d.FromXYZ((double)0-(box_width*.01),
					(box_depth / 2)*(-1) - ((gauge_diameter * .25)),
					(box_height / 4));
					
			shapePoints[1] = DPoint3d.FromXYZ((double)0-(box_width*.01),
					(box_depth / 2)*(-1) - ((gauge_diameter * .25)),
					(box_height / 4)+((gauge_diameter / 2)*.85));
						
			shapePoints[2] = DPoint3d.FromXYZ((box_width*.01),
					(box_depth / 2)*(-1) - ((gauge_diameter * .25)),
					(box_height / 4)+((gauge_diameter / 2)*.85));
						
			shapePoints[3] = DPoint3d.FromXYZ((box_width*.01),
					(box_depth / 2)*(-1) - ((gauge_diameter * .25)),
					(box_height / 4));
			
			shapeHelper= _app.CreateShapeElement(shapePoints, 0);
			elements.Add(shapeHelper);

			////// Create End Preps
			if ((mainPort_rnd.EndPreparation == "SOCKET_WELD_MALE") || (mainPort_rnd.EndPreparation == "THREADED_MALE"))
			{
				// Only male socket-weld or threaded ends get an extra stub. It starts at the port
				// location and is as long as the socket depth.
				elem.Cursor.Initialize();				
				elem.Cursor.Rotate(BMdCursorDirection.Project, Bentley.Geometry.Angle.DegreesToRadians(-90));
				elem.Cursor.Location = DPoint3d.FromXYZ(-(box_width / 2) + mainDiameter / 2,
						0,
						(box_height / 2) + (box_height * .1));
			
				elem.AddSurface(mainConn, mainConn, DPoint3d.Zero, BMdGraphicsType.Solid, BMdComponentType.Undefined, mainConnectionLength);

			}	
		
			if ((runPort_rnd.EndPreparation == "SOCKET_WELD_MALE") || (runPort_rnd.EndPreparation == "THREADED_MALE"))
			{
				elem.Cursor.Initialize();				
				elem.Cursor.Rotate(BMdCursorDirection.Project, Bentley.Geometry.Angle.DegreesToRadians(-90));
				elem.Cursor.Location = DPoint3d.FromXYZ((box_width / 2) - runDiameter / 2,
						0,
						(box_height / 2) + (box_height * .1));
			
				elem.AddSurface(runConn, runConn, DPoint3d.Zero, BMdGraphicsType.Solid, BMdComponentType.Undefined, runConnectionLength);
			}
			
			
			// The gathered solid is built only here, after every stub has been added, and it is
			// listed after the dial elements.
			temp = elem.Create();
			elements.Add(temp);

			CreateEndPreps();

			return elements;
		}
		
		
		/// <summary>
		/// Corrects out-of-range sizes in a fixed order and writes each change back to the item.
		/// Non-positive sizes get defaults of 10, 9, 8 and 4, scaled by the unit factor. Each check
		/// sees the values the earlier checks produced.
		/// </summary>
		public void ValidateProperties ()
        {	
        	//Validation Height (should not be too small)
			if (box_height <= 0 )
			{
				box_height = 10 * Utils.GetUnitScaleFactor(_app); //default to 10 mm to get a close starting value.
				_bmECObject.SetDoubleValue("BOX_HEIGHT", box_height);
			}
			//Validation Width (should not be too small)
			if (box_width <= 0 )
			{
				box_width = 9 * Utils.GetUnitScaleFactor(_app); //default to 9 mm to get a close starting value.
				_bmECObject.SetDoubleValue("BOX_WIDTH", box_width);
			}
			//Validation Depth (should not be too small)
			if (box_depth <= 0)
			{
				box_depth = 8 * Utils.GetUnitScaleFactor(_app); //default to 8 mm to get a close starting value.
				_bmECObject.SetDoubleValue("BOX_DEPTH", box_depth);
			}
			
			//Validation Gauge Diameter (should not be too small)
			if (gauge_diameter <= 0)
			{
				gauge_diameter = 4 * Utils.GetUnitScaleFactor(_app); //default to 4 mm to get a close starting value.
				_bmECObject.SetDoubleValue("GAUGE_DIAMETER", gauge_diameter);
			}
			
			if (gauge_diameter/2 > box_height/4)
			{
				// Keeps the gauge radius within a quarter of the box height, which is where the
				// gauge centre sits. For example, height 10 and gauge 6 give a radius of 3 > 2.5,
				// so the gauge becomes 10/2 - 1 = 4 with a unit factor of 1.
				gauge_diameter = (box_height/2) - (Utils.GetUnitScaleFactor(_app)); 
				_bmECObject.SetDoubleValue("GAUGE_DIAMETER", gauge_diameter);
			}
			
			//Validation Box Width (should not be  smaller than port's diameters)
			if (box_width <= mainDiameter*2)
			{
				// The width must exceed twice the diameter so that both stubs, each inset half a
				// diameter from a side, fit. For example, diameter 5 and width 9 give a width of
				// 11 with a unit factor of 1.
				box_width = (mainDiameter*2) + (Utils.GetUnitScaleFactor(_app)); 
				_bmECObject.SetDoubleValue("BOX_WIDTH", box_width);
			}
			
			if (box_width <= runDiameter*2)
			{
				box_width = (runDiameter*2) + (Utils.GetUnitScaleFactor(_app));
				_bmECObject.SetDoubleValue("BOX_WIDTH", box_width);
			}
			
			//Validation Box Depth (should not be  smaller than port's diameters)
			if (box_depth < mainDiameter)
			{
				// The depth must be at least the pipe diameter; an equal depth is accepted, unlike
				// in the width check.
				box_depth = mainDiameter + (Utils.GetUnitScaleFactor(_app)); 
				_bmECObject.SetDoubleValue("BOX_DEPTH", box_depth);
			}
			
			if (box_depth < runDiameter)
			{
				box_depth = runDiameter + (Utils.GetUnitScaleFactor(_app)); 
				_bmECObject.SetDoubleValue("BOX_DEPTH", box_depth);
			}
			
			//Validation Gauge Diameter to be smaller than box width
			if (gauge_diameter > box_width)
			{
				// Comes last so that it compares against the box width after any widening for the
				// ports.
				gauge_diameter = box_width - (Utils.GetUnitScaleFactor(_app)); 
				_bmECObject.SetDoubleValue("GAUGE_DIAMETER", gauge_diameter);
			}
			
        }
    
		#endregion

	}
}
