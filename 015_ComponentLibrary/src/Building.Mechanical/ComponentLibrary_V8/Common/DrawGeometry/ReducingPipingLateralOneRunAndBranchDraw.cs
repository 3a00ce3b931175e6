using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;
using Bentley.Building.Mechanical.ComponentLibrary.Equipment;

namespace Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry
{
    /// <summary>
    /// This class creates the 3D shape and centerline elements of a Reducing Piping Lateral with one run and one branch based on the passed-in parameters.
    /// </summary>
    public class ReducingPipingLateralOneRunAndBranchDraw
    {
        /// <summary>   
        /// The angle of the branch from the X axis.
        /// </summary>
        protected double m_angle;

        /// <summary>   
        /// The length of the main section of the Reducing Piping Lateral.   
        /// This does not include the length of the center line.   
        /// </summary>
        protected double m_mainLength;

        /// <summary>   
        /// The length of the run section of the Reducing Piping Lateral.   
        /// </summary>
        protected double m_runLength;

        /// <summary>   
        /// The length of the branch section of the Reducing Piping Lateral.   
        /// </summary>
        protected double m_branchLength;

        /// <summary>   
        /// The port at the end of the main section of the Reducing Piping Lateral.   
        /// </summary>
        protected FluidPort m_mainPort;

        /// <summary>   
        /// The port at the end of the run section of the Reducing Piping Lateral.   
        /// </summary>
        protected FluidPort m_runPort;

        /// <summary>   
        /// The port at the end of the branch section of the Reducing Piping Lateral.   
        /// </summary> 
        protected FluidPort m_branchPort;

        /// <summary>
        /// Populates the ReducingPipingLateralOneRunAndBranchDraw fields with the passed-in parameters.
        /// </summary>
        /// <param name="mainLength">
        ///	Reducing Piping Lateral main length.
        ///	</param>   
        /// <param  name="runLength">
        ///	Reducing Piping Lateral run length.
        ///	</param> 
        /// <param  name="mainPort">
        /// The port at the end of the main section of the Reducing Piping Lateral.
        /// </param> 
        /// <param  name="runPort">
        /// The port at the end of the run section of the Reducing Piping Lateral.
        /// </param> 
        /// <param  name="branchPort">
        /// The port at the end of the branch of the Reducing Piping Lateral.
        /// </param> 
        /// <param  name="branchAngle">
        /// The angle of the branch from the X axis of the Reducing Piping Lateral.
        /// </param>
        public ReducingPipingLateralOneRunAndBranchDraw(double mainLength, double runLength, double branchLength,
                                        FluidPort mainPort, FluidPort runPort, FluidPort branchPort, double branchAngle)
        {
            m_angle = branchAngle;

            m_mainLength = mainLength;
            m_runLength = runLength;
            m_branchLength = branchLength;

            m_mainPort = mainPort;
            m_runPort = runPort;
            m_branchPort = branchPort;
        }

        /// <summary>
        /// Creates the 3D elements of the Reducing Piping Lateral.
        /// </summary>
        /// <returns>
        /// List of 3D Elements and centerlines that form the shape of the Reducing Piping Lateral.
        /// </returns>
        public List<ElementHolder> Create3DElements()
        {

            List<ElementHolder> components = new List<ElementHolder>();

            // The run lies along X at angle 0 and the branch is at m_angle, in the same origin and
            // +X frame as the centerlines.
            CoplanarThreePortComponent lateralTeeComponent = new CoplanarTeeComponent(m_mainPort.Diameter, m_runPort.Diameter, m_branchPort.Diameter,
                                            m_mainLength, m_runLength, m_branchLength,
                                            DPoint3d.FromXYZ(0, 0, 0), DVector3d.FromXYZ(1, 0, 0), 0, m_angle);

            List<ElementHolder> lateralComponents = lateralTeeComponent.Create3DElements();

            if (lateralComponents != null)
            {
                foreach (ElementHolder ehole in lateralComponents)
                    ehole.SetGraphicsType(BMdGraphicsType.Equipment);

                components.AddRange(lateralComponents);
            }

            // The centerline receives the negated angle while the solid receives m_angle. For
            // m_angle 45, the branch centerline ends at Z = -0.707 times branchLength.
            components.AddRange(CreateCenterlines(m_mainLength, m_runLength, m_branchLength, -m_angle));

            return components;
        }
        /// <summary>
        /// Creates the centerlines of the run and the branch of the Reducing Piping Lateral.
        /// </summary>
        /// <returns>
        /// List of ElementHolder elements consisting of the two centerlines of a Reducing Piping Lateral.
        /// </returns>
        public List<ElementHolder> CreateCenterlines(double mainLength, double runLength, double branchLength, double branchAngle)
        {
            // Create run centerlines
            List<ElementHolder> centerlines = new List<ElementHolder>();
            BMApplication app = new BMApplication();

            DPoint3d tempPoint2 = DPoint3d.FromXYZ(mainLength, 0, 0);
            DPoint3d tempPoint = DPoint3d.FromXYZ(0, 0, 0);

            Angle branchAngleA = new Angle();
            branchAngleA.Degrees = branchAngle;

            DPoint3d src = tempPoint;
            DPoint3d dst = DPoint3d.FromXYZ(runLength + mainLength, src.Y, src.Z);
            ElementHolder runLine = app.CreateLineElement(src, dst);

            src = tempPoint2;
            // With mainLength 1, branchLength 0.5 and branchAngle -30, the branch ends at about
            // (1.433, 0, -0.25).
            dst = new DPoint3d(tempPoint2.X + branchLength * System.Math.Cos(branchAngleA.Radians), tempPoint2.Y, tempPoint2.Z + branchLength * System.Math.Sin(branchAngleA.Radians));
            ElementHolder branchRunLine1 = app.CreateLineElement(src, dst);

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

            return centerlines;
        }

        /// <summary>
        /// Creates the insulation elements of the Reducing Piping Lateral.
        /// </summary>
        /// <returns>
        /// List of ElementHolder elements marked as insulation.
        /// </returns>
        public List<ElementHolder> CreateInsulation(double insulationThickness)
        {
            double mainPortDia = m_mainPort.Diameter;
            double runPortDia = m_runPort.Diameter;
            double branchPortDia = m_branchPort.Diameter;

            // Each diameter grows by twice the thickness. Lengths, angle and ports stay unchanged,
            // no centerlines are added, and the result may be null.
            CoplanarThreePortComponent insulationComponent = new CoplanarTeeComponent(mainPortDia + 2 * insulationThickness, runPortDia + 2 * insulationThickness, branchPortDia + 2 * insulationThickness,
                                            m_mainLength, m_runLength, m_branchLength,
                                            DPoint3d.FromXYZ(0, 0, 0), DVector3d.FromXYZ(1, 0, 0), 0, m_angle);

            List<ElementHolder> insulation = insulationComponent.Create3DElements();

            if (insulation != null)
            {
                foreach (ElementHolder ehole in insulation)
                    ehole.SetGraphicsType(BMdGraphicsType.Insulation);

            }

            return insulation;
        }
    }
}
