/*
 * Defines valve components built on one-, two-, three- and four-port piping bases. Most follow one
 * sequence: Create3DElements starts a new element list and calls Setup, which reads or writes
 * design lengths, initialises the ports and adds a non-port center placement point. It then builds
 * a type-specific drawing helper from the ports and lengths. The helper's elements, insulation
 * when thickness exceeds 0.001, end preparations, a centerline on multi-port valves, and component
 * symbology follow. ControlValve picks its helper from the TYPE string read in Setup. Exceptions
 * are caught inside Create3DElements, so callers get the list as far as it got.
 */
using System;
using System.Collections.Generic;
using Bentley.ECObjects.Instance;
using Bentley.Geometry;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Common;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.Valve
{
	#region REGULATORS

	/// <summary>
	/// Adds nothing to AngleValve and inherits all of its behavior;
	/// StraightThroughPressureReliefValve builds on it.
	/// </summary>
	public class ReliefValve : AngleValve
	{
		public ReliefValve()
		{
		}
	}

	public class AngleControlValve : AngleValve
	{
        public AngleControlValve()
		{
		}
	}

	public class ControlValve : FluidRegulator
	{
		/// <summary>
		/// TYPE string read in Setup; while it stays empty, the switch in Create3DElements falls to
		/// the generic ValveDraw.
		/// </summary>
		protected string valveType = "";
		public ControlValve()
		{
		}

		public override List<ElementHolder> Create3DElements()
		{
			this.elements = new List<ElementHolder>();
			try
			{
				Setup();

				ValveDraw valveDraw;
				// Matching is exact and case-sensitive; any other value, including empty, uses the
				// generic ValveDraw.
				switch (valveType)
				{
					case "GLOBE_VALVE":
						this._bmECObject.SetDoubleValue("DESIGN_LENGTH_CENTER_TO_OUTLET_END", this.mainLength);
						this._bmECObject.SetDoubleValue("DESIGN_LENGTH_CENTER_TO_RUN_END", this.runLength);
						// Each helper gets the total length, e.g. main 80 plus run 120 gives 200.
						valveDraw = new GlobeValveDraw(mainPort, runPort, this.mainLength + this.runLength);
						break;
					case "BALL_VALVE":
						this._bmECObject.SetDoubleValue("DESIGN_LENGTH_CENTER_TO_OUTLET_END", this.mainLength);
						this._bmECObject.SetDoubleValue("DESIGN_LENGTH_CENTER_TO_RUN_END", this.runLength);
						valveDraw = new BallValveDraw(mainPort, runPort, this.mainLength + this.runLength);
						break;
					case "BUTTERFLY_VALVE":
						this._bmECObject.SetDoubleValue("DESIGN_LENGTH_CENTER_TO_OUTLET_END", this.mainLength);
						this._bmECObject.SetDoubleValue("DESIGN_LENGTH_CENTER_TO_RUN_END", this.runLength);
						valveDraw = new ButterflyValveDraw(mainPort, runPort, this.mainLength + this.runLength);
						break;
					case "CHECK_VALVE":
						valveDraw = new CheckValveDraw(mainPort, runPort, this.mainLength + this.runLength);
						break;
					case "PLUG_VALVE":
						this._bmECObject.SetDoubleValue("DESIGN_LENGTH_CENTER_TO_OUTLET_END", this.mainLength);
						this._bmECObject.SetDoubleValue("DESIGN_LENGTH_CENTER_TO_RUN_END", this.runLength);
						valveDraw = new PlugValveDraw(mainPort, runPort, this.mainLength + this.runLength);
						break;
					default:
						valveDraw = new ValveDraw(mainPort, runPort, this.mainLength + this.runLength);
						break;
				}

				List<ElementHolder> valveElements = valveDraw.Create3DElements();
				if (valveElements != null)
				{
					elements.AddRange(valveElements);
				}
				if (this.insulationThickness > 0.001)
				{
					elements.AddRange(valveDraw.CreateInsulation(this.insulationThickness));
				}
				this.AdjustGeometryForFemaleEndPreps(mainPort);
				this.CreateEndPreps();
				this.CreateCenterLine();
				BaseGeometry.SetSymbologyForElementTypes(this.elements, 0, -1, BMSymbolBasisType.eBMSymbolBasisTypeComponent, this._bmECObject);
			}
			catch (Exception ex)
			{
				string message = ex.Message;
			}
			return this.elements;
		}

		public override void Setup()
		{
			base.Setup();

			IECPropertyValue propertyValue = this._bmECObject.Instance.GetPropertyValue("TYPE");
			if (propertyValue != null)
			{
				// When TYPE is absent, the field keeps its empty default.
				propertyValue.TryGetStringValue(out this.valveType);
			}

			portInitializationSetup(this.mainLength + this.runLength);

			//	Placement Points
			double engLen = BMEndPrepHelper.GetEngagementLength(this.mainPort);
			// Placed at mainLength minus the main port's engagement length, e.g. 90 minus 15 gives
			// x = 75.
			PlacementPoint centerPt = new PlacementPoint(DPoint3d.FromXYZ(this.mainLength - engLen, 0.0, 0.0));
			centerPt.IsPort = false;
			this._placementPoints.Add(centerPt);
		}
		/// <summary>
		/// Fails when base conversion fails or when TYPE is missing, not readable as a string, or
		/// empty. As a result, a converted control valve always has a type to switch on.
		/// </summary>
		public override bool Convert()
		{
			if (base.Convert() == false)
			{
				return false;
			}

			string type;
			IECPropertyValue propertyValue = this._bmECObject.Instance.GetPropertyValue("TYPE");
			if ((propertyValue == null) || (!propertyValue.TryGetStringValue(out type)) || (string.IsNullOrEmpty(type)))
			{
				return false;
			}

			return true;
		}
	}

	public class FourWayValve : FourPortPipingComponent
	{
		protected string valveType = "";
		public FourWayValve()
		{
		}

		public override List<ElementHolder> Create3DElements()
		{
			elements = new List<ElementHolder>();
			try
			{
				Setup();

				// The helper receives all four ports together with the lengths held by the base
				// class after Setup.
				FourWayValveDraw vlvDraw = new FourWayValveDraw(mainPort, runPort, branchPort, branchRunPort, this._mainLength, this._runLength, this._branchLength, this._branchLength);
				List<ElementHolder> vlvElements = vlvDraw.Create3DElements();
				if (vlvElements != null)
				{
					elements.AddRange(vlvElements);
				}

				//	Insulation
				if (this.insulationThickness > 0.001)
				{
					elements.AddRange(vlvDraw.CreateInsulation(this.insulationThickness));
				}

				//	Center Point
				AddCenterPoint(DPoint3d.FromXYZ(this._mainLength, 0.0, 0.0));

				AdjustGeometryForFemaleEndPreps(mainPort);
				CreateEndPreps();
				CreateCenterLine();

				BaseGeometry.SetSymbologyForElementTypes(this.elements, 0, -1, BMSymbolBasisType.eBMSymbolBasisTypeComponent, this._bmECObject);
			}
			catch (Exception ex)
			{
				string message = ex.Message;
			}

			return elements;
		}

		/// <summary>
		/// Draws three centerline segments: main port to run port, then from the center point (x =
		/// _mainLength at the main port's Y and Z) to each of the two branch ports. Each non-null
		/// segment is tagged as centerline graphics before all of them are appended to elements.
		/// </summary>
		public void CreateCenterLine()
		{
			FluidPort main = mainPort;
			FluidPort run = runPort;

			List<ElementHolder> retval = new List<ElementHolder>();

			double mainEndPrepLength = BMEndPrepHelper.GetEndPrepLength(main);
			double runEndPrepLength = BMEndPrepHelper.GetEndPrepLength(run);
			double mainEngLength = BMEndPrepHelper.GetEngagementLength(main);

			DPoint3d pt1;
			DPoint3d pt2;
			DPoint3d pt3;
			{
				var tmpVar = run.Location;
				pt1 = DPoint3d.FromXYZ(tmpVar.X, run.Location.Y, run.Location.Z);
			}
            {
                var tmpVar = main.Location;
                pt2 = DPoint3d.FromXYZ(tmpVar.X, main.Location.Y, main.Location.Z);
                pt3 = DPoint3d.FromXYZ(_mainLength, main.Location.Y, main.Location.Z);

                retval.Add(_app.CreateLineElement(pt2, pt1));
                retval.Add(_app.CreateLineElement(pt3, branchPort.Location));
                retval.Add(_app.CreateLineElement(pt3, branchRunPort.Location));

                foreach (ElementHolder el in retval)
                {
                    if (el != null) el.SetGraphicsType(BMdGraphicsType.eBMdGraphicsTypeCenterline, false);
                }
                elements.AddRange(retval);
            }
		}
		/// <summary>
		/// Reads the outlet, run and branch design lengths and sizes the ports from them.
		/// Create3DElements calls this first.
		/// </summary>
		public override void Setup()
		{
			base.Setup();

			double length = this._bmECObject.GetDoubleValue("DESIGN_LENGTH_CENTER_TO_OUTLET_END");
			double length2 = this._bmECObject.GetDoubleValue("DESIGN_LENGTH_CENTER_TO_RUN_END");
			double length3 = this._bmECObject.GetDoubleValue("DESIGN_LENGTH_CENTER_TO_BRANCH_END");
			this.portInitializationSetup(length, length2, length3);
		}
	}

	public class PinchValve : FluidRegulator
	{
		protected string valveType = "";
		public PinchValve()
		{
		}

		/// <summary>
		/// Writes both lengths to the design-length properties, then spaces the ports over their
		/// sum.
		/// </summary>
		public override void Setup()
		{
			base.Setup();

			this._bmECObject.SetDoubleValue("DESIGN_LENGTH_CENTER_TO_OUTLET_END", mainLength);
			this._bmECObject.SetDoubleValue("DESIGN_LENGTH_CENTER_TO_RUN_END", runLength);

			portInitializationSetup(mainLength + runLength);

            //	Center Point
            PlacementPoint cPt = new PlacementPoint(DPoint3d.FromXYZ(this.mainLength, 0.0, 0.0));
			cPt.IsPort = false;
			this._placementPoints.Add(cPt);
		}
		public override List<ElementHolder> Create3DElements()
		{
			elements = new List<ElementHolder>();
			try
			{
				Setup();

				PinchValveDraw valveDraw = new PinchValveDraw(mainPort, runPort, this.mainLength + this.runLength);
				List<ElementHolder> valveElements = valveDraw.Create3DElements();
				if (valveElements != null)
				{
					elements.AddRange(valveElements);
				}
				if (this.insulationThickness > 0.001)
				{
					elements.AddRange(valveDraw.CreateInsulation(this.insulationThickness));
				}
				this.AdjustGeometryForFemaleEndPreps(mainPort);
				this.CreateEndPreps();
				this.CreateCenterLine();
				BaseGeometry.SetSymbologyForElementTypes(this.elements, 0, -1, BMSymbolBasisType.eBMSymbolBasisTypeComponent, this._bmECObject);
			}
			catch (Exception ex)
			{
				string message = ex.Message;
			}
			return this.elements;
		}
	}

	public class SwingCheckValve : FluidRegulator
	{
		public SwingCheckValve()
		{
		}

		public override List<ElementHolder> Create3DElements()
		{
			elements = new List<ElementHolder>();
			try
			{
				Setup();

				// The helper gets the combined length, mainLength plus runLength.
				ValveDraw valveDraw = new SwingCheckValveDraw(mainPort, runPort, mainLength + runLength);
				List<ElementHolder> valveElements = valveDraw.Create3DElements();
				if (valveElements != null)
				{
					elements.AddRange(valveElements);
				}
				if (this.insulationThickness > 0.001)
				{
					elements.AddRange(valveDraw.CreateInsulation(this.insulationThickness));
				}
				this.AdjustGeometryForFemaleEndPreps(mainPort);
				this.CreateEndPreps();
				this.CreateCenterLine();
				BaseGeometry.SetSymbologyForElementTypes(this.elements, 0, -1, BMSymbolBasisType.eBMSymbolBasisTypeComponent, this._bmECObject);
			}
			catch (Exception ex)
			{
				string message = ex.Message;
			}
			return this.elements;
		}
		public override void Setup()
		{
			base.Setup();

			// Ports span the sum of the two lengths, and the center sits at mainLength.
			portInitializationSetup(mainLength + runLength);

            //	Center Point
            PlacementPoint cPt = new PlacementPoint(DPoint3d.FromXYZ(mainLength, 0.0, 0.0));
			cPt.IsPort = false;
			this._placementPoints.Add(cPt);
		}

		/// <summary>
		/// Returns true without calling base.Convert, so the base checks are not applied.
		/// </summary>
		public override bool Convert()
		{
			return true;
		}
	}

	public class MudValve : OnePortPipingComponent
	{
		public MudValve()
		{
		}

		public override List<ElementHolder> Create3DElements()
		{
			elements = new List<ElementHolder>();
			try
			{
				Setup();

				// A single port, so no run port and no centerline are involved.
				ValveDraw valveDraw = new MudValveDraw(mainPort, this._mainLength);
				List<ElementHolder> valveElements = valveDraw.Create3DElements();
				if (valveElements != null)
				{
					elements.AddRange(valveElements);
				}
				if (this.insulationThickness > 0.001)
				{
					elements.AddRange(valveDraw.CreateInsulation(this.insulationThickness));
				}
				this.AdjustGeometryForFemaleEndPreps(mainPort);
				this.CreateEndPreps();
				BaseGeometry.SetSymbologyForElementTypes(this.elements, 0, -1, BMSymbolBasisType.eBMSymbolBasisTypeComponent, this._bmECObject);
			}
			catch (Exception ex)
			{
				string message = ex.Message;
			}
			return this.elements;
		}

		public override void Setup()
		{
			base.Setup();

			// Length comes from the LENGTH property and is stored before portInitializationSetup
			// runs; the center is placed at that length.
			this._mainLength = this._bmECObject.GetDoubleValue("LENGTH");
			portInitializationSetup();

            //	Center Point
            PlacementPoint cPt = new PlacementPoint(DPoint3d.FromXYZ(this._mainLength, 0.0, 0.0));
			cPt.IsPort = false;
			this._placementPoints.Add(cPt);
		}
	}

	public class StraightThroughPressureReliefValve : ReliefValve
	{
		/// <summary>
		/// Runs the angle valve setup and then overrides it with angle 0, which gives a
		/// straight-through body. The outlet design length is split equally, e.g. 300 gives main
		/// and run lengths of 150 each. The ports are initialised again from these values, and the
		/// center is placed at x = 150.
		/// </summary>
		public override void Setup()
		{
			base.Setup();
			this.angle = 0;
			this.mainLength = this._bmECObject.GetDoubleValue("DESIGN_LENGTH_CENTER_TO_OUTLET_END") / 2;
			this.runLength = this.mainLength;
			this.portInitializationSetup(mainLength, runLength, angle);

            //	Center Point
            PlacementPoint cPt = new PlacementPoint(DPoint3d.FromXYZ(this.mainLength, 0.0, 0.0));
			cPt.IsPort = false;
			this._placementPoints.Add(cPt);
		}

		public StraightThroughPressureReliefValve()
		{
		}
	}

	public class ThreeWayValve : ThreePortPipingComponent
	{
		protected string valveType = "";
		public ThreeWayValve()
		{
		}

		public override List<ElementHolder> Create3DElements()
		{
			elements = new List<ElementHolder>();
			try
			{
				Setup();

				// The helper gets three ports and their three lengths.
				ThreeWayValveDraw vlvDraw = new ThreeWayValveDraw(mainPort, runPort, branchPort, this._mainLength, this._runLength, this._branchLength);
				List<ElementHolder> vlvElements = vlvDraw.Create3DElements();
				if (vlvElements != null)
				{
					elements.AddRange(vlvElements);
				}

				//	Insulation
				if (this.insulationThickness > 0.001)
				{
					elements.AddRange(vlvDraw.CreateInsulation(this.insulationThickness));
				}

				//	Center Point
				AddCenterPoint(DPoint3d.FromXYZ(this._mainLength, 0.0, 0.0));

				AdjustGeometryForFemaleEndPreps(mainPort);
				CreateEndPreps();
				CreateCenterLine();

				BaseGeometry.SetSymbologyForElementTypes(this.elements, 0, -1, BMSymbolBasisType.eBMSymbolBasisTypeComponent, this._bmECObject);
			}
			catch (Exception ex)
			{
				string message = ex.Message;
			}
			return this.elements;
		}

		/// <summary>
		/// Draws a centerline from the main port to the run port and one from the center point (x =
		/// _mainLength at the main port's Y and Z) to the branch port. Non-null segments are tagged
		/// as centerline graphics. Virtual, so subclasses can replace these lines.
		/// </summary>
		public virtual void CreateCenterLine()
		{
			FluidPort main = mainPort;
			FluidPort run = runPort;

			List<ElementHolder> retval = new List<ElementHolder>();

			double mainEndPrepLength = BMEndPrepHelper.GetEndPrepLength(main);
			double runEndPrepLength = BMEndPrepHelper.GetEndPrepLength(run);
			double mainEngLength = BMEndPrepHelper.GetEngagementLength(main);

			DPoint3d pt1;
			DPoint3d pt2;
			DPoint3d pt3;
			{
				var tmpVar = run.Location;
				pt1 = DPoint3d.FromXYZ(tmpVar.X, run.Location.Y, run.Location.Z);
			}
			{
				var tmpVar = main.Location;
				pt2 = DPoint3d.FromXYZ(tmpVar.X, main.Location.Y, main.Location.Z);
				pt3 = DPoint3d.FromXYZ(this._mainLength, main.Location.Y, main.Location.Z);

				retval.Add(_app.CreateLineElement(pt2, pt1));
				retval.Add(_app.CreateLineElement(pt3, branchPort.Location));

				foreach (ElementHolder holder in retval)
				{
					if (holder != null)
					{
						holder.SetGraphicsType(BMdGraphicsType.eBMdGraphicsTypeCenterline, false);
					}
				}
			}
			this.elements.AddRange(retval);
		}
		/// <summary>
		/// Reads the outlet, run and branch design lengths and sizes the three ports from them.
		/// </summary>
		public override void Setup()
		{
			base.Setup();

			double length = this._bmECObject.GetDoubleValue("DESIGN_LENGTH_CENTER_TO_OUTLET_END");
			double length2 = this._bmECObject.GetDoubleValue("DESIGN_LENGTH_CENTER_TO_RUN_END");
			double length3 = this._bmECObject.GetDoubleValue("DESIGN_LENGTH_CENTER_TO_BRANCH_END");
			this.portInitializationSetup(length, length2, length3);
		}
	}

	public class FloatValve : OnePortPipingComponent
	{
		/// <summary>
		/// Float rod length and ball diameter, filled in Setup from the handwheel length and
		/// diameter properties.
		/// </summary>
		double floatRodLength;
		double floatBallDia;
		/// <summary>
		/// Body length read from LENGTH in Setup and passed to the drawing helper.
		/// </summary>
		double mainLength;
		public FloatValve()
		{
		}

		public override List<ElementHolder> Create3DElements()
		{
			elements = new List<ElementHolder>();
			try
			{
				Setup();

				// The helper draws the body from the main port with the rod and ball sizes.
				ValveDraw valveDraw = new FloatValveDraw(mainPort, this.mainLength, this.floatRodLength, this.floatBallDia);
				List<ElementHolder> valveElements = valveDraw.Create3DElements();
				if (valveElements != null)
				{
					elements.AddRange(valveElements);
				}
				if (this.insulationThickness > 0.001)
				{
					elements.AddRange(valveDraw.CreateInsulation(this.insulationThickness));
				}
				this.AdjustGeometryForFemaleEndPreps(mainPort);
				this.CreateEndPreps();
				BaseGeometry.SetSymbologyForElementTypes(this.elements, 0, -1, BMSymbolBasisType.eBMSymbolBasisTypeComponent, this._bmECObject);
			}
			catch (Exception ex)
			{
				string message = ex.Message;
			}
			return this.elements;
		}

		public override void Setup()
		{
			base.Setup();

			this.mainLength = this._bmECObject.GetDoubleValue("LENGTH");
			portInitializationSetup();
			// The float ball and rod sizes are taken from the HANDWHEEL_DIAMETER and
			// HANDWHEEL_LENGTH properties.
			this.floatBallDia = this._bmECObject.GetDoubleValue("HANDWHEEL_DIAMETER");
			this.floatRodLength = this._bmECObject.GetDoubleValue("HANDWHEEL_LENGTH");
		}
	}
	#endregion
}
