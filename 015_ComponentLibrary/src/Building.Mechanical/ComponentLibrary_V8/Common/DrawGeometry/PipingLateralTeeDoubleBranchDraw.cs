using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;
using Bentley.Building.Mechanical.ComponentLibrary.Equipment;

namespace Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry
{
    /// <summary>   
    /// This class creates the 3D shape and centerline elements of a Piping Lateral Tee With Double Branches based on the passed-in parameters.
    /// </summary>
    public class PipingLateralTeeDoubleBranchDraw
    {
        /// <summary>   
        /// The angle of the second branch from the X axis.
        /// </summary>
        protected double m_branchAngle;

        /// <summary>  
        /// The angle of the first branch from the X axis.  
        /// </summary>
        protected double m_branchRunAngle;

        /// <summary>   
        /// The length of the main section of the Piping Lateral Tee With Double Branches.   
        /// This does not include the length of the center line.   
        /// </summary>
        protected double m_mainLength;

        /// <summary>   
        /// The length of the center line of the Piping Lateral Tee With Double Branches.   
        /// </summary>
        protected double m_runLength;

        /// <summary>   
        /// The length of the branch section of the Piping Lateral Tee With Double Branches.   
        /// </summary>
        protected double m_branchLength;

        /// <summary>   
        /// The port at the end of the main section of the Piping Lateral Tee With Double Branches.   
        /// </summary>
        protected FluidPort m_mainPort;

        /// <summary>   
        /// The port where the branch section of the Piping Lateral Tee Double Branches intersect.   
        /// </summary>
        protected FluidPort m_runPort;

        /// <summary>   
        /// The port at the end of one branch section of the Piping Lateral Tee With Double Branches.   
        /// </summary>
        protected FluidPort m_branchPort;


        /// <summary>
        /// Populates the PipingLateralTeeDoubleBranchDraw fields with the passed-in parameters.
        /// </summary>
        /// <param name="mainLength">
        ///	Piping Lateral Tee main length.
        ///	</param>   
        /// <param  name="runLength">
        ///	Piping Lateral Tee branch line length.
        ///	</param> 
        /// <param  name="mainPort">
        /// The port at the end of the main section of the Piping Lateral Tee.
        /// </param> 
        /// <param  name="runPort">
        /// The port at the intersection of the branch line of the Piping Lateral Tee and the main line.
        /// </param> 
        /// <param  name="branchPort">
        /// The port at the end of the branch of the Piping Lateral Tee.
        /// </param> 
        /// <param  name="branchAngle">
        /// The angle of the second branch from the X axis of the Piping Lateral Tee.
        /// </param> 
        /// <param  name="branchRunAngle">
        /// The angle of the first branch from the X axis of the Piping Lateral Tee.
        /// </param>
        public PipingLateralTeeDoubleBranchDraw(double mainLength, double runLength, double branchLength, FluidPort mainPort,
                                        FluidPort runPort, FluidPort branchPort, double branchAngle, double branchRunAngle)
        {
            // angle from x axis, main angle is always 0
            m_branchAngle = branchAngle;
            m_branchRunAngle = branchRunAngle;

            m_mainLength = mainLength;
            m_runLength = runLength;
            m_branchLength = branchLength;

            m_mainPort = mainPort;
            m_runPort = runPort;
            m_branchPort = branchPort;

        }

        /// <summary>
        /// Creates the 3D elements of the Piping Lateral Tee With Double Branches.
        /// </summary>
        /// <returns>
        /// List of 3D Elements and centerlines that form the shape of the Piping Lateral Tee With Double Branches.
        /// </returns>
        public List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> components = new List<ElementHolder>();

            CoplanarFourPortComponent lateralTee;

            // Origin and +X direction match the frame of CreateCenterlines, so the solid and its
            // centerlines coincide.
            lateralTee = new CoplanarFourPortComponent(m_mainPort.Diameter, m_runPort.Diameter, m_branchPort.Diameter,
                                               m_mainLength, m_runLength, m_branchLength,
                                               DPoint3d.FromXYZ(0, 0, 0), DVector3d.FromXYZ(1, 0, 0), m_branchAngle, m_branchRunAngle);

