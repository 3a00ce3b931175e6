/*
 * Builds the 3D graphics of a gauge that has a single port. Setup reads the center-to-outlet
 * length and the diameter and initializes the port. Create3DElements draws the gauge from the main
 * port using those values, adds insulation when its thickness exceeds 0.001, adjusts for female
 * end preps, creates end preps and applies symbology to everything collected.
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
    public class InstrumentGauge : OnePortPipingComponent
    {
        private double mainLength;
        private double diameter;

        public InstrumentGauge()
        {
        }

        public override List<ElementHolder> Create3DElements()
        {
            elements = new List<ElementHolder>();

            try
            {
                // Setup runs on every call, so the length and diameter are re-read each time the
                // graphics are rebuilt.
                Setup();

                GaugeDraw GaugeObj = new GaugeDraw(mainPort, mainLength, diameter);

                List<ElementHolder> GaugeElements = GaugeObj.Create3DElements();
                if (GaugeElements != null)
                    elements.AddRange(GaugeElements);


                if (insulationThickness > 0.001)
                    elements.AddRange(GaugeObj.CreateInsulation(insulationThickness));
                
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
                // No fallback is applied to either value; both go to GaugeDraw unchanged.
                mainLength = _bmECObject.GetDoubleValue("DESIGN_LENGTH_CENTER_TO_OUTLET_END");
                diameter = _bmECObject.GetDoubleValue("DIAMETER");

                // The port is initialized without any length argument, unlike the two-port parts
                // in these files.
                portInitializationSetup();
            }
            catch (Exception e)
            {
                string ex = e.Message;
            }
        }
    }
}
