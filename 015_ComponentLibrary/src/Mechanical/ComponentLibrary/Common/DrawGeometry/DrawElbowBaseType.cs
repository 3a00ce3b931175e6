/*
 * Draws an elbow by taking the geometry from DrawElbow and adding a support beneath it. The
 * support is a cylindrical shell base placed baseLength below the main leg end, plus a rib rising
 * from that base. The constructor only stores the base and rib sizes; everything else comes from
 * the base constructor.
 */
using Bentley.Building.Mechanical.ComponentLibrary.Equipment;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;
using System;
using System.Collections.Generic;

#region M_BUILDINGDESIGNMECHANICAL
namespace Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry
{
    public class DrawElbowBaseType : DrawElbow
    {

        protected double baseDiameter;
        protected double baseThickness;
        protected double baseLength;
        protected double ribThickness;
        public DrawElbowBaseType(FluidPort mainPort, FluidPort runPort, double mainLength, double runLength, double angle, double baseLength, double baseDiameter, double baseThickness, double ribThickness)
            : base(mainPort, runPort, mainLength, runLength, angle)
        {
            this.baseLength = baseLength;
            this.baseDiameter = baseDiameter;
            this.baseThickness = baseThickness;
            this.ribThickness = ribThickness;
        }

        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> elements = new List<ElementHolder>();
            try
            {
                bmApp.CreateGatheredElement();
                BMechEndData centerlineEnd = new BMechEndData();
                // The base elbow's elements replace the empty list, so the support pieces are
                // appended after them; if this call throws, the empty list is returned.
                elements = base.Create3DElements();
                DPoint3d centerLineStart = new DPoint3d(mainLength, 0, 0);
                // The base sits at the end of the main leg, past its offset, and is lowered by
                // baseLength on Z.
                DPoint3d basePoint = new DPoint3d(mainLength + mainOffset, 0, -baseLength);
                // This is the negated value, just under half the base diameter, that is passed as
                // the shell's inner offset.
                double innerOffset = -1 * baseDiameter / 2.001;
                DMatrix3d rotMatrix = DMatrix3d.Identity;
                DVector3d xVector = DVector3d.FromXYZ(runPort.Direction.X, runPort.Direction.Y, runPort.Direction.Z);
                DVector3d zVector = DVector3d.FromXYZ(runPort.Orientation.X, runPort.Orientation.Y, runPort.Orientation.Z);
                // Shell orientation comes from the run port, with its direction as X and its
                // orientation as Z.
                rotMatrix.InitFrom2Vectors(ref xVector, ref zVector);
                CylindricalShell centerlineBase = new CylindricalShell(basePoint, rotMatrix, baseThickness, baseDiameter, innerOffset, true);
                List<ElementHolder> centerLineElements = centerlineBase.Create3dElements();
                if (centerLineElements != null)
                    elements.AddRange(centerLineElements);
                //Rib
                Cylindrical cylinder = new Cylindrical(ribThickness, ribThickness, baseLength + (runLength / 2), DPoint3d.Zero, basePoint, runPort.Direction);
                List<ElementHolder> ribElements = cylinder.Create3DElements();
                if (ribElements != null)
                    elements.AddRange(ribElements);
            }
            catch (Exception) { }
            return elements;
        }
    }
}
#endregion
