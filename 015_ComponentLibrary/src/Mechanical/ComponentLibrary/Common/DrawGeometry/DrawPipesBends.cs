/*
 * Draws an offset bend from three mitred pipes: a straight main end, a sloped middle pipe that
 * climbs m_offset, and a straight run end. The constructor solves the layout from the bend angle,
 * offset and total length. Create3DElements only turns the stored values into MiterPipe pieces and
 * has no error handling, so failures reach the caller.
 */
using Bentley.Building.Mechanical.ComponentLibrary.Equipment;
using Bentley.Geometry;
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.Components;

#region M_BUILDINGDESIGNMECHANICAL
namespace Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry
{
    public class DrawPipesBends : BaseGeometry
    {
        FluidPort mainPort;
        FluidPort runPort;
        double m_angle;
        protected double m_length;
        protected double m_offset;
        double m_main_Diameter;
        double m_run_Diameter;
        double mlength_p1;
        double midlength_a;
        double m_tildangle;
        double m_baselength;
        int style;

        public DrawPipesBends(FluidPort mainPort, FluidPort runPort, double m_angle, double m_offset, double m_length, int style)
        {
            this.mainPort = mainPort;
            this.runPort = runPort;
            this.m_angle = m_angle;
            this.m_length = m_length;
            this.m_offset = m_offset;
            this.style = style;
            double minEndLength = 0;
            m_main_Diameter = mainPort.Diameter;
            m_run_Diameter = runPort.Diameter;

            // This is the horizontal span of the sloped middle pipe, and each straight end gets
            // half of what remains. Angle 45, offset 10 and length 100 give a span of 10, ends of
            // 45 and a middle pipe of about 14.14.
            m_baselength = m_offset / (Math.Tan(Bentley.Geometry.Angle.DegreesToRadians(m_angle)));
            mlength_p1 = (m_length - m_baselength) / 2;
            midlength_a = Math.Sqrt(Math.Pow(m_baselength, 2) + Math.Pow(m_offset, 2));

            // If the ends would be negative, or style is 2, the ends shrink to zero and the angle
            // is solved from the full length. Offset 10 over 100 then gives a middle pipe of about
            // 100.5 at about 5.71 degrees.
            if ((mlength_p1 / 2) < minEndLength || style == 2)
            {
                mlength_p1 = minEndLength;
                m_baselength = m_length - 2 * mlength_p1;
                midlength_a = Math.Sqrt(Math.Pow(m_baselength, 2) + Math.Pow(m_offset, 2));
                double acosAngle = Math.Acos((m_baselength) / midlength_a);
                acosAngle = Angle.RadiansToDegrees(acosAngle);
                this.m_angle = m_angle = acosAngle;
            }
            // Each joint is mitred at half the bend angle, e.g. 22.5 for a 45 degree bend.
            m_tildangle = m_angle / 2;
        }

        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> eleList = new List<ElementHolder>();
            //start creating pipes

            MiterPipe mainMiterPipe = new MiterPipe(mainPort.Diameter, mainPort.Diameter, (mlength_p1) + (mlength_p1 * 0.37), Angle.FromDegrees(0), Angle.FromDegrees(m_tildangle), DPoint3d.FromXYZ(0, 0, 0), DVector3d.FromXYZ(1, 0, 0), DVector3d.FromXYZ(0, 1, 0));
            eleList.AddRange(mainMiterPipe.Create3DElements());




            // The middle pipe starts where the main straight ends, points along a unit vector
            // built from m_angle, and is mitred at plus and minus the half angle.
            DVector3d vDelt3 = DVector3d.FromSpherical(1, Angle.Zero, Angle.FromDegrees(m_angle));
            MiterPipe midPipe = new MiterPipe(mainPort.Diameter, mainPort.Diameter, midlength_a, Angle.FromDegrees(m_tildangle), Angle.FromDegrees(-m_tildangle), DPoint3d.FromXYZ(mlength_p1, 0, 0), vDelt3, DVector3d.FromXYZ(0, 1, 0));
            eleList.AddRange(midPipe.Create3DElements());

            // The run pipe starts at the run port location and runs back along -X; both straight
            // pipes are drawn at 1.37 times the end length.
            MiterPipe runMiterPipe = new MiterPipe(runPort.Diameter, runPort.Diameter, (mlength_p1) + (mlength_p1 * 0.37), Angle.FromDegrees(0), Angle.FromDegrees(m_tildangle), runPort.Location, DVector3d.FromXYZ(-1, 0, 0), DVector3d.FromXYZ(0, 1, 0));
            eleList.AddRange(runMiterPipe.Create3DElements());
            return eleList;

        }
    }
}
#endregion
