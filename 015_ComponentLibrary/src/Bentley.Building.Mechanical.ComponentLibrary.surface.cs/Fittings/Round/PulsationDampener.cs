/*
 * Builds the 3D graphics of a two-port pulsation dampener from a lower chamber height, an upper
 * chamber height and a gauge height. Setup reads the two chamber heights, the diameter and the
 * overall length, derives the gauge height as whatever length the chambers leave over, and
 * initializes the ports from the overall length. Create3DElements passes all of these to
 * PulsationDampenerDraw, adds insulation when needed, adjusts for female end preps, creates end
 * preps and applies symbology.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Common;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
using Bentley.Geometry;
using OPMCommon;

namespace Bentley.Building.Mechanical.ComponentLibrary.Fittings.Round
{
    public class PulsationDampener : TwoPortPipingComponent
    {
        private double lowerChamberHeight;
        private double upperChamberHeight;
        private double gaugeHeight;
        private double compHeight;
        private double diameter;

        public PulsationDampener()
        {
        }

        public override List<ElementHolder> Create3DElements()
        {
            elements = new List<ElementHolder>();

            try
            {
                // Setup runs first, so gaugeHeight is recomputed from the current properties
                // before any drawing.
                Setup();

                PulsationDampenerDraw pulseDampenerObj = new PulsationDampenerDraw(mainPort, runPort,
                    lowerChamberHeight, upperChamberHeight, gaugeHeight, diameter, compHeight);

                List<ElementHolder> drawElements = pulseDampenerObj.Create3DElements();
                if (drawElements != null)
                    elements.AddRange(drawElements);

                if (insulationThickness > 0.001)
                    elements.AddRange(pulseDampenerObj.CreateInsulation(insulationThickness));

                AdjustGeometryForFemaleEndPreps(mainPort);

                CreateEndPreps();

                BaseGeometry.SetSymbologyForElementTypes(elements, 0, -1, BMSymbolBasisType.Primary, _bmECObject);
            }
            catch (Exception e)
            {
                string ex = e.Message;
            }
            return elements;
        }

        public override void Setup()
        {
            base.Setup();

            try
            {
                // The chamber heights come from the center-to-outlet and center-to-run properties.
                lowerChamberHeight = _bmECObject.GetDoubleValue("DESIGN_LENGTH_CENTER_TO_OUTLET_END");
                upperChamberHeight = _bmECObject.GetDoubleValue("DESIGN_LENGTH_CENTER_TO_RUN_END");
                diameter = _bmECObject.GetDoubleValue("OUTSIDE_DIAMETER");
                compHeight = _bmECObject.GetDoubleValue("LENGTH");

                // Example: LENGTH 500 with a lower height of 150 and an upper height of 200 gives
                // 500 − 350 = 150. Nothing clamps the result, so chambers summing past LENGTH give
                // a negative value.
                gaugeHeight = compHeight - (lowerChamberHeight + upperChamberHeight);

                // The ports are placed from the overall height, not from the individual chamber
                // heights.
                portInitializationSetup(compHeight);
            }
            catch (Exception e)
            {
                string ex = e.Message;
            }
        }
    }
}
