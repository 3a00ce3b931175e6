/*
 * Builds the 3D geometry of an in-line gate valve with the generic ValveDraw. Setup stores the
 * current lengths in the DESIGN_LENGTH properties, sets up the ports from their sum and adds a
 * placement point. Create3DElements adds optional insulation, a center point, end preps, the
 * center line and symbology. KnifeGateValve and NeedleValve derive from this class and reuse its
 * Setup.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.Geometry;
namespace Bentley.Building.Mechanical.ComponentLibrary.Valve
    {
    public class GateValve : FluidRegulator
        {
        public GateValve ()
            {
            }

        public override List<ElementHolder> Create3DElements ()
            {
            elements = new List<ElementHolder>();

            try
                {
                Setup();
                // ValveDraw gets the summed length here, where AngleValve passes the two lengths
                // separately.
                ValveDraw g = new ValveDraw(mainPort, runPort, mainLength + runLength);
                List<ElementHolder> valveElements = g.Create3DElements();
                if (valveElements != null) elements.AddRange(valveElements);

                // A thickness of 0.001 or less skips insulation.
                if (insulationThickness > .001)
                    elements.AddRange(g.CreateInsulation(insulationThickness));

                // The center point lies on X at _mainLength.
                AddCenterPoint(DPoint3d.FromXYZ(_mainLength, 0.0, 0.0));
                AdjustGeometryForFemaleEndPreps(mainPort);
                CreateEndPreps();
                CreateCenterLine();

                // do the symbology as a part of the create
                BaseGeometry.SetSymbologyForElementTypes(elements, 0, -1, BMSymbolBasisType.ById,
                                            _bmECObject);
                }
            catch (Exception e)
                {
                string commandError = e.Message;
                }

            return elements;
            }

        public override void Setup ()
            {
            base.Setup();

            //set values
            _bmECObject.SetDoubleValue("DESIGN_LENGTH_CENTER_TO_OUTLET_END", mainLength);
            // The stored lengths are those left by base.Setup, so properties and geometry agree.
            _bmECObject.SetDoubleValue("DESIGN_LENGTH_CENTER_TO_RUN_END", runLength);
            portInitializationSetup(mainLength + runLength);
            var engagementLength = BMEndPrepHelper.GetEngagementLength(mainPort);
            // The placement point is at mainLength minus the main port's engagement length; for
            // example, 6 - 1 gives x = 5.
            PlacementPoint pp = new PlacementPoint(DPoint3d.FromXYZ(mainLength - engagementLength, 0.0, 0.0));
            pp.IsPort = false;
            _placementPoints.Add(pp);
            }
        }
    }
