/*
 * Builds the 3D graphics of a blind hub that has one port. Setup reads the length and the hub
 * outside diameter, falls back to the main port diameter when needed, and initializes the port.
 * Create3DElements draws the hub from the main port, adds insulation when needed, adjusts for
 * female end preps and creates end preps. It then appends a centerline and applies symbology to
 * the whole list.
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
    public class PipeBlindHub : OnePortPipingComponent
    {
        protected double length;
        protected double diameter;

        public PipeBlindHub()
        {
        }

        public override void Setup()
        {
            base.Setup();

            length = _bmECObject.GetDoubleValue("LENGTH");
            diameter = _bmECObject.GetDoubleValue("OUTSIDE_DIAMETER_OF_HUB");

            // A diameter below 0.001 counts as unset and takes the main port diameter, but only
            // when a main port exists; for example, 0 with a port diameter of 50 gives 50.
            if (diameter < 0.001 && mainPort != null)
                diameter = mainPort.Diameter;

            portInitializationSetup();
        }

        public override List<ElementHolder> Create3DElements()
        {
            elements = new List<ElementHolder>();

            try
            {
                Setup();

                DrawBlindHub drawObj = new DrawBlindHub(mainPort, length, diameter);

                List<ElementHolder> drawElements = drawObj.Create3DElements();
                if (drawElements != null)
                    elements.AddRange(drawElements);

                if (insulationThickness > 0.001)
                    elements.AddRange(drawObj.CreateInsulation(insulationThickness));

                AdjustGeometryForFemaleEndPreps(mainPort);

                CreateEndPreps();

                // Appended after the end preps and before symbology, so the centerline also
                // receives the symbology call.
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
        /// The line runs from the port location to a point shifted by length along the global X
        /// axis only, whatever the port's direction. Example: a port at (10, 5, 0) with length 4
        /// gives a line from (10, 5, 0) to (14, 5, 0).
        /// </summary>
        public virtual void CreateCenterLine()
        {
            FluidPort fluidPort = this.mainPort;
            List<ElementHolder> elementHolderList = new List<ElementHolder>();
            double endPrepLength = BMEndPrepHelper.GetEndPrepLength(fluidPort);
            double engagementLength = BMEndPrepHelper.GetEngagementLength(fluidPort);
            DPoint3d endPoint;
            DPoint3d startPoint = DPoint3d.FromXYZ(((Port)fluidPort).Location.X + this.length, ((Port)fluidPort).Location.Y, ((Port)fluidPort).Location.Z);
            {
                endPoint = DPoint3d.FromXYZ(((Port)fluidPort).Location.X, ((Port)fluidPort).Location.Y, ((Port)fluidPort).Location.Z);
                elementHolderList.Add(this._app.CreateLineElement(endPoint, startPoint));
                foreach (ElementHolder elementHolder in elementHolderList)
                {
                    // Only non-null holders are tagged, but every holder, null or not, is still
                    // appended below.
                    if (elementHolder != null)
                        elementHolder.SetGraphicsType(BMdGraphicsType.CenterLine, false);
                }
                elements.AddRange((IEnumerable<ElementHolder>)elementHolderList);
            }
        }
    }
}
