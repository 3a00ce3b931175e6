/*
 * Builds an S-shaped pipe offset from the instance's angle, center-to-outlet length, center-to-run
 * offset and style. Setup reads these values and initializes the ports. Create3DElements passes
 * them to DrawPipesBends, applies size symbology and then creates end preps.
 */
using System.Collections.Generic;
using OPMCommon;
using Bentley.Geometry;
using Bentley.ECObjects.Instance;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Common;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.Fittings.Round
{
    public class PipeSBend : TwoPortPipingComponent
    {
        // Component Input Parameters
        private double m_angle = 0.0;
        protected double m_length = 0.0;
        protected double m_offset = 0.0;
        protected int style = 1;

        #region constructor
        public PipeSBend()
            : base()
        {
        }
        #endregion

        #region Create
        public override List<ElementHolder> Create3DElements()
        {
            Setup();
            List<ElementHolder> elements = new List<ElementHolder>();

            // The geometry comes back as a single list, with no Geometric or insulation tagging
            // here.
            DrawPipesBends pipebend = new DrawPipesBends(mainPort, runPort, m_angle, m_offset, m_length, style);
            elements = pipebend.Create3DElements();
            BaseGeometry.SetSymbologyForElementTypes(elements, 0, -1, BMSymbolBasisType.BySize, _bmECObject);
            CreateEndPreps();
            return elements;
        }
        #endregion

        #region Setup
        public override void Setup()
        {
            base.Setup();
            m_angle = _bmECObject.GetDoubleValue("ANGLE");
            m_length = _bmECObject.GetDoubleValue("DESIGN_LENGTH_CENTER_TO_OUTLET_END");
            m_offset = _bmECObject.GetDoubleValue("DESIGN_LENGTH_CENTER_TO_RUN_END");
            style = _bmECObject.GetIntValue("STYLE");
            // The offset is negated before it goes to the port setup. m_angle and style are not
            // passed here; they reach only the drawing class.
            portInitializationSetup(m_length, -(m_offset));
        }
        #endregion

    }
}
