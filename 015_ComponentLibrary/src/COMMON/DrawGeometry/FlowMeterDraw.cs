/*
 * Builds the 3D graphics for an inline flow meter: a pipe cylinder along +X, an optional
 * coil-housing plate centred on the pipe, a vertical attachment rod, a meter body box on top of
 * it, optional connection ports, and a center line. The constructor only stores the dimensions.
 * Create3DElements derives every position from them, and CreateInsulation reuses it in pipe-only
 * mode after widening the stored diameter. Create3DElements and CreateInsulation change fields, so
 * their results depend on what has been called before.
 */
using System;
using System.Collections.Generic;
using Bentley.Geometry;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Equipment;
using Bentley.Building.Mechanical.ComponentLibrary.Common;
using Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry
{
    public class FlowMeterDraw 
    {
        //BoundedCylinder parameters

        protected double m_length;
        protected double m_diameter;

        //AttachmentRod parameters
        protected double m_attachmentRodLength;
        protected double m_attachmentRodDiameter;

        //MeterBodyBox parameters 
        protected double m_meterLength;
        protected double m_meterWidth;
        protected double m_meterHeight;

        //ConnectionPort paramenter
        protected double m_connectionPortDiameter;
        protected double m_connectionPortLength;

		//coilHousing
		protected double m_coilHousingLength;
        protected double m_coilHousingWidth;
        protected double m_coilHousingHeight;


        /// <summary>
        /// compLen is the pipe run along the X axis from the origin, and pipeDiam its outer
        /// diameter. Every other solid is placed relative to these two values.
        /// </summary>
        public FlowMeterDraw(double compLen, double pipeDiam, 
            double attachmentRodLength, double attachmentRodDiameter,
            double meterLength, double meterWidth, double meterHeight,
            double connectionPortDiameter, double connectionPortLength,
			double coilHousingLength, double coilHousingWidth, double coilHousingHeight)
        {
            m_length = compLen;
            m_diameter = pipeDiam;
            m_attachmentRodLength = attachmentRodLength;
            m_attachmentRodDiameter = attachmentRodDiameter;
            m_meterLength = meterLength;
            m_meterWidth = meterWidth;
            m_meterHeight = meterHeight;
            m_connectionPortDiameter = connectionPortDiameter;
            m_connectionPortLength = connectionPortLength;
            
            m_coilHousingLength = coilHousingLength;
            m_coilHousingWidth = coilHousingWidth;
            m_coilHousingHeight = coilHousingHeight;                        
        }

        public List<Bentley.Building.Mechanical.Components.ElementHolder> Create3DElements(Boolean drawingInsulation)
        {
            List<Bentley.Building.Mechanical.Components.ElementHolder> allElements = new List<ElementHolder>();
            try
            {
                //Coil Housing - always starts at the pipe origin
				if (m_coilHousingHeight > 0 && m_coilHousingLength > 0 &&  m_coilHousingWidth > 0)
				{
					 // The housing's start X is half its length before the pipe midpoint, which
					 // centres it on the pipe. For example, with m_length 300 and housing length
					 // 100 it starts at X = 100.
					 Plate plate = new Plate(m_coilHousingLength, m_coilHousingWidth, m_coilHousingHeight
															 ,0, Bentley.Geometry.DPoint3d.FromXYZ(m_length / 2 - m_coilHousingLength / 2, 0, 0)
															 ,Bentley.Geometry.DVector3d.FromXYZ(1,0,0));

					 // With the housing drawn, the rod is lengthened by half the housing height
					 // minus the pipe radius. For example, housing height 120 and pipe diameter 80
					 // add 20 to m_attachmentRodLength, which also raises the box and ports
					 // computed below.
					 allElements.AddRange(plate.Create3DElements());

					 //ajust the position of the rod above the coil housing
					 m_attachmentRodLength += m_coilHousingHeight / 2 - m_diameter / 2;						
				}

                //Bounded Cylinder - pipe in the middle

                Bentley.Geometry.DPoint3d origPoint = Bentley.Geometry.DPoint3d.FromXYZ(m_length / 2, 0, m_diameter / 2);

                

                //Body Box
                //body box will be on top of the attachment rod - so translate position
                Bentley.Geometry.DPoint3d origPointForBoxTranslation = origPoint;
                // The box origin sits on the rod's top at mid-height of the box, shifted half the
                // box length along +X. For example, L=300, D=80, rod 50, meter height 100 and
                // meter length 120 give (210, 0, 140).
                origPointForBoxTranslation.z += m_attachmentRodLength + m_meterHeight / 2;
                origPointForBoxTranslation.x += m_meterLength / 2;

                //Bounded cylinder - pipe
                Cylindrical cyl = new Cylindrical(m_diameter, m_diameter, m_length, 0,
                        Bentley.Geometry.DPoint3d.Zero,Bentley.Geometry.DVector3d.FromXYZ(1, 0, 0));

                // In insulation mode only the pipe cylinder's elements are returned. Anything
                // already added to allElements, such as the coil housing, is dropped.
                if (drawingInsulation)
                {
                    return cyl.Create3DElements();
                }

                
                // The rod rises along +Z from the top of the pipe at its mid-length, so its base
                // touches the pipe surface.
                Cylindrical attachmentRod = new Cylindrical(m_attachmentRodDiameter, m_attachmentRodDiameter, m_attachmentRodLength, 0,
                        origPoint, Bentley.Geometry.DVector3d.FromXYZ(0, 0, 1));

               
                // The direction is -X, opposite to the coil housing, so the +meterLength/2 shift
                // above spans the box back across the pipe midpoint.
                Plate bodyBox = new Plate(m_meterLength, m_meterWidth, m_meterHeight, 0,
                    origPointForBoxTranslation, Bentley.Geometry.DVector3d.FromXYZ(-1, 0, 0));


                allElements.AddRange(cyl.Create3DElements());
                allElements.AddRange(attachmentRod.Create3DElements());
                allElements.AddRange(bodyBox.Create3DElements());

                //Connection Ports (Up and down)               
                if (m_connectionPortDiameter > 0 && m_connectionPortLength > 0)
                {
                    Bentley.Geometry.DPoint3d connPortOrigPointUp;
                    Bentley.Geometry.DPoint3d connPortOrigPointDown;

                    // Both ports start one box length back from the box origin and are offset a
                    // quarter of the box height above and below its centre. With the example box
                    // origin (210, 0, 140), they start at (90, 0, 165) and (90, 0, 115) and extend
                    // along -X.
                    connPortOrigPointUp = origPointForBoxTranslation;
                    connPortOrigPointUp.x -= m_meterLength;
                    connPortOrigPointUp.z += m_meterHeight / 4;

                    connPortOrigPointDown = origPointForBoxTranslation;
                    connPortOrigPointDown.x -= m_meterLength;
                    connPortOrigPointDown.z -= m_meterHeight / 4;

                    Cylindrical connPortUp = new Cylindrical(m_connectionPortDiameter, m_connectionPortDiameter, m_connectionPortLength, 0,
                            connPortOrigPointUp, Bentley.Geometry.DVector3d.FromXYZ(-1, 0, 0));

                    Cylindrical connPortDown = new Cylindrical(m_connectionPortDiameter, m_connectionPortDiameter, m_connectionPortLength, 0,
                            connPortOrigPointDown, Bentley.Geometry.DVector3d.FromXYZ(-1, 0, 0));

                    allElements.AddRange(connPortUp.Create3DElements());
                    allElements.AddRange(connPortDown.Create3DElements());

                }
                allElements.AddRange(CreateCenterLines());
            }
            catch (System.SystemException ex)
            {
                
            }
            return allElements;
        }

        /// <summary>
        /// Builds one line from the origin to (m_length, 0, 0) along the pipe axis and tags it as
        /// center graphics. It returns an empty list if the line element cannot be created.
        /// </summary>
        public List<Bentley.Building.Mechanical.Components.ElementHolder> CreateCenterLines()
        {
            List<ElementHolder> centerLineElements = new List<ElementHolder>();
            BMApplication bmApp = new BMApplication();
            DPoint3d centerPoint = DPoint3d.Zero;
            DPoint3d endPoint = DPoint3d.Zero;
            endPoint.x = m_length;

            ElementHolder eh = bmApp.CreateLineElement(centerPoint, endPoint);

            if(eh!=null)
            {
               eh.SetGraphicsType(BMdGraphicsType.eCenterGraphics, false);
               centerLineElements.Add(eh);
            }

            return centerLineElements;
       
            
        }

        /// <summary>
        /// Grows m_diameter by the thickness on both sides, so 80 with thickness 10 becomes 100.
        /// The field keeps that value afterwards. The pipe-only geometry is then redrawn at that
        /// size and every element is retagged as insulation graphics.
        /// </summary>
        public List<ElementHolder> CreateInsulation(double insulationThickness)
        {
	        List<ElementHolder> allElements = new List<ElementHolder>();
	        
	        //increase the diameter with insulation thicknes
	        m_diameter += 2 * insulationThickness;
	        allElements.AddRange(Create3DElements(true));
            
                    foreach (ElementHolder elem in allElements)
                    {
	            elem.SetGraphicsType(BMdGraphicsType.eInsulationGraphics, false);
                    }

	        return allElements;
        }
    }
}
