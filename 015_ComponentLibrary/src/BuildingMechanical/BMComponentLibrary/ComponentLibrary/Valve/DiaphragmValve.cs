/*
 * Builds the 3D geometry of a two-port diaphragm valve. Create3DElements first calls Setup, which
 * writes the main and run lengths back to the component's property object, sizes the ports over
 * their sum and adds a center placement point that is not a port. It then hands the ports and
 * total length to a diaphragm drawing helper. The helper's elements, optional insulation, end
 * preparations and a centerline are gathered in one list, and component symbology is applied to
 * that list.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.Valve
{
	public class DiaphragmValve : FluidRegulator
	{
		public DiaphragmValve()
		{
		}

		/// <summary>
		/// Face-to-face length, mainLength plus runLength, set in Setup and passed to the drawing
		/// helper.
		/// </summary>
		protected double length;

		public override List<ElementHolder> Create3DElements()
		{
			// A new list each call, so elements from an earlier call are dropped; every later step
			// adds to this one.
			this.elements = new List<ElementHolder>();
			try
			{
				// Setup must run first: it fills length and the ports that the drawing helper is
				// built from.
				Setup();

				ValveDraw valveDraw = new DiaphragmValveDraw(mainPort, runPort, this.length);
				List<ElementHolder> valveElements = valveDraw.Create3DElements();
				if (valveElements != null)
				{
					elements.AddRange(valveElements);
				}
				// Insulation is drawn only above 0.001, so zero or near-zero thickness adds
				// nothing.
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
				// Any exception ends the remaining steps, and the list is returned as far as it
				// was built.
				string message = ex.Message;
			}
			return this.elements;
		}
		public override void Setup()
		{
			base.Setup();

			this._bmECObject.SetDoubleValue("DESIGN_LENGTH_CENTER_TO_OUTLET_END", mainLength);
			this._bmECObject.SetDoubleValue("DESIGN_LENGTH_CENTER_TO_RUN_END", runLength);

			length = mainLength + runLength;
			this.portInitializationSetup(length);

            //	Center Point
            double engLen = BMEndPrepHelper.GetEngagementLength(mainPort);
            // The center sits at mainLength minus the main port's engagement length, e.g.
            // mainLength 100 and engagement 10 give x = 90.
            PlacementPoint cPt = new PlacementPoint(DPoint3d.FromXYZ(mainLength - engLen, 0.0, 0.0));
			cPt.IsPort = false;
			this._placementPoints.Add(cPt);
		}
	}
}
