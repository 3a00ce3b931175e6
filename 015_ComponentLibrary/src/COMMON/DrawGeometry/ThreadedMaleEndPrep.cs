/*
 * Draws a threaded male end preparation at a fluid port as a constant circular section of the port
 * diameter over ThreadedLength. An insulation section follows when the component has an insulation
 * thickness. Both pieces are placed at the port location with the orientation from
 * BMEndPrepHelper. All of the work runs inside a try block whose catch discards exceptions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Bentley.Geometry;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Equipment;

namespace Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry
{
    public class ThreadedMaleEndPrep : BMEndPrep
    {
        /// <summary>
        /// ThreadedMaleEndPrep draws Threaded Male Shape at EndBodies
        /// </summary>
        public ThreadedMaleEndPrep()
        {
        }

        public ThreadedMaleEndPrep(Port port)
        {
            this.port = port;
            bmApp = new BMApplication();
        }

        public ThreadedMaleEndPrep(Port port, ECObjects.Instance.IECInstance component)
        {
            this.port = port;
            bmApp = new BMApplication();
            this.compInstance = component;
        }
        public override List<ElementHolder> Create3DElements()
        {
            double threadWidth = 0;
            List<ElementHolder> outputs = null;

            try
            {
                
                FluidPort portF = (FluidPort)this.port;

                // DiameterThreadedMaleEnd only acts as a presence flag here, and the surface
                // itself is drawn at the port diameter. A zero value or a zero thread length
                // returns null.
                if (portF.DiameterThreadedMaleEnd == 0 || portF.ThreadedLength == 0 )
                {
                    // No Threaded Male Prep
                    return null;
                }
                
                BMechEndData endbody = new BMechEndData();
                // Start and end sections are equal, so the surface keeps the port diameter along
                // its whole length.
                endbody.Width = portF.Diameter;
                endbody.Depth = endbody.Width;
                endbody.Shape = BMdEndShape.BMd_ES_Circular;

                BMechEndData finalbody = new BMechEndData();
                finalbody.Width = portF.Diameter;
                finalbody.Depth = finalbody.Width;
                finalbody.Shape = BMdEndShape.BMd_ES_Circular;


                BMGatheredElement ff = bmApp.CreateGatheredElement();



                threadWidth = portF.ThreadedLength;
                
                ff.Cursor.Initialize();
                ff.Cursor.Location = port.Location;
                DMatrix3d orientation = BMEndPrepHelper.GetEndPrepOrientation(port);
                ff.Cursor.Orientation = orientation;

                ff.AddSurface(endbody, finalbody, DPoint3d.FromXYZ(0, 0, 0), BMdGraphicsType.BMd_GT_Metal,
                                                    BMdComponentType.BMd_CT_Body, threadWidth);

                // The list is created only after the checks pass, so an exception before this
                // point leaves outputs null.
                outputs = new List<ElementHolder>();

                ElementHolder e1 = ff.Create();
                e1.SetGraphicsType(BMdGraphicsType.BMd_GT_Metal, false);
                outputs.Add(e1);

                //Now draw insulation
                double iThick = 0;
                if (this.compInstance != null)
                {
                    // Property read only when a component instance was given; without one the
                    // thickness stays 0.
                    iThick = this.compInstance.GetPropertyValue("INSULATION_THICKNESS").DoubleValue;
                }


                if (iThick > 0.01)
                {
                    // Both sections widen by twice the thickness, over the same thread length and
                    // with no offset; diameter 25 with 5 of insulation gives 35.
                    endbody.Width = endbody.Width + (2 * iThick);
                    finalbody.Width = finalbody.Width + (2 * iThick);

                    BMGatheredElement insulation = bmApp.CreateGatheredElement();
                    insulation.Cursor.Location = port.Location;
                    insulation.Cursor.Orientation = orientation;
                    insulation.AddSurface(endbody, finalbody, DPoint3d.FromXYZ(0, 0, 0), BMdGraphicsType.BMd_GT_Insulation,
                                                BMdComponentType.BMd_CT_Body, threadWidth);

                    ElementHolder e2 = insulation.Create();
                    // A null insulation element is skipped, leaving only the metal piece in the
                    // list.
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
