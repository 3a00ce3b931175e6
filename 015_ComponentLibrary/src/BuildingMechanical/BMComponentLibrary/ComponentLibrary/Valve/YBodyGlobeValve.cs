/*
 * Builds a two-port Y-body globe valve. Setup writes the main and run lengths to the design-length
 * properties and reads them back, sizes the ports from the separate LENGTH property, and places a
 * non-port center point offset by the main port's engagement length. Create3DElements runs Setup
 * first and gives GlobeValveDraw the main and run lengths as separate values rather than a total.
 * It then adds insulation above 0.001 thickness, end preparations, a centerline and component
 * symbology.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
using Bentley.Geometry;


namespace Bentley.Building.Mechanical.ComponentLibrary.Valve
{
	public class YBodyGlobeValve : FluidRegulator
	{
		public YBodyGlobeValve()
		{
		}

		public override List<ElementHolder> Create3DElements()
		{
			elements = new List<ElementHolder>();
			try
			{
				Setup();

				// This constructor takes the two lengths separately, so the body can be placed
				// off-center along the run.
				ValveDraw valveDraw = new GlobeValveDraw(mainPort, runPort, this.mainLength, this.runLength);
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

			// Written and then read back, so the fields hold whatever the property object stores
			// for these values.
			this._bmECObject.SetDoubleValue("DESIGN_LENGTH_CENTER_TO_OUTLET_END", this.mainLength);
			this._bmECObject.SetDoubleValue("DESIGN_LENGTH_CENTER_TO_RUN_END", this.runLength);
			this.mainLength = this._bmECObject.GetDoubleValue("DESIGN_LENGTH_CENTER_TO_OUTLET_END");
			this.runLength = this._bmECObject.GetDoubleValue("DESIGN_LENGTH_CENTER_TO_RUN_END");

			// Port spacing comes from LENGTH, not from mainLength plus runLength.
			double length = this._bmECObject.GetDoubleValue("LENGTH");
			this.portInitializationSetup(length);

            //	Center Point
            double engLen = BMEndPrepHelper.GetEngagementLength(mainPort);
            // For example, mainLength 60 and an engagement length of 12 place the center at x =
            // 48.
            PlacementPoint cPt = new PlacementPoint(DPoint3d.FromXYZ(this.mainLength - engLen, 0.0, 0.0));
			cPt.IsPort = false;
			this._placementPoints.Add(cPt);
		}
	}
}
