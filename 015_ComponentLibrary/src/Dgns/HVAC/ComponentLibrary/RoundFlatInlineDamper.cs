using System.Collections.Generic;

using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
	/// <summary>
	/// A single-port round damper. The blade is an ellipse across the duct and a wrench handle sits
	/// at its rim. Everything is rotated by the blade angle.
	/// </summary>
	public class RoundFlatInlineDamper : HvacComponent
	{
		private bool _initialized = false;
		//member variables for class properties
		double damperDiameter;
		double damperWidth;
		double damperDepth;
		double damperAngle;

		double tempDamperWidth;
		double tempDamperDepth;

		//Hvac specific code for creating ports
		RoundGasPort mainPort;

		/// <summary>
		/// Inititalizes a new instance of this class and sets up various private members.
		/// </summary>
		public RoundFlatInlineDamper()
		{
			// The constructor sets its own discipline and application instance, and the only port
			// is created with a fixed plain end preparation.
			_discipline = (ushort)(BMdDiscipline.GAS);
			_app = (new BMApplication());
                        mainPort = new RoundGasPort();
			mainPort.isFixedEndprep = true;
                        mainPort.EndPreparation = "HVAC_PLAIN_END";
                        mainPort.EndPreparationLength = 0.0;
                        mainPort.EndPreparationSize = 0.0;

			_ports.Add(mainPort);
           
		}

		//Create 3D Damper Geometry method
		public override List<ElementHolder> Create3DElements()
		{
			// Setup reloads BLADE_ANGLE in degrees. The in-place conversion to radians below
			// relies on that reload to avoid converting twice.
			Setup();

			// The blade uses 98% of the duct size, e.g. 200 becomes 196.
			tempDamperWidth = 0.98 * damperWidth;
			tempDamperDepth = 0.98 * damperDepth;

			List<ElementHolder> entities = new List<ElementHolder>();

			// PlaceDamperAssembly_2D reads tempDamperWidth and tempDamperDepth, so it must run
			// after they are set.
			BMGatheredElement flatDamper = PlaceDamperAssembly_2D();

			entities.AddRange(GetDamperShape(tempDamperWidth, tempDamperDepth));
			entities.Add(flatDamper.Create());
			entities.AddRange(GetWrenchBody());

			DMatrix3d rotRot = new DMatrix3d();

			damperAngle = Angle.DegreesToRadians(damperAngle);
			Angle tempAngle = Angle.FromRadians(damperAngle);
			rotRot.InitRotation(1, tempAngle);

			// All parts are rotated together about axis 1 through the origin by the blade angle.
			_app.TranslateElement(entities, rotRot, DPoint3d.Zero);


			SetTypeAndSymbology(ref entities, BMdGraphicsType.SYMBOLOGY);

			return entities;
		}

		/// <summary>
		/// Keeping the following code to illustrate how to create 2D geometry using the 3D damper geometry function. However
		/// we typically need this 2D geometry for 3D creation of the damper.
		/// </summary>
		/// <returns></returns>
		public BMGatheredElement PlaceDamperAssembly_2D()
		{
			//donates local variables
			double aDouble;
			double tolerance;

			double aDepth, aWidth;
			double extractors;
			double wrenchHandleLength;
			//points all components relative to the X axis

			double angle = Angle.DegreesToRadians(90.0);
			// This is 1% of the depth, used to push the handle end slightly past its joint.
			tolerance = 0.01 * damperDepth; //tolerance to extend cut

			//create and build component
			BMGatheredElement flatDamper = _app.CreateGatheredElement();

			flatDamper.Cursor.Initialize();
			// The first wrench half is built with the cursor turned +90° about X. The second half,
			// after Initialize, uses -90°, placing it on the opposite side.
			flatDamper.Cursor.Rotate(BMdCursorDirection.X, angle);

			//create wrench handle base
		
			aDouble = 0.395;
			flatDamper.Cursor.Translate(DPoint3d.FromXYZ(aDouble * tempDamperWidth, 0, 0));

			//create wrench handle joint
			aDouble = 0.1; //wrench hight
			aDepth = aDouble * tempDamperDepth;
			aWidth = aDouble * tempDamperWidth;
			
			BMechEndData baseLeftEnd = new BMechEndData();
			baseLeftEnd.Width = aDepth;
			baseLeftEnd.Depth = aDepth;
			baseLeftEnd.Shape = BMdEndShape.OBROUND;
			flatDamper.AddSolid(baseLeftEnd, baseLeftEnd, DPoint3d.Zero, BMdGraphicsType.SYMBOLOGY, BMdComponentType.CPU, aWidth);
			aDouble = 0.1;
			flatDamper.Cursor.Translate(DPoint3d.FromXYZ(aDouble * tempDamperWidth - aWidth, 0, 0));


			// This is the gap between the full and reduced blade: 0.495 × 0.02 × width, e.g. width
			// 200 gives 1.98.
			extractors = 0.495 * damperWidth - 0.495 * tempDamperWidth;
			aDepth = 0.2*aDouble * damperWidth;
			wrenchHandleLength = aDouble * damperWidth + extractors;
			BMechEndData wrenchLeftEnd = new BMechEndData();
			wrenchLeftEnd.Width = aDepth;
			wrenchLeftEnd.Depth = aDepth;
			wrenchLeftEnd.Shape = BMdEndShape.OBROUND;//Not all shapes possible
			flatDamper.AddSolid(wrenchLeftEnd, wrenchLeftEnd, DPoint3d.Zero, BMdGraphicsType.SYMBOLOGY, BMdComponentType.CPU, wrenchHandleLength);
			aDouble = 0.005;
			flatDamper.Cursor.Translate(DPoint3d.FromXYZ(aDouble * damperWidth + extractors + tolerance - wrenchHandleLength, 0, 0));

			//create wrench handle end (position 11)	
			aDouble = 0.1;
			aDepth = 0.4 * aDouble * damperDepth;
			aWidth = 0.25 * aDouble * damperWidth;
			
			BMechEndData endWrenchEnd = new BMechEndData();
			endWrenchEnd.Width = aDepth;
			endWrenchEnd.Depth = aDepth;
			endWrenchEnd.Shape = BMdEndShape.OBROUND;
			flatDamper.AddSolid(endWrenchEnd, endWrenchEnd, DPoint3d.Zero, BMdGraphicsType.SYMBOLOGY, BMdComponentType.CPU, aWidth);

			//wrench handle geometry done, go back to original location
			//points all components relative to the Y axis
			flatDamper.Cursor.Initialize();
			flatDamper.Cursor.Rotate(BMdCursorDirection.X, -angle);

			//create wrench handle base
			
			aDouble = 0.395;
			flatDamper.Cursor.Translate(DPoint3d.FromXYZ(aDouble * tempDamperWidth, 0, 0));

			//create wrench handle joint
			aDouble = 0.1; //wrench hight
			aDepth = aDouble * tempDamperDepth;
			aWidth = aDouble * tempDamperWidth;
			// The second half reuses baseLeftEnd with the sizes set for the first half.
			flatDamper.AddSolid(baseLeftEnd, baseLeftEnd, DPoint3d.Zero, BMdGraphicsType.SYMBOLOGY, BMdComponentType.CPU, aWidth);
			aDouble = 0.1;
			flatDamper.Cursor.Translate(DPoint3d.FromXYZ(aDouble * tempDamperWidth - aWidth, 0, 0));

			aDepth = 0.2 * aDouble * damperDepth;
			wrenchHandleLength = 0.2 * aDouble * damperWidth + extractors;
			wrenchLeftEnd.Width = aDepth;
			wrenchLeftEnd.Depth = aDepth;
			wrenchLeftEnd.Shape = BMdEndShape.OBROUND;
			flatDamper.AddSolid(wrenchLeftEnd, wrenchLeftEnd, DPoint3d.Zero, BMdGraphicsType.SYMBOLOGY, BMdComponentType.CPU, wrenchHandleLength);

			return flatDamper;
		}

		public List<ElementHolder> GetWrenchBody()
		{
			// This body treats depth as equal to width. Setup already sets both to the diameter.
			damperDepth = damperWidth;
		double aDouble = 0.01 * damperDepth; //tolerance to extend cut
			DPoint3d[] vertex;
			List<ElementHolder> entities = new List<ElementHolder>();
			vertex = new DPoint3d[8];
			// The eight-vertex outline starts just past the rim at y = 0.5001 × width, and its
			// band is 1% of depth thick.
			vertex[0] = DPoint3d.FromXYZ(-0.04 * damperDepth, 0.5001 * damperWidth, -0.03 * damperDepth);
			vertex[1] = DPoint3d.FromXYZ(vertex[0].x + 0.08 * damperDepth, vertex[0].y, vertex[0].z);
			vertex[2] = DPoint3d.FromXYZ(0.055 * damperDepth + vertex[1].x, vertex[1].y + 0.055 * damperDepth, vertex[1].z);
			vertex[3] = DPoint3d.FromXYZ(vertex[2].x + 0.3 * damperDepth, vertex[2].y, vertex[2].z);
			vertex[4] = DPoint3d.FromXYZ(vertex[3].x, vertex[3].y + aDouble, vertex[3].z);
			vertex[5] = DPoint3d.FromXYZ(vertex[2].x - aDouble, vertex[4].y, vertex[3].z);
			vertex[6] = DPoint3d.FromXYZ(vertex[1].x - aDouble, vertex[1].y + aDouble, vertex[2].z);
			vertex[7] = DPoint3d.FromXYZ(vertex[0].x, vertex[0].y + aDouble, vertex[0].z);

			ElementHolder element = null;
			DMatrix3d rotRot = new DMatrix3d();
			double rotAngle = Angle.DegreesToRadians(0.0);
			Angle tempAngle = Angle.FromRadians(rotAngle);
			rotRot.InitRotation(1, tempAngle);

			element = _app.CreateShapeElement(vertex, 0);

			entities.Add(element);

			DPoint3d[] edges = new DPoint3d[0];
			BMGatheredElement towerBody = _app.CreateGatheredElement();
			// The outline is extruded 0.06 × depth along -Z. With the outline at z = -0.03 × depth
			// and the +0.06 × depth shift below, the body ends up spanning ±0.03 × depth, e.g. ±6
			// for depth 200.
			towerBody.AddProjectedSurfaceWithFaceRemoval(element, edges, BMdGraphicsType.SYMBOLOGY, BMdComponentType.CPU, (0.06 * damperDepth), DVector3d.FromXYZ(0.0, 0.0, -1.0));
			entities.Add(towerBody.Create());
			_app.TranslateElement(entities, rotRot, DPoint3d.FromXYZ(0, 0, 0.06 * damperDepth));

			return entities;
		}

		public List<ElementHolder> GetDamperShape(double Width1, double Depth1)
		{

			List<ElementHolder> entities = new List<ElementHolder>();

			ElementHolder element = null;

			//z axis is the length axis of the valve
			DMatrix3d rotRot = new DMatrix3d();
			// The ellipse is rotated 90° about axis 2. Its radii are half the given width and
			// depth.
			double rotAngle = Angle.DegreesToRadians(90.0);
			Angle tempAngle = Angle.FromRadians(rotAngle);
			rotRot.InitRotation(2, tempAngle);

			element = _app.CreateEllipseElement(DPoint3d.Zero, Width1 / 2, Depth1 / 2, rotRot, 0);

			entities.Add(element);

			return entities;
		}

		public override void Setup()
		{
			if (false == _initialized)
			{
				_initialized = true;
			}

			base.Setup();

			//load component properties in private storage
			mainPort = _ports[0] as RoundGasPort;

			//load component properties
			damperDiameter = _bmECObject.GetDoubleValue("MAIN_DIAMETER");
			damperAngle = _bmECObject.GetDoubleValue("BLADE_ANGLE");

			// A round damper has equal width and depth, both taken from MAIN_DIAMETER.
			damperWidth = damperDiameter;
			damperDepth = damperDiameter;

			//setup ports components
			DVector3d orientation = DVector3d.FromXYZ(0, 0, 1);

			mainPort.ID = 1;
			mainPort.Name = "MAIN_PORT";
			mainPort.Location = DPoint3d.FromXYZ(0, 0, 0);
			mainPort.Orientation = orientation;
			mainPort.Direction = DVector3d.FromXYZ(-1, 0, 0);
			mainPort.Diameter = damperWidth;
			mainPort.isFixedEndprep = true; //If this is a nested component the end prep can be free for selection
            
                
			//build placement points
			foreach (RoundGasPort aPort in _ports)
			{
				PlacementPoint placementPoint = new PlacementPoint(aPort);
				placementPoint.IsPort = true;
				_placementPoints.Add(placementPoint);
			}
		}

	}
}
