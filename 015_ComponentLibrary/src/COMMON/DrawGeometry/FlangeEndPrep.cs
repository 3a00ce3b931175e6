/*
 * Draws a flange end preparation at a fluid port, plus an insulation shell when the component
 * carries an insulation thickness. The metal part is a constant circular section of the flange
 * diameter over the flange thickness, placed at the port and shifted relative to the port
 * diameter. Insulation is read from INSULATION_THICKNESS on the component instance. It is built as
 * a second gathered element with two surfaces and added to the list after the metal.
 */
using System.Collections.Generic;
using Bentley.Geometry;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Equipment;

namespace Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry
{
    public class FlangeEndPrep : BMEndPrep
    {
        /// <summary>
        /// FlangeEndPrep draws Flange at EndBodies for Fluidports
        /// </summary>
        public FlangeEndPrep()
        {            
        }

        public FlangeEndPrep(Port port)
        {
            this.port = port;
            bmApp = new BMApplication();
        }

        public FlangeEndPrep(Port port, ECObjects.Instance.IECInstance component)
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

            // Either value at zero means the port has no flange, and null is returned rather than
            // an empty list.
            if (portF.DiameterFlangeEnd == 0 || portF.FlangeThickness == 0)
            {
                // No Flange Prep
                return null;
            }
            endBody.Width = portF.DiameterFlangeEnd;
            endBody.Depth = endBody.Width;
            endBody.Shape = BMdEndShape.BMd_ES_Circular;
            endWidth = portF.FlangeThickness;

            ff.Cursor.Initialize();
            ff.Cursor.Location = port.Location;
            DMatrix3d orientation = BMEndPrepHelper.GetEndPrepOrientation(port);
            ff.Cursor.Orientation = orientation;
            // Half the difference between flange and port diameter, negated: flange 150 and port
            // 100 give -25.
            double offset = -1 * (portF.DiameterFlangeEnd - portF.Diameter) / 2;
            ff.AddSurface(endBody, endBody, DPoint3d.FromXYZ(0, 0, 0), BMdGraphicsType.BMd_GT_Metal,
                                                BMdComponentType.BMd_CT_Body, endWidth, offset);

            ElementHolder e1 = ff.Create();
            outputs = new List<ElementHolder>();
            if (e1 != null)
            {
                e1.SetGraphicsType(BMdGraphicsType.BMd_GT_Metal, false);
                outputs.Add(e1);
            }


            double iThick = 0;
            if (this.compInstance != null)
            {
                // Only read when a component instance was passed to the constructor; otherwise
                // thickness stays 0 and no insulation is drawn.
                iThick = this.compInstance.GetPropertyValue("INSULATION_THICKNESS").DoubleValue;
            }


            // Thicknesses at or below 0.01 are treated as none.
            if (iThick > 0.01)
            {
                endBody.Width = portF.DiameterFlangeEnd + (iThick * 2);
                endBody.Depth = endBody.Width;
                endBody.Shape = BMdEndShape.BMd_ES_Circular;


                BMGatheredElement ff1 = bmApp.CreateGatheredElement();
                ff1.Cursor.Location = port.Location;
                ff1.Cursor.Orientation = orientation;
                // Outer shell: for flange 150 and thickness 10 it is 170 wide, FlangeThickness +
                // 10 long and offset by -10.
                ff1.AddSurface(endBody, endBody, DPoint3d.FromXYZ(0, 0, 0), BMdGraphicsType.BMd_GT_Insulation,
                                                BMdComponentType.BMd_CT_Body, endWidth + iThick, -1 * iThick);

                // Width goes back to the flange diameter for the second surface, which is passed a
                // length of -iThick and the flange offset plus 0.04.
                endBody.Width = endBody.Width - (2 * iThick);
                endBody.Depth = endBody.Width;

                ff1.AddSurface(endBody, endBody, DPoint3d.FromXYZ(0, 0, 0), BMdGraphicsType.BMd_GT_Insulation,
                                                BMdComponentType.BMd_CT_Body, -1 * iThick, offset + 0.04);

                ElementHolder e2 = ff1.Create();

                if (e2 != null)
                {
                    e2.SetGraphicsType(BMdGraphicsType.BMd_GT_Insulation, false);
                    outputs.Add(e2);
                }
            }

            return outputs;
        }
    }
}
