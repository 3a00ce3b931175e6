/*
 * Adds a support base below a round tee's junction. The tee comes from the base class; a disc at
 * depth baseLength below the axis and two crossing rib plates centered halfway between the axis
 * and that depth are then appended. The four base dimensions are fixed at construction and read
 * only by Create3DElements. This class has no CreateInsulation override, and none of the added
 * pieces gets a graphics type set here.
 */
using System;
using System.Collections.Generic;

using Bentley.Building.Mechanical.Components;
using Bentley.Geometry;
using Bentley.Building.Mechanical.ComponentLibrary.Equipment;

namespace Bentley.Building.Mechanical.ComponentLibrary.Common.DrawGeometry
{
    class TeeBaseTypeDraw : RoundTeeDraw
    {
        protected double baseDiameter;
        protected double baseThickness;
        protected double baseLength;
        protected double ribThickness;

        public TeeBaseTypeDraw(double mainLength, double runLength, double branchLength, FluidPort mainPort, FluidPort runPort, FluidPort branchPort,
                                double baseLength, double baseDiameter, double baseThickness, double ribThickness)
            : base(mainLength, runLength, branchLength, mainPort, runPort, branchPort)
        {
            this.baseLength = baseLength;
            this.baseDiameter = baseDiameter;
            this.baseThickness = baseThickness;
            this.ribThickness = ribThickness;
        }

        public override List<ElementHolder> Create3DElements()
        {
            List<ElementHolder> ehList = new List<ElementHolder>();
            try
            {
                // ehList is replaced by the list the base returns, and the base pieces below are
                // appended to that same list object.
                ehList = base.Create3DElements();

                // Disc position directly below the junction, e.g. main 10, offset 2 and baseLength
                // 20 give (12, 0, -20).
                DPoint3d center = new DPoint3d(mainLength + mainOffsetLength, 0, -1 * baseLength);
                // Worked value: baseDiameter 10 gives a zoffset of about -4.9975.
                double zoffset = -1 * baseDiameter / 2.001;
                Cylindrical newCyl4 = new Cylindrical(baseDiameter, baseDiameter, baseThickness, DPoint3d.Zero, center, branchPort.Direction, zoffset);
                List<ElementHolder> ehCyl4List = newCyl4.Create3DElements();
                if (ehCyl4List != null)
                {
                    ehList.AddRange(ehCyl4List);
                }

                // The first rib is centered halfway down (Z = -baseLength/2) and shifted
                // ribThickness/2 along X; its first two dimensions are ribThickness and
                // baseDiameter.
                center = DPoint3d.FromXYZ(mainLength + mainOffsetLength + (ribThickness / 2), 0, -1 * baseLength / 2);
                Plate newPlate1 = new Plate(ribThickness, baseDiameter, baseLength, 0, center, mainPort.Direction);
                List<ElementHolder> ehPlate1List = newPlate1.Create3DElements();
                if (ehPlate1List != null)
                {
                    ehList.AddRange(ehPlate1List);
                }

                center = DPoint3d.FromXYZ((mainLength + mainOffsetLength) + (baseDiameter / 2), 0, -1 * baseLength / 2);
                // The second rib swaps the first two dimensions to baseDiameter and ribThickness,
                // and it is centered baseDiameter/2 along X from the junction, e.g. X 17 for
                // junction 12 and diameter 10.
                Plate newPlate2 = new Plate(baseDiameter, ribThickness, baseLength, 0, center, mainPort.Direction);
                List<ElementHolder> ehPlate2List = newPlate2.Create3DElements();
                if (ehPlate2List != null)
                {
                    ehList.AddRange(ehPlate2List);
                }
            }
            catch (Exception e)
            {
            }
            return ehList;
        }
    }
}
