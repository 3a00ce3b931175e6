/*
 * Draws a push-on (female) pipe end. Setup fills in a default outer diameter from the source port.
 * Draw builds one layer at a given insulation thickness and tags its elements as Body or
 * Insulation. The shape is a solid cylinder when the OPM_SIMPLE_ENDS lookup returns a name, and a
 * sleeve with a spigot bore otherwise. Create3DElements calls Draw once bare and, when insulation
 * is present, again with the insulation thickness. It collects both layers in elementList.
 */
using System.Collections.Generic;
using Bentley.Building.Mechanical.Api;
using Bentley.Building.Mechanical.Components;
using Bentley.Building.Mechanical.ComponentLibrary.Equipment;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.EndPrepScripts
{
    public class PushOnEndPrepScript : FemaleEndPrepScript
    {
        public PushOnEndPrepScript()
            : base()
        {
        }

        public override void Setup()
        {
            base.Setup();
            // A diameter of 0 means none was supplied. The default is 1.22 × the port diameter, so
            // a 100 port gets 122.
            if (this.endPrepDiameter == 0d)
            {
                // Not passed in, compute from control diameter
                this.endPrepDiameter = ((FluidPort)this.sourcePort).Diameter * 1.22d;
            }
        }

        protected override List<ElementHolder> Draw(double insulation)
        {
            DPoint3d drawOrigin = this.GetDrawOrigin();
            DMatrix3d myMatrix = this.EndPrepOrientation;
            // Insulation thickens both sides. For example, 122 + 2 × 25 = 172.
            double drawDiameter = this.endPrepDiameter + 2d * insulation;

            List<ElementHolder> lst = null;
            string name = BMECInstanceManager.FindConfigVariableName("OPM_SIMPLE_ENDS");
            // The simple form is used whenever the config lookup returns a non-empty name.
            if (name != "")
            {
                // A single cylinder
                DVector3d vec = new DVector3d(1.0, 0.0, 0.0);
                // Turns local X into the end-prep orientation so the cylinder runs along the port
                // axis.
                myMatrix.MultiplyInPlace(ref vec);
                SolidCylinder cyl = new SolidCylinder(drawDiameter, drawDiameter, this.endPrepLength, 0d, drawOrigin, vec);
                lst = cyl.Create3DElements();
            }
            else
            {
                // A sleeve with an inner diameter
                double spigotOffset = -((drawDiameter - ((FluidPort)this.sourcePort).Diameter) / 2d);
                // spigotOffset is minus half the wall between the drawn diameter and the port
                // bore. For example, (172 - 100) / 2 = 36 gives -36.
                DVector3d vec = new DVector3d(1.0, 0.0, 0.0);
                myMatrix.MultiplyInPlace(ref vec);
                CylindricalShell cyl = new CylindricalShell(drawOrigin, myMatrix, this.endPrepLength, drawDiameter, drawDiameter, spigotOffset, false);
                lst = cyl.Create3dElements();
            }

            if (lst != null)
            {
                foreach (ElementHolder eh in lst)
                {
                    // Insulation above 0.01 tags the layer as Insulation. Otherwise it is tagged
                    // as Body.
                    if (insulation > 0.01)
                    {
                        // In the case of Insulation, the end should be part of the Insulation Structure
                        eh.SetGraphicsType(BMdGraphicsType.Insulation, false);
                    }
                    else
                    {
                        eh.SetGraphicsType(BMdGraphicsType.Body, false);
                    }
                }
                return lst;
            }

            return null;
        }

        /// <summary>
        /// elementList is replaced only when the bare draw returns elements. The insulated layer is
        /// then appended to it.
        /// </summary>
        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> lst = this.Draw(0d);
            if (lst != null)
            {
                this.elementList = new List<ElementHolder>();
                this.elementList.AddRange(lst);
            }

            // The 0.01 threshold matches the one Draw uses, so an appended layer is always tagged
            // as Insulation.
            if (insulation > 0.01d)
            {
                lst = this.Draw(this.insulation);
                if (lst != null)
                {
                    this.elementList.AddRange(lst);
                }
            }
            return this.elementList;
        }


    }
}
