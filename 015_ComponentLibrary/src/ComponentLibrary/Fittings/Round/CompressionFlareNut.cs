/*
 * Draws a conical reducer body and, when hub depth and hub width are both positive, a hexagonal
 * nut over its main end. It then adds insulation, end preps and symbology. Create3DElements runs
 * Setup itself. Setup reads LENGTH, HUB_WIDTH, HUB_DEPTH and FLAT_LENGTH from the item and builds
 * the ports from the length, so the port diameters are current before any geometry is sized.
 */
using System;
using System.Collections.Generic;
using Bentley.Geometry;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.ComponentLibrary.Equipment;
using Bentley.Building.Mechanical.ComponentLibrary.Common;

namespace Bentley.Building.Mechanical.ComponentLibrary.Fittings.Round
{
	public class CompressionFlareNut : Reducer
	{
		private double hubWidth;
		private double hubDepth;
		private double flatLength;


		public CompressionFlareNut()
		{

		}

		
		public override List<ElementHolder> Create3DElements()
		{
			
			elements = new List<ElementHolder>();
			
			try
			{
				Setup();
				ConcentricReducerDraw geom;
			
				geom = new ConcentricReducerDraw(componentLength, mainPort, runPort);

				List<ElementHolder> holders = geom.Create3DElements();

				if (holders != null)
				{
					elements.AddRange(holders);
				}

				//Add the nut here
				if ((hubDepth > 0) & (hubWidth > 0) )
				{
					
					// Length per unit of radius change along the cone. If the main and run
					// diameters are equal this is infinity, so the next line gives 0 and the nut
					// takes the run radius.
					double endPrepRed = componentLength / ((mainPort.Diameter / 2) - (runPort.Diameter / 2));
					double localstartPlan = (componentLength - flatLength) / endPrepRed;
					// Cone radius at a distance of (length - flat length) from the run-radius end.
					// For example, length 10, diameters 4 and 2 and flat 4 give 10/1 = 10, then
					// 6/10 = 0.6, so the radius is 1.6 and the diameter passed is 3.2.
					double nutPrep = localstartPlan + ((double)runPort.Diameter / 2);
					
					NutHexagonal nut = new NutHexagonal(hubDepth, flatLength, mainPort.Diameter, nutPrep*2,
					  DPoint3d.FromXYZ(BMEndPrepHelper.GetEndPrepLength(mainPort), 0, 0),
					  DVector3d.FromXYZ(1, 0, 0));

					List<ElementHolder> nutElem = nut.Create3DElements();
					if (nutElem != null)
					{
						
						foreach (ElementHolder el in nutElem)
						{
							// Nut elements are forced to solid graphics before they join the list.
							el.SetGraphicsType(BMdGraphicsType.Solid, false); 
						}
						elements.AddRange(nutElem);
					}
				}
			
				if (insulationThickness > 0.001)
				{
					elements.AddRange(geom.CreateInsulation(this.insulationThickness));
				}
			
				AdjustGeometryForFemaleEndPreps(mainPort);

				CreateEndPreps();

				// Runs last so that the symbology covers everything already in the list.
				BaseGeometry.SetSymbologyForElementTypes(elements, 0, -1, default(BMSymbolBasisType), _bmECObject);
			}
			catch (Exception e)
			{
				string error = e.Message;
			}
			
		    return elements;
		}


		/// <summary>
		/// Initial Setup of the reducer, such as defining the ports
		/// </summary>
		public override void Setup()
		{
			base.Setup();
			
			componentLength = _bmECObject.GetDoubleValue("LENGTH");
			hubWidth = _bmECObject.GetDoubleValue("HUB_WIDTH");
			hubDepth = _bmECObject.GetDoubleValue("HUB_DEPTH");
			flatLength = _bmECObject.GetDoubleValue("FLAT_LENGTH");

			portInitializationSetup(componentLength);
		}
	}
}
