/*
 * Draws a ferrule end preparation as one metal surface at a fluid port. The surface starts at the
 * port's clamp-end diameter, ends at the port's own diameter and spans ClampEndWidth. It is placed
 * at the port location with the orientation from BMEndPrepHelper.
 */
using System.Collections.Generic;
using System.IO;
using Bentley.Geometry;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Equipment;

namespace Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry
{
    public class FerruleEndPrep : BMEndPrep
    {
        /// <summary>
        /// FerruleEndPrep draws Ferrule Shape at EndBodies
        /// </summary>
        public FerruleEndPrep()
        {
        }

        public FerruleEndPrep(Port port)
        {
            this.port = port;
            bmApp = new BMApplication();
        }

        public FerruleEndPrep(Port port, ECObjects.Instance.IECInstance component)
        {
            this.port = port;
            this.compInstance = component;
            bmApp = new BMApplication();
        }

        public override List<ElementHolder> Create3DElements()
        {
            double width = 0;
            List<ElementHolder> outputs = null;
            BMechEndData endbody = new BMechEndData();
            BMechEndData finalbody = new BMechEndData();

            BMGatheredElement ff = bmApp.CreateGatheredElement();

            // The port is cast to FluidPort, so a port of another kind throws here. There is no
            // zero check, so whenever the method completes it returns a list with one element.
            FluidPort portF = (FluidPort)this.port;
            endbody.Width = portF.DiameterClampEnd;
            endbody.Depth = endbody.Width;
            endbody.Shape = BMdEndShape.BMd_ES_Circular;
            width = portF.ClampEndWidth;

            finalbody.Depth = portF.Diameter;
            finalbody.Width = finalbody.Depth;
            finalbody.Shape = BMdEndShape.BMd_ES_Circular;
            
            ff.Cursor.Initialize();
            ff.Cursor.Location = port.Location;
            DMatrix3d orientation = BMEndPrepHelper.GetEndPrepOrientation(port);
            ff.Cursor.Orientation = orientation;

            // Different start and end sections give a change from DiameterClampEnd to Diameter
            // over the clamp width, and no offset argument is passed.
            ff.AddSurface(endbody, finalbody, DPoint3d.FromXYZ(0, 0, 0), BMdGraphicsType.BMd_GT_Metal,
                                                BMdComponentType.BMd_CT_Body, width);

            ElementHolder e1 = ff.Create();
            e1.SetGraphicsType(BMdGraphicsType.BMd_GT_Metal, false);


            outputs = new List<ElementHolder>();

            outputs.Add(e1);

            return outputs;
        }
    }

}
