/*
 * Draws a transmitter gauge as a pipe body along X with a solid stem crossing it along Y. Both
 * parts are built from the origin and then shifted along X by the port's end-preparation length.
 * Insulation reuses the same geometry, marked as gap graphics.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;
using Bentley.Building.Mechanical.ComponentLibrary.Equipment;
namespace Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry
{
    /*The gauges on transmitters only protrude beyond the main diameter of pipe. gauges maintain there relative location by moving this drawing geom. */
    public class GaugeDraw : BaseGeometry
    {
        /// <summary>
        /// Requested length less the end-preparation length; the stem's centre sits at this X
        /// before the final shift.
        /// </summary>
        protected double mainLength;
        protected double diameter;
        protected double mainOffset;
        protected FluidPort mainPort;
        public GaugeDraw(FluidPort mainPort, double mainLength,double diameter)
        {
            this.mainLength = mainLength;
           this.diameter = diameter;
            this.mainPort =new FluidPort(mainPort);
            mainOffset = BMEndPrepHelper.GetEndPrepLength(this.mainPort);
            this.mainLength = mainLength - mainOffset;
        }
        public override System.Collections.Generic.List<Bentley.Building.Mechanical.Components.ElementHolder> Create3DElements()
        {
            List<ElementHolder> listElements = new System.Collections.Generic.List<ElementHolder>();
            try
            {
                

                // The body stops half a stem diameter short of mainLength, at the near edge of the
                // stem; e.g. mainLength 120 and stem diameter 20 give a body 110 long.
                Cylindrical cylinder = new Cylindrical(mainPort.Diameter, mainPort.Diameter, mainLength - (diameter / 2), 0.0, DPoint3d.FromXYZ(0, 0, 0), DVector3d.FromXYZ(1, 0, 0));
                List<ElementHolder> list = cylinder.Create3DElements();
                if (list != null)
                {
                    foreach (ElementHolder eholder in list)
                    {
                        eholder.SetGraphicsType(BMdGraphicsType.eByLevel,false);
                    }
                    listElements.AddRange(list);
                }



                {
                    // The stem is twice the port diameter D long, starts at y = -D and runs along
                    // +Y, so it reaches D on both sides of the axis; with D = 50 it passes 25
                    // beyond the pipe surface each way and spans x from 110 to 130.
                    SolidCylinder solid = new SolidCylinder(diameter, diameter, mainPort.Diameter * 2, DPoint3d.Zero, DPoint3d.FromXYZ(mainLength, -mainPort.Diameter, 0), DVector3d.FromXYZ(0, 1, 0));
                    {
                        List<ElementHolder> listsolid = solid.Create3DElements();
                        if (listsolid != null)
                        {
                            foreach (ElementHolder eholder in listsolid)
                            {
                                eholder.SetGraphicsType(BMdGraphicsType.eByLevel,false);
                            }

                            listElements.AddRange(listsolid);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            // Runs even after an exception, shifting whatever was built by mainOffset.
            listElements = bmApp.TranslateElement(listElements, DVector3d.FromXYZ(1, 0, 0), DPoint3d.FromXYZ(mainOffset, 0, 0));
            return listElements;
        }
        public override System.Collections.Generic.List<Bentley.Building.Mechanical.Components.ElementHolder> CreateInsulation(double insulationThickness)
        {
            List<ElementHolder> listElementHolder = new System.Collections.Generic.List<ElementHolder>();
           
            // Draws the same sizes as Create3DElements, then marks every element as gap graphics.
            listElementHolder = Create3DElements();
            if (listElementHolder != null)
            {
                foreach (ElementHolder eholder in listElementHolder)
                {
                    eholder.SetGraphicsType(BMdGraphicsType.eGap, false);
                }
            }
            return listElementHolder;
        }
    }
}
