/*
 * Builds a straight HVAC coupling whose two ends share one section, which is rectangular, round or
 * oval. Create3DElements first calls Setup. Setup reads the dimensions and connection type from
 * the component properties and forces the run end to the main end's size. When the shape has
 * changed it swaps both ports to the port class for that shape, then places them at x = 0 and x =
 * length. The profile, insulation, end preparations and optional centerline are then drawn from
 * those fields and ports. The shape seen on the previous Setup call stays in legType, so the port
 * swap happens only when the new shape differs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;
using Bentley.ECObjects.Schema;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
	/// <summary>
	///  The HVACCoupling joins 2 HVAC run elements
	/// </summary>
	public class HvacCoupling : HvacComponent
	{
		#region Variable Definitions

		/// <summary>
		/// Distance along X between the main port at the origin and the run port, and the extrusion
		/// length of the coupling surface.
		/// </summary>
		double length;
		double mainHeight;
		double mainWidth;
		double runHeight;
		double runWidth;
		double mainDiameter;
		double runDiameter;

		/// <summary>
		/// RECTANGULAR, ROUND or OVAL; null until the first Setup, after which it holds the last
		/// shape read so Setup can detect a change.
		/// </summary>
		string legType;

		/// <summary>
		/// The rectangular pair is made in the constructor; the round and oval pairs are created in
		/// Setup the first time that shape is selected and are reused afterwards.
		/// </summary>
		RectangularGasPort mainPort_rect;
		RectangularGasPort runPort_rect;
		RoundGasPort mainPort_round;
		RoundGasPort runPort_round;
		OvalGasPort mainPort_oval;
		OvalGasPort runPort_oval;
		#endregion

		/// <summary>
		/// This constructor initializes the ports and their owner id's
		/// </summary>
		public HvacCoupling() : base()
		{
			// Initializing the ports. Currently we do not have the ports in .ecXML file
			this.mainPort_rect = new RectangularGasPort();
			// Because the rectangular pair starts in _ports, the first Setup infers RECTANGULAR
			// from the port class while legType is still null.
			this.mainPort_rect.ID = 1;
			this.mainPort_rect.Name = "MAIN_PORT";

			this.runPort_rect = new RectangularGasPort();
			this.runPort_rect.ID = 2;
			this.runPort_rect.Name = "RUN_PORT";
				
			this._ports.Add(mainPort_rect);

			this._ports.Add(runPort_rect);
		}

		/// <summary>
		/// Loads the fields from the properties and writes normalized values back: an empty
		/// CONNECTION_TYPE becomes RECTANGULAR and is stored as COMPONENT_SHAPE, and each run
		/// dimension is overwritten by its main counterpart. For example, MAIN_WIDTH 400 with
		/// RUN_WIDTH 300 leaves both fields and the RUN_WIDTH property at 400.
		/// </summary>
		private void setFittingDefaults()
		{
			length = GetPropertyAsDouble("LENGTH", true);
			mainHeight = GetPropertyAsDouble("MAIN_HEIGHT", true);
			mainWidth = GetPropertyAsDouble("MAIN_WIDTH", true);
			runHeight = GetPropertyAsDouble("RUN_HEIGHT", true);
			runWidth = GetPropertyAsDouble("RUN_WIDTH", true);

			mainDiameter = GetPropertyAsDouble("MAIN_DIAMETER", true);
			runDiameter = GetPropertyAsDouble("RUN_DIAMETER", true);

			legType = GetPropertyAsString("CONNECTION_TYPE", true);
			if (legType.Equals(""))
			{
				legType = "RECTANGULAR";
			}
			SetPropertyAsString("COMPONENT_SHAPE", legType, true);

			if (runHeight != mainHeight)
			{
				runHeight = mainHeight;
				SetPropertyAsDouble("RUN_HEIGHT", runHeight, true);
			}
			if (runWidth != mainWidth)
			{
				runWidth = mainWidth;
				SetPropertyAsDouble("RUN_WIDTH", runWidth, true);
			}
			if (runDiameter != mainDiameter)
			{
				runDiameter = mainDiameter;
				SetPropertyAsDouble("RUN_DIAMETER", runDiameter, true);
			}
		}

		#region Creation of elements

		/// <summary>
		/// Creates the profile of the Coupling 
		/// </summary>
		/// <returns></returns>
		private List<ElementHolder> create3DProfile()
		{
			List<ElementHolder> ge_profile = new List<ElementHolder>();

			// A diameter of 0 with width 250 draws a 250 round section; the field itself is
			// replaced, so later insulation growth starts from 250.
			if (mainDiameter <= 0.0001)
			{
				mainDiameter = mainWidth;
			}

			try
			{
				BMGatheredElement shapeCoupling = this._app.CreateGatheredElement();
				shapeCoupling.isHVAC = true;

				BMechEndData endData = new BMechEndData();
				// Both ends get the same end data because setFittingDefaults already forced the
				// run size to the main size.
				if (legType.Equals("RECTANGULAR"))
				{
					endData.Width = mainWidth;
					endData.Depth = mainHeight;
					endData.Shape = BMdEndShape.Rectangular;

					// Only the rectangular branch empties these catalogue strings, and it does so
					// each time the profile is drawn; round and oval keep DEVICE_TYPE_CODE, which
					// Setup reads for their female check.
					this._bmECObject.SetStringValue("SPECIFICATION", "");
					this._bmECObject.SetStringValue("MANUFACTURER", "");
					this._bmECObject.SetStringValue("DEVICE_TYPE_CODE", "");
					this._bmECObject.SetStringValue("DESCRIPTION", "");
				}
				else if (legType.Equals("ROUND"))
				{
					endData.Width = mainDiameter;
					endData.Depth = mainDiameter;
					endData.Shape = BMdEndShape.Round;
				}
				else if (legType.Equals("OVAL"))
				{
					endData.Width = mainWidth;
					endData.Depth = mainHeight;
					endData.Shape = BMdEndShape.Ellipse;
				}
				endData.Discipline = _discipline;

				shapeCoupling.Cursor.Initialize();
				shapeCoupling.Cursor.Location = DPoint3d.Zero;
				// One surface from the origin along the length, tagged as Insulation graphics; its
				// area is then passed to CalculateOutsideSurfaceArea.
				shapeCoupling.AddSurface(endData, endData, DPoint3d.Zero, BMdGraphicsType.Insulation, BMdComponentType.Tap, length);
				ge_profile.Add(shapeCoupling.Create());

				this.CalculateOutsideSurfaceArea(shapeCoupling.SurfaceArea);

				this.SetTypeAndSymbology(ref ge_profile, BMdGraphicsType.Insulation);
			}
			catch (Exception)
			{
			}

			// Any failure while building is swallowed, so the caller gets an empty or partial list
			// instead of an exception.
			return ge_profile;
		}

		/// <summary>
		/// Create the centerline along x axis
		/// </summary>
		/// <returns>List of elements</returns>
		private List<ElementHolder> createCenterLine()
		{
			List<ElementHolder> lineElement = new List<ElementHolder>();

			// With fewer than two ports the centerline list stays empty.
			if (_ports.Count > 1)
			{
				lineElement.Add(this._app.CreateLineElement(this._ports[0].Location, this._ports[1].Location));
			}

			if (lineElement != null)
			{
				this.SetTypeAndSymbology(ref lineElement, BMdGraphicsType.Centerline);
			}

			return lineElement;
		}

		


		/// <summary>
		/// This routine will convert 
		/// A) The abstract data in to tangible form (ComponentElements)
		/// preparing the actual data that can be used in rendering and back annotation.
		/// </summary>
		/// <returns></returns>
		public override List<ElementHolder> Create3DElements()
		{
			// Cleared at the start of every build; the profile drawing then reports its area
			// through CalculateOutsideSurfaceArea.
			this.surfaceArea = 0;
			this._elements = new List<ElementHolder>();
			
			// Setup must run before any drawing because it refreshes the dimensions and port
			// positions that every later step reads.
			try
			{
				//preparing the abstract data.
				this.Setup();

				#region Create the profile

				List<ElementHolder> profile = this.create3DProfile();
				if (profile != null)
				{
					this._elements.AddRange(profile);
				}

				#endregion

				#region Create the insulation

				// Insulation is drawn only for a nonzero thickness; it enlarges the dimension
				// fields, which keep those values until the next Setup reloads them.
				if (this._insulationThickness != 0)
				{
					this._elements.AddRange(this.CreateInsulation());
				}

				#endregion

				#region Create the end preparation

				this._elements.AddRange(this.CreateHvacEndPreps());

				#endregion

				if (this._addcenterline)
				{
					this._elements.AddRange(this.createCenterLine());
				}
			}
			catch (Exception)
			{
			}

			// After an exception this still returns whatever elements were added before the
			// failure.
			return this._elements;
		}

		/// <summary>
		/// Setup the relevant Component's properties and coordinates
		/// </summary>
		public override void Setup()
		{
			//Abstracted Setup from Gas Component
			string selectedType = legType;

			// try to determine legType
			if (selectedType == null)
			{
				// On the first call legType is null, so the previous shape is read from the class
				// of the first port.
				if (this._ports[0].GetType() == typeof(RectangularGasPort))
				{
					selectedType = "RECTANGULAR";
				}
				else if (this._ports[0].GetType() == typeof(RoundGasPort))
				{
					selectedType = "ROUND";
				}
				else if (this._ports[0].GetType() == typeof(OvalGasPort))
				{
					selectedType = "OVAL";
				}
			}

			base.Setup();

			// setFittingDefaults runs after base.Setup and updates legType to the shape now in the
			// properties.
			setFittingDefaults();

			#region Setup ports for different types
			// Ports are swapped only when the shape changed since the last call. For example, on a
			// fresh coupling with CONNECTION_TYPE ROUND, selectedType is RECTANGULAR, so the round
			// pair replaces the rectangular one both in _ports and in the EC object.
			if (legType.Equals("RECTANGULAR") && selectedType != null && selectedType != legType)
			{
				if (this.mainPort_rect == null)
				{
					this.mainPort_rect = new RectangularGasPort();
				}
				if (this.runPort_rect == null)
				{
					this.runPort_rect = new RectangularGasPort();
				}
				// Modify ports + EC object.
				this.mainPort_rect.Width = this.mainWidth;
				this.mainPort_rect.Height = this.mainHeight;

				this.runPort_rect.Width = this.runWidth;
				this.runPort_rect.Height = this.runHeight;

				this._ports.Clear();
				this._ports.Add(this.mainPort_rect);
				this._ports.Add(this.runPort_rect);

				this._bmECObject.ReplacePort(this.mainPort_rect, this._bmECObject.Ports[0]);
				this._bmECObject.ReplacePort(this.runPort_rect, this._bmECObject.Ports[1]);
			}
			else if (legType.Equals("ROUND") && selectedType != null && selectedType != legType)
			{
				if (this.mainPort_round == null)
				{
					this.mainPort_round = new RoundGasPort();
				}
				if (this.runPort_round == null)
				{
					this.runPort_round = new RoundGasPort();
				}

				// Modify ports + EC object.
				this.mainPort_round.Diameter = this.mainDiameter;
				this.runPort_round.Diameter = this.runDiameter;

				// A round section is described by its diameter alone, so width and height follow
				// it.
				this.mainWidth = this.mainDiameter;
				this.mainHeight = this.mainDiameter;

				this._ports.Clear();
				this._ports.Add(this.mainPort_round);
				this._ports.Add(this.runPort_round);

				this._bmECObject.ReplacePort(this.mainPort_round, this._bmECObject.Ports[0]);
				this._bmECObject.ReplacePort(this.runPort_round, this._bmECObject.Ports[1]);
			}
			else if (legType.Equals("OVAL") && selectedType != null && selectedType != legType)
			{
				if (this.mainPort_oval == null)
				{
					this.mainPort_oval = new OvalGasPort();
				}
				if (this.runPort_oval == null)
				{
					this.runPort_oval = new OvalGasPort();
				}
				// Modify ports + EC object.
				this.mainPort_oval.Width = this.mainWidth;
				this.mainPort_oval.Height = this.mainHeight;

				this.runPort_oval.Width = this.runWidth;
				this.runPort_oval.Height = this.runHeight;

				this._ports.Clear();
				this._ports.Add(this.mainPort_oval);
				this._ports.Add(this.runPort_oval);

				this._bmECObject.ReplacePort(this.mainPort_oval, this._bmECObject.Ports[0]);
				this._bmECObject.ReplacePort(this.runPort_oval, this._bmECObject.Ports[1]);
			}

			#endregion

			#region Initialize the ports.

			// The main port sits at the origin facing -X and the run port at (length, 0, 0) facing
			// +X, both with +Z orientation, so the coupling lies along the X axis.
			DVector3d ge_normal = DVector3d.FromXYZ(0, 0, 1);
			DPoint3d ge_mlocation = DPoint3d.FromXYZ(0, 0, 0);
			DVector3d ge_mdirect = DVector3d.FromXYZ(-1, 0, 0);

			// IDs and names are set again here because ports swapped in above are newly created
			// objects.
			this._ports[0].ID = 1;
			this._ports[0].Name = "MAIN_PORT";
			this._ports[0].Location = ge_mlocation;
			this._ports[0].Orientation = ge_normal;
			this._ports[0].Direction = ge_mdirect;

			// These casts rely on _ports holding the port class for legType, which the swap above
			// establishes.
			if (legType.Equals("RECTANGULAR"))
			{
				((RectangularGasPort)this._ports[0]).Width = mainWidth;
				((RectangularGasPort)this._ports[0]).Height = mainHeight;
			}
			else if (legType.Equals("ROUND"))
			{
				((RoundGasPort)this._ports[0]).Diameter = mainDiameter;
			}
			else if (legType.Equals("OVAL"))
			{
				((OvalGasPort)this._ports[0]).Width = mainWidth;
				((OvalGasPort)this._ports[0]).Height = mainHeight;
			}

			DPoint3d ge_rlocation = DPoint3d.FromXYZ(this.length, 0, 0);
			DVector3d ge_rdirect = DVector3d.FromXYZ(1, 0, 0);

			if (this._ports.Count > 1)
			{
				this._ports[1].ID = 2;
				this._ports[1].Name = "RUN_PORT";
				this._ports[1].Location = ge_rlocation;
				this._ports[1].Orientation = ge_normal;
				this._ports[1].Direction = ge_rdirect;

				if (legType.Equals("RECTANGULAR"))
				{
					((RectangularGasPort)this._ports[1]).Width = runWidth;
					((RectangularGasPort)this._ports[1]).Height = runHeight;
				}
				else if (legType.Equals("ROUND"))
				{
					((RoundGasPort)this._ports[1]).Diameter = runDiameter;
				}
				else if (legType.Equals("OVAL"))
				{
					((OvalGasPort)this._ports[1]).Width = runWidth;
					((OvalGasPort)this._ports[1]).Height = runHeight;
				}
			}

			// Female fittings move their ports out by the end preparation length so that components can be placed end to end.
			if (legType.Equals("ROUND"))
			{
				// For a round coupling whose code contains MF, each port moves outward by its own
				// end preparation length. With length 100 and end preparation lengths of 40, the
				// ports land at x = -40 and x = 140.
				string commonName = GetPropertyAsString("DEVICE_TYPE_CODE", false);
				if (commonName.Contains("MF") || commonName.Contains("MFI") || commonName.Contains("MFVI"))
				{
					LindabFemaleFlag = true;
					_ports[0].Location = DPoint3d.FromXYZ(-((RoundGasPort)_ports[0]).EndPreparationLength, 0, 0);
					_ports[1].Location = DPoint3d.FromXYZ(length + ((RoundGasPort)_ports[1]).EndPreparationLength, 0, 0);
				}
			}
			else if (legType.Equals("OVAL"))
			{
				// Same outward shift for oval couplings, keyed on FOMF in the code.
				string commonName = GetPropertyAsString("DEVICE_TYPE_CODE", false);
				if (commonName.Contains("FOMF") || commonName.Contains("FOMFI"))
				{
					LindabFemaleFlag = true;
					_ports[0].Location = DPoint3d.FromXYZ(-((OvalGasPort)_ports[0]).EndPreparationLength, 0, 0);
					_ports[1].Location = DPoint3d.FromXYZ(length + ((OvalGasPort)_ports[1]).EndPreparationLength, 0, 0);
				}
			}
			// Placement points
			base._placementPoints.Clear();
			// Placement points are rebuilt from the final ports, one per port, after any female
			// offset so they match the shifted locations.
			foreach (GasPort port in _ports)
			{
				PlacementPoint PP = new PlacementPoint(port);
				PP.IsPort = true;
				base._placementPoints.Add(PP);
			}
			#endregion

			#region Update the ec object with the ports.

			// The EC object's port list is replaced by _ports so it carries the final IDs, sizes
			// and locations.
			this._bmECObject.Ports.Clear();
			this._bmECObject.Ports.AddRange(this._ports);

			#endregion
		}

		/// <summary>
		/// This will structure the Element when there is Insulation.
		/// </summary>
		/// <returns></returns>
		public override List<ElementHolder> CreateInsulation()
		{
			// Grows every section dimension by twice the thickness, one layer per side, then
			// redraws the profile with those values; with width 300 and thickness 25 the
			// insulation is 350 wide. The fields keep the enlarged values until Setup reloads them
			// from the properties.
			List<ElementHolder> ge_insulation = new List<ElementHolder>();

			//update data with insulation thickness
			this.mainHeight = this.mainHeight + 2.0 * this._insulationThickness;
			this.mainWidth = this.mainWidth + 2.0 * this._insulationThickness;

			this.runHeight = this.runHeight + 2.0 * this._insulationThickness;
			this.runWidth = this.runWidth + 2.0 * this._insulationThickness;

			this.mainDiameter = this.mainDiameter + 2.0 * this._insulationThickness;
			this.runDiameter = this.runDiameter + 2.0 * this._insulationThickness;

			// draw the profile
			ge_insulation.AddRange(this.create3DProfile());

			if (ge_insulation != null)
			{
				this.SetTypeAndSymbology(ref ge_insulation, BMdGraphicsType.InsulationCenterline);
			}

			return ge_insulation;
		}

		#endregion
	}
}