            List<ElementHolder> lateralComponents = lateralTee.Create3DElements();

            // A null result from the component leaves only the centerlines in the returned list.
            if (lateralComponents != null)
            {
                foreach (ElementHolder ehole in lateralComponents)
                    ehole.SetGraphicsType(BMdGraphicsType.Equipment);

                components.AddRange(lateralComponents);
            }

            components.AddRange(CreateCenterlines());
            return components;
        }

        /// <summary>
        /// Creates three centerlines of the Piping Lateral Tee two branches and run.
        /// </summary>
        /// <returns>
        /// List of ElementHolder elements consisting of three centerlines of a Piping Lateral Tee.
        /// </returns>
        public List<ElementHolder> CreateCenterlines()
        {
            // Create Lateral
            List<ElementHolder> centerlines = new List<ElementHolder>();
            BMApplication app = new BMApplication();

            DPoint3d tempPoint2 = DPoint3d.FromXYZ(m_mainLength, 0, 0);
            DPoint3d tempPoint = DPoint3d.FromXYZ(0, 0, 0);

            Angle branchAngle = new Angle();
            branchAngle.Degrees = m_branchAngle;

            Angle branchRunAngle = new Angle();
            branchRunAngle.Degrees = m_branchRunAngle;

            DPoint3d src = tempPoint;
            DPoint3d dst = DPoint3d.FromXYZ(m_runLength + m_mainLength, src.Y, src.Z);
            ElementHolder runLine = app.CreateLineElement(src, dst);

            src = tempPoint2;
            // With m_mainLength 1, m_branchLength 0.5 and m_branchAngle 60, the branch ends at
            // (1.25, 0, about 0.433).
            dst = new DPoint3d(tempPoint2.X + m_branchLength * System.Math.Cos(branchAngle.Radians), tempPoint2.Y, tempPoint2.Z + m_branchLength * System.Math.Sin(branchAngle.Radians));
            ElementHolder branchRunLine1 = app.CreateLineElement(src, dst);

            src = tempPoint2;
            dst = new DPoint3d(tempPoint2.X + m_branchLength * (System.Math.Cos(branchRunAngle.Radians)),
                tempPoint2.Y, tempPoint2.Z + m_branchLength * System.Math.Sin(branchRunAngle.Radians));

            ElementHolder branchRunLine2 = app.CreateLineElement(src, dst);

            if (runLine != null)
            {
                runLine.SetGraphicsType(BMdGraphicsType.Centerline);
                centerlines.Add(runLine);
            }

            if (branchRunLine1 != null)
            {
                branchRunLine1.SetGraphicsType(BMdGraphicsType.Centerline);
                centerlines.Add(branchRunLine1);
            }

            if (branchRunLine2 != null)
            {
                branchRunLine2.SetGraphicsType(BMdGraphicsType.Centerline);
                centerlines.Add(branchRunLine2);
            }

            return centerlines;
        }

        /// <summary>
        /// Diameters for the insulating solid are grown by twice the thickness, while the stored
        /// ports, lengths and angles are left untouched. Only the solid is produced here, without
        /// centerlines.
        /// </summary>
        public List<ElementHolder> CreateInsulation(double insulationThickness)
        {

            List<ElementHolder> insulation = new List<ElementHolder>();
            double mainPortDia = m_mainPort.Diameter;
            double runPortDia = m_runPort.Diameter;
            double branchPortDia = m_branchPort.Diameter;

            CoplanarFourPortComponent insulationTee = new CoplanarFourPortComponent(mainPortDia + 2 * insulationThickness,
                                               runPortDia + 2 * insulationThickness, branchPortDia + 2 * insulationThickness,
                                               m_mainLength, m_runLength, m_branchLength,
                                               DPoint3d.FromXYZ(0, 0, 0), DVector3d.FromXYZ(1, 0, 0), m_branchAngle, m_branchRunAngle);
            // Replaces the empty list above, so the method returns null whenever the component
            // does.
            insulation = insulationTee.Create3DElements();

            if (insulation != null)
            {
                foreach (ElementHolder ehole in insulation)
                    ehole.SetGraphicsType(BMdGraphicsType.Insulation);

            }

            return insulation;
        }
    }
}
