/*
 * Builds 3D geometry for a pipe union. Setup reads the length, nut thickness and flats size from
 * the EC object, initializes the ports from the length, and then works out where the nut sits.
 * Create3DElements calls Setup and passes these values to pipeUnionDraw, then adds the body,
 * optional insulation and end preps, and applies symbology. Exceptions are rethrown to the caller.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Bentley.Building.Mechanical;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Common;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.Fittings.Round
{
    public class PipeUnion : TwoPortPipingComponent
    {
        /// <summary>
        /// Size across the flats of the union nut, read from FLATS.
        /// </summary>
        protected double flats = 0.0;

        protected double thickness = 0.0;
        protected double componentLength = 0.0;
        /// <summary>
        /// X position of the nut's near face, worked out by Setup after the ports are initialized.
        /// </summary>
        protected DPoint3d nutLocation = DPoint3d.Zero;

        public PipeUnion()
        {
        }

        public override List<ElementHolder> Create3DElements()
        {
            elements = new List<ElementHolder>();

            try
            {
                Setup();
              
                pipeUnionDraw g = new pipeUnionDraw(componentLength, mainPort, runPort, flats, thickness, nutLocation);

                List<ElementHolder> outElements = g.Create3DElements();
                if (outElements != null)
                {
                    elements.AddRange(outElements);
                }

                // create insulation geometry and add it to element list
                if (insulationThickness > 0.001)
                {
                    elements.AddRange( g.CreateInsulation(insulationThickness));
                }

                AdjustGeometryForFemaleEndPreps(mainPort);
                CreateEndPreps();

                BaseGeometry.SetSymbologyForElementTypes(elements, 0, -1, BMSymbolBasisType.None, _bmECObject);
            }
            catch (Exception error)
            {
                string strError = error.Message;
                // The exception is rethrown, so callers see the failure and get no partial list.
                throw;
            }
            return elements;
        }

        public override void Setup()
        {
            base.Setup();
            
            componentLength = _bmECObject.GetDoubleValue("LENGTH");
            thickness = _bmECObject.GetDoubleValue("THICKNESS");
            flats = _bmECObject.GetDoubleValue("FLATS");

            portInitializationSetup(componentLength);

            // This centers a nut of the given thickness on the union's midpoint; for example,
            // length 4 and thickness 1 give X = 1.5, so the nut spans 1.5 to 2.5.
            nutLocation = DPoint3d.FromXYZ(componentLength/2 - thickness/2, 0, 0);
        }
    }
}
