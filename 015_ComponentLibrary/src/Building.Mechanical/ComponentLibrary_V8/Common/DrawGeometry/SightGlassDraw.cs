using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Equipment;
using Bentley.Geometry;


namespace Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry
{
    /// <summary>   
    /// This class creates the 3D shape and centerline elements of a Sight Glass based on the passed-in parameters.
    /// The 3D shape of a Sight Glass is comprised of a pipe cylinder and one or two view port cylinders.
    /// </summary>
    public class SightGlassDraw
    {
        /// <summary>   
        /// The length of the Sight Glass body.
        /// This does not include the length of the view port.   
        /// </summary>
        protected double m_componentLength;

        /// <summary>   
        /// The diameter of the Sight Glass view port.
        /// </summary>
        protected double m_viewPortDiameter;

        /// <summary>   
        ///  The length of the Sight Glass view port.  
        /// </summary>
        protected double m_viewPortLength;

        /// <summary>   
        /// The diameter of the Sight Glass pipe.
        /// </summary>
        protected double m_pipeDiameter;

        /// <summary>   
        /// Whether a second view port is drawn on the opposite side of the Sight Glass.   
        /// </summary>
        protected bool m_twoSights;

        /// <summary>   
        /// The port of the view port at the end of the Sight Glass.   
        /// </summary>
        protected FluidPort m_mainPort;

        /// <summary>   
        /// The port near the center of the Sight Glass body.   
        /// </summary>
        protected FluidPort m_runPort;


        /// <summary>
        /// Populates the SightGlassDraw fields with the passed-in parameters.
        /// </summary>
        /// <param name="componentLength">
        /// The length of the Sight Glass body. This does not include the length of the view port.   
        ///	</param>   
        /// <param  name="viewPortDiameter">
        /// The diameter of the Sight Glass view port.
        ///	</param> 
        /// <param  name="viewPortLength">
        /// The length of the Sight Glass view port.  
        /// </param> 
        /// <param  name="pipeDiameter">
        /// The diameter of the Sight Glass pipe.   
        /// </param> 
        /// <param  name="drawTwoSights">
        /// Whether a second view port is drawn on the opposite side. 
        /// </param> 
        /// <param  name="mainPort">
        /// The port of the view port at the end of the Sight Glass.  
        /// </param> 
        /// <param  name="runPort">
        /// The port near the center of the Sight Glass body.  
        /// </param>
        public SightGlassDraw(double componentLength, double viewPortDiameter, double viewPortLength,
                                double pipeDiameter, bool drawTwoSights,
                                FluidPort mainPort, FluidPort runPort)
        {
            m_componentLength = componentLength;
            m_viewPortDiameter = viewPortDiameter;
            m_viewPortLength = viewPortLength;
            m_pipeDiameter = pipeDiameter;
            m_twoSights = drawTwoSights;

            m_mainPort = mainPort;
            m_runPort = runPort;

        }

        /// <summary>
        /// Creates the 3D elements of the Sight Glass.
        /// </summary>
        /// <returns>
        /// List of 3D Elements and the centerline that form the shape of the Sight Glass.
        /// </returns>
        public List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> components = new List<ElementHolder>();

            // Exceptions are swallowed, so a failure returns only the elements already added,
            // possibly none.
            try
            {
                // Both view ports start at the middle of the body: for a length of 0.3 they start
                // at x = 0.15.
                DPoint3d tempPoint = new DPoint3d(m_componentLength / 2, 0.0, 0.0);
                DPoint3d tempPoint2 = new DPoint3d(m_componentLength / 2, 0.0, 0.0);

                // The tube runs along +X from the origin for the full component length, the same
                // axis as the centerline.
                Cylindrical tubeCylindrical = new Cylindrical(m_pipeDiameter, m_pipeDiameter, m_componentLength,
                                                                0, DPoint3d.FromXYZ(0, 0, 0), DVector3d.FromXYZ(1, 0, 0));
                // The upper view port extends along +Y and the lower one along -Y.
                Cylindrical sightCylindrical = new Cylindrical(m_viewPortDiameter, m_viewPortDiameter, m_viewPortLength,
                                                                0, tempPoint, DVector3d.FromXYZ(0, 1, 0));
                Cylindrical lowerSightCylindrical = new Cylindrical(m_viewPortDiameter, m_viewPortDiameter, m_viewPortLength,
                                                                0, tempPoint2, DVector3d.FromXYZ(0, -1, 0));

                components.AddRange(tubeCylindrical.Create3DElements());
                components.AddRange(sightCylindrical.Create3DElements());

                // The lower view port is added only when two sights are requested.
                if (m_twoSights)
                    components.AddRange(lowerSightCylindrical.Create3DElements());

                components.AddRange(CreateCenterLines());
            }
            catch (Exception)
            {
            }
            return components;
        }

        /// <summary>
        /// Creates the centerline of the Sight Glass body.
        /// </summary>
        /// <returns>
        /// List of ElementHolder elements consisting of the centerline of the Sight Glass.
        /// </returns>
        public List<ElementHolder> CreateCenterLines()
        {
            List<ElementHolder> centerlines = new List<ElementHolder>();
            BMApplication app = new BMApplication();

            // The centerline runs from the origin to (m_componentLength, 0, 0), the tube axis.
            DPoint3d point1 = DPoint3d.Zero;
            DPoint3d point2 = DPoint3d.Zero;
            point2.x = m_componentLength;
            ElementHolder centerLine = app.CreateLineElement(point1, point2);
            if (centerLine != null)
            {
                centerLine.SetGraphicsType(BMdGraphicsType.Centerline);
                centerlines.Add(centerLine);
            }

            return centerlines;
        }

        /// <summary>
        /// Temporarily grows the port and pipe diameters by twice the thickness, draws, then
        /// assigns back the saved values, so they return exactly. View port size is not changed, so
        /// only the tube grows: a 0.05 pipe with thickness 0.01 is drawn at 0.07. The centerline is
        /// also returned and marked as insulation.
        /// </summary>
        public List<ElementHolder> CreateInsulation(double insulationThickness)
        {

            List<ElementHolder> insulation = new List<ElementHolder>();

            double mainPortDiameter = m_mainPort.Diameter;
            double runPortDiameter = m_runPort.Diameter;
            double pipeDiameter = m_pipeDiameter;

            m_mainPort.Diameter += 2 * insulationThickness;
            m_runPort.Diameter += 2 * insulationThickness;
            m_pipeDiameter += 2 * insulationThickness;

            insulation.AddRange(Create3DElements());

            m_mainPort.Diameter = mainPortDiameter;
            m_runPort.Diameter = runPortDiameter;
            m_pipeDiameter = pipeDiameter;

            if (insulation != null)
            {
                foreach (ElementHolder ehole in insulation)
                    ehole.SetGraphicsType(BMdGraphicsType.Insulation);
            }

            return insulation;
        }
    }
}
