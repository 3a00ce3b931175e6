/*
 * Draws a hub end preparation at a fluid port as one metal surface. It uses the flange diameter
 * and flange thickness with the same placement and offset as FlangeEndPrep's metal part, but draws
 * no insulation.
 */
using System.Collections.Generic;
using System.IO;
using Bentley.Geometry;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Equipment;

namespace Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry
{
    public class HubEndPrep : BMEndPrep
    {
        /// <summary>
        /// HubEndPrep Builds Hub shape for Fluidports
        /// </summary>
        public HubEndPrep()
        {
        }

        public HubEndPrep(Port port)
        {
            this.port = port;
            bmApp = new BMApplication();
        }

        public HubEndPrep(Port port, ECObjects.Instance.IECInstance component)
        {
            this.port = port;
            bmApp = new BMApplication();
            this.compInstance = component;
        }

        public override List<ElementHolder> Create3DElements()
        {
            double endWidth = 0;
            List<ElementHolder> outputs = null;

            BMechEndData endBody = new BMechEndData();
            BMGatheredElement ff = bmApp.CreateGatheredElement();

            FluidPort portF = (FluidPort)this.port;

            // A zero flange diameter or thickness means no hub, and null is returned instead of an
            // empty list.
            if (portF.DiameterFlangeEnd == 0 || portF.FlangeThickness == 0)
            {
                // No Hub Prep
                return null;
            }

            endBody.Width = portF.DiameterFlangeEnd;
            endBody.Depth = endBody.Width;
            endBody.Shape = BMdEndShape.BMd_ES_Circular;
            endWidth = portF.FlangeThickness;

            ff.Cursor.Initialize();
            ff.Cursor.Location = port.Location;
            // Orientation comes from the port through BMEndPrepHelper, as in the other end preps.
            DMatrix3d orientation = BMEndPrepHelper.GetEndPrepOrientation(port);
            ff.Cursor.Orientation = orientation;
            // Negated half of the diameter difference; flange 120 over port 80 gives -20.
            double offset = -1 * (portF.DiameterFlangeEnd - portF.Diameter) / 2;
            ff.AddSurface(endBody, endBody, DPoint3d.FromXYZ(0, 0, 0), BMdGraphicsType.BMd_GT_Metal,
                                                BMdComponentType.BMd_CT_Body, endWidth, offset);

            ElementHolder e1 = ff.Create();
            outputs = new List<ElementHolder>();
            // A null result from Create leaves the list empty rather than null.
            if (e1 != null)
            {
                e1.SetGraphicsType(BMdGraphicsType.BMd_GT_Metal, false);
                outputs.Add(e1);
            }
            return outputs;
        }
    }
}
