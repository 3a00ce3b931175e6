/*
 * Draws a threaded socket end preparation at a fluid port, and an insulation section around it
 * when the component has an insulation thickness. Unlike the other end preps, it first moves the
 * drawing point along the port direction by the end-prep length. Both pieces are built inside a
 * try block whose catch discards exceptions, so the result can be null or hold only the metal
 * piece.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Bentley.Geometry;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Equipment;

namespace Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry
{
    public class ThreadedSocketEndPrep : BMEndPrep
    {
        /// <summary>
        /// ThreadedSocketEndPrep draws Threaded Socket Shape at EndBodies
        /// </summary>
        public ThreadedSocketEndPrep()
        {
        }


        public ThreadedSocketEndPrep(Port port)
        {
            this.port = port;
            bmApp = new BMApplication();
        }

        public ThreadedSocketEndPrep(Port port, ECObjects.Instance.IECInstance component)
        {
            this.port = port;
            bmApp = new BMApplication();
            this.compInstance = component;
        }

        public override List<ElementHolder> Create3DElements()
        {
            double endWidth = 0;
            DVector3d dir = port.Direction;
            DPoint3d loc = port.Location;
            List<ElementHolder> outputs = null;

            try
            {
                BMechEndData endbody = new BMechEndData();
                BMGatheredElement ff = bmApp.CreateGatheredElement();

                FluidPort portF = (FluidPort)this.port;

                // A zero socket diameter or thread length means no socket prep, and null is
                // returned.
                if (portF.DiameterThreadedSocketEnd == 0 || portF.ThreadedLength == 0)
                {
                    // No Threaded Socket Prep
                    return null;
                }

                endbody.Width = portF.DiameterThreadedSocketEnd;
                endbody.Depth = endbody.Width;
                endbody.Shape = BMdEndShape.BMd_ES_Circular;
                endWidth = portF.ThreadedLength;

                // Moves along the port direction by the end-prep length: a port at the origin
                // facing +X with length 25 gives (25, 0, 0).
                loc = loc + ((BMEndPrepHelper.GetEndPrepLength(port)) * (dir));

                ff.Cursor.Initialize();
                ff.Cursor.Location = loc;
                DMatrix3d orientation = BMEndPrepHelper.GetEndPrepOrientation(port);
                ff.Cursor.Orientation = orientation;
                // Negated half of the difference between socket and port diameter; socket 40 on
                // port 30 gives -5.
                double offset = -1 * (portF.DiameterThreadedSocketEnd - portF.Diameter) / 2;

                ff.AddSurface(endbody, endbody, DPoint3d.FromXYZ(0, 0, 0), BMdGraphicsType.BMd_GT_Metal,
                                                    BMdComponentType.BMd_CT_Body, endWidth, offset);

                outputs = new List<ElementHolder>();
                ElementHolder e1 = ff.Create();
                e1.SetGraphicsType(BMdGraphicsType.BMd_GT_Metal, false);
                outputs.Add(e1);

                //Now draw insulation
                double iThick = 0;
                if (this.compInstance != null )
                {
                    // Only read when a component instance was passed in; otherwise no insulation
                    // is drawn.
                    iThick = this.compInstance.GetPropertyValue("INSULATION_THICKNESS").DoubleValue;
                }


                if (iThick > 0.01)
                {
                    // Widened by twice the thickness. The insulation surface reuses the shifted
                    // location and the thread length, offset by -iThick.
                    endbody.Width = endbody.Width + (2 * iThick);

                    BMGatheredElement insulation = bmApp.CreateGatheredElement();
                    insulation.Cursor.Location = loc;
                    insulation.Cursor.Orientation = orientation;
                    insulation.AddSurface(endbody, endbody, DPoint3d.FromXYZ(0, 0, 0), BMdGraphicsType.BMd_GT_Insulation,
                                                    BMdComponentType.BMd_CT_Body, endWidth, -1 * iThick);

                    ElementHolder e2 = insulation.Create();

                    // Skipped when Create returns null, so only the metal element remains.
                    if (e2 != null)
                    {
                        e2.SetGraphicsType(BMdGraphicsType.BMd_GT_Insulation, false);
                        outputs.Add(e2);
                    }
                }

            }
            catch (Exception)
            {
            }

            return outputs;
        }
    }

}
