/*
 * Builds the solid model of an evaporative chiller as a list of element holders. Create3DElements
 * runs Setup first, then create3DProfile. The profile puts the chiller body on the upper half of
 * the height and adds cylinders for the chilled-water, drain and electric connections. It then
 * puts a condenser block on the lower half with finned panels on its front and back faces, and a
 * sloped control-panel wedge on the side named by ctrlConnectionSide. All dimensions and
 * connection settings are inherited fields from HvacChiller, so they must be set before Setup and
 * the build run.
 */
using System;
using System.Collections.Generic;
using Bentley.Building.Mechanical.ComponentLibrary.HvacComponents;
using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.ComponentLibrary.Equipment
{
    /// <summary>
    /// Chiller variant whose geometry pairs an upper body with a lower finned condenser.
    /// </summary>
    public class HvacEvaporativeChiller : HvacChiller
    {
        //constructor
        public HvacEvaporativeChiller()
        {
            // Marks every new instance with the EVAPORATIVE chiller type in the inherited field.
            chillerType = "EVAPORATIVE";
        }

        private void setFittingDefaults()
        {
}

        /// <summary>
        /// Appends each part to one list in a fixed order: body, connection cylinders, condenser,
        /// fin panels, control panel. That order is the order callers receive the elements in.
        /// </summary>
        private List<ElementHolder> create3DProfile()
        {
            List<ElementHolder> holder = new List<ElementHolder>();
            try
            {
                DVector3d dir = DVector3d.Zero;
                DPoint3d nc = DPoint3d.Zero;

                double angleToRotateRadians = Angle.DegreesToRadians(0);
                // With lineThk at zero, the 2*lineThk subtractions below leave the body at its
                // full size.
                double lineThk = 0;
                

                //--------chiller body and outline
                nc.Y = width / 2;
                // Centres the body in the upper half of the height. For example, height 8 gives Z
                // = 4 + 2 = 6, so a block of height/2 = 4 spans Z 4 to 8.
                nc.Z = height / 2 + height / 4;

                CuboidFittingsIntersection bodycuboid = new CuboidFittingsIntersection(width, height/2-2*lineThk, length-2*lineThk, DVector3d.Zero, nc, dir, 0);
                holder.AddRange(bodycuboid.Create3DElements());

             
                // chilled in, chilled out

                dir = GetConnectDirection(chilledInConnectSide);
                // Each connection takes its direction from its side name and its position from its
                // length and offsets. The text tag selects how GetConnectLocation places that kind
                // of connection.
                nc = GetConnectLocation(chilledInConnectSide, chilledInLength, chilledInSideOffset, chilledInBottomOffset, "CHILLER", false);
                Cylinder chilledInCylinder = new Cylinder(chilledInDia, chilledInDia, chilledInLength, DVector3d.Zero, nc, dir, 0.0);
                holder.AddRange(chilledInCylinder.Create3DElements());

                dir = GetConnectDirection(chilledOutConnectSide);
                nc = GetConnectLocation(chilledOutConnectSide, chilledOutLength, chilledOutSideOffset, chilledOutBottomOffset, "CHILLER", false);
                Cylinder chilledOutCylinder = new Cylinder(chilledOutDia, chilledOutDia, chilledOutLength, DVector3d.Zero, nc, dir, 0.0);
                holder.AddRange(chilledOutCylinder.Create3DElements());



                // drain

                dir = GetConnectDirection(drainConnectSide);
                // The drain uses the DRAIN tag rather than CHILLER, so GetConnectLocation may
                // place it by different rules.
                nc = GetConnectLocation(drainConnectSide, drainConnectLength, drainSideOffset, drainBottomOffset, "DRAIN", false);
                Cylinder drainCylinder = new Cylinder(drainDia, drainDia, drainConnectLength, DVector3d.Zero, nc, dir, 0.0);
                holder.AddRange(drainCylinder.Create3DElements());

                // electric

                dir = GetConnectDirection(eleConnectSide);
                nc = GetConnectLocation(eleConnectSide, eleConnectLength, eleSideOffset, eleBottomOffset, "ELECTRIC", false);
                Cylinder eleCylinder = new Cylinder(eleDia, eleDia, eleConnectLength, DVector3d.Zero, nc, dir, 0.0);
                holder.AddRange(eleCylinder.Create3DElements());


                //------ condenser with horizontal fins
                
                lineThk = 0;

                //--------condensor body and outline
                dir = GetConnectDirection("FRONT");
                // Centres the condenser in the lower half. For example, height 8 gives Z = 2, so
                // the height/2 block spans Z 0 to 4, just under the body.
                nc = DPoint3d.FromXYZ(length/2, width, height / 4);


                Cuboid condensorCuboid = new Cuboid(length-2*lineThk, height/2-2*lineThk, width, DVector3d.Zero, nc, dir, lineThk);
                holder.AddRange(condensorCuboid.Create3DElements());

                //000------------ front fins
                lineThk = HvacUtil.ConvertValue(1.0);

                // All four fin panels, front and back, are built with this same -Y direction.
                dir = DVector3d.FromXYZ(0.0,-1.0,0.0);
                // The front panels sit a small converted distance beyond the width face. X starts
                // at length/4, the middle of the first half of the length.
                nc = DPoint3d.FromXYZ(length/4 , width + HvacUtil.ConvertValue(0.001), height / 4);
                // Each panel covers half the length less two line thicknesses. If
                // ConvertValue(1.0) returns 1 and length is 10, finLength is 5 - 2 = 3 and
                // finLengthInner is 1.
                double finLength= length/2-2*lineThk;
                double finWidth = height / 2 - 2 * lineThk;
                double finLengthInner = finLength - HvacUtil.ConvertValue(2.0);
                double finWidthInner = finWidth - HvacUtil.ConvertValue(2.0);

                // Ten horizontal bars per panel, with a 0.5 converted bar size, inside the outer
                // and inner rectangles.
                DrawRectCoverBars rectCoverBars = new DrawRectCoverBars(finLength, finWidth, finLengthInner, finWidthInner, 10, HvacUtil.ConvertValue(0.5), "HORIZONTAL", nc, dir);
                holder.AddRange(rectCoverBars.Create3DElements());

                // Moves to the centre of the second half of the length. For example, length 10
                // takes X from 2.5 to 7.5.
                nc.X = nc.X+ (length/ 2);
                rectCoverBars = new DrawRectCoverBars(finLength, finWidth, finLengthInner, finWidthInner, 10, HvacUtil.ConvertValue(0.5), "HORIZONTAL", nc, dir);
                holder.AddRange(rectCoverBars.Create3DElements());

                //000------------ back fins
                nc = DPoint3d.FromXYZ(length / 4, -HvacUtil.ConvertValue(0.001), height / 4);
                // The back panels mirror the front ones, set just outside the Y = 0 face.
                rectCoverBars = new DrawRectCoverBars(finLength, finWidth, finLengthInner, finWidthInner, 10, HvacUtil.ConvertValue(0.5), "HORIZONTAL", nc, dir);
                holder.AddRange(rectCoverBars.Create3DElements());

                nc.X = nc.X+ (length / 2);
                rectCoverBars = new DrawRectCoverBars(finLength, finWidth, finLengthInner, finWidthInner, 10, HvacUtil.ConvertValue(0.5), "HORIZONTAL", nc, dir);
                holder.AddRange(rectCoverBars.Create3DElements());


                // display control panel - right, left, back, front

                if (ctrlConnectionSide.Equals("RIGHT"))
                {
                    // Only the exact upper-case names RIGHT, LEFT, BACK and FRONT match here. Any
                    // other value adds no control panel.
                    dir = DVector3d.FromXYZ(1.0, 0, 0);
                    // The Z value puts the panel's top ctrlTopOffset below the chiller top. For
                    // example, height 8, ctrlTopOffset 1 and ctrlHeight 2 give a base at Z 5.
                    nc = DPoint3d.FromXYZ(length, ctrlWidth + ctrlSideOffset, height - ctrlTopOffset - ctrlHeight);
                    DMatrix3d rotMatrix = DMatrix3d.Zero;
                    double angle = Math.PI;

                    Angle angAboutZ = Angle.FromRadians(angle);
                    // Turns the wedge half a turn about the Z axis, which is axis index 2.
                    rotMatrix.InitRotation(2, angAboutZ);

                    RectangularWedge rectWedge = new RectangularWedge(ctrlWidth, ctrlHeight , ctrlLength, DVector3d.Zero, nc, dir, rotMatrix);
                    // Gives the wedge its 45-degree slope before its elements are created.
                    rectWedge.SetWedgeTo45();
                    holder.AddRange(rectWedge.Create3DElements());
                }

                else if (ctrlConnectionSide.Equals("LEFT"))
                {
                    // The LEFT panel uses a zero direction and no rotation, unlike the other three
                    // sides.
                    dir = DVector3d.FromXYZ(0.0, 0, 0);
                    nc = DPoint3d.FromXYZ(0.0, width - ctrlWidth - ctrlSideOffset, height - ctrlTopOffset - ctrlHeight);
                    DMatrix3d rotMatrix = DMatrix3d.Zero;
                    rotMatrix.InitIdentity();
                    
                    RectangularWedge rectWedge = new RectangularWedge(ctrlWidth, ctrlHeight , ctrlLength, DVector3d.Zero, nc, dir, rotMatrix);
                    rectWedge.SetWedgeTo45();
                    holder.AddRange(rectWedge.Create3DElements());
                }

                else if (ctrlConnectionSide.Equals("BACK"))
                {
                    dir = DVector3d.FromXYZ(0.0, 1.0, 0.0);
                    // Placed on the Y = width face, measured back from the far end of the length.
                    nc = DPoint3d.FromXYZ(length-ctrlWidth - ctrlSideOffset, width, height - ctrlTopOffset - ctrlHeight);
                    DMatrix3d rotMatrix = DMatrix3d.Zero;
                    double angle = Math.PI;

                    Angle angAboutZ = Angle.FromRadians(angle);
                    rotMatrix.InitRotation(2, angAboutZ);

                    RectangularWedge rectWedge = new RectangularWedge(ctrlWidth, ctrlHeight, ctrlLength, DVector3d.Zero, nc, dir, rotMatrix);
                    rectWedge.SetWedgeTo45();
                    holder.AddRange(rectWedge.Create3DElements());
                }

                else if (ctrlConnectionSide.Equals("FRONT"))
                {
                    dir = DVector3d.FromXYZ(0.0, -1.0, 0.0);
                    // Placed on the Y = 0 face, measured from the start of the length.
                    nc = DPoint3d.FromXYZ(ctrlWidth + ctrlSideOffset, 0.0, height - ctrlTopOffset - ctrlHeight);
                    DMatrix3d rotMatrix = DMatrix3d.Zero;
                    double angle = Math.PI;

                    Angle angAboutZ = Angle.FromRadians(angle);
                    rotMatrix.InitRotation(2, angAboutZ);

                    RectangularWedge rectWedge = new RectangularWedge(ctrlWidth, ctrlHeight, ctrlLength, DVector3d.Zero, nc, dir, rotMatrix);
                    rectWedge.SetWedgeTo45();
                    holder.AddRange(rectWedge.Create3DElements());
                }
             



            }
            catch (Exception)
            {
                // Rethrows with the original stack trace, so callers get the exception and never a
                // partly filled list.
                throw;
            }
            
            return holder;
        }

        #region Public Methods
        /// <summary>
        /// Runs Setup before building, because the profile reads the fields that Setup prepares.
        /// </summary>
        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> holder = new List<ElementHolder>();

            try
            {
                //Setup
                this.Setup();

                // The null check protects AddRange. A failure inside the profile still propagates
                // from here.
                List<ElementHolder> fittingholder = create3DProfile();
                if (fittingholder != null)
                {
                    holder.AddRange(fittingholder);
                }
            }
            catch (Exception)
            {
                throw;
            }

            return holder;
        }

        /// <summary>
        /// Base setup runs first so that the local defaults are applied on top of the inherited
        /// values.
        /// </summary>
        public override void Setup()
        {
            base.Setup();
            this.setFittingDefaults();
        }
        #endregion
    }
}
