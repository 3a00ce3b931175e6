/*
 * Builds a two-port flow meter. Setup copies the meter, attachment rod, connection port and coil
 * housing sizes from the item, sets up the ports from the overall length, and takes the pipe
 * diameter from the main port. Create3DElements passes those values to FlowMeterDraw and then adds
 * insulation, end preps and symbology. Create3DElements does not call Setup, so Setup must run
 * first; otherwise the fields keep their defaults or earlier values.
 */
using Bentley.Building.Mechanical.Components;
using System.Collections.Generic;
using Bentley.Geometry;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.ComponentLibrary.Common;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.Fittings.Round
{
    public class FlowMeter : TwoPortPipingComponent
    {
        protected double m_componentLength;
        protected double m_diameter;
        protected double m_attachmentRodLength;
        protected double m_attachmentRodDiameter;
        protected double m_meterLength;
        protected double m_meterWidth;
        protected double m_meterHeight;
        protected double m_connectionPortDiameter;
        protected double m_connectionPortLength;
        protected double m_coilHousingLength;
        protected double m_coilHousingWidth;
        protected double m_coilHousingHeight;

        public FlowMeter()
        {

        }

        public override void Setup()
        {
            m_componentLength = _bmECObject.GetDoubleValue("LENGTH");
            m_attachmentRodLength = _bmECObject.GetDoubleValue("ATTACH_ROD_LEN");
            m_attachmentRodDiameter = _bmECObject.GetDoubleValue("ATTACH_ROD_OD");
            m_meterLength = _bmECObject.GetDoubleValue("METER_LENGTH");
            m_meterWidth = _bmECObject.GetDoubleValue("METER_WIDTH");
            m_meterHeight = _bmECObject.GetDoubleValue("METER_HEIGHT");
            m_connectionPortDiameter = _bmECObject.GetDoubleValue("CONN_PORT_DIAM");
            m_connectionPortLength = _bmECObject.GetDoubleValue("CONN_PORT_LEN");
            m_coilHousingLength = _bmECObject.GetDoubleValue("COIL_HOUSING_LENGTH");
            m_coilHousingWidth = _bmECObject.GetDoubleValue("COIL_HOUSING_WIDTH");
            m_coilHousingHeight = _bmECObject.GetDoubleValue("COIL_HOUSING_HEIGHT");

            base.Setup();

            portInitializationSetup(m_componentLength);

            // This is read only after portInitializationSetup, because the diameter comes from the
            // main port that it configures.
            m_diameter = mainPort.Diameter;
        }

        public override List<ElementHolder> Create3DElements()
        {
            elements = new List<ElementHolder>();

            FlowMeterDraw geom;
            // The argument order must match the FlowMeterDraw constructor. All twelve arguments
            // are plain doubles, so a swapped pair would still compile.
            geom = new FlowMeterDraw(m_componentLength, m_diameter, m_attachmentRodLength, m_attachmentRodDiameter, m_meterLength, m_meterWidth, m_meterHeight, m_connectionPortDiameter, m_connectionPortLength, m_coilHousingLength, m_coilHousingWidth, m_coilHousingHeight);

            // If the draw returns no elements, the block below is skipped and an empty list is
            // returned with no insulation, end preps or symbology.
            elements.AddRange(geom.Create3DElements(false));

            // TFS#137294: do not create geometry in preview pane when insulation is zero
            if (elements.Count > 0)
            {
                if (insulationThickness > 0)
                {
                    elements.AddRange(geom.CreateInsulation(insulationThickness));
                }

                AdjustGeometryForFemaleEndPreps(mainPort);

                CreateEndPreps();

                // Runs last so that the symbology covers the body, the insulation and whatever
                // else is already in the list.
                BaseGeometry.SetSymbologyForElementTypes(elements, 0, -1, default(BMSymbolBasisType), _bmECObject);
            }
            return elements;
        }
    }
}
