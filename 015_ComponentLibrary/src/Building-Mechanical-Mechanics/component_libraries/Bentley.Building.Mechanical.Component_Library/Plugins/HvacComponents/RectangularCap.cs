/*
 * Builds a closed rectangular HVAC cap with one port, optionally with a rectangular handle on its
 * far face. Setup reads the dimensions and cap type from the EC object and places the port at the
 * origin facing -X. Create3DElements then draws the box from x = 0 to x = length, the handle
 * beyond it when CAP_TYPE is WITH_HANDLE, optional insulation, end preparations and an optional
 * centerline. Insulation enlarges the dimension fields only while its profile is drawn, then
 * restores them, so later steps use the bare sizes.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;

namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
	public class RectangularCap : HvacComponent
	{
		#region Variables

		double length;
		double mainheight;
		double mainwidth;
		double handleheight;
		double handlewidth;
		double handledepth;

		RectangularGasPort mainPort;

		double mainConnectionLength;
		
		string captype;

		/// <summary>
		/// Only withHandle is compared against CAP_TYPE, so any other value draws no handle.
		/// </summary>
		private const string withHandle = "WITH_HANDLE";
		private const string withoutHandle = "WITHOUT_HANDLE";
		#endregion

		/// <summary>
		/// The Constructor initializes ports and owner id-s.
		/// </summary>
		public RectangularCap() : base()
		{
			// The single rectangular port becomes _ports[0], which Setup casts back into mainPort.
			this._discipline = (ushort)BMdDiscipline.HVAC;
			this.mainPort = new RectangularGasPort();
			this.mainPort.ID = 1;
			this.mainPort.Name = "MAIN_PORT";
			this._ports.Add(mainPort);
		}

		#region Create Elements

		/// <summary>
		/// Creates the profile for a rectangular cap including bottom and top faces and the valve handle if present.
		/// </summary>
		/// <returns></returns>
		private List<ElementHolder> Create3DProfile()
		{
			List<ElementHolder> ge_profile = new List<ElementHolder>();

			try
			{
				#region Create bottom and top faces

				ElementHolder[] lineelement = new ElementHolder[4];

				// The side face lies in the plane y = -width/2 and is projected by width toward
				// +Y, which centres the box on the X axis.
				double y = -1 * this.mainwidth / 2.0;

				DPoint3d[] points = new DPoint3d[4];

				// Corners run top-left, bottom-left, bottom-right, top-right in X-Z; with height
				// 200 and length 100 they are (0,y,100), (0,y,-100), (100,y,-100), (100,y,100).
				points[0] = DPoint3d.FromXYZ(0, y, this.mainheight / 2.0);
				points[1] = DPoint3d.FromXYZ(0, y, points[0].Z - this.mainheight);
				points[2] = DPoint3d.FromXYZ(points[1].X + this.length, y, points[1].Z);
				points[3] = DPoint3d.FromXYZ(points[2].X, y, points[0].Z);

				lineelement[0] = this._app.CreateLineElement(points[0], points[1]);
				lineelement[1] = this._app.CreateLineElement(points[1], points[2]);
				lineelement[2] = this._app.CreateLineElement(points[2], points[3]);
				lineelement[3] = this._app.CreateLineElement(points[3], points[0]);

				ElementHolder ge_boundary = this._app.CreateComplexShapeElement(lineelement, 0);

				BMGatheredElement ge_bottomandtopface = this._app.CreateGatheredElement();
				ge_bottomandtopface.isHVAC = true;

				// Sized for the cap's one port; the loop copies that port's location into it.
				DPoint3d[] ge_extrudeVector = new DPoint3d[1];

				int i = 0;

				foreach (RectangularGasPort port in this._ports) 
				{
					ge_extrudeVector[i++] = port.Location;
				}

				ge_bottomandtopface.AddProjectedSurfaceWithFaceRemoval(ge_boundary, ge_extrudeVector, BMdGraphicsType.Insulation, default(BMdComponentType), this.mainwidth, DPoint3d.FromXYZ(0, 1, 0));

				#endregion 

				#region Create Handle

				// The handle is added to the same gathered element, so cap and handle come out as
				// one element.
				if (this.captype.Equals(RectangularCap.withHandle))
				{
					//Update the values according to length.

					y = -1 * (this.handledepth) / 2.0;

					// The handle starts on the far face at x = length, is centred in Z and Y, and
					// extends handlewidth along X; with length 100 and handle width 30 it spans x
					// = 100 to 130.
					points[0] = DPoint3d.FromXYZ(this.length, y, this.handleheight / 2.0);
					points[1] = DPoint3d.FromXYZ(this.length, y, points[0].Z - this.handleheight);
					points[2] = DPoint3d.FromXYZ(points[1].X + this.handlewidth, y, points[1].Z);
					points[3] = DPoint3d.FromXYZ(points[2].X, y, points[0].Z);

					lineelement[0] = this._app.CreateLineElement(points[0], points[1]);
					lineelement[1] = this._app.CreateLineElement(points[1], points[2]);
					lineelement[2] = this._app.CreateLineElement(points[2], points[3]);
					lineelement[3] = this._app.CreateLineElement(points[3], points[0]);

					ge_boundary = this._app.CreateComplexShapeElement(lineelement, 0);

					// Three points for the projection: the handle's X midpoint at each of its Y
					// faces, and its start on the cap face.
					ge_extrudeVector = new DPoint3d[3];

					ge_extrudeVector[0] = DPoint3d.FromXYZ(this.length + this.handlewidth / 2.0, y, 0);
					ge_extrudeVector[1] = DPoint3d.FromXYZ(this.length + this.handlewidth / 2.0, y + this.handledepth, 0);
					ge_extrudeVector[2] = DPoint3d.FromXYZ(this.length, y, 0);

					ge_bottomandtopface.AddProjectedSurfaceWithFaceRemoval(ge_boundary, ge_extrudeVector, BMdGraphicsType.Insulation, default(BMdComponentType), this.handledepth, DPoint3d.FromXYZ(0, 1, 0));
				}

				#endregion

				ge_profile.Add(ge_bottomandtopface.Create());
        
				this.CalculateOutsideSurfaceArea(ge_bottomandtopface.SurfaceArea);

				this.SetTypeAndSymbology(ref ge_profile, BMdGraphicsType.Insulation);
			}
			catch (Exception)
			{
			}

			// Exceptions are swallowed, so a failed build returns an empty list.
			return ge_profile;
		}

		/// <summary>
		/// Create the centerline along x axis
		/// </summary>
		/// <returns>List of elements</returns>
		private List<ElementHolder> CreateCenterLine()
		{
			List<ElementHolder> lineElement = new List<ElementHolder>();

			// The centerline runs from the port along +X for the cap length and ends on the far
			// face, since there is no second port.
			DPoint3d second = this._ports[0].Location;
			second.X += this.length;

			lineElement.Add(this._app.CreateLineElement(this._ports[0].Location, second));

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
			this.surfaceArea = 0;
		
			this._elements = new List<ElementHolder>();
			

			// Setup runs first so every drawing step sees freshly loaded dimensions; steps then
			// append profile, insulation, end preparations and centerline in that order.
			try
			{
				//preparing the abstract data.
				this.Setup();

				#region Create the profile

				List<ElementHolder> profile = this.Create3DProfile();

				if (profile != null)
				{
					this._elements.AddRange(profile);
				}

				#endregion

				#region Create the insulation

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
					this._elements.AddRange(this.CreateCenterLine());
				}
			}
			catch (Exception)
			{
			}

			return this._elements;
		}

		/// <summary>
		/// Setup the relevant Component's properties and coordinates
		/// </summary>
		public override void Setup()
		{
			//Abstracted Setup from Gas Component
			base.Setup();

			//Now Cast the ports as a RectangularGasPort object.
			this.mainPort = this._ports[0] as RectangularGasPort;

			//Setup the relevant Component's properties and coordinates
			#region Initialize the values.

			this.length = this._bmECObject.GetDoubleValue("LENGTH");
			// Values come straight from the EC object on every call, replacing anything left from
			// a previous build.
			this.mainheight = this._bmECObject.GetDoubleValue("MAIN_HEIGHT");
			this.mainwidth = this._bmECObject.GetDoubleValue("MAIN_WIDTH");

			this.handleheight = this._bmECObject.GetDoubleValue("HANDLE_HEIGHT");
			this.handlewidth = this._bmECObject.GetDoubleValue("HANDLE_WIDTH");
			this.handledepth = this._bmECObject.GetDoubleValue("HANDLE_DEPTH");
						
			// CAP_TYPE decides whether Create3DProfile draws the handle.
			this.captype = this._bmECObject.GetStringValue("CAP_TYPE");
			this.mainConnectionLength = this._bmECObject.GetDoubleValue("MAIN_CONNECTION_LENGTH");

			#endregion

			#region Initialize the ports

			// The port is configured only if _ports[0] is rectangular; otherwise the as-cast above
			// yields null.
			if (this.mainPort != null)
			{
				this.mainPort.Location = DPoint3d.FromXYZ(0, 0, 0);
				this.mainPort.Orientation = DVector3d.FromXYZ(0, 0, 1);
				this.mainPort.Direction = DVector3d.FromXYZ(-1, 0, 0);
				this.mainPort.Width = this.mainwidth;
				this.mainPort.Height = this.mainheight;
			}

			// Placement points
			PlacementPoint MAIN_CENTER = new PlacementPoint(mainPort);
			MAIN_CENTER.IsPort = true;
			this._placementPoints.Add(MAIN_CENTER);

			#endregion
		}


		/// <summary>
		/// Defines the Valuecap within the insulation.
		/// </summary>
		/// <returns></returns>
		public override List<ElementHolder> CreateInsulation()
		{
			// Height, width, handle depth and handle height grow by twice the thickness, one layer
			// per side. Length and handle width grow by one thickness only, because the port face
			// stays at x = 0 and only the far end moves out. With length 100 and thickness 25, the
			// insulated box ends at 125 and its handle starts there.
			List<ElementHolder> ge_insulation = new List<ElementHolder>();

			//update data with insulation thickness
			this.mainheight = this.mainheight + 2.0 * this._insulationThickness;
			this.mainwidth = this.mainwidth + 2.0 * this._insulationThickness;

			this.length = this.length + this._insulationThickness;
			
			this.handledepth = this.handledepth + 2.0 * this._insulationThickness;
			this.handleheight = this.handleheight + 2.0 * this._insulationThickness;
			this.handlewidth = this.handlewidth + this._insulationThickness;

			// draw the profile
			ge_insulation.AddRange(this.Create3DProfile());

			//restore data
			this.mainheight = this.mainheight - 2.0 * this._insulationThickness;
			// Restoring the bare sizes means the end preparations and centerline drawn later in
			// Create3DElements use uninsulated dimensions.
			this.mainwidth = this.mainwidth - 2.0 * this._insulationThickness;
			this.length = this.length - this._insulationThickness;
			this.handledepth = this.handledepth - 2.0 * this._insulationThickness;
			this.handleheight = this.handleheight - 2.0 * this._insulationThickness;
			this.handlewidth = this.handlewidth - this._insulationThickness;

			if (ge_insulation != null)
			{
				this.SetTypeAndSymbology(ref ge_insulation, BMdGraphicsType.InsulationCenterline);
			}

			return ge_insulation;
		}

		#endregion
	}
}
