/*
 * Builds the 3D graphics of a two-port pipe hub. Setup reads the length and the hub outside
 * diameter and initializes the ports from the length. Create3DElements draws the hub from both
 * ports and these values, adds insulation when needed, adjusts for female end preps and creates
 * end preps. It then appends a centerline and applies symbology to the list.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Common;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.Fittings.Round
{
    public class PipeHub : TwoPortPipingComponent
    {
        /// <summary>
        /// Read from OUTSIDE_DIAMETER_OF_HUB with no fallback, unlike PipeBlindHub, which falls
        /// back to the port diameter.
        /// </summary>
        protected double componentDiameter;
        protected double componentLength;

        public PipeHub()
        {
        }

        public override List<ElementHolder> Create3DElements()
        {
            elements = new List<ElementHolder>();

            try
            {
                Setup();

                DrawHub drawObj = new DrawHub(mainPort, runPort, componentLength, componentDiameter);

                List<ElementHolder> drawElements = drawObj.Create3DElements();
                if (drawElements != null)
                    elements.AddRange(drawElements);

                // Insulation is added only when its thickness exceeds 0.001.
                if (insulationThickness > 0.001)
                    elements.AddRange(drawObj.CreateInsulation(insulationThickness));
                
                AdjustGeometryForFemaleEndPreps(mainPort);

                CreateEndPreps();

                // Comes after the end preps and before symbology, so the centerline is included in
                // the symbology call.
                CreateCenterLine();

                BaseGeometry.SetSymbologyForElementTypes(elements, 0, -1, BMSymbolBasisType.Primary, _bmECObject);
            }
            catch (Exception e)
            {
                string ex = e.Message;
            }
            return elements;
        }

        /// <summary>
        /// Uses only the main port: the line goes from its location to a point componentLength
        /// further along global X. For example, a port at (0, 0, 3) with length 80 gives a line
        /// from (0, 0, 3) to (80, 0, 3). The run port location is not used.
        /// </summary>
        public virtual void CreateCenterLine()
        {
            FluidPort fluidPort = this.mainPort;
            List<ElementHolder> elementHolderList = new List<ElementHolder>();
            double endPrepLength = BMEndPrepHelper.GetEndPrepLength(fluidPort);
            double engagementLength = BMEndPrepHelper.GetEngagementLength(fluidPort);
            DPoint3d endPoint;
            DPoint3d startPoint = DPoint3d.FromXYZ(((Port)fluidPort).Location.X + this.componentLength, ((Port)fluidPort).Location.Y, ((Port)fluidPort).Location.Z);
            {
                endPoint = DPoint3d.FromXYZ(((Port)fluidPort).Location.X, ((Port)fluidPort).Location.Y, ((Port)fluidPort).Location.Z);
                elementHolderList.Add(this._app.CreateLineElement(endPoint, startPoint));
                foreach (ElementHolder elementHolder in elementHolderList)
                {
                    if (elementHolder != null)
                        elementHolder.SetGraphicsType(BMdGraphicsType.CenterLine, false);
                }
                elements.AddRange((IEnumerable<ElementHolder>)elementHolderList);
            }
        }

        public override void Setup()
        {
            base.Setup();

            componentLength = _bmECObject.GetDoubleValue("LENGTH");
            componentDiameter = _bmECObject.GetDoubleValue("OUTSIDE_DIAMETER_OF_HUB");
            // The ports are initialized from the LENGTH value alone; the hub diameter goes only to
            // DrawHub.
            portInitializationSetup(componentLength);
        }
    }
}
