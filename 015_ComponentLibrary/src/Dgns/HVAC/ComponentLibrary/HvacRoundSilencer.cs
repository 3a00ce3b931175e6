/*
 * Builds a straight round HVAC silencer as a parametric component with two round gas ports, a 3D
 * body, an optional insulation shell, end preparations and a centre line. Setup reads LENGTH and
 * the diameters from the component's properties and forces the run diameter to equal the main
 * diameter. It then places the main port at the origin facing -X and the run port at LENGTH facing
 * +X. Create3DElements calls Setup first, so each geometry step uses freshly loaded fields and
 * port locations. The diameter field is shared state: CreateInsulation enlarges it in place, and
 * only the next Setup reloads it from DIAMETER.
 */
using System;
using System.Collections.Generic;

using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
	public class HvacRoundSilencer : HvacComponent
	{
		//member variables for class properties
		double length;
		/// <summary>
		/// Outer body diameter; after CreateInsulation runs it holds the insulated diameter until
		/// Setup reloads it.
		/// </summary>
		double diameter;
		double mainDiameter;
		/// <summary>
		/// Equal to mainDiameter once setFittingDefaults has run.
		/// </summary>
		double runDiameter;
		/// <summary>
		/// Diameter of the inner core surface and of the two curved end profiles drawn in
		/// create3DProfile.
		/// </summary>
		double damperDiameter;

		//Hvac specific code for creating ports
		RoundGasPort mainPort;
		RoundGasPort runPort;


		/// <summary>
		/// Inititalizes a new instance of this class and sets up various private members.
		/// </summary>
		public HvacRoundSilencer()
		{
			mainPort = new RoundGasPort();
			mainPort.ID = 1;
			mainPort.Name = "MAIN_PORT";

			runPort = new RoundGasPort();
			runPort.ID = 2;
			runPort.Name = "RUN_PORT";

			// List order matters, because createCenterLine reads _ports[0] and _ports[1] as the
			// two ends of the line.
			_ports.Add(mainPort);
			_ports.Add(runPort);
		}

		/// <summary>
		/// Setup calls this before sizing the ports, so the run port gets the corrected run
		/// diameter.
		/// </summary>
		private void setFittingDefaults()
		{
			length = GetPropertyAsDouble("LENGTH", true);
			diameter = GetPropertyAsDouble("DIAMETER", true);
			mainDiameter = GetPropertyAsDouble("MAIN_DIAMETER", true);
			runDiameter = GetPropertyAsDouble("RUN_DIAMETER", true);
			damperDiameter = GetPropertyAsDouble("DAMPER_DIAMETER", true);

			// A silencer can't have the run diameter!
			if (runDiameter != mainDiameter)
			{
				// The stored property is rewritten as well, so the component data matches the
				// geometry; for example, MAIN 0.3 and RUN 0.25 leaves both at 0.3.
				runDiameter = mainDiameter;
				//TFS 7231: Converting doubles to Internal
				SetPropertyAsDouble("RUN_DIAMETER", runDiameter, true);
			}

		}

		#region Create3DElements
		/// <summary>
		/// With insulation true, this yields a single insulation-typed surface of the current
		/// diameter over the full length. Otherwise it yields the body, the two end rings, the
		/// inner core and its two end profiles. Any exception is caught, and the elements built up
		/// to that point are returned.
		/// </summary>
		private List<ElementHolder> create3DProfile(bool insulation)
		{
			List<ElementHolder> entities = new List<ElementHolder>();
			try
			{
				ElementHolder profElement = null;
				ElementHolder profElement1 = null;

				//gathered element
				BMGatheredElement gatheredElement = _app.CreateGatheredElement();
				//component 1
				BMechEndData baseEnd = new BMechEndData();
				BMechEndData holeEnd = new BMechEndData();

				if (insulation)
				{
					baseEnd.Width = this.diameter;
					baseEnd.Depth = this.diameter;
					baseEnd.Shape = BMdEndShape.OBROUND;
					baseEnd.Discipline = _discipline;

					gatheredElement.Cursor.Initialize();
					gatheredElement.Cursor.Location = DPoint3d.Zero;

					//mark the anchor for insulation
					gatheredElement.AddSurface(baseEnd, baseEnd, DPoint3d.Zero, BMdGraphicsType.INSULATION, BMdComponentType.MAIN, this.length);
					entities.Add(gatheredElement.Create());
				}
				else
				{
					baseEnd.Width = this.diameter;
					baseEnd.Depth = this.diameter;
					baseEnd.Shape = BMdEndShape.OBROUND;
					baseEnd.Discipline = _discipline;

					gatheredElement.Cursor.Initialize();
					gatheredElement.Cursor.Location = DPoint3d.Zero;

					gatheredElement.AddSurface(baseEnd, baseEnd, DPoint3d.Zero, BMdGraphicsType.SYMBOLOGY, BMdComponentType.MAIN, this.length);
					holeEnd.Width = this.mainDiameter;
					holeEnd.Depth = this.mainDiameter;
					holeEnd.Shape = BMdEndShape.OBROUND; //use as inlet or outlet?;
					holeEnd.Discipline = _discipline;

					gatheredElement.Cursor.Initialize();
					// The end ring at x = 0 is the outer diameter minus the main-diameter opening.
					gatheredElement.AddDifference(baseEnd, holeEnd, DPoint3d.Zero, BMdComponentType.CPU, BMdGraphicsType.SYMBOLOGY);

					// Moving only the cursor repeats the same ring at the run end.
					gatheredElement.Cursor.Location = DPoint3d.FromXYZ(this.length, 0, 0);
					gatheredElement.AddDifference(baseEnd, holeEnd, DPoint3d.Zero, BMdComponentType.CPU, BMdGraphicsType.SYMBOLOGY);

					entities.Add(gatheredElement.Create());

					//Additional elements to add the silencer geometry.
					BMGatheredElement gatheredElement1 = _app.CreateGatheredElement();
					baseEnd.Width = this.damperDiameter;
					baseEnd.Depth = this.damperDiameter;
					baseEnd.Shape = BMdEndShape.OBROUND;
					baseEnd.Discipline = _discipline;
					// The core starts half a damper diameter in from the main end and runs for
					// length minus damperDiameter. For example, length 1.0 and damperDiameter 0.2
					// give a core from x = 0.1 to x = 0.9.
					DPoint3d offsetPoint = DPoint3d.FromXYZ(this.damperDiameter / 2.0, 0, 0);

					gatheredElement1.Cursor.Initialize();
					gatheredElement1.Cursor.Location = offsetPoint;
					gatheredElement1.AddSurface(baseEnd, baseEnd, DPoint3d.Zero, BMdGraphicsType.SYMBOLOGY, BMdComponentType.CPU, this.length - this.damperDiameter);
					entities.Add(gatheredElement1.Create());

					offsetPoint = DPoint3d.FromXYZ(this.damperDiameter / 2.0, 0, 0);

					DMatrix3d elementOrientation = new DMatrix3d();
					// This elliptical element has both radii equal to damperDiameter/2, centred at
					// the core's start. The 180-degree rotation about axis 1 and the translation
					// by damperDiameter then reposition it.
					profElement1 = _app.CreateEllipticalElement(offsetPoint, damperDiameter / 2, damperDiameter / 2, elementOrientation, 1, Angle.DegreesToRadians(180));
					elementOrientation.InitRotation(1, Angle.FromDegrees(180));
					offsetPoint = DPoint3d.FromXYZ(damperDiameter, 0, 0);
					_app.TranslateElement(profElement1, elementOrientation, offsetPoint);

					entities.Add(profElement1);

					// The second profile is left unrotated and centred at the core's far end.
					offsetPoint = DPoint3d.FromXYZ(length - damperDiameter / 2.0, 0, 0);
					elementOrientation = new DMatrix3d();
					profElement = _app.CreateEllipticalElement(offsetPoint, damperDiameter / 2, damperDiameter / 2, elementOrientation
						, 1, Angle.DegreesToRadians(180));

					entities.Add(profElement);
					SetTypeAndSymbology(ref entities, BMdGraphicsType.SYMBOLOGY);
				}
			}
			catch (Exception)
			{
			}

			return entities;
		}

		//function to create the center line
		private List<ElementHolder> createCenterLine()
		{
			List<ElementHolder> entities = new List<ElementHolder>();

			// Relies on Setup having placed the ports, so the line spans x = 0 to x = length.
			entities.Add(_app.CreateLineElement(_ports[0].Location, _ports[1].Location));

			//set level and symbology
			if (null != entities)
			{
				SetTypeAndSymbology(ref entities, BMdGraphicsType.CENTER);
			}

			return entities;
		}

		public override List<ElementHolder> Create3DElements()
		{
			// A fresh list on each call means repeated calls do not accumulate elements.
			_elements = new List<ElementHolder>();

			try
			{
				Setup();

				// The body is built before CreateInsulation because that call enlarges diameter in
				// place.
				_elements.AddRange(create3DProfile(false));
				// Thicknesses up to 0.001 count as no insulation.
				if (this._insulationThickness > 0.001)
				{
					_elements.AddRange(CreateInsulation());
				}

				_elements.AddRange(CreateHvacEndPreps());
				if (_addcenterline)
				{
					_elements.AddRange(createCenterLine());
				}

			}
			catch (Exception)
			{
			}

			return _elements;
		}

		#endregion Create3DElements

		#region SETUP
		public override void Setup()
		{
			base.Setup();

			//Set the fittng specific defaults
			setFittingDefaults();

			// Ports are looked up by sequence, not list index. A missing port, or one that is not
			// a RoundGasPort, casts to null, and its updates below are skipped.
			this.mainPort = PortHelper.GetPortBySequence(this._ports, 1) as RoundGasPort;
			this.runPort = PortHelper.GetPortBySequence(this._ports, 2) as RoundGasPort;


			if (null != this.mainPort)
			{
				this.mainPort.Diameter = mainDiameter;
			}

			if (null != this.runPort)
			{
				this.runPort.Diameter = runDiameter;
			}
			//setup ports components

			DVector3d orientation = DVector3d.FromXYZ(0, 0, 1);
			DPoint3d portLocation = DPoint3d.FromXYZ(0.0, 0.0, 0.0);
			DVector3d portDirection = DVector3d.FromXYZ(-1.0, 0.0, 0.0);

			if (null != mainPort)
			{
				mainPort.ID = 1;
				mainPort.Name = "MAIN_PORT";
				mainPort.Location = portLocation;
				mainPort.Orientation = orientation;
				mainPort.Direction = portDirection;
			}

			// The run port sits at the far end of the body and faces away from the main port.
			portLocation = DPoint3d.FromXYZ(length, 0.0, 0.0);
			portDirection = DVector3d.FromXYZ(1.0, 0.0, 0.0);

			if (null != runPort)
			{
				runPort.ID = 2;

				runPort.Name = "RUN_PORT";
				runPort.Location = portLocation;
				runPort.Orientation = orientation;
				runPort.Direction = portDirection;
			}

			//build placement points
			this._placementPoints.Clear();

			// The list was cleared above, so each Setup call produces exactly one placement point
			// per port.
			foreach (GasPort aPort in this._ports)
			{
				PlacementPoint placementPoint = new PlacementPoint(aPort);
				placementPoint.IsPort = true;
				this._placementPoints.Add(placementPoint);
			}
		}
		#endregion SETUP

		/// <summary>
		/// Adds twice the insulation thickness to diameter and draws the shell at that size; for
		/// example, 0.3 with a thickness of 0.025 gives 0.35. The enlarged value stays until the
		/// next Setup.
		/// </summary>
		public override List<ElementHolder> CreateInsulation()
		{
			List<ElementHolder> entities = new List<ElementHolder>();

			//Increments the diameter by twice the insulation thickness
			this.diameter += (2 * _insulationThickness);

			entities.AddRange(create3DProfile(true));

			//set level and symbology
			if (null != entities)
			{
				SetTypeAndSymbology(ref entities, BMdGraphicsType.INSULATION);
			}

			return entities;
		}
	}
}
