/*
 * Defines a scrubber equipment component with five connection ports and the geometry of a
 * cylindrical shell topped by a motor body and a rain hood. The constructor creates the ports and
 * fixes their order in _fluidPorts. Setup reads the dimensions from the EC object and clamps them
 * through ValidateProperties, writing any clamped value back. It then derives the offsets and
 * places each port. Create3DElements builds the solids and surfaces from those same fields, so
 * Setup has to run first, and port locations have to stay in step with the geometry offsets.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.HvacComponents;
using Bentley.Geometry;
namespace Bentley.Building.Mechanical.ComponentLibrary.Equipment
{
	public class Scrubber : HVACBaseEquipment
	{
		#region Private Variables

		#region Component Properties

		/// <summary>
		/// Dimensions read from the EC object in Setup and clamped in ValidateProperties before any
		/// geometry or port position uses them.
		/// </summary>
		private double scrubberDia;
		private double scrubberHeight;
		private double motorBodyDia;
		private double motorBodyHeight;
		private double rainHoodDia;
		private double rainHoodHeight;
		private double inletDia;
		private double inletLength;
		/// <summary>
		/// Unlike the dimensions above, inletOffset and drainOffset are not EC properties; Setup
		/// sets both to HvacUtil.ConvertValue(1.0).
		/// </summary>
		private double inletOffset;
		private double outletDia;
		private double outletLength;
		private double drainDia;
		private double drainLength;
		private double drainOffset;
		/// <summary>
		/// Fixed electrical supply port diameter, also set from HvacUtil.ConvertValue(1.0) rather
		/// than read from a property.
		/// </summary>
		private double m_eleSupplyDia;
		/// <summary>
		/// Derived in Setup as three quarters of scrubberHeight after validation.
		/// </summary>
		private double m_inletBottomOffset;
		private double m_inletLength;
		private double m_inletDia;

		#endregion

		/// <summary>
		/// Shared port vectors: every port gets orientation1 (+Z); direction1 (-Y) faces the two
		/// air ports, and direction2 (-X) faces the drain, inlet and electrical supply ports.
		/// </summary>
		private DVector3d orientation1;
		private DVector3d direction1;
		private DVector3d direction2;
		/// <summary>
		/// These refer to the same objects held in _fluidPorts; Setup reassigns them from that list
		/// by index.
		/// </summary>
		private RoundGasPort inletAirPort;
		private RoundGasPort outletAirPort;
		private FluidPort drainPort;
		private FluidPort inletPort;
		private RoundGasPort eleSupplyPort;

		#endregion

		public Scrubber()
		{
			// The discipline, application and lists are created here and are used later by Setup
			// and the geometry methods.
			_discipline = (ushort)BMdDiscipline.HVAC;

			_app = new BMApplication();
			_fluidPorts = new List<Port>();
			_placementPoints = new List<PlacementPoint>();

			// The three round gas ports share a plain end preparation of zero length and size,
			// marked fixed.
			inletAirPort = new RoundGasPort();
			inletAirPort.ID = 1;
			inletAirPort.Name = "AIR_INLET_PORT";
			inletAirPort.EndPreparation = "HVAC_PLAIN_END";
			inletAirPort.EndPreparationLength = 0;
			inletAirPort.EndPreparationSize = 0;
			inletAirPort.isFixedEndprep = true;

			outletAirPort = new RoundGasPort();
			outletAirPort.ID = 2;
			outletAirPort.Name = "AIR_OUTLET_PORT";
			outletAirPort.EndPreparation = "HVAC_PLAIN_END";
			outletAirPort.EndPreparationLength = 0;
			outletAirPort.EndPreparationSize = 0;
			outletAirPort.isFixedEndprep = true;

			// The drain and inlet are plain FluidPorts, so only an ID and a name are set on them.
			drainPort = new FluidPort();
			drainPort.ID = 3;
			drainPort.Name = "DRAIN_PORT";

			inletPort = new FluidPort();
			inletPort.ID = 4;
			inletPort.Name = "INLET_PORT";

			eleSupplyPort = new RoundGasPort();
			eleSupplyPort.ID = 5;
			eleSupplyPort.Name = "ELE_SUPPLY_PORT";
			eleSupplyPort.EndPreparation = "HVAC_PLAIN_END";
			eleSupplyPort.EndPreparationLength = 0;
			eleSupplyPort.EndPreparationSize = 0;
			eleSupplyPort.isFixedEndprep = true;

			// The add order defines the list indices 0 to 4 that Setup casts back to typed ports,
			// so reordering these calls breaks Setup.
			_fluidPorts.Add(inletAirPort);
			_fluidPorts.Add(outletAirPort);
			_fluidPorts.Add(drainPort);
			_fluidPorts.Add(inletPort);
			_fluidPorts.Add(eleSupplyPort);
		}

		#region Public Methods

		/// <summary>
		/// Creates the 3D Scrubber body.
		/// </summary>
		public override List<ElementHolder> Create3DElements()
		{
			List<ElementHolder> ehBodyList = new List<ElementHolder>();
			// All geometry comes from CreateScrubberBody; this wrapper only collects it.
			ehBodyList.AddRange(CreateScrubberBody());

			return ehBodyList;
		}

		/// <summary>
		/// Method to create the scrubber body.
		/// </summary>
		/// <returns>Bodies of the scrubber</returns>
		public List<ElementHolder> CreateScrubberBody()
		{
			List<ElementHolder> ehBodySet = new List<ElementHolder>();
			BMGatheredElement builder = _app.CreateGatheredElement();

			// The eight outline curves and eleven points describe the motor body footprint at its
			// top and bottom elevations.
			ElementHolder[] eh = new ElementHolder[8];
			DPoint3d[] vertices = new DPoint3d[11];

			BMechEndData end1 = new BMechEndData();
			end1.Width = rainHoodDia;
			end1.Depth = rainHoodDia;
			end1.Shape = BMdEndShape.Round;

			BMechEndData end2 = new BMechEndData();
			end2.Width = scrubberDia;
			end2.Depth = scrubberDia;
			end2.Shape = BMdEndShape.Round;

			BMechEndData end3 = new BMechEndData();
			end3.Width = motorBodyDia;
			end3.Depth = motorBodyDia;
			end3.Shape = BMdEndShape.Round;

			//EllipseElement
			DMatrix3d rMatrix1 = new DMatrix3d();
			// A zero angle gives a rotation that leaves the two ellipses below flat in the XY
			// plane at their centre height.
			double radians1 = Angle.DegreesToRadians(0.0000);
			Angle ang1 = Angle.FromRadians(radians1);
			rMatrix1.InitRotation(1, ang1);

			double angle1 = Math.PI / 2;
			// Angle at which a line at x = r - outletDia meets the motor body circle of radius r.
			// For example, motorBodyDia 10 and outletDia 3 give r 5, sin 0.4 and about 0.4115 rad;
			// validation keeps outletDia positive and at most 45% of the diameter, so the Asin
			// argument stays inside its domain.
			double angleBetVertLines = Math.Asin(((motorBodyDia * 0.5) - (outletDia)) / (motorBodyDia * 0.5));
			// Halfway between that angle and pi/2, used to place a point on the short arc; in the
			// example it is about 0.991 rad.
			double angleMid = angleBetVertLines + ((angle1 - angleBetVertLines) * (0.5));

			// Despite their names, yForPt1 and yForPt2 are used as x coordinates and zForPt3 as a
			// negative y; in the example they give the point (2, -4.583).
			double yForPt1 = (motorBodyDia * 0.5) - outletDia;
			double yForPt2 = yForPt1;
			double zForPt3 = (motorBodyDia * 0.5) * (Math.Cos(angleBetVertLines));

			// Points 0 to 2 lie on the circle at the motor top elevation and points 3 to 5 repeat
			// them at its bottom (the scrubber top).
			vertices[0] = DPoint3d.FromXYZ(motorBodyDia * 0.5, 0, scrubberHeight + motorBodyHeight);
			vertices[1] = DPoint3d.FromXYZ(-vertices[0].x, 0, vertices[0].z);
			vertices[2] = DPoint3d.FromXYZ(yForPt2, -zForPt3, vertices[0].z);

			vertices[3] = DPoint3d.FromXYZ(motorBodyDia * 0.5, 0, scrubberHeight);
			vertices[4] = DPoint3d.FromXYZ(-vertices[0].x, vertices[3].y, vertices[3].z);
			vertices[5] = DPoint3d.FromXYZ(yForPt2, -zForPt3, vertices[3].z);

			// Points 6 to 9 are the corners of a square notch of width outletDia in the -Y
			// quadrant at top and bottom, where the outlet leaves the motor body.
			vertices[6] = DPoint3d.FromXYZ(motorBodyDia * 0.5, -(motorBodyDia * 0.5), vertices[0].z);
			vertices[7] = DPoint3d.FromXYZ(vertices[6].x, vertices[6].y, vertices[3].z);

			vertices[8] = DPoint3d.FromXYZ(yForPt1, -(motorBodyDia * 0.5), vertices[0].z);
			vertices[9] = DPoint3d.FromXYZ(vertices[8].x, vertices[8].y, vertices[3].z);

			//Mid Point Calculation
			vertices[10] = DPoint3d.FromXYZ((motorBodyDia * 0.5) * (Math.Sin(angleMid)), -(motorBodyDia * 0.5) * (Math.Cos(angleMid)), vertices[0].z);

			// Each arc runs from +X through -X to the notch point, so it takes the long way round
			// and leaves out the notch region.
			eh[0] = _app.CreateArcElementByPoints(vertices[0], vertices[1], vertices[2]);
			eh[1] = _app.CreateArcElementByPoints(vertices[3], vertices[4], vertices[5]);

			// The lines trace the notch's outer edges at the top and bottom; eh[7] closes the
			// notch across its far side at the top.
			eh[2] = _app.CreateLineElement(vertices[0], vertices[6]);
			eh[3] = _app.CreateLineElement(vertices[2], vertices[8]);
			eh[4] = _app.CreateLineElement(vertices[3], vertices[7]);
			eh[5] = _app.CreateLineElement(vertices[5], vertices[9]);
			// Through point 10 this arc takes the short way from +X to the notch point, bounding
			// the notch's top face.
			eh[6] = _app.CreateArcElementByPoints(vertices[0], vertices[10], vertices[2]);
			eh[7] = _app.CreateLineElement(vertices[6], vertices[8]);

			#region RainHood Body
			//*** BMGelsElement - Rain Hood Cone
			builder.Cursor.Initialize();
			// The cursor is placed at the full stack height: scrubber, then motor body, then hood.
			builder.Cursor.Location = DPoint3d.FromXYZ(0, 0, scrubberHeight + motorBodyHeight + rainHoodHeight);
			builder.Cursor.Rotate(BMdCursorDirection.Top, angle1);
			builder.AddSolid(end1, end1, DPoint3d.Zero, BMdGraphicsType.Construction, BMdComponentType.NotSpecified, rainHoodHeight);
			ehBodySet.Add(builder.Create());
			//*** BMelcElement - Motor body top
			ehBodySet.Add(_app.CreateEllipseElement(DPoint3d.FromXYZ(0, 0, scrubberHeight + motorBodyHeight), (motorBodyDia * 0.5), (motorBodyDia * 0.5), rMatrix1, 0));
			#endregion

			#region Motor Body
			//*** BMLfElement - Upper and lower surface of the motor body
			builder.Cursor.Initialize();
			// Lofting the short arc against the notch's far edge fills the top of the notch
			// region.
			builder.AddLoftingSurface(eh[6], eh[7], BMdGraphicsType.Construction);
			ehBodySet.Add(builder.Create());
			// Lofting the top arc against the bottom arc gives the curved wall of the motor body.
			builder.AddLoftingSurface(eh[0], eh[1], BMdGraphicsType.Construction);
			ehBodySet.Add(builder.Create());

			//*** BMLfElement - Vertical lines joins the surface of the motor body.
			builder.AddLoftingSurface(eh[2], eh[4], BMdGraphicsType.Construction);
			ehBodySet.Add(builder.Create());
			// Lofting the matching top and bottom lines forms the notch's flat side walls.
			builder.AddLoftingSurface(eh[3], eh[5], BMdGraphicsType.Construction);
			ehBodySet.Add(builder.Create());
			#endregion Motor Body

			#region Air outlet
			//*** BMBsgElement - Elbow motor exit air port
			builder.Cursor.Initialize();
			// The cursor starts at the notch centre on the y = -r face at mid motor-body height;
			// Setup places outletAirPort at this point moved a further outletLength along -Y.
			builder.Cursor.Translate(DPoint3d.FromXYZ(((motorBodyDia * 0.5) - (outletDia * 0.5)), -(motorBodyDia * 0.5), ((motorBodyHeight * 0.5) + (scrubberHeight))));
			builder.Cursor.Rotate(BMdCursorDirection.Right, angle1);

			BMechEndData end4 = new BMechEndData();
			end4.Width = outletDia;
			end4.Depth = motorBodyHeight;
			end4.Shape = BMdEndShape.Rectangular;

			BMechEndData end5 = new BMechEndData();
			end5.Width = outletDia;
			end5.Depth = outletDia;
			end5.Shape = BMdEndShape.Round;

			// A rectangular end of outletDia by motorBodyHeight is paired with a round outletDia
			// end here, fitting the square notch face to the round duct.
			builder.AddDifference(end4, end5, DPoint3d.Zero, BMdComponentType.NotSpecified, BMdGraphicsType.Construction);
			ehBodySet.Add(builder.Create());

			//*** BMBsgElement - Elbow motor air exit port
			builder.AddSurface(end5, end5, DPoint3d.Zero, BMdGraphicsType.Construction, BMdComponentType.NotSpecified, -outletLength);
			// The round outlet duct is extruded with a negative length, -outletLength, from the
			// same cursor.
			ehBodySet.Add(builder.Create());
			#endregion Air outlet

			#region Scrubber Body

			//BMelcElement - Scrubber Bottom
			builder.Cursor.Initialize();
			// A flat disc at z = 0 closes the bottom of the shell.
			ehBodySet.Add(_app.CreateEllipseElement(DPoint3d.FromXYZ(0, 0, 0), scrubberDia / 2, scrubberDia / 2, rMatrix1, 0));

			//BMBsgElement - Scrubber Body After Transalte and Rotation.
			builder.Cursor.Translate(DPoint3d.FromXYZ(0, 0, scrubberHeight));
			builder.Cursor.Rotate(BMdCursorDirection.Top, angle1);
			// At the shell top the scrubber diameter is paired with the motor body diameter;
			// ValidateProperties keeps motorBodyDia no larger than scrubberDia.
			builder.AddDifference(end2, end3, DPoint3d.FromXYZ(0, 0, 0), BMdComponentType.NotSpecified, BMdGraphicsType.Construction);
			ehBodySet.Add(builder.Create());

			// Unlike the motor body and outlet pieces, the shell, air inlet, drain and inlet are
			// saved with SaveBodySet rather than created one at a time; the single Create before
			// the return adds them.
			builder.AddSurface(end2, end2, DPoint3d.FromXYZ(0, 0, 0), BMdGraphicsType.Construction, BMdComponentType.NotSpecified, scrubberHeight);
			builder.Cursor.Location = DPoint3d.Zero;
			builder.SaveBodySet(builder.Cursor.TranslatePointByDirection(builder.Cursor.Location, BMdCursorDirection.Top, ((end2.Width) / 2)), 0);
			#endregion Builder Body

			#region Air inlet
			//*** BMBsgElement - Elbow scrubber air inlet port
			BMechEndData end6 = new BMechEndData();
			end6.Width = inletDia;
			end6.Depth = inletDia;
			end6.Shape = BMdEndShape.Round;

			builder.Cursor.Initialize();
			// The air inlet axis sits inletOffset plus its radius above the base. Its length,
			// inletLength plus the shell radius, runs from the centre axis to the inletAirPort
			// location set in Setup.
			builder.Cursor.Translate(DPoint3d.FromXYZ(0, 0, ((inletDia * 0.5) + (inletOffset))));
			builder.Cursor.Rotate(BMdCursorDirection.Right, -angle1);
			builder.AddSurface(end6, end6, DPoint3d.Zero, BMdGraphicsType.Construction, BMdComponentType.NotSpecified, (inletLength + (scrubberDia * 0.5)));

			builder.SaveBodySet(builder.Cursor.Location, 0);
			#endregion Air Inlet

			#region Drain
			//BMBsgElement - Elbow scrubber drain port
			BMechEndData end7 = new BMechEndData();
			end7.Width = drainDia;
			end7.Depth = drainDia;
			end7.Shape = BMdEndShape.Round;

			builder.Cursor.Initialize();
			// The drain is built the same way along -X at drainOffset, with a negative length to
			// match drainPort.Location.
			builder.Cursor.Translate(DPoint3d.FromXYZ(0, 0, (drainOffset + (drainDia * 0.5))));
			builder.Cursor.Rotate(BMdCursorDirection.Front, -angle1);
			builder.AddSurface(end7, end7, DPoint3d.Zero, BMdGraphicsType.Construction, BMdComponentType.NotSpecified, -(drainLength + (scrubberDia * 0.5)));

			builder.SaveBodySet(builder.Cursor.Location, 0);
			#endregion Drain

			#region Inlet
			// INLET added in v14			
			BMechEndData end8 = new BMechEndData();
			end7.Width = m_inletDia;
			end7.Depth = m_inletDia;
			end7.Shape = BMdEndShape.Round;

			builder.Cursor.Initialize();
			// The inlet is again built along -X at m_inletBottomOffset plus its radius. It takes
			// its dimensions through end7, whose fields are reassigned above.
			builder.Cursor.Translate(DPoint3d.FromXYZ(0, 0, (m_inletBottomOffset + (m_inletDia * 0.5))));
			builder.Cursor.Rotate(BMdCursorDirection.Front, -angle1);
			builder.AddSurface(end7, end7, DPoint3d.Zero, BMdGraphicsType.Construction, BMdComponentType.NotSpecified, -(m_inletLength + (scrubberDia * 0.5)));

			builder.SaveBodySet(builder.Cursor.Location, 0);
			#endregion Inlet

			//*** BMsgElement
			ehBodySet.Add(builder.Create());

			// The list holds the separately created rain hood, ellipse, loft and outlet elements
			// followed by the final gathered element.
			return ehBodySet;
		}

		/// <summary>
		/// Method for checking the properties values entered by the user.
		/// If the values are invalid then it will be replaced by a limit value.
		/// </summary>
		public void ValidateProperties()
		{
			// these values can not be less than the minimum dimension
			double minDimension = HvacUtil.ConvertValue(1.0);
			// Each clamp also writes the corrected value back to the EC object, so the stored
			// property matches what is drawn.
			if (scrubberDia < minDimension)
			{
				scrubberDia = minDimension;
				_bmECObject.SetDoubleValue("SCRUBBER_DIAMETER", scrubberDia);
			}
			if (scrubberHeight < minDimension)
			{
				scrubberHeight = minDimension;
				_bmECObject.SetDoubleValue("SCRUBBER_HEIGHT", scrubberHeight);
			}
			if (rainHoodDia < minDimension)
			{
				rainHoodDia = minDimension;
				_bmECObject.SetDoubleValue("RAINHOOD_DIAMETER", rainHoodDia);
			}
			// The rain hood height may be zero; only negative values are raised.
			if (rainHoodHeight < 0.0)
			{
				rainHoodHeight = 0;
				_bmECObject.SetDoubleValue("RAINHOOD_HEIGHT", rainHoodHeight);
			}

			if (motorBodyDia < minDimension)
			{
				motorBodyDia = minDimension;
				_bmECObject.SetDoubleValue("MOTOR_BODY_DIAMETER", motorBodyDia);
			}
			// This runs after the minimum check, so the motor body never overhangs the shell; if
			// scrubberDia is also at its minimum, both end equal.
			if (motorBodyDia > scrubberDia)
			{
				motorBodyDia = scrubberDia;
				_bmECObject.SetDoubleValue("MOTOR_BODY_DIAMETER", motorBodyDia);
			}
			if (motorBodyHeight < minDimension)
			{
				motorBodyHeight = minDimension;
				_bmECObject.SetDoubleValue("MOTOR_BODY_HEIGHT", motorBodyHeight);
			}

			//this has to be greater than or equal to 10% of the motorbody
			if (outletDia < (motorBodyDia * 0.10))
			{
				outletDia = (motorBodyDia * 0.10);
				_bmECObject.SetDoubleValue("AIR_OUTLET_DIAMETER", outletDia);
			}
			//this has to be smaller than or equal to 45% of the motorbody
			if (outletDia > (motorBodyDia * 0.45))
			{
				outletDia = (motorBodyDia * 0.45);
				_bmECObject.SetDoubleValue("AIR_OUTLET_DIAMETER", outletDia);
			}
			//this has to be smaller than or equal to motorBodyHeight
			if (outletDia > (motorBodyHeight))
			{
				outletDia = motorBodyHeight;
				_bmECObject.SetDoubleValue("AIR_OUTLET_DIAMETER", outletDia);

			}
			if (outletLength < minDimension)
			{
				outletLength = minDimension;
				_bmECObject.SetDoubleValue("AIR_OUTLET_LENGTH", outletLength);
			}

			if (inletDia < minDimension)
			{
				inletDia = minDimension;
				_bmECObject.SetDoubleValue("AIR_INLET_DIAMETER", inletDia);
			}
			// The later cap again wins: scrubberDia 4 and scrubberHeight 1.5 limit inletDia first
			// to 2 and then to 1.485.
			if (inletDia > (scrubberDia * 0.5))
			{
				inletDia = (scrubberDia * 0.5);
				_bmECObject.SetDoubleValue("AIR_INLET_DIAMETER", inletDia);
			}
			if (inletDia > (scrubberHeight * 0.99))
			{
				inletDia = (scrubberHeight * 0.99);
				_bmECObject.SetDoubleValue("AIR_INLET_DIAMETER", inletDia);
			}
			if (inletLength < minDimension)
			{
				inletLength = minDimension;
				_bmECObject.SetDoubleValue("AIR_INLET_LENGTH", inletLength);
			}

			// The drain is the only diameter allowed below minDimension, down to three quarters of
			// it.
			if (drainDia < (minDimension * 0.75))
			{
				drainDia = minDimension * 0.75;
				_bmECObject.SetDoubleValue("DRAIN_DIAMETER", drainDia);

			}
			if (drainLength < minDimension)
			{
				drainLength = minDimension;
				_bmECObject.SetDoubleValue("DRAIN_LENGTH", drainLength);
			}

			// INLET added in v14
			if (m_inletDia < minDimension)
			{
				m_inletDia = minDimension;
				_bmECObject.SetDoubleValue("INLET_DIAMETER", m_inletDia);
			}
			if (m_inletDia > (scrubberDia * 0.5))
			{
				m_inletDia = (scrubberDia * 0.5);
				_bmECObject.SetDoubleValue("INLET_DIAMETER", m_inletDia);
			}
			// Capping at a quarter of scrubberHeight, with the inlet bottom at three quarters of
			// it, keeps the inlet's top at or below the shell top.
			if (m_inletDia > (scrubberHeight * 0.25))
			{
				m_inletDia = (scrubberHeight * 0.25);
				_bmECObject.SetDoubleValue("INLET_DIAMETER", m_inletDia);
			}
			if (m_inletLength < minDimension)
			{
				m_inletLength = minDimension;
				_bmECObject.SetDoubleValue("INLET_LENGTH", m_inletLength);
			}
		}

		/// <summary>
		/// Computes the variables required to create the 3d scrubber graphics.
		/// </summary>
		public override void Setup()
		{
			// The flag only switches on; Setup runs its full body on every call.
			if (!_initialized)
			{
				_initialized = true;
			}

			// Ports are populated before the properties are read, and the port objects are then
			// taken back from _fluidPorts below.
			PopulatePorts();

			// All values read here are raw; none are used before ValidateProperties.
			scrubberDia = _bmECObject.GetDoubleValue("SCRUBBER_DIAMETER");
			scrubberHeight = _bmECObject.GetDoubleValue("SCRUBBER_HEIGHT");
			motorBodyDia = _bmECObject.GetDoubleValue("MOTOR_BODY_DIAMETER");
			motorBodyHeight = _bmECObject.GetDoubleValue("MOTOR_BODY_HEIGHT");
			outletDia = _bmECObject.GetDoubleValue("AIR_OUTLET_DIAMETER");
			outletLength = _bmECObject.GetDoubleValue("AIR_OUTLET_LENGTH");
			inletDia = _bmECObject.GetDoubleValue("AIR_INLET_DIAMETER");
			inletLength = _bmECObject.GetDoubleValue("AIR_INLET_LENGTH");
			drainDia = _bmECObject.GetDoubleValue("DRAIN_DIAMETER");
			drainLength = _bmECObject.GetDoubleValue("DRAIN_LENGTH");
			rainHoodDia = _bmECObject.GetDoubleValue("RAINHOOD_DIAMETER");
			rainHoodHeight = _bmECObject.GetDoubleValue("RAINHOOD_HEIGHT");

			// INLET added in v14
			m_inletDia = _bmECObject.GetDoubleValue("INLET_DIAMETER");
			m_inletLength = _bmECObject.GetDoubleValue("INLET_LENGTH");

			inletOffset = HvacUtil.ConvertValue(1.0);
			drainOffset = HvacUtil.ConvertValue(1.0);
			m_eleSupplyDia = HvacUtil.ConvertValue(1.0);

			// Validation runs before m_inletBottomOffset and every port location are derived, so
			// they all use clamped values.
			ValidateProperties();

			// INLET added in v14
			m_inletBottomOffset = (scrubberHeight * 0.75);

			orientation1 = DVector3d.FromXYZ(0, 0, 1);
			direction1 = DVector3d.FromXYZ(0, -1, 0);
			direction2 = DVector3d.FromXYZ(-1, 0, 0);

			// The indices follow the constructor's add order; with the as casts, a mismatch gives
			// null and the property sets below fail.
			inletAirPort = _fluidPorts[0] as RoundGasPort;
			outletAirPort = _fluidPorts[1] as RoundGasPort;
			drainPort = _fluidPorts[2] as FluidPort;
			inletPort = _fluidPorts[3] as FluidPort;
			eleSupplyPort = _fluidPorts[4] as RoundGasPort;

			// For example, scrubberDia 4, inletLength 2, inletOffset 1 and inletDia 1 place the
			// port at (0, -4, 1.5), the open end of the pipe built in CreateScrubberBody.
			inletAirPort.Location = DPoint3d.FromXYZ(0, -(inletLength + (scrubberDia * 0.5)), (inletOffset + (inletDia * 0.5)));
			inletAirPort.Orientation = orientation1;
			inletAirPort.Direction = direction1;
			inletAirPort.Diameter = inletDia;

			// The port sits at the end of the outlet duct: the notch centre x, then radius plus
			// outletLength along -Y, at mid motor-body height.
			outletAirPort.Location = DPoint3d.FromXYZ((motorBodyDia * 0.5) - (outletDia * 0.5), -(motorBodyDia * 0.5) - outletLength, (scrubberHeight + (motorBodyHeight * 0.5)));
			outletAirPort.Orientation = orientation1;
			outletAirPort.Direction = direction1;
			outletAirPort.Diameter = outletDia;

			// The drain's open end lies along -X at the shell radius plus drainLength.
			drainPort.Location = DPoint3d.FromXYZ(-((scrubberDia * 0.5) + drainLength), 0, (drainOffset + (drainDia * 0.5)));
			drainPort.Orientation = orientation1;
			drainPort.Direction = direction2;
			drainPort.Diameter = drainDia;

			// The inlet mirrors the drain on -X but at m_inletBottomOffset plus its radius.
			inletPort.Location = DPoint3d.FromXYZ(-((scrubberDia * 0.5) + m_inletLength), 0, (m_inletBottomOffset + (m_inletDia * 0.5)));
			inletPort.Orientation = orientation1;
			inletPort.Direction = direction2;
			inletPort.Diameter = m_inletDia;

			// The electrical supply port sits on the motor body's -X surface at mid height, with
			// no matching geometry created.
			eleSupplyPort.Location = DPoint3d.FromXYZ(-(motorBodyDia * 0.5), 0, (scrubberHeight + (motorBodyHeight * 0.5)));
			eleSupplyPort.Orientation = orientation1;
			eleSupplyPort.Direction = direction2;
			eleSupplyPort.Diameter = m_eleSupplyDia;
		}

		#endregion
	}
}
