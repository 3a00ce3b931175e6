/*
 * Builds the 3D graphics of a straight two-port inline part with an optional offset. Setup reads
 * LENGTH and OFFSET and initializes the ports from them. Create3DElements then draws a pipe body
 * of that length and offset between the main and run ports, adds insulation when needed, adjusts
 * for female end preps and creates end preps. It finishes by applying symbology and calling
 * LengthAdjustment.
 */
using System;
using System.Collections.Generic;
using Bentley.Geometry;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Common;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
using OPMCommon;

namespace Bentley.Building.Mechanical.ComponentLibrary.Fittings.Round
{
    public class GenericInline : TwoPortPipingComponent
    {
        protected double eccentricOffset;
        protected double length;

        public GenericInline()
        {
        }

        public override void Setup()
        {
            // This call sits outside the try, so an exception from the base setup is not caught
            // here but by the caller's handler.
            base.Setup();

            try
            {
                length = _bmECObject.GetDoubleValue("LENGTH");
                eccentricOffset = _bmECObject.GetDoubleValue("OFFSET");

                this.portInitializationSetup(length, eccentricOffset);
            }
            catch (Exception e)
            {
                string str = e.Message;
            }
        }

        public override List<ElementHolder> Create3DElements()
        {
            elements = new List<ElementHolder>();

            try
            {
                Setup();

                PipeDraw pipeObj = new PipeDraw(this.length, mainPort, runPort, eccentricOffset);

                List<ElementHolder> pipeElements = pipeObj.Create3DElements();
                if (pipeElements != null)
                    elements.AddRange(pipeElements);

                // Insulation is added only above a 0.001 thickness, and a null result from
                // CreateInsulation is skipped.
                if (insulationThickness > 0.001)
                {
                    pipeElements = pipeObj.CreateInsulation(insulationThickness);
                    if (pipeElements != null)
                        elements.AddRange(pipeElements);
                }

                AdjustGeometryForFemaleEndPreps(mainPort);
                
                CreateEndPreps();

                BaseGeometry.SetSymbologyForElementTypes(elements, 0, -1, BMSymbolBasisType.Primary, _bmECObject);
                // Called last, after symbology, so it sees every element added above.
                LengthAdjustment();
            }
            catch (Exception e)
            {
                string ex = e.Message;
            }
            // If any step throws, the list holds only what was added before the failure.
            return elements;
        }
    }
}
