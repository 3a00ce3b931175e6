/*
 * Builds the 3D graphics of a flexible hose that follows a given path element. Create3DElements
 * reads the path's two end points and tangents and moves both ports onto them. It then emits a
 * helix, a swept flex body and a center line, tagging every piece but the center line as metal.
 * When an insulation thickness is set, Create3DElements calls CreateInsulation. That method
 * enlarges the diameter on the object and on both ports, reruns Create3DElements with
 * creatingInsulation set, puts the old values back and retags the result as insulation. The flag
 * is what stops that second pass from recursing.
 */
using System.Collections.Generic;
using System.IO;
using Bentley.Geometry;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Equipment;

namespace Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry
{
    public class DrawFlexibleHose : BaseGeometry
    {

        protected FluidPort mainPort;
        protected FluidPort runPort;
        protected double mainDiameter;
        /// <summary>
        /// Ridge spacing for the helix, fixed at a tenth of the main port diameter at construction
        /// (50 gives 5). The insulation pass does not change it.
        /// </summary>
        protected double ridgedistance;
        protected double length;
        /// <summary>
        /// True only while CreateInsulation's pass runs; it suppresses the helix, the center line
        /// and the nested insulation call.
        /// </summary>
        bool creatingInsulation;
        ElementHolder pathElement;

        public DrawFlexibleHose(ElementHolder pathElement, FluidPort mainPort, FluidPort runPort)
        {
            this.mainPort = mainPort;
            this.runPort = runPort;
            mainDiameter = mainPort.Diameter;
            ridgedistance = mainDiameter / 10;
            this.pathElement = pathElement;

        }

        public override List<ElementHolder> CreateInsulation(double insulationThickness)
        {
            List<ElementHolder> outputs = new List<ElementHolder>();
            this.insulationThickness = insulationThickness;
            double baseDiameter = mainDiameter;
            double baseMainPortDiameter = mainPort.Diameter;
            double baseRunPortDiameter = runPort.Diameter;
            // Thickness is added on both sides, so diameter 50 with insulation 10 becomes 70. Both
            // ports are set to it too, and all three values are put back once the pass returns.
            mainDiameter = mainDiameter + (2 *this.insulationThickness);
            mainPort.Diameter = mainDiameter;
            runPort.Diameter = mainDiameter;
            creatingInsulation = true;
            outputs.AddRange(Create3DElements());
            creatingInsulation = false;
            mainDiameter = baseDiameter;
            mainPort.Diameter = baseMainPortDiameter;
            runPort.Diameter = baseRunPortDiameter;
            if (outputs != null)
            {
                foreach (ElementHolder e1 in outputs)
                {
                    e1.SetGraphicsType(BMdGraphicsType.BMd_GT_Insulation, false);
                }
            }
            return outputs;

        }

        public List<ElementHolder> CreateCenterLine()
        {
            List<ElementHolder> outputs = new List<ElementHolder>();
            // The clone, not pathElement itself, gets the center-line graphics type.
            outputs.Add(pathElement.Clone() as ElementHolder);
            if (outputs != null)
            {
                outputs[0].SetGraphicsType(BMdGraphicsType.BMd_GT_CenterLine, false);

            }
            return outputs;

        }

        public override List<ElementHolder> Create3DElements()
        {
            if (pathElement == null)
            {
                return null;
            }

            List<ElementHolder> outputs = new List<ElementHolder>();



            DPoint3d mainloc = (DPoint3d)DVector3d.FromXYZ(0, 0, 0);
            DVector3d maindir = DVector3d.FromXYZ(0, 0, 0);
            DPoint3d runloc = DPoint3d.FromXYZ(0, 0, 0);
            DVector3d rundir = DVector3d.FromXYZ(0, 0, 0);

            // Fills the four out values from the ends of the path; the ports are then moved onto
            // them, so the ports follow whatever path was supplied.
            bmApp.GetBSplineEndOrientations(ref mainloc, ref maindir, ref runloc, ref rundir, pathElement);

            mainPort.Location = mainloc;
            mainPort.Direction = maindir;
            runPort.Location = runloc;
            runPort.Direction = rundir;

            if (creatingInsulation == false)
            {
                outputs.Add(bmApp.createFlexHelix(pathElement, mainDiameter, ridgedistance));
            }


            BMGatheredElement ff = bmApp.CreateGatheredElement();
            DPoint3d start = mainPort.Location;

            ff.createFlex(pathElement, start, mainDiameter);
            outputs.Add(ff.Create());


            foreach (ElementHolder e in outputs)
            {
                e.SetGraphicsType(BMdGraphicsType.BMd_GT_Metal, false);
            }


            if (creatingInsulation == false)
            {
                outputs.AddRange(CreateCenterLine());
            }

            if (creatingInsulation == false && insulationThickness>0)
            {
                outputs.AddRange(CreateInsulation(insulationThickness));
            }
            return outputs;

        }

    }
}
